/*
 * Keeps one shared list of live occluder components, builds occluder quads as GameObjects, and
 * holds static counts of audio listeners and sources. The single instance, created on first
 * Instance access, subscribes to the occluder alive and dead events in its constructor. Each
 * enabled occluder that reports alive is added to the list and registered with the platform
 * switcher by its tag; each one that reports dead is removed and unregistered. CreateOccluder
 * builds a mesh from four corner points and attaches an occluder component carrying the wall id.
 */
using System.Collections.Generic;
using UnityEngine;
using RealSpace3DPlatformSwitcher;
using RealSpace3D;

namespace RealSpace3DMiscDrone
{
    public class RealSpace3D_MiscDrone
    {
        /// <summary>
        /// Taken once at construction; the alive handler uses it without a null check.
        /// </summary>
        private RealSpace3D_PlatformSwitcher _theSwitcher;

        //////////
        private static int nRS3DAudioListener_Count = 0;
        /// <summary>
        /// Plain static counters: the Inc and Dec methods only add or subtract one, with no floor,
        /// so an unmatched decrement makes a count negative.
        /// </summary>
        private static int nRS3DAudioSource_Count = 0;
        //////////

        //////////
        List<RealSpace3D_Occluder> theRS3DOccluders = null;
        //////////

        //////////
        private static RealSpace3D_MiscDrone _instance = null;
        protected RealSpace3D_MiscDrone()
        {
            //////////
            theRS3DOccluders = new List<RealSpace3D_Occluder>();
            // Subscribed once in the constructor; nothing here detaches the handlers, so they stay
            // attached for as long as the instance lives.
            RealSpace3D_Occluder.OnOccluderAlive += OccluderIsAlive;
            RealSpace3D_Occluder.OnOccluderDead += OccluderIsDead;
            //////////

            _theSwitcher = RealSpace3D_PlatformSwitcher.Instance;
        }

        public static RealSpace3D_MiscDrone Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RealSpace3D_MiscDrone();
                }
                return _instance;
            }
        }

        internal GameObject CreateOccluder(Vector3 vOne, 
                                            Vector3 vTwo, 
                                            Vector3 vThree, 
                                            Vector3 vFour, 
                                            string sWallName,
                                            eWALL_ID nWallID)
        {
            GameObject occluderGO = new GameObject("RS3D_Occluder" + sWallName);
            MeshFilter meshFilter = occluderGO.AddComponent<MeshFilter>();
            // The corners must be given in the order that _createOccluder expects, since that
            // order fixes the triangles and which side faces forward.
            meshFilter.mesh = _createOccluder(vOne, vTwo, vThree, vFour);
            MeshRenderer renderer = occluderGO.AddComponent<MeshRenderer>();
            occluderGO.AddComponent<RealSpace3D_Occluder>();
            occluderGO.GetComponent<RealSpace3D_Occluder>()._wallID = nWallID;
            // Each occluder gets its own material; if Resources.Load finds no texture at that path
            // it returns null, and the material is left without a texture.
            renderer.material = new Material(Shader.Find("Sprites/Default"));
            Texture2D texture = new Texture2D(2, 2);
            texture = UnityEngine.Resources.Load<Texture2D>("Textures/Checkerboard");
            renderer.sharedMaterial.mainTexture = texture;
            return occluderGO;
        } // end CreateOccluder

        private Mesh _createOccluder(Vector3 vOne, Vector3 vTwo, Vector3 vThree, Vector3 vFour)
        {
            Mesh mesh = new Mesh();
            mesh.name = "Plane";
            // Vertex order is vOne to vFour around the quad; UVs map vOne to (0,0), vTwo to (0,1),
            // vThree to (1,1) and vFour to (1,0).
            mesh.vertices = new Vector3[] { vOne, vTwo, vThree, vFour };// { topLeftVertex, botLeftVertex, botRightVertex, topRightVertex };
            mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
            // Two triangles, (0,1,2) and (0,2,3), split the quad along the vOne–vThree diagonal;
            // their winding sets the front face and the normals computed next.
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        } // end createOccluder

        internal void GetOccluderPoolList(out List<RealSpace3D_Occluder> theOccluderList)
        {
            // Hands out the live list itself rather than a copy, so the caller sees later adds and
            // removes, and any change the caller makes alters the pool.
            theOccluderList = theRS3DOccluders;
        }

        private void OccluderIsAlive(RealSpace3D_Occluder theOccluder)
        {
            // Disabled occluders are neither listed nor registered; if such an occluder later
            // reports dead, Remove finds nothing, but DestroyOccluder is still called with its
            // tag.
            if (theOccluder.isActiveAndEnabled == false)
                return;
            // There is no duplicate check: an occluder reported alive twice is listed twice, and
            // one dead event removes only one copy.
            theRS3DOccluders.Add(theOccluder);
            _theSwitcher.CreateOccluder(theOccluder.GetTag());
        } // end OccluderIsAlive

        private void OccluderIsDead(RealSpace3D_Occluder theOccluder)
        {
            theRS3DOccluders.Remove(theOccluder);
            // The switcher is called only when it is set; the list removal above happens
            // regardless.
            if ( _theSwitcher != null )
                _theSwitcher.DestroyOccluder(theOccluder.GetTag());
        } // end OccluderIsDead

        //////////
        internal void DecRS3DAudioListenerCounter()
        {
            nRS3DAudioListener_Count--;
        }
        internal void DecRS3DAudioSourceCounter()
        {
            nRS3DAudioSource_Count--;
        }

        internal int GetRS3DAudioListenerCounter()
        {
            return nRS3DAudioListener_Count;
        }
        internal int GetRS3DAudioSourceCounter()
        {
            return nRS3DAudioSource_Count;
        }
        internal void IncRS3DAudioListenerCounter()
        {
            nRS3DAudioListener_Count++;
        }
        internal void IncRS3DAudioSourceCounter()
        {
            nRS3DAudioSource_Count++;
        }
        //////////
    } // end class
} // end namespace
