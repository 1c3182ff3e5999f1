/*
 * Adds a GameObject/RealSpace3D menu command that loads a prefab asset from the folder reported by
 * the XML drone singleton. If the asset cannot be loaded it logs an error and stops. Otherwise it
 * places a prefab-linked instance in the scene and selects it.
 */
using RealSpace3D;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;

namespace RealSpace3DEditor
{
    public static class RealSpace3DCreator_New
    {
        [MenuItem("GameObject/RealSpace3D/AudioSource_SpatialParameters", false, 11)]
        private static void CreateRS3DAudioSource_SpatialParameters()
        {
            // The folder string is joined directly to the file name, so the path only resolves if
            // GetPrefabsPath ends with a separator.
            GameObject goPrefab = (GameObject)AssetDatabase.LoadAssetAtPath(RealSpace3D_XMLDrone.Instance.GetPrefabsPath() + "RS3D_AudioSource_SpatialParameters.prefab", typeof(GameObject));
            
            if( goPrefab == null )
            {
                Debug.LogError("RealSpace3D could not place RS3D_AudioSource into the scene view. Please make sure that you have not deleted or moved the RS3D_AudioSource_SpatialParameters.prefab from /Assets/RealSpace3D/Resources/DontTouch. If you did contact support@audiovendor.example to obtain one or reload the RealSpace3D.unitypackage.");
                return;
            }
            
            Selection.activeObject = PrefabUtility.InstantiatePrefab(goPrefab) as GameObject;
        }
    }
}
