using System;
using System.Collections.Generic;
using UnityEngine;
using RealSpace3D;
using UnityEngine.SceneManagement;
using RealSpace3DMiscDrone;
using RealSpace3DXMLDrone;

namespace RealSpace3D
{
    // THIS CLASS GETS USED TO CREATE THE VIRTUAL ROOMS.
    [AddComponentMenu("")]
	public class RealSpace3D_ApproximateRooms_v2 : MonoBehaviour, ISerializationCallbackReceiver
	{
        //global list of occlusion reflections presets
        private static RealSpace3D_VirtualRoom[] theVirtualRoomsCurrentlyInScene = null;
        private static List<string> previousPresets = null;

        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        private void CleanupVroomPrefabs() {
            RealSpace3D_XMLDrone theXMLDrone = RealSpace3D_XMLDrone.Instance;
            if(previousPresets == null) theXMLDrone.ReadPreviousPresets(out previousPresets);

            List<GameObject> listOfStuffToDestroy = new List<GameObject>();
            RealSpace3D_VirtualRoom theRoom;
            bool bRenamedLockedRoom = false;
            foreach(GameObject go in GameObject.FindObjectsOfType<GameObject>()){
                if (go.name.Contains("RS3D_VirtualRoom")) {
                    theRoom = go.GetComponent<RealSpace3D_VirtualRoom>();
                    if (theRoom.GetAutoGen()==true) {
                        //IF IT'S LOCKED, WE DON'T DO NOTHIN. JUST NAME IT "lock"...
                        if (theRoom.GetLock()==true) {
                            string newName = theRoom.rs3d_GetRoomName();
                            if(newName.Contains("lock") == false) {
                                bRenamedLockedRoom = true;
                                newName += "_lock";
                                theRoom.rs3d_SetRoomName(newName);
                            }
                        } else {
                            RealSpace3D_Occluder[] theOccluders = theRoom.GetComponentsInChildren<RealSpace3D_Occluder>();
                            foreach(RealSpace3D_Occluder occ in theOccluders) {
                                DestroyImmediate(occ);
                            }
                            DestroyImmediate(theRoom);
                            listOfStuffToDestroy.Add(go);
                        }
                    }
                }
            }
            for (int k = 0; k < listOfStuffToDestroy.Count; k++) {
                DestroyImmediate(listOfStuffToDestroy[k]);
            }

            if (bRenamedLockedRoom) return;

            //CLEANUP PRESETS
            Scene sceneObj = SceneManager.GetActiveScene();
            if(previousPresets != null) {
                for(int i=0; i<previousPresets.Count;i++) {
                    if(previousPresets[i].StartsWith(sceneObj.name)) {
                        theXMLDrone.RemovePreset(previousPresets[i]);
                    }
                }
            }
        }

        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        public void OnBeforeSerialize()
        {
			materials_reflection_manager.OnBeforeSerialize ();
        }

        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        public void OnAfterDeserialize()
        {
			materials_reflection_manager.OnAfterDeserialize ();
        }

        public string 							search_tag_name = "Untagged";
		public float 							min_triangle_area = 1f;
		public float 							max_triangle_area = 10000f;
		public int 								num_room = 5;
		public bool 							search_enclosed_trianges_only = false;
		public bool								search_triangles_with_tag = false;
		public float 							min_room_volume = 0f;
		public float 							max_room_wall_ratio = 1000f;

		public int 								max_depth = 16;

		private BVH								room_BVH = null; // maintains a rapid access hierarchy of bounding boxes
		private ClusterRoom						room_Cluster = null; // divides scene into bounding boxes

		public bool								always_draw_room = true;
		public int 								min_depth_draw = 0;
		public int 								max_depth_draw = 4;
		public bool								leaves_only = true;

		public class SimpleTriangle
		{
			public Vector3						v1 = new Vector3 (0f, 0f, 0f);
			public Vector3						v2 = new Vector3 (0f, 0f, 0f);
			public Vector3						v3 = new Vector3 (0f, 0f, 0f);
			public Vector3						centroid = new Vector3 (0f, 0f, 0f);
			public bool							flag = false;

			public string						material_name = "";

			// pass in the 3 vertices
			public SimpleTriangle(Vector3 _v1, Vector3 _v2, Vector3 _v3, string _material_name)
			{
				// init
				v1 = _v1;
				v2 = _v2;
				v3 = _v3;
				centroid = computeCentroid();

				material_name = _material_name;
			}

			// compute the area of the triangle
			public float computeArea()
			{
				return computeArea(v1, v2, v3);
			}

			public static float computeArea(Vector3 _v1, Vector3 _v2, Vector3 _v3)
			{
				float side_1 = ( _v2 - _v1).magnitude;
				float side_2 = ( _v3 - _v2).magnitude; 
				float side_3 = ( _v1 - _v3).magnitude; 

				float semi_perimeter = ( side_1 + side_2 + side_3 ) / 2f;  
				float area = (float)Math.Sqrt( (double)(semi_perimeter*(semi_perimeter-side_1)*(semi_perimeter-side_2)*(semi_perimeter-side_3)) );

				return area;
			}

			// compute the centroid 
			public Vector3 computeCentroid()
			{
				return  ( v1 + v2 + v3 )/3f;
			}					   
		}

		public class BVH
		{
			public Vector3							min_bounds = new Vector3(0f,0f,0f);
			public Vector3							max_bounds = new Vector3(0f,0f,0f);

			public float							volume = 0f;

			public enum SPLIT_MODE {Split_mode_at_mean_max_variance, Split_mode_volume_minimizer, };

			public BVH								left_child = null;
			public BVH								right_child = null;

			public BVH(List<SimpleTriangle> triangle_list, int depth, int max_depth, float min_volume)
			{
				int n = triangle_list.Count;
				if( n > 0 )
				{
					updateBoundsFromTriangleList(triangle_list);
					updateVolumeFromBounds();

					if( triangle_list.Count > 1 && depth < max_depth )
					{
						List<SimpleTriangle> left_triangle_list = new List<SimpleTriangle>();
						List<SimpleTriangle> right_triangle_list = new List<SimpleTriangle>();

						//-----------
						List<SimpleTriangle> sorted_x = new List<SimpleTriangle>(triangle_list); sorted_x.Sort(delegate(SimpleTriangle p1, SimpleTriangle p2)
							{
								Vector3 centroid_1 = p1.computeCentroid();
								Vector3 centroid_2 = p2.computeCentroid();
								return centroid_1.x.CompareTo(centroid_2.x); 
							});
						List<SimpleTriangle> sorted_y = new List<SimpleTriangle>(triangle_list); sorted_y.Sort(delegate(SimpleTriangle p1, SimpleTriangle p2)
							{
								Vector3 centroid_1 = p1.computeCentroid();
								Vector3 centroid_2 = p2.computeCentroid();
								return centroid_1.y.CompareTo(centroid_2.y); 
							});
						List<SimpleTriangle> sorted_z = new List<SimpleTriangle>(triangle_list); sorted_z.Sort(delegate(SimpleTriangle p1, SimpleTriangle p2)
							{
								Vector3 centroid_1 = p1.computeCentroid();
								Vector3 centroid_2 = p2.computeCentroid();
								return centroid_1.z.CompareTo(centroid_2.z); 
							});

						List<List<SimpleTriangle>> all_sorted = new List<List<SimpleTriangle>> ();
						all_sorted.Add (sorted_x);
						all_sorted.Add (sorted_y);
						all_sorted.Add (sorted_z);

						//-------------
						// given a list of triangles, partition into two partitions
						float min_volume_ = float.PositiveInfinity;
						foreach(List<SimpleTriangle> sorted in all_sorted)
						{
							// for given sort criteria, sequentially split until you find the minimum total volume
							for(int k=0; k<sorted.Count-1;k++)
							{
								Vector3 left_min_bounds, left_max_bounds, right_min_bounds, right_max_bounds;

								// split it at this position
								List<SimpleTriangle> left_tris = sorted.GetRange(0,k+1);
								List<SimpleTriangle> right_tris = sorted.GetRange(k+1,n-k-1);

								computeBoundsFromTriangleList(left_tris, out left_min_bounds, out left_max_bounds);
								computeBoundsFromTriangleList(right_tris, out right_min_bounds, out right_max_bounds);

								// measure the volume
								float left_volume = computeVolumeFromBounds(left_min_bounds, left_max_bounds);
								float right_volume = computeVolumeFromBounds(right_min_bounds, right_max_bounds);

								if(left_volume >= min_volume && right_volume >= min_volume)
								{
									// if less than minimum, update
									float combined_volume = left_volume + right_volume;
									if(combined_volume < min_volume_)
									{
										min_volume_ = combined_volume;
										left_triangle_list = new List<SimpleTriangle>(left_tris);
										right_triangle_list = new List<SimpleTriangle>(right_tris);
									}
								}
							}
						}

						float children_volume = 0f;
						if( left_triangle_list.Count > 0 )
						{
							left_child = new BVH(left_triangle_list, depth+1, max_depth, min_volume);
							if(left_child.volume>= min_volume)
								children_volume += left_child.volume;
							else
								left_child = null;
						}
						else
							left_child = null;

						if( right_triangle_list.Count > 0 )
						{
							right_child = new BVH(right_triangle_list, depth+1, max_depth, min_volume);
							if(right_child.volume>= min_volume)
								children_volume += right_child.volume;
							else
								right_child = null;
						}
						else
							right_child = null;

						// throw away paired volumes that are too large and default to parental volume
						if( volume < children_volume)
						{
							left_child = null;
							right_child = null;
						}
					}
				}
			}

			public void updateVolumeFromBounds()
			{
				volume = computeVolumeFromBounds (min_bounds, max_bounds);
			}

			public static float computeVolumeFromBounds(Vector3 min_bounds, Vector3 max_bounds)
			{
				return Math.Abs(max_bounds.x - min_bounds.x)*Math.Abs(max_bounds.y - min_bounds.y)*Math.Abs(max_bounds.z - min_bounds.z);
			}

			public void updateBoundsFromTriangleList(List<SimpleTriangle> triangle_list)
			{
				computeBoundsFromTriangleList (triangle_list, out min_bounds, out max_bounds);
			}

			public static void computeBoundsFromTriangleList(List<SimpleTriangle> triangle_list, out Vector3 min_bounds, out Vector3 max_bounds)
			{
				min_bounds = new Vector3 (float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				max_bounds = new Vector3 (float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

				foreach (SimpleTriangle tri in triangle_list) 
				{
					min_bounds.x = Math.Min (min_bounds.x, Math.Min (tri.v1.x, Math.Min (tri.v2.x, tri.v3.x)));
					min_bounds.y = Math.Min (min_bounds.y, Math.Min (tri.v1.y, Math.Min (tri.v2.y, tri.v3.y)));
					min_bounds.z = Math.Min (min_bounds.z, Math.Min (tri.v1.z, Math.Min (tri.v2.z, tri.v3.z)));

					max_bounds.x = Math.Max (max_bounds.x, Math.Max (tri.v1.x, Math.Max (tri.v2.x, tri.v3.x)));
					max_bounds.y = Math.Max (max_bounds.y, Math.Max (tri.v1.y, Math.Max (tri.v2.y, tri.v3.y)));
					max_bounds.z = Math.Max (max_bounds.z, Math.Max (tri.v1.z, Math.Max (tri.v2.z, tri.v3.z)));
				}
			}

			private void drawWall(Vector3 center, Vector3 size, Color colorRGB, float refl_percent)
			{
				float alpha = refl_percent/100f;
				Gizmos.color = colorRGB;
				Gizmos.DrawWireCube( center, size);
				Gizmos.color = new Color(colorRGB.r,colorRGB.g,colorRGB.b, alpha*0.75f); //transparency may be an issue on device
				Gizmos.DrawCube( center, size);
			}

			private bool visible_check(int depth, int min_depth, int max_depth, bool leaves_only)
			{
				if( leaves_only )
				{
					return left_child==null && right_child==null;
				}
				else
				{
					return depth >= min_depth && depth <= max_depth;
				}
			}

			// recursive version of draw
			public void displayRecursive(int depth, int min_depth, int max_depth, bool leaves_only, Color HSV_low, Color HSV_high)
			{
				Color HSV_avg = new Color((HSV_low.r+HSV_high.r)/2f,(HSV_low.g+HSV_high.g)/2f,(HSV_low.b+HSV_high.b)/2f);

				bool visible = visible_check (depth, min_depth, max_depth, leaves_only);
				if( visible )
				{
					float wall_thickness = 0.25f;
					float wall_offset = 0.95f;
					float refl_percent = 50f;

					Color colorRGB = Color.HSVToRGB (HSV_avg.r, HSV_avg.g, HSV_avg.b);

					// render six planes
					// left
					drawWall (new Vector3 (min_bounds.x , (min_bounds.y + max_bounds.y) / 2, (min_bounds.z + max_bounds.z) / 2),
						new Vector3 (wall_thickness * wall_offset, Math.Abs (max_bounds.y - min_bounds.y), Math.Abs (max_bounds.z - min_bounds.z)), 
						            colorRGB, refl_percent);
					// right
					drawWall (new Vector3 (max_bounds.x , (min_bounds.y + max_bounds.y) / 2, (min_bounds.z + max_bounds.z) / 2),
						new Vector3 (wall_thickness * wall_offset, Math.Abs (max_bounds.y - min_bounds.y), Math.Abs (max_bounds.z - min_bounds.z)), 
						          colorRGB, refl_percent);
					// back
					drawWall (new Vector3 ((min_bounds.x + max_bounds.x) / 2, (min_bounds.y + max_bounds.y) / 2, min_bounds.z),
						new Vector3 (Math.Abs (max_bounds.x - min_bounds.x), Math.Abs (max_bounds.y - min_bounds.y), wall_thickness * wall_offset), 
						          colorRGB, refl_percent);
					// front
					drawWall (new Vector3 ((min_bounds.x + max_bounds.x) / 2, (min_bounds.y + max_bounds.y) / 2, max_bounds.z),
						new Vector3 (Math.Abs (max_bounds.x - min_bounds.x), Math.Abs (max_bounds.y - min_bounds.y), wall_thickness * wall_offset), 
						          colorRGB, refl_percent);
					// top
					drawWall (new Vector3 ((min_bounds.x + max_bounds.x) / 2, max_bounds.y, (min_bounds.z + max_bounds.z) / 2),
						new Vector3 (Math.Abs (max_bounds.x - min_bounds.x), wall_thickness * wall_offset, Math.Abs (max_bounds.z - min_bounds.z)), 
						          colorRGB, refl_percent);
					// bottom
					drawWall (new Vector3 ((min_bounds.x + max_bounds.x) / 2, min_bounds.y, (min_bounds.z + max_bounds.z) / 2),
						new Vector3 (Math.Abs (max_bounds.x - min_bounds.x), wall_thickness * wall_offset, Math.Abs (max_bounds.z - min_bounds.z)), 
						          colorRGB, refl_percent);
				}

				if( left_child != null )
					left_child.displayRecursive(depth+1, min_depth, max_depth, leaves_only, HSV_low, HSV_avg);

				if( right_child != null )
					right_child.displayRecursive(depth+1, min_depth, max_depth, leaves_only, HSV_avg, HSV_high);
			}

			public int exportBVH2RS3DRooms(int depth, int min_depth, int max_depth, bool leaves_only, 
				Transform transform, int num_rooms,
				Color HSV_low, Color HSV_high, MaterialReflectionsManager materials_reflection_manager, 
				out GameObject theFirstVroomPrefab)
			{
                theFirstVroomPrefab = null;

                bool visible = visible_check (depth, min_depth, max_depth, leaves_only);
				Color HSV_avg = new Color((HSV_low.r+HSV_high.r)/2f,(HSV_low.g+HSV_high.g)/2f,(HSV_low.b+HSV_high.b)/2f);
                if (num_rooms == 0) theFirstVroomPrefab = null;

                Scene activeLevel = SceneManager.GetActiveScene();
                if (visible) {
                    //---------------------------------------------------------------------
                    // grab the array of currently existing VRooms, and make sure we're not going to weld a second atop one unknowingly
                    theVirtualRoomsCurrentlyInScene = GameObject.FindObjectsOfType(typeof(RealSpace3D_VirtualRoom)) as RealSpace3D_VirtualRoom[];

                    GameObject go = Instantiate(Resources.Load("DontTouch/RS3D_VirtualRoom", typeof(GameObject))) as GameObject;
                    go.transform.position = (min_bounds+max_bounds)/2;
                    go.transform.localScale = (max_bounds-min_bounds);
                    if (go.transform.localScale.x < 2 || go.transform.localScale.y < 2 || go.transform.localScale.z < 2) {

#if UNITY_EDITOR
Debug.Log("RS3D: BVH->VROOM attempted creation of a Virtual Room-prefab that is too small, under a scale of 2");
#endif
                        DestroyImmediate(go);
                    } else { 
                        RealSpace3D_VirtualRoom virtRoom = go.GetComponent<RealSpace3D_VirtualRoom>();
                        if (virtRoom == null) {
                            Debug.LogError("RealSpace3D error grabbing virtual room");
                            return 0;
                        }

                        bool duplicateChk = false;
                        foreach (RealSpace3D_VirtualRoom thisRoom in theVirtualRoomsCurrentlyInScene) {
                            if (thisRoom.transform.position == virtRoom.transform.position) {
                                DestroyImmediate(go);
                                duplicateChk = true;
                                break;
                            }
                        }
                        if (!duplicateChk) {
                            // for the first instance visible in the level
                            if (num_rooms == 0)
                                theFirstVroomPrefab = go;

                            //rename and resave the various vroom vars that we've updated anyway
                            go.name = "RS3D_VirtualRoom_" + num_rooms.ToString();

                            virtRoom.rs3d_SetRoomName(go.name);
                            virtRoom.rs3d_SetRoomColorBVH(Color.HSVToRGB(HSV_avg.r, HSV_avg.g, HSV_avg.b));
                            virtRoom.SetAutoGen(true);

                            // -------------------------------
                            Vector3[] vertices = virtRoom.rs3d_GetVirtualRoomVertices();
                            RealSpace3DMiscDrone.RealSpace3D_MiscDrone theMiscDrone = RealSpace3D_MiscDrone.Instance;

                            string wallNameStr = "_Room_" + num_rooms.ToString();
                            string fullNameStr = "";
                            GameObject newWall;
                            fullNameStr = wallNameStr + "_backwall";
                            newWall = theMiscDrone.CreateOccluder(vertices[5], vertices[4], vertices[6], vertices[7], fullNameStr, eWALL_ID.eBACK);
                            newWall.transform.parent = go.transform;
                            fullNameStr = wallNameStr + "_frontwall";
                            newWall = theMiscDrone.CreateOccluder(vertices[0], vertices[1], vertices[3], vertices[2], fullNameStr, eWALL_ID.eFRONT);
                            newWall.transform.parent = go.transform;
                            fullNameStr = wallNameStr + "_leftwall";
                            newWall = theMiscDrone.CreateOccluder(vertices[1], vertices[5], vertices[7], vertices[3], fullNameStr, eWALL_ID.eLEFT);
                            newWall.transform.parent = go.transform;
                            fullNameStr = wallNameStr + "_rightwall";
                            newWall = theMiscDrone.CreateOccluder(vertices[0], vertices[4], vertices[6], vertices[2], fullNameStr, eWALL_ID.eRIGHT);
                            newWall.transform.parent = go.transform;
                            fullNameStr = wallNameStr + "_ceiling";
                            newWall = theMiscDrone.CreateOccluder(vertices[1], vertices[0], vertices[4], vertices[5], fullNameStr, eWALL_ID.eCEILING);
                            newWall.transform.parent = go.transform;
                            fullNameStr = wallNameStr + "_floor";
                            newWall = theMiscDrone.CreateOccluder(vertices[2], vertices[3], vertices[7], vertices[6], fullNameStr, eWALL_ID.eFLOOR);
                            newWall.transform.parent = go.transform;


                            RealSpace3D_Occluder[] theOccluders = go.GetComponentsInChildren<RealSpace3D_Occluder>();
                            string virtId = virtRoom.GetVirtualRoomID();
                            foreach (RealSpace3D_Occluder occ in theOccluders) {
                                occ.SetOccluderColor(virtRoom.GetVirtualRoomColor());
                            }


                            // --------------------------------------------------
                            //we need to pre-determine which of these walls belong to this vroom!!!
                            string[] presetArray;
                            float minSizeMaterialsTest = 6;
                            leftWallBounds = new Bounds(new Vector3(min_bounds.x, (min_bounds.y + max_bounds.y) / 2, (min_bounds.z + max_bounds.z) / 2), new Vector3(minSizeMaterialsTest, Math.Abs(max_bounds.y - min_bounds.y), Math.Abs(max_bounds.z - min_bounds.z)));
                            rightWallBounds = new Bounds(new Vector3(max_bounds.x, (min_bounds.y + max_bounds.y) / 2, (min_bounds.z + max_bounds.z) / 2), new Vector3(minSizeMaterialsTest, Math.Abs(max_bounds.y - min_bounds.y), Math.Abs(max_bounds.z - min_bounds.z)));
                            frontWallBounds = new Bounds(new Vector3((min_bounds.x + max_bounds.x) / 2, (min_bounds.y + max_bounds.y) / 2, max_bounds.z), new Vector3(Math.Abs(max_bounds.x - min_bounds.x), Math.Abs(max_bounds.y - min_bounds.y), minSizeMaterialsTest));
                            backWallBounds = new Bounds(new Vector3((min_bounds.x + max_bounds.x) / 2, (min_bounds.y + max_bounds.y) / 2, min_bounds.z), new Vector3(Math.Abs(max_bounds.x - min_bounds.x), Math.Abs(max_bounds.y - min_bounds.y), minSizeMaterialsTest));
                            ceilingBounds = new Bounds(new Vector3((min_bounds.x + max_bounds.x) / 2, max_bounds.y, (min_bounds.z + max_bounds.z) / 2), new Vector3(Math.Abs(max_bounds.x - min_bounds.x), minSizeMaterialsTest, Math.Abs(max_bounds.z - min_bounds.z)));
                            floorBounds = new Bounds(new Vector3((min_bounds.x + max_bounds.x) / 2, min_bounds.y, (min_bounds.z + max_bounds.z) / 2), new Vector3(Math.Abs(max_bounds.x - min_bounds.x), minSizeMaterialsTest, Math.Abs(max_bounds.z - min_bounds.z)));

                            //temp flags for updating ui
                            bool leftChk = false;
                            bool rightChk = false;
                            bool frontChk = false;
                            bool backChk = false;
                            bool floorChk = false;
                            bool ceilingChk = false;

                            string leftStr = "Custom";
                            string rightStr = "Custom";
                            string frontStr = "Custom";
                            string backStr = "Custom";
                            string floorStr = "Custom";
                            string ceilingStr = "Custom";

                            wallNameStr = "Room_";

                            RealSpace3D_XMLDrone theXMLDrone = RealSpace3D_XMLDrone.Instance;
                            theXMLDrone.GetReflectionMaterialsArray(out presetArray);

                            foreach (Renderer rend in materials_reflection_manager.material_renderer) {
                                if (rend == null || rend.sharedMaterial == null) {
                                    continue;
                                }

                                //only the first matching material per wall is taken
                                if ((leftWallBounds.Contains(rend.transform.position) || leftWallBounds.Contains(rend.transform.localPosition))) {
                                    if (!leftChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        leftStr = rend.sharedMaterial.name;
                                        leftChk = true;
                                    }
                                }
                                if ((rightWallBounds.Contains(rend.transform.position) || rightWallBounds.Contains(rend.transform.localPosition))) {
                                    if (!rightChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        rightStr = rend.sharedMaterial.name;
                                        rightChk = true;
                                    }
                                }
                                if ((frontWallBounds.Contains(rend.transform.position) || frontWallBounds.Contains(rend.transform.localPosition))) {
                                    if (!frontChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        frontStr = rend.sharedMaterial.name;
                                        frontChk = true;

                                    }
                                }
                                if ((backWallBounds.Contains(rend.transform.position) || backWallBounds.Contains(rend.transform.localPosition))) {
                                    if (!backChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        backStr = rend.sharedMaterial.name;
                                        backChk = true;
                                    }
                                }
                                if ((floorBounds.Contains(rend.transform.position) || floorBounds.Contains(rend.transform.localPosition))) {
                                    if (!floorChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        floorStr = rend.sharedMaterial.name;
                                        floorChk = true;
                                    }
                                }
                                if ((ceilingBounds.Contains(rend.transform.position) || ceilingBounds.Contains(rend.transform.localPosition))) {
                                    if (!ceilingChk && Array.IndexOf(presetArray, rend.sharedMaterial.name) > -1) {
                                        ceilingStr = rend.sharedMaterial.name;
                                        ceilingChk = true;
                                    }
                                }
                            }

                            if (activeLevel.name == string.Empty) {
                                Debug.LogWarning("No Scene name exists");
                            }

                            string newPresetName = activeLevel.name + "_"+wallNameStr + num_rooms.ToString();
                            theXMLDrone.AddPreset(newPresetName, leftStr, rightStr, frontStr, backStr, ceilingStr, floorStr, true);
                            newPresetName = theXMLDrone.GetVirtualRoom_Name(theXMLDrone.GetVirtualRoom_NumPresets() - 1);
                            virtRoom.SetRoomPreset(newPresetName);

							// save this preset for when we re-init the occluders
							previousPresets.Add(newPresetName);

							virtRoom.SetupOccluders();

                            num_rooms++;
                        }
                    }
                }
                GameObject theChildsFirstVroom = null;
                if ( left_child != null )
					num_rooms = left_child.exportBVH2RS3DRooms(depth+1, min_depth, max_depth, leaves_only, 
						transform, num_rooms,
						HSV_low, HSV_avg, materials_reflection_manager, out theChildsFirstVroom);
				if (theFirstVroomPrefab == null) theFirstVroomPrefab = theChildsFirstVroom;

				if ( right_child != null )
					num_rooms = right_child.exportBVH2RS3DRooms(depth+1, min_depth, max_depth, leaves_only, 
						transform, num_rooms,
						HSV_avg, HSV_high, materials_reflection_manager, out theChildsFirstVroom);
				if (theFirstVroomPrefab == null) theFirstVroomPrefab = theChildsFirstVroom;

				return num_rooms;
			}
		}

		private void retrieve_tagged_triangles(out List<SimpleTriangle> simple_triangle_list, out Dictionary<string, float> material_dictionary, out List<Renderer> materialRenderer)
		{
			simple_triangle_list = new List<SimpleTriangle> ();
			material_dictionary = new Dictionary<string, float> ();
			materialRenderer = new List<Renderer> ();

			Renderer theRend;
			GameObject[] gameObjects = FindObjectsOfType (typeof(GameObject)) as GameObject[];
			foreach (var gameObj in gameObjects) 
			{
				if (gameObj.layer == LayerMask.NameToLayer ("RS3D_Audio") || gameObj.layer == LayerMask.NameToLayer ("RS3D_Occluders") 
					|| gameObj.layer == LayerMask.NameToLayer ("RS3D_VirtualRoom")) {
					continue;
				}

				if (search_triangles_with_tag == false || gameObj.tag == search_tag_name) 
				{
					if (gameObj.GetComponent<Renderer>())
					{
						theRend = gameObj.GetComponent<Renderer> ();
						materialRenderer.Add(theRend);
					}

					// get the materials and triangles
					List<Material> 	materials 		= GetMaterialsList (gameObj);
					List<Vector3> 	vertex_list 	= GetTriangleVertexList (gameObj);

					// construct simple triangles from the vertex list
					int num_tri = vertex_list.Count / 3;
					for(int i=0;i<num_tri;i++)
					{
						// compute the area and only append the triangle if it sits within the area limits
						float area = SimpleTriangle.computeArea( vertex_list[i*3+0],
							vertex_list[i*3+1],
							vertex_list[i*3+2] );
						if( area >= min_triangle_area && area <= max_triangle_area )
						{
							simple_triangle_list.Add (new SimpleTriangle( vertex_list[i*3+0],
								vertex_list[i*3+1],
								vertex_list[i*3+2], (materials.Count==0 || materials[0]==null)?(""):(materials[0].name)  ) ); 
							foreach(Material material in materials)
							{
								// initialize it to 0.75
								if(material != null && material_dictionary.ContainsKey(material.name) == false)
									material_dictionary.Add(material.name, 0.75f);
							}
						}
					}
				}

			}
		}

		public List<Vector3> GetTriangleVertexList(GameObject game_object)
		{
			List<Vector3> vertex_list = new List<Vector3>();

			MeshFilter mesh = game_object.GetComponent<MeshFilter>();
			if (mesh)
			{
				int num_tri  = mesh.sharedMesh.triangles.Length/3;
				for(int i=0;i<num_tri;i++)
				{
					for(int j=0;j<3;j++)
					{
						Vector3 v = game_object.transform.TransformPoint(mesh.sharedMesh.vertices[mesh.sharedMesh.triangles[i*3+j]]);
						vertex_list.Add(v);
					}
				}
			}
			return vertex_list;
		}

		public List<Material> GetMaterialsList(GameObject game_object)
		{
			List<Material> materials_list;
			if(game_object.GetComponent<Renderer>())
				materials_list = new List<Material>( game_object.GetComponent<Renderer>().sharedMaterials );
			else
				materials_list = new List<Material>();

			return materials_list;		
		}

		public class ClusterRoom
		{
		    // expressed in scene coordinates
			public List<Vector3> min_bounds = new List<Vector3>();
			public List<Vector3> max_bounds = new List<Vector3>();

			public Vector3 min_bd = new Vector3(0f,0f,0f);
			public Vector3 max_bd = new Vector3(0f,0f,0f);

			public List<Vector4> center = new List<Vector4>();

			// make sure you pass in geometry that intersects with the valid geometry
			public ClusterRoom(List<SimpleTriangle> triangle_list, int k, int max_iter)
			{
				int n = triangle_list.Count;

				center = new List<Vector4> ();
				List<Vector4> data_pt = new List<Vector4> ();;

				// init data points into range of max_bd/min_bd
				updateBoundsFromTriangleList ( triangle_list );
				for (int i = 0; i < k; i++)
				{
					// initialize the cluster center
					float randx = min_bd.x +  UnityEngine.Random.Range (0f, 1f) * Math.Abs (max_bd.x - min_bd.x);
					float randy = min_bd.y +  UnityEngine.Random.Range (0f, 1f) * Math.Abs (max_bd.y - min_bd.y);
					float randz = min_bd.z +  UnityEngine.Random.Range (0f, 1f) * Math.Abs (max_bd.z - min_bd.z);
					center.Add (new Vector4 (randx, randy, randz, (float)i));
				}
				// go through the triangle list and collect the positions
				for (int i = 0; i < triangle_list.Count; i++)
				{
					Vector3 com = triangle_list [i].computeCentroid ();
					int cluster_index = getCluster (center, com);
					data_pt.Add (new Vector4 (com.x, com.y, com.z, (float)cluster_index));
				}

				// compute the kmeans
				for (int i = 0; i < max_iter; i++)
				{
					updateCluster (center, data_pt);
					for (int j = 0; j < data_pt.Count; j++)
					{
						float cluster = getCluster (center, data_pt[j]);

						Vector4 dp = data_pt[j];
						dp.w = cluster;
						data_pt[j] = dp;
					}
				}

				// compute the bounds of the clusters
				computeBoundsFromPoints (data_pt, out min_bounds, out max_bounds, k);

			}

			public void updateCluster (List<Vector4> center, List<Vector4> pts)
			{
				for (int i = 0; i < center.Count; i++)
				{
					int k = 0;
					Vector3 sum = new Vector3(0f,0f,0f);
					for (int j = 0; j < pts.Count; j++)
					{
						if (pts [j].w == i)
						{
							k++;
							Vector3 sum_new = sum;
							sum_new.x = sum.x + pts [j].x;
							sum_new.y = sum.y + pts [j].y;
							sum_new.z = sum.z + pts [j].z;
							sum = sum_new;
						}
					}
					Vector4 center_pt = center [i];
					center_pt.x = sum.x / k;
					center_pt.y = sum.y / k;
					center_pt.z = sum.z / k;
					center [i] = center_pt;
				}
			}

			/* gets center closest to point */
			public int getCluster (List<Vector4> center, Vector3 point)
			{
				float min_dst = float.PositiveInfinity;
				int closest_cluster = -1;   
				for (int i = 0; i < center.Count; i++)
				{
					float xdist = Math.Abs (point.x - center [i].x) * Math.Abs (point.x - center [i].x);
					float ydist = Math.Abs (point.y - center [i].y) * Math.Abs (point.y - center [i].y);
					float zdist = Math.Abs (point.z - center [i].z) * Math.Abs (point.z - center [i].z);
					float dist = xdist + ydist + zdist;

					if (dist < min_dst)
					{
						closest_cluster = i;
						min_dst = dist;
					}
				}
				return closest_cluster;
			}

			public void updateBoundsFromTriangleList(List<SimpleTriangle> triangle_list)
			{
				computeBoundsFromTriangleList (triangle_list, out min_bd, out max_bd);
			}

			public static void computeBoundsFromTriangleList(List<SimpleTriangle> triangle_list, out Vector3 min_bd, out Vector3 max_bd)
			{
				min_bd = new Vector3 (float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				max_bd = new Vector3 (float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

				foreach (SimpleTriangle tri in triangle_list) 
				{
					min_bd.x = Math.Min (min_bd.x, Math.Min (tri.v1.x, Math.Min (tri.v2.x, tri.v3.x)));
					min_bd.y = Math.Min (min_bd.y, Math.Min (tri.v1.y, Math.Min (tri.v2.y, tri.v3.y)));
					min_bd.z = Math.Min (min_bd.z, Math.Min (tri.v1.z, Math.Min (tri.v2.z, tri.v3.z)));

					max_bd.x = Math.Max (max_bd.x, Math.Max (tri.v1.x, Math.Max (tri.v2.x, tri.v3.x)));
					max_bd.y = Math.Max (max_bd.y, Math.Max (tri.v1.y, Math.Max (tri.v2.y, tri.v3.y)));
					max_bd.z = Math.Max (max_bd.z, Math.Max (tri.v1.z, Math.Max (tri.v2.z, tri.v3.z)));
				}
			}

			public static void computeBoundsFromPoints(List<Vector4> pts, out List<Vector3> min_bounds, out List<Vector3> max_bounds, int k)
			{
				min_bounds = new List<Vector3>();
				max_bounds = new List<Vector3>();

				for(int i=0;i<k;i++)
				{
					min_bounds.Add( new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity) );
					max_bounds.Add( new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity) );
				} 

				foreach (Vector4 pt in pts) 
				{
					int index = (int)pt.w;

					Vector4 min_bd = min_bounds [index];
					Vector4 max_bd = max_bounds [index];

					min_bd.x = Math.Min (min_bounds [index].x, pt.x);
					min_bd.y = Math.Min (min_bounds [index].y, pt.y);
					min_bd.z = Math.Min (min_bounds [index].z, pt.z);

					max_bd.x = Math.Max (max_bounds [index].x, pt.x);
					max_bd.y = Math.Max (max_bounds [index].y, pt.y);
					max_bd.z = Math.Max (max_bounds [index].z, pt.z);

					min_bounds [index] = min_bd;
					max_bounds [index] = max_bd;
				}				
			}

			private void drawWall(Vector3 center, Vector3 size, Color colorRGB, float refl_percent)
			{
				float alpha = refl_percent/100f;
				Gizmos.color = colorRGB;
				Gizmos.DrawWireCube( center, size);
				Gizmos.color = new Color(colorRGB.r,colorRGB.g,colorRGB.b, alpha*0.75f); //transparency may be an issue on device
				Gizmos.DrawCube( center, size);
			}

			public void displayRoom(Color HSV_low, Color HSV_high)
			{
				Color HSV_avg = new Color((HSV_low.r+HSV_high.r)/2f,(HSV_low.g+HSV_high.g)/2f,(HSV_low.b+HSV_high.b)/2f);

				// display the colors
				float wall_thickness = 0.25f;
				float wall_offset = 0.95f;
				float refl_percent = 50f;

				Color colorRGB = Color.HSVToRGB (HSV_avg.r, HSV_avg.g, HSV_avg.b);

				for(int i=0;i<min_bounds.Count;i++)
				{
					// render six planes
					// left
					drawWall (new Vector3 (min_bounds[i].x , (min_bounds[i].y + max_bounds[i].y) / 2, (min_bounds[i].z + max_bounds[i].z) / 2),
						new Vector3 (wall_thickness * wall_offset, Math.Abs (max_bounds[i].y - min_bounds[i].y), Math.Abs (max_bounds[i].z - min_bounds[i].z)), 
						colorRGB, refl_percent);
					// right
					drawWall (new Vector3 (max_bounds[i].x , (min_bounds[i].y + max_bounds[i].y) / 2, (min_bounds[i].z + max_bounds[i].z) / 2),
						new Vector3 (wall_thickness * wall_offset, Math.Abs (max_bounds[i].y - min_bounds[i].y), Math.Abs (max_bounds[i].z - min_bounds[i].z)), 
						colorRGB, refl_percent);
					// back
					drawWall (new Vector3 ((min_bounds[i].x + max_bounds[i].x) / 2, (min_bounds[i].y + max_bounds[i].y) / 2, min_bounds[i].z),
						new Vector3 (Math.Abs (max_bounds[i].x - min_bounds[i].x), Math.Abs (max_bounds[i].y - min_bounds[i].y), wall_thickness * wall_offset), 
						colorRGB, refl_percent);
					// front
					drawWall (new Vector3 ((min_bounds[i].x + max_bounds[i].x) / 2, (min_bounds[i].y + max_bounds[i].y) / 2, max_bounds[i].z),
						new Vector3 (Math.Abs (max_bounds[i].x - min_bounds[i].x), Math.Abs (max_bounds[i].y - min_bounds[i].y), wall_thickness * wall_offset), 
						colorRGB, refl_percent);
					// top
					drawWall (new Vector3 ((min_bounds[i].x + max_bounds[i].x) / 2, max_bounds[i].y, (min_bounds[i].z + max_bounds[i].z) / 2),
						new Vector3 (Math.Abs (max_bounds[i].x - min_bounds[i].x), wall_thickness * wall_offset, Math.Abs (max_bounds[i].z - min_bounds[i].z)), 
						colorRGB, refl_percent);
					// bottom
					drawWall (new Vector3 ((min_bounds[i].x + max_bounds[i].x) / 2, min_bounds[i].y, (min_bounds[i].z + max_bounds[i].z) / 2),
						new Vector3 (Math.Abs (max_bounds[i].x - min_bounds[i].x), wall_thickness * wall_offset, Math.Abs (max_bounds[i].z - min_bounds[i].z)), 
						colorRGB, refl_percent);
				}
			}
		}

		//---------------------------------------------------------------
		// MaterialReflectionManager is used to prevent all materials of same name from sharing the same value by stocking the reflection value
        [Serializable]
		public class MaterialReflectionsManager : ISerializationCallbackReceiver
		{
			public Dictionary<string, float>  material_coeff_dictionary = new Dictionary<string, float>();

			public List<Renderer> 			 material_renderer  = new List<Renderer>();

			// I can't just serialize a Dictionary<string,float>, so I pass this info with two vectors
			[SerializeField] private			List<string> materials_name_list = new List<string> ();
			[SerializeField] private			List<float> reflection_coefficient_list = new List<float> ();

			public void setMaterialCoefficientDictionary(Dictionary<string, float> in_material_coeff_dictionary)
			{
				Dictionary<string, float> tmpDict = new Dictionary<string, float>(material_coeff_dictionary);
				material_coeff_dictionary.Clear();

				foreach (string key in in_material_coeff_dictionary.Keys) {
					//if key already exists... keep its current value
					if (tmpDict.ContainsKey(key))
						material_coeff_dictionary.Add(key, tmpDict[key]);
					else
						material_coeff_dictionary.Add(key, in_material_coeff_dictionary[key]);
				}

				materials_name_list = new List<string>(material_coeff_dictionary.Keys);
				reflection_coefficient_list = new List<float>(material_coeff_dictionary.Values);
			}

			public void setMaterialRenderer(List<Renderer> in_material_renderer)
			{
				material_renderer = in_material_renderer;
			}

			public void OnBeforeSerialize()
			{
				materials_name_list.Clear();
				reflection_coefficient_list.Clear ();

				foreach (KeyValuePair<string, float> kv in material_coeff_dictionary) 
				{
					materials_name_list.Add (kv.Key);
					reflection_coefficient_list.Add (kv.Value);
				}
			}

			public void OnAfterDeserialize()
			{				
				material_coeff_dictionary = new Dictionary<string, float>();
				for(int i=0;i<Math.Min(materials_name_list.Count, reflection_coefficient_list.Count);i++)
					material_coeff_dictionary.Add( materials_name_list[i], reflection_coefficient_list[i] );
			}
		}
		//------------------------------------------------------
		[SerializeField]
		public MaterialReflectionsManager materials_reflection_manager = new MaterialReflectionsManager();

		public bool 							show_material_coefficients = false;
		public int 								max_iter = 100;


        private static Bounds leftWallBounds;
        private static Bounds rightWallBounds;
        private static Bounds backWallBounds;
        private static Bounds frontWallBounds;
        private static Bounds ceilingBounds;
        private static Bounds floorBounds;

        public void buildCluster() {
            List<SimpleTriangle> 					triangle_list;
            Dictionary<string, float> 				material_dictionary;
            List<Renderer> 							materialRenderer;

            // get tagged triangles in scene
            retrieve_tagged_triangles(out triangle_list, out material_dictionary, out materialRenderer);
            room_Cluster = new ClusterRoom(triangle_list, num_room, max_iter);
        }

        public void buildBVH(float fLevelDetail) {
            CleanupVroomPrefabs();

            List<SimpleTriangle> 					triangle_list;
            Dictionary<string, float> 				material_dictionary;
            List<Renderer> 							materialRenderer;

            // get tagged triangles in scene
            retrieve_tagged_triangles(out triangle_list, out material_dictionary, out materialRenderer);
            room_Cluster = new ClusterRoom(triangle_list, num_room, max_iter);


            min_room_volume = fLevelDetail;

            for (int i = 0; i < num_room; i++) {
                float vol = BVH.computeVolumeFromBounds(room_Cluster.max_bounds[i], room_Cluster.min_bounds[i]);

                if (vol > 0 && min_room_volume > vol) {
                    min_room_volume = vol;
                }
            }
            room_Cluster = null;


            // compute room bounding boxes
            room_BVH = new BVH (triangle_list, 0, max_depth, min_room_volume);

            materials_reflection_manager.setMaterialCoefficientDictionary (material_dictionary);
            materials_reflection_manager.setMaterialRenderer (materialRenderer);

            RealSpace3D_XMLDrone theXMLDrone = RealSpace3D_XMLDrone.Instance;
            bool bSaveTheDamnXML = true;
            foreach (KeyValuePair<string, float> kv in material_dictionary) {
                float reflectionValue = theXMLDrone.FindApproximateReflectionCoefficient(kv.Key);
                theXMLDrone.AddReflectionCoefficient(kv.Key, reflectionValue, bSaveTheDamnXML);
            }
            foreach (Renderer rend in materialRenderer) {
                if (rend.sharedMaterial == null) continue;
                float reflectionValue = theXMLDrone.FindApproximateReflectionCoefficient(rend.sharedMaterial.name);
                theXMLDrone.AddReflectionCoefficient(rend.sharedMaterial.name, reflectionValue, bSaveTheDamnXML);
            }
        }
	
		public int exportBVH2RS3DRooms(int nNumRoomsGenerated, bool bDontIncludeWorld, out GameObject theFirstVroomPrefab) {
			if( room_BVH != null ) {
                previousPresets = new List<string>();

				GameObject tmpGameObject;
                nNumRoomsGenerated = room_BVH.exportBVH2RS3DRooms( 0, min_depth_draw, max_depth_draw, bDontIncludeWorld, transform, nNumRoomsGenerated, new Color(0f,1f,1f), new Color(1f,1f,1f), materials_reflection_manager, out tmpGameObject);

                // save this preset for when we re-init the occluders
                RealSpace3D_XMLDrone theXMLDrone = RealSpace3D_XMLDrone.Instance;
                theXMLDrone.StashPreviousPresets(previousPresets);

                theFirstVroomPrefab = tmpGameObject;
                return nNumRoomsGenerated;
            }
            theFirstVroomPrefab = null;
            return 0;
		}
	}
}
