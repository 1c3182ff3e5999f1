/*
 * Runs the GameObject/RealSpace3D menu items and checks what each one places. It also checks the
 * actions taken when the editor opens, the editor's licence check for a mobile build target, and
 * the dialog shown when the user presets file changed on disk. Menu clears the selection before
 * running an item, so a menu that places nothing returns null instead of an older selection. It
 * also asserts that the menu item exists.
 */
using System.IO;
using System.Linq;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // E1-E5 the GameObject/RealSpace3D menus, E11 the load-time actions, E12 the file-conflict dialog.
    public class EditorMenuTests
    {
        private static GameObject Menu(string sItem)
        {
            Selection.activeObject = null;
            Assert.True(EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sItem));
            return Selection.activeObject as GameObject;
        }

        [Fact]
        public void AudioSourceMenu_PlacesAndSelectsASourceThatWokeInEditMode()
        {
            TestProject.OpenEditor();
            GameObject theSource = Menu("AudioSource");
            Assert.Equal("RS3D_AudioSource", theSource.name);
            Assert.NotNull(theSource.GetComponent<RealSpace3D_AudioSource>());
            // The source is put on the RS3D_Audio layer that opening the editor adds.
            Assert.Equal(LayerMask.NameToLayer("RS3D_Audio"), theSource.layer);
        }

        [Fact]
        public void SpatialParametersMenu_PlacesASourceWithItsUnityAudioSource()
        {
            TestProject.OpenEditor();
            GameObject theSource = Menu("AudioSource_SpatialParameters");
            Assert.Equal("RS3D_AudioSource_SpatialParameters", theSource.name);
            Assert.NotNull(theSource.GetComponent<RealSpace3D_AudioSource_SpatialParameters>());
            Assert.NotNull(theSource.GetComponent<AudioSource>());
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void VirtualRoomMenu_PlacesARoomWithSixColouredWallOccluders()
        {
            TestProject.OpenEditor();
            GameObject theRoom = Menu("Virtual Room");
            RealSpace3D_VirtualRoom theVirtualRoom = theRoom.GetComponent<RealSpace3D_VirtualRoom>();
            RealSpace3D_Occluder[] theWalls = theRoom.GetComponentsInChildren<RealSpace3D_Occluder>();

            // The six children come in a fixed order: back, front, left, right, ceiling, floor.
            Assert.Equal(new[] { "_backwall", "_frontwall", "_leftwall", "_rightwall", "_ceiling", "_floor" }.Select(s => "RS3D_Occluder" + s), theWalls.Select(w => w.name));
            // Each wall takes its room's colour and can be moved.
            Assert.All(theWalls, w => Assert.Equal(theVirtualRoom.GetVirtualRoomColor(), w.nOccluderColor));
            Assert.All(theWalls, w => Assert.True(w.bMoveable));
            Assert.Equal(new[] { eWALL_ID.eBACK, eWALL_ID.eFRONT, eWALL_ID.eLEFT, eWALL_ID.eRIGHT, eWALL_ID.eCEILING, eWALL_ID.eFLOOR }, theWalls.Select(w => w._wallID));
            // The room's collider is a trigger, so it detects presence without blocking anything.
            Assert.True(theRoom.GetComponent<BoxCollider>().isTrigger);
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void OccluderMenu_PlacesAnOccluderOnItsLayer()
        {
            TestProject.OpenEditor();
            // An AudioSource is present while the occluder is placed, so the Step afterwards runs
            // a frame with both in the scene.
            Menu("AudioSource");
            GameObject theOccluder = Menu("Occluder");
            Assert.NotNull(theOccluder.GetComponent<RealSpace3D_Occluder>());
            Assert.NotNull(theOccluder.GetComponent<MeshCollider>());
            Assert.Equal(LayerMask.NameToLayer("RS3D_Occluders"), theOccluder.layer);
            UnityHost.Step();
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void ConvolverMenu_PlacesOneConvolverWithItsHelper()
        {
            TestProject.OpenEditor();
            GameObject theConvolver = Menu("AmbisonicConvolver");
            Assert.Equal("RS3D_Ambisonic_Convolver", theConvolver.name);
            Assert.NotNull(theConvolver.GetComponent<RealSpace3D_ConvolverHelper>());

            // The second placement returns null, and only one helper exists, so the convolver is
            // kept unique in a scene.
            Assert.Null(Menu("AmbisonicConvolver"));
            Assert.Single(Object.FindObjectsOfType<RealSpace3D_ConvolverHelper>());
            Assert.True(TestProject.Logged("Warning: Warning: The RS3D Ambisonic Convolver already resides in the scene."));
        }

        [Fact]
        public void Menu_WithoutItsPrefab_GivesTheCodesError()
        {
            string sProject = TestProject.OpenEditor();
            // Deleting the prefab makes the Occluder menu unable to instantiate it.
            File.Delete(sProject + "/Assets/RealSpace3D/Resources/DontTouch/RS3D_Occluder.prefab");
            Assert.Null(Menu("Occluder"));
            Assert.True(TestProject.Logged("Error: RealSpace3D could not place RS3D_Occluder into the scene view."));
        }

        [Fact]
        public void OpeningTheEditor_AddsLayersStoresTheBuildAndOrdersTheScripts()
        {
            TestProject.Open();
            // The build target is set before the editor opens, because opening stores the build
            // value.
            EditorUserBuildSettings.activeBuildTarget = BuildTarget.StandaloneLinux64;
            EditorHost.Open();
            // Opening twice checks that the load-time actions repeat without adding the layers
            // again.
            EditorHost.Open();

            // The three layers land in user slots 8, 9 and 10.
            Assert.Equal(new[] { 8, 9, 10 }, new[] { "RS3D_Audio", "RS3D_Occluders", "RS3D_VirtualRoom" }.Select(LayerMask.NameToLayer));
            Assert.Equal(-1, RealSpace3D_XMLDrone.Instance.GetPlayerPrefInt("RS3D_ActiveBuild"));
            MonoScript[] theScripts = MonoImporter.GetAllRuntimeMonoScripts();
            int Order(string s) => MonoImporter.GetExecutionOrder(theScripts.Single(m => m.name == s));
            // Execution order runs listener, room, source, spatial source, occluder, 100 apart
            // from -900 to -500.
            Assert.Equal(new[] { -900, -800, -700, -600, -500 }, new[] { "RealSpace3D_AudioListener", "RealSpace3D_VirtualRoom", "RealSpace3D_AudioSource", "RealSpace3D_AudioSource_SpatialParameters", "RealSpace3D_Occluder" }.Select(Order));
        }

        [Fact]
        public void MobileBuildTarget_SkipsTheEditorsLicenceCheck()
        {
            TestProject.Open();
            EditorUserBuildSettings.activeBuildTarget = BuildTarget.Android;
            EditorHost.Open();
            // The target is switched back before the listener exists, so its activation comes from
            // the choice made while opening under Android.
            EditorUserBuildSettings.activeBuildTarget = BuildTarget.StandaloneLinux64;

            RealSpace3D_AudioListener theListener = new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            Assert.True(theListener.GetLicenseActivated());
            Assert.False(TestProject.Logged("Error: License error"));
        }

        // The user presets file in the resource folder changed on disk during the session.
        [Theory]
        [InlineData(0, new[] { "Mine" })]
        [InlineData(1, new[] { "Mine", "Theirs" })]
        [InlineData(2, new[] { "Theirs" })]
        public void FileConflictDialog_OverwriteMergeOrKeep(int nButton, string[] theExpected)
        {
            string sProject = TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            RealSpace3D_XMLDrone.Instance.AddPreset("Mine", "Plaster", "Plaster", "Plaster", "Plaster", "Plaster", "Plaster");
            string sFile = sProject + "/Assets/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-up-ahg9.bytes";
            // The empty user-presets element is replaced by one holding a "Theirs" preset, as
            // another process might do while the session runs.
            File.WriteAllText(sFile, File.ReadAllText(sFile).Replace("<ArrayOfRealSpace3D_VirtualRoomPresets xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />",
                "<ArrayOfRealSpace3D_VirtualRoomPresets><RealSpace3D_VirtualRoomPresets><Type>Theirs</Type><LeftWall>Glass</LeftWall><RightWall>Glass</RightWall><FrontWall>Glass</FrontWall><BackWall>Glass</BackWall><Ceiling>Glass</Ceiling><Floor>Glass</Floor></RealSpace3D_VirtualRoomPresets></ArrayOfRealSpace3D_VirtualRoomPresets>"));

            // The answer is queued before quitting, because the conflict dialog appears during
            // quit. Button 0 keeps this session's presets, 1 merges both, and 2 keeps the file on
            // disk.
            EditorHost.QueueDialogAnswer(nButton);
            UnityHost.Quit();

            Assert.True(TestProject.Logged("Dialog: File Conflict Notice: File hrtf-up-ahg9"));
            // The file is read back from disk after quitting, so the chosen outcome is what was
            // saved.
            Assert.Equal(theExpected, System.Xml.Linq.XDocument.Load(sFile).Descendants("Type").Select(e => e.Value));
        }
    }
}
