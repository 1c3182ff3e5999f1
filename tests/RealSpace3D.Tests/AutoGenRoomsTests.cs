/*
 * Builds small scenes of box-shaped rooms out of single quads, then runs the AutoGen Virtual Rooms
 * menu items or drives RealSpace3D_ApproximateRooms_v2 directly, and checks the virtual rooms that
 * come out. Quad makes one flat mesh with a named material. Room puts six of them together.
 * TwoRoomsScene opens the editor, adds a scene, seeds Random, runs any extra setup and places two
 * rooms 20 units apart. Rooms sorts the results by x so that index 0 is the room at the origin.
 * Walls turns a room's preset back into material names through the XMLDrone singleton, so wall
 * materials can be compared as text.
 */
using System.Linq;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // E6/R7: the AutoGen Virtual Rooms menus build rooms from the scene's meshes.
    public class AutoGenRoomsTests
    {
        private static GameObject Quad(Vector3 thePos, Vector3 a, Vector3 b, string sMaterial)
        {
            GameObject g = new GameObject("Quad");
            g.transform.position = thePos;
            // The corners sit at ±a/2 ±b/2 around the object's position, so a and b are full edge
            // vectors. For example, a=(10,0,0) and b=(0,0,10) give a 10 x 10 square from (-5,0,-5)
            // to (5,0,5), split into two triangles along the 0–2 diagonal.
            g.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { -a / 2 - b / 2, a / 2 - b / 2, a / 2 + b / 2, -a / 2 + b / 2 }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
            // The material's name is what the room generator reads as the surface material, which
            // is why Walls can return these same strings.
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = sMaterial };
            return g;
        }

        // A box-shaped room of six quads, 10 x 4 x 10 times fScale, centred at x on the floor.
        private static void Room(float x, string sWalls, string sFloor, float fScale = 1f)
        {
            // c is the room's centre, lifted half the height off the floor. With fScale 1 and x
            // 20, c is (20,2,0), and each face is pushed half an edge along its own axis.
            Vector3 X = new Vector3(10, 0, 0) * fScale, Y = new Vector3(0, 4, 0) * fScale, Z = new Vector3(0, 0, 10) * fScale, c = new Vector3(x, 0, 0) + Y / 2;
            // Only the floor gets sFloor. The ceiling and the four sides all use sWalls.
            Quad(c - Y / 2, X, Z, sFloor);
            Quad(c + Y / 2, X, Z, sWalls);
            Quad(c - X / 2, Y, Z, sWalls);
            Quad(c + X / 2, Y, Z, sWalls);
            Quad(c - Z / 2, X, Y, sWalls);
            Quad(c + Z / 2, X, Y, sWalls);
        }

        // Two rooms, after any objects made first; seed 1 gives the clustering one cluster of
        // coplanar points.
        private static void TwoRoomsScene(string sWalls = "Plaster", string sFloor = "Marble", System.Action theFirst = null)
        {
            TestProject.OpenEditor();
            UnityHost.AddScene("TwoRooms");
            // The seed is set before any geometry exists, so the later clustering starts from the
            // same random state on every run.
            Random.InitState(1);
            theFirst?.Invoke();
            // The first room spans x -5..5 and the second spans 15..25, leaving a 10-unit gap
            // between them.
            Room(0, "Brick Wall", "Office Carpet");
            Room(20, sWalls, sFloor);
        }

        /// <summary>
        /// FindObjectsOfType gives no useful order, so sorting by position makes index 0 the room
        /// built at x 0.
        /// </summary>
        private static RealSpace3D_VirtualRoom[] Rooms() => Object.FindObjectsOfType<RealSpace3D_VirtualRoom>().OrderBy(r => r.transform.position.x).ToArray();

        private static string[] Walls(RealSpace3D_VirtualRoom theRoom)
        {
            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            theDrone.GetReflectionMaterialsArray(out string[] theMaterials);
            // The room's preset name selects a preset whose wall entries are indices into the
            // reflection materials array.
            theDrone.GetVirtualRoom_WallPresets(out int[] theWalls, theDrone.GetVirtualRoom_Index(theRoom.rs3d_GetPresetName()));
            return theWalls.Select(n => theMaterials[n]).ToArray();
        }

        private const string sMenu = "GameObject/RealSpace3D/AutoGen Virtual Rooms/";

        [Fact]
        public void MidDetail_MakesARoomWithWallsAndPresetPerBoxAndSelectsTheFirst()
        {
            TwoRoomsScene();
            EditorApplication.ExecuteMenuItem(sMenu + "Mid Detail");

            RealSpace3D_VirtualRoom[] theRooms = Rooms();
            // The centres are at height 2, half of the 4-unit room height, and the scale matches
            // the 10 x 4 x 10 box.
            Assert.Equal(new[] { new Vector3(0, 2, 0), new Vector3(20, 2, 0) }, theRooms.Select(r => r.transform.position));
            Assert.All(theRooms, r => Assert.Equal(new Vector3(10, 4, 10), r.transform.localScale));
            Assert.All(theRooms, r => Assert.Equal(6, r.GetComponentsInChildren<RealSpace3D_Occluder>().Length));
            // Preset names are the scene name followed by _Room_ and the room's index.
            Assert.Equal(new[] { "TwoRooms_Room_0", "TwoRooms_Room_1" }, theRooms.Select(r => r.rs3d_GetPresetName()));
            // Five wall entries come before the floor entry, and the ceiling counts as a wall
            // material.
            Assert.Equal(new[] { "Brick Wall", "Brick Wall", "Brick Wall", "Brick Wall", "Brick Wall", "Office Carpet" }, Walls(theRooms[0]));
            Assert.Equal("Marble", Walls(theRooms[1])[5]);
            Assert.Same(theRooms[0].gameObject, Selection.activeObject);
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void RunningAgain_ReplacesUnlockedRoomsAndKeepsLockedOnesWithTheirPresets()
        {
            TwoRoomsScene();
            EditorApplication.ExecuteMenuItem(sMenu + "High Detail");
            RealSpace3D_VirtualRoom[] theFirst = Rooms();
            // The first room is locked between the two runs, so the second run must leave it in
            // place.
            theFirst[0].bLock = true;

            EditorApplication.ExecuteMenuItem(sMenu + "High Detail");
            RealSpace3D_VirtualRoom[] theSecond = Rooms();

            // The locked room is the very same object, and its room name gains a _lock suffix.
            Assert.Same(theFirst[0], theSecond[0]);
            Assert.Equal("RS3D_VirtualRoom_0_lock", theSecond[0].rs3d_GetRoomName());
            // A destroyed Unity object compares equal to null only through Unity's overloaded ==,
            // so Assert.Null would not see it as gone.
            Assert.True(theFirst[1] == null);
            Assert.Equal(new Vector3(20, 2, 0), theSecond[1].transform.position);
            Assert.Equal("Office Carpet", Walls(theSecond[0])[5]);
            Assert.Equal("Marble", Walls(theSecond[1])[5]);
        }

        [Fact]
        public void AnEmptySceneGivesTheWarning_AndDecliningTheDialogMakesNothing()
        {
            TestProject.OpenEditor();
            // With no meshes in the scene, the menu warns and creates nothing.
            EditorApplication.ExecuteMenuItem(sMenu + "Low Detail");
            Assert.Empty(Rooms());
            Assert.True(TestProject.Logged("Warning: RS3D Warning: You must have scene data with mesh(s)"));

            TwoRoomsScene();
            // The queued answer 1 is taken as the decline button of the dialog the menu shows.
            EditorHost.QueueDialogAnswer(1);
            EditorApplication.ExecuteMenuItem(sMenu + "Low Detail");
            Assert.Empty(Rooms());
            // 12 is the six quads of each of the two rooms, so declining added no objects at all.
            Assert.Equal(12, Object.FindObjectsOfType<GameObject>().Length);
            Assert.False(TestProject.Logged("Warning:"));
        }

        // The detail is the minimum room volume, capped by the smallest cluster that has a volume.
        [Fact]
        public void MinimumVolume_IsTheDetailUnlessASmallerClusterHasVolume()
        {
            TestProject.OpenEditor();
            Random.InitState(1);
            // A tenfold room is 100 x 40 x 100. The requested detail of 100 is smaller than any
            // cluster here, so it stays the minimum.
            Room(0, "Plaster", "Marble", 10f);
            RealSpace3D_ApproximateRooms_v2 theRooms = new GameObject().AddComponent<RealSpace3D_ApproximateRooms_v2>();
            theRooms.buildBVH(100f);
            Assert.Equal(100f, theRooms.min_room_volume);

            TwoRoomsScene();
            theRooms = new GameObject().AddComponent<RealSpace3D_ApproximateRooms_v2>();
            // A detail of 10000 is larger than a 10 x 4 x 10 room's volume of 400, so the minimum
            // drops to a cluster's volume no larger than that.
            theRooms.buildBVH(10000f);
            Assert.InRange(theRooms.min_room_volume, 1f, 400f);
        }

        // The depth limit stops the split: at depth 0 the two rooms stay one box.
        [Fact]
        public void MaxDepth_LimitsTheSplit()
        {
            TwoRoomsScene();
            RealSpace3D_ApproximateRooms_v2 theRooms = new GameObject().AddComponent<RealSpace3D_ApproximateRooms_v2>();
            theRooms.max_depth = 0;
            theRooms.buildBVH(1000f);
            // With no split, the single exported box covers both rooms: x -5..25 gives 30, plus
            // height 4 and depth 10.
            Assert.Equal(1, theRooms.exportBVH2RS3DRooms(0, true, out GameObject theFirst));
            Assert.Equal(new Vector3(30, 4, 10), theFirst.transform.localScale);
        }

        // A rug whose renderer has an empty material slot is passed over.
        [Fact]
        public void ARendererWithoutMaterial_IsPassedOver()
        {
            // The rug lies 0.01 above the first room's floor and is made before the rooms. Its
            // single material slot holds null.
            TwoRoomsScene(theFirst: () => Quad(new Vector3(0, 0.01f, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 2), "").GetComponent<MeshRenderer>().sharedMaterials = new Material[1]);
            EditorApplication.ExecuteMenuItem(sMenu + "Mid Detail");
            Assert.Equal(2, Rooms().Length);
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        // Scene materials are registered with a coefficient estimated from their name's words;
        // a name already listed ("Window Glass", estimated as "Glass") is not added again.
        [Fact]
        public void SceneMaterials_AreRegisteredOnceWithAnEstimateFromTheirName()
        {
            TwoRoomsScene("Old Brick_2019_12_31", "Window Glass");
            EditorApplication.ExecuteMenuItem(sMenu + "Mid Detail");

            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            theDrone.GetReflectionMaterialsArray(out string[] theMaterials);
            // The name contains "Brick", and brick gets 0.97.
            Assert.Equal(0.97f, theDrone.GetRCCoefficient(theDrone.GetMaterialIndex("Old Brick_2019_12_31")));
            Assert.Single(theMaterials, "Old Brick_2019_12_31");
            // Only one entry may start with "Window Glass", because the already listed material
            // must not be registered a second time.
            Assert.Single(theMaterials, s => s.StartsWith("Window Glass"));
            // The new material is stored under its full scene name and is used as the second
            // room's first wall.
            Assert.Equal("Old Brick_2019_12_31", Walls(Rooms()[1])[0]);
        }
    }
}
