/*
 * Provides three editor menu commands that generate virtual room objects from scene meshes at low,
 * mid or high detail. Each command passes its detail value to one shared routine. That routine
 * refuses to run in play mode and asks for confirmation. It then calls buildBVH and
 * exportBVH2RS3DRooms on a component hosted by a temporary object, selects the exported rooms and
 * destroys the host. Finally it warns on an empty result or marks the scene dirty so the rooms get
 * saved.
 */
using UnityEditor;
using UnityEditor.SceneManagement;

using UnityEngine;
using UnityEngine.SceneManagement;
using RealSpace3D;

//----------------------------------------------------

namespace RealSpace3DEditor
{
    [ExecuteInEditMode]
    public class RealSpace3D_ApproximateRooms_Editor : MonoBehaviour
    {
        /// <summary>
        /// Shared by all three commands: reset to zero before each export, then replaced by the
        /// total the export returns.
        /// </summary>
        [SerializeField]
        static int nTotalRoomsGenerated = 0;

        //----------------------------------------------------

        [MenuItem("GameObject/RealSpace3D/AutoGen Virtual Rooms/Low Detail", false, 12)]
        static void AutoGenRS3DVirtualRoom_Low()
        {
            // The detail argument falls as detail rises: 10000 for low, 1000 for mid, 100 for
            // high. Every command passes true for bDontIncludeWorld.
            DoAutoGenWork(10000.0f,true);
        }

        [MenuItem("GameObject/RealSpace3D/AutoGen Virtual Rooms/Mid Detail", false, 14)]
        static void AutoGenRS3DVirtualRoom_Mid()
        {
            DoAutoGenWork(1000.0f, true);
        }

        [MenuItem("GameObject/RealSpace3D/AutoGen Virtual Rooms/High Detail", false, 15)]
        static void AutoGenRS3DVirtualRoom_High()
        {
            DoAutoGenWork(100.0f, true);
        }


        //----------------------------------------------------
        
        static void DoAutoGenWork(float fLevelDetail, bool bDontIncludeWorld)
        {
            // Generated rooms are scene edits, so the routine stops at once while the game is
            // running.
            if (Application.isPlaying == true)
            {
                Debug.LogWarning("RS3D Warning: VirtualRoom auto-generation can only be performed in Edit Mode.");
                return;
            }

            bool bdisplayOk = EditorUtility.DisplayDialog("RealSpace3D Audio - VirtualRoom Auto-Generator", "This will take a minute or two...thank you for your patience.", "Proceed", "Cancel");
            if (bdisplayOk == false) return;
            
            // The host object only carries the component through the build and export; it is
            // destroyed right after, leaving just the exported rooms.
            GameObject theHostGO = new GameObject();
            RealSpace3D_ApproximateRooms_v2 rs3d_approximateRooms = theHostGO.AddComponent<RealSpace3D_ApproximateRooms_v2>();
            rs3d_approximateRooms.buildBVH(fLevelDetail);

            nTotalRoomsGenerated = 0;

            // The counter goes in as the starting count and comes back as the total, and the root
            // object of the rooms comes back through the out parameter.
            GameObject RS3D_Rooms; nTotalRoomsGenerated = rs3d_approximateRooms.exportBVH2RS3DRooms(nTotalRoomsGenerated, bDontIncludeWorld, out RS3D_Rooms);

            Selection.activeObject = RS3D_Rooms;
            DestroyImmediate(theHostGO);


            //-----------


            if (nTotalRoomsGenerated == 0)
            {
                // A zero total covers both a scene without meshes and one whose rooms were already
                // generated, so the message names both cases.
                string sWarningMsg = "RS3D Warning: You must have scene data with mesh(s) in order for the virtual room auto-generator to work or the generator has already generated virtual rooms for the scene.";
                Debug.LogWarning(sWarningMsg);
                EditorUtility.DisplayDialog("Warning", sWarningMsg, "Ok");
            }
            else if (nTotalRoomsGenerated > 0 && Application.isPlaying == false)
            {
                // Without marking the active scene dirty, the editor would not see the new room
                // objects as unsaved changes.
                EditorSceneManager.MarkSceneDirty(SceneManager.GetActiveScene());
            }
        }

        //----------------------------------------------------
    }
    //----------------------------------------------------
}
//----------------------------------------------------
