using UnityEngine;
using UnityEditor;
 
namespace RealSpace3DEditor
{
 
 
/// <summary>Used to create an RS3D object within the 3D space as a RS3D_AudioSource</summary>
/// <remarks>
/// An AudioSource is a 3D object in the spatialization space.  An RS3D_Listener is the virutal listener/microphone through which sound sources are heard.
/// </remarks>
///
    public static class RealSpace3DCreator
    {
        /// <summary>add MenuItem tag to RS3D under normal GameObject menu</summary>
        /// <remarks>
        /// Accessed by navigating to the GameObject menu,  and select RealSpace3D.  Objects are placed at the center of the scene view's camera
        /// </remarks>
        [MenuItem("GameObject/RealSpace3D/AudioSource", false, 10)]
        private static void CreateRS3DAudioSource()
        {
            // Grab relative path to RS3D_AudioSource.prefab in RS3D Assets folder
            var go = AssetDatabase.LoadAssetAtPath(RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance.GetPrefabsPath() + "RS3D_AudioSource.prefab", typeof(GameObject)) as GameObject;
            // Null both when nothing exists at the prefabs path and when the asset there is not a
            // GameObject, because of the "as" cast.
            if (go == null)
            {
                Debug.LogError("RealSpace3D could not place RS3D_AudioSource into the scene view. Please make sure that you have not deleted or moved the RS3D_AudioSource.prefab from /Assets/RealSpace3D/Resources/DontTouch. If you did contact support@vendor.example to obtain one or reload the RealSpace3D.unitypackage.");
                // Nothing is placed or selected in that case, so the current selection stays as it
                // was.
                return;
            }

        // Select this object in the hierarchy
        Selection.activeObject = PrefabUtility.InstantiatePrefab(go) as GameObject;
        }

    }

}
