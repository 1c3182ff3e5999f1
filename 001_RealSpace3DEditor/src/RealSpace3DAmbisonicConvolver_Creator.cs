/*
 * Adds an editor menu command that places the ambisonic convolver prefab into the open scene. The
 * command first looks up an active object with the prefab's name and, if one exists, only logs a
 * warning. Otherwise it loads the prefab from the folder the XML drone singleton reports,
 * instantiates it, attaches the convolver helper and selects the new object.
 */
using UnityEditor;
using UnityEngine;
using RealSpace3D;

namespace RealSpace3DEditor
{
    public static class RealSpace3DAmbisonicConvolver_Creator
    {
        [MenuItem("GameObject/RealSpace3D/AmbisonicConvolver", false, 15)]
        static void CreateRS3DAmbisonicConvolver()
        {
            // Check to make sure there are no other convolvers...
            if(GameObject.Find("RS3D_Ambisonic_Convolver") == null)
            {
                // The file name is appended straight onto the returned folder path, so that path
                // has to end with a separator.
                GameObject prefabRS3DAmbisonicConvolver = AssetDatabase.LoadAssetAtPath(RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance.GetPrefabsPath() + @"RS3D_Ambisonic_Convolver.prefab", typeof(GameObject)) as GameObject;
                if (prefabRS3DAmbisonicConvolver == null)
                {
                    Debug.LogError("RealSpace3D could not place RS3D_AudioSource into the scene view. Please make sure that you have not deleted or moved the RS3D_AudioSource.prefab from /Assets/RealSpace3D/Resources/DontTouch. If you did contact support@audio-vendor.example to obtain one or reload the RealSpace3D.unitypackage.");
                    return;
                }

                // InstantiatePrefab keeps the scene object linked to its prefab asset; the helper
                // component is added to this instance only, not to the asset.
                GameObject prefabRS3DConvolver = (GameObject)PrefabUtility.InstantiatePrefab(prefabRS3DAmbisonicConvolver);
                prefabRS3DConvolver.AddComponent<RealSpace3D_ConvolverHelper>();

                Selection.activeObject = prefabRS3DConvolver;
            }
            else
            {
                Debug.LogWarning("Warning: The RS3D Ambisonic Convolver already resides in the scene. You do not need another.");
            }
        }
    }
}
