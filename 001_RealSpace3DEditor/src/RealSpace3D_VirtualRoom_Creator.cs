/*
 * Adds a GameObject menu entry that places the virtual room prefab in the scene and builds its six
 * walls. The prefab is loaded from the path given by the XML helper, instantiated and selected.
 * The room's vertices then feed the occluder factory once per wall, and each wall is parented
 * under the room. After that, the room sets up its occluders and reapplies its color, and in edit
 * mode the scene is flagged as unsaved.
 */
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using RealSpace3DXMLDrone;
using RealSpace3D;
using RealSpace3DMiscDrone;

namespace RealSpace3DEditor
{
	public static class RealSpace3D_VirtualRoom_Creator
	{
		[MenuItem("GameObject/RealSpace3D/Virtual Room", false, 12)]
		private static void CreateRS3DVirtualRoom()
		{
			GameObject room = (GameObject)AssetDatabase.LoadAssetAtPath(RealSpace3D_XMLDrone.Instance.GetPrefabsPath() + "RS3D_VirtualRoom.prefab", typeof(GameObject));
			// A missing prefab aborts before anything is added to the scene.
			if (room == null)
			{
				Debug.LogError("RealSpace3D could not place RS3D_VirtualRoom into the scene view. Please make sure that you have not deleted or moved the RS3D_VirtualRoom.prefab from /Assets/RealSpace3D/Resources. If you did contact support@soundvendor.example to obtain one or reload the RealSpace3D.unitypackage.");
				return;
			}
			// The instance stays linked to the prefab asset.
			room = (GameObject)PrefabUtility.InstantiatePrefab(room);
			Selection.activeObject = room;
			RealSpace3D_VirtualRoom rs3dVR = room.GetComponent<RealSpace3D_VirtualRoom>();
			if (rs3dVR == null)
			{
				Debug.LogError("RealSpace3D error grabbing virtual room");
				return;
			}
			// Indices 0 to 7 are used below as box corners, and each wall takes four of them.
			Vector3[] roomVerts = rs3dVR.rs3d_GetVirtualRoomVertices();
			//used to name the walls
			string name = "";
			RealSpace3D_MiscDrone MD = RealSpace3D_MiscDrone.Instance;
			name = "_backwall"; MD.CreateOccluder(roomVerts[5], roomVerts[4], roomVerts[6], roomVerts[7], name, eWALL_ID.eBACK).transform.parent = room.transform;
			name = "_frontwall"; MD.CreateOccluder(roomVerts[0], roomVerts[1], roomVerts[3], roomVerts[2], name, eWALL_ID.eFRONT).transform.parent = room.transform;
			name = "_leftwall"; MD.CreateOccluder(roomVerts[1], roomVerts[5], roomVerts[7], roomVerts[3], name, eWALL_ID.eLEFT).transform.parent = room.transform;
			name = "_rightwall"; MD.CreateOccluder(roomVerts[4], roomVerts[0], roomVerts[2], roomVerts[6], name, eWALL_ID.eRIGHT).transform.parent = room.transform;
			name = "_ceiling"; MD.CreateOccluder(roomVerts[1], roomVerts[0], roomVerts[4], roomVerts[5], name, eWALL_ID.eCEILING).transform.parent = room.transform;
			name = "_floor"; MD.CreateOccluder(roomVerts[2], roomVerts[3], roomVerts[7], roomVerts[6], name, eWALL_ID.eFLOOR).transform.parent = room.transform;
			// Runs only after all six walls are parented to the room.
			rs3dVR.SetupOccluders();
			rs3dVR.rs3d_SetRoomColor((RealSpace3D_VirtualRoom.eRS3DCOLOR)rs3dVR.GetVirtualRoomColor());
			// Only edit-mode changes are saved with the scene.
			if (!Application.isPlaying)
			{
				EditorSceneManager.MarkSceneDirty(SceneManager.GetActiveScene());
			}
		}
	}
}
