/*
 * Adds a GameObject/RealSpace3D/Occluder menu command that loads the occluder prefab from the
 * drone's prefab folder. If the prefab cannot be loaded it logs an error and stops. Otherwise it
 * instantiates the prefab with its prefab link, selects the new object and, outside play mode,
 * flags the active scene as modified.
 */
using RealSpace3D;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RealSpace3DEditor
{
    public static class RealSpace3D_Occluder_Creator
    {
        /// <summary>
        /// Priority 14 places this entry after the AudioSource entry, which has priority 11, in the
        /// same submenu.
        /// </summary>
        [MenuItem("GameObject/RealSpace3D/Occluder", false, 14)]
        private static void CreateRS3DOccluder()
        {
            GameObject goPrefab = (GameObject)AssetDatabase.LoadAssetAtPath(RealSpace3D_XMLDrone.Instance.GetPrefabsPath() + "RS3D_Occluder.prefab", typeof(GameObject));

            if( goPrefab == null )
            {
                Debug.LogError("RealSpace3D could not place RS3D_Occluder into the scene view. Please make sure that you have not deleted or moved the RS3D_Occluder.prefab from /Assets/RealSpace3D/Resources. If you did contact support@audiovendor.example to obtain one or reload the RealSpace3D.unitypackage.");
                return;
            }
            
            // The instance stays linked to the prefab asset, so later changes to the prefab reach
            // it.
            Selection.activeObject = PrefabUtility.InstantiatePrefab(goPrefab) as GameObject;

            // Mark the scene dirty so Unity properly saves it.
            if (!Application.isPlaying)
                EditorSceneManager.MarkSceneDirty(SceneManager.GetActiveScene());
        }
    }
}
