/*
 * Drives the RealSpace3D custom inspectors the way an editor user would. A menu item places an
 * object, an Editor is made for its component, and answers queued by label are used on the next
 * OnInspectorGUI pass. The tests check several paths: answers reaching the component's fields,
 * play-mode edits reaching the running AudioSources and the engine, undo restoring the first of
 * two edits, and room presets and reflection materials added in the inspector being kept by the
 * XML drone and written out on quit. Every test starts from a fresh editor scene with a listener
 * on the main camera.
 */
using System.Linq;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // E7 the AudioSource inspector, E9 the VirtualRoom inspector, E10 the Occluder inspector.
    public class InspectorTests
    {
        /// <summary>
        /// Depends on the menu item leaving the new GameObject as the active selection, since the
        /// component is taken from whatever is selected.
        /// </summary>
        private static T Place<T>(string sMenu) where T : Component
        {
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sMenu);
            return ((GameObject)Selection.activeObject).GetComponent<T>();
        }

        // Unity shows the selected object's inspector; each repaint calls OnInspectorGUI.
        private static Editor Inspect(Object theTarget)
        {
            // The cast holds because every caller passes a component: source, spatial parameters,
            // occluder or room.
            Selection.activeObject = ((Component)theTarget).gameObject;
            Editor theInspector = Editor.CreateEditor(theTarget);
            EditorHost.InspectorGUI(theInspector);
            return theInspector;
        }

        /// <summary>
        /// Answers are only registered here and take effect during the InspectorGUI pass that
        /// follows, so several controls can be set in one repaint. A '#n' suffix picks among
        /// repeated or unlabelled controls, as 'Volume#1' does for the second clip's volume below.
        /// </summary>
        private static void Answer(Editor theInspector, params (string sLabel, object theValue)[] theAnswers)
        {
            foreach ((string sLabel, object theValue) in theAnswers) UnityHost.AnswerControl(sLabel, theValue);
            EditorHost.InspectorGUI(theInspector);
        }

        private static void EditScene()
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
        }

        [Fact]
        public void AudioSourceInspector_EditsTheSourceAndInPlayModeTheRunningClip()
        {
            EditScene();
            RealSpace3D_AudioSource theSource = Place<RealSpace3D_AudioSource>("AudioSource");
            Editor theInspector = Inspect(theSource);
            // Setting the count first makes the next pass draw two clip slots; the clips and their
            // per-clip options are answered only after that pass.
            Answer(theInspector, ("Num of Audio Clips:", 2));
            Answer(theInspector, ("#0", AudioClip.Create("One", 44100, 1, 44100, false)), ("#1", AudioClip.Create("Two", 44100, 1, 44100, false)),
                ("Volume#1", 0.4f), ("Loop#1", false), ("Max Distance", 30f), ("Optimize", false));
            // Edit-mode answers land directly on the component's fields, so those are what is
            // checked.
            Assert.Equal(new[] { "One", "Two" }, theSource.rsAudioClips.Select(c => c.name));
            Assert.Equal((0.4f, false, 30f, false), (theSource.theSoundOptions[1].fVolume, theSource.theSoundOptions[1].bLoopSound, theSource.fSoundRange_MaxDist, theSource.bOptimize));

            // Once play mode starts, the source is found again and a new inspector is made,
            // instead of reusing the edit-mode references.
            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            theSource = Object.FindObjectOfType<RealSpace3D_AudioSource>();
            theInspector = Inspect(theSource);
            Answer(theInspector, ("Volume#1", 0.7f), ("Smooth Doppler#1", true), ("Fast Spatialization#1", true), ("Pitch", 2f));
            // In play mode the same labels act on the running Unity AudioSources: 'Volume#1' on
            // clip 1's source, and the single Pitch control on clip 0's source as well.
            Assert.Equal((0.7f, 2f), (theSource.rs3d_GetAudioSource(1).volume, theSource.rs3d_GetAudioSource(0).pitch));
            // Doppler damper and fast spatialization were answered only for index 1, so index 0
            // must stay false.
            Assert.Equal((false, true), (theSource.rs3d_GetDopplerDamper(0), theSource.rs3d_GetDopplerDamper(1)));
            Assert.Equal((false, true), (theSource.rs3d_GetFastSpatialization(0), theSource.rs3d_GetFastSpatialization(1)));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AudioSourceInspectors_WarnOnceOfAClipThatDoesNotMatchItsPlayback()
        {
            EditScene();
            RealSpace3D_AudioSource theSource = Place<RealSpace3D_AudioSource>("AudioSource");
            Editor theInspector = Inspect(theSource);
            (theSource.bShowAudioClips, theSource.rsAudioClips[0]) = (false, AudioClip.Create("Six", 44100, 6, 44100, false));
            (theSource.theSoundOptions[0].bPlay3DSound, theSource.theSoundOptions[0].bPlayAmbisonics) = (false, true);
            // The clip has six channels while the options pick ambisonic rather than 3D playback,
            // which counts as a mismatch; two repaints with it in place must log the warning once,
            // not once per pass.
            Answer(theInspector, ("Mute", true));
            Answer(theInspector, ("Mute", false));
            Assert.Equal(1, UnityHost.theLog.Count(l => l.Contains("The playback type does not match")));

            RealSpace3D_AudioSource_SpatialParameters theSpatial = Place<RealSpace3D_AudioSource_SpatialParameters>("AudioSource_SpatialParameters");
            theInspector = Inspect(theSpatial);
            theSpatial.rsAudioClip = AudioClip.Create("Six", 44100, 6, 44100, false);
            (theSpatial.theSoundOptions[0].bPlay3DSound, theSpatial.theSoundOptions[0].bPlayAmbisonics) = (false, true);
            Answer(theInspector, ("Show Min Range (green):", true));
            Answer(theInspector, ("Show Min Range (green):", false));
            // The spatial-parameters inspector keeps its own once-only warning, so the total rises
            // from one to two.
            Assert.Equal(2, UnityHost.theLog.Count(l => l.Contains("The playback type does not match")));
        }

        // Two edits of one control, then Edit/Undo: the first edit's value comes back.
        private static void EditTwiceThenUndo(Object theTarget, string sLabel, object theFirst, object theSecond)
        {
            Editor theInspector = Inspect(theTarget);
            Answer(theInspector, (sLabel, theFirst));
            Answer(theInspector, (sLabel, theSecond));
            // PerformUndo takes back only the latest recorded change, so the first value survives
            // only if each edit is recorded as its own step.
            Undo.PerformUndo();
        }

        [Fact]
        public void Inspectors_UndoTakesBackTheLastEdit()
        {
            EditScene();
            RealSpace3D_Occluder theOccluder = Place<RealSpace3D_Occluder>("Occluder");
            EditTwiceThenUndo(theOccluder, "Percent Absorbed", 50, 75);
            RealSpace3D_AudioSource_SpatialParameters theSpatial = Place<RealSpace3D_AudioSource_SpatialParameters>("AudioSource_SpatialParameters");
            EditTwiceThenUndo(theSpatial, "Direct Arrival (dB)", -10f, -20f);
            RealSpace3D_AudioSource theSource = Place<RealSpace3D_AudioSource>("AudioSource");
            EditTwiceThenUndo(theSource, "Volume", 0.4f, 0.6f);
            RealSpace3D_VirtualRoom theRoom = Place<RealSpace3D_VirtualRoom>("Virtual Room");
            EditTwiceThenUndo(theRoom, "Virtual Room Color", "Blue", "Cyan");
            // Expected values are the first edits: 50 not 75, -10 not -20, 0.4 not 0.6, and Blue
            // stored as colour index 1; direct arrival is a double, hence -10.0.
            Assert.Equal((50, -10.0, 0.4f, 1), (theOccluder.nTransmissionStrength, theSpatial.theSoundOptions[0].lfDirectArrival, theSource.theSoundOptions[0].fVolume, theRoom.nVirtualRoomColor));
        }

        [Fact]
        public void OccluderInspector_ColoursShowsMovesAndSendsItsStrengthToEverySource()
        {
            EditScene();
            RealSpace3D_Occluder theOccluder = Place<RealSpace3D_Occluder>("Occluder");
            Editor theInspector = Inspect(theOccluder);
            Answer(theInspector, ("Occluder Color", "Blue"), ("Reveal Occluder:", false), ("Moveable", true));
            Assert.Equal((1, false, true), (theOccluder.nOccluderColor, theOccluder.GetComponent<MeshRenderer>().enabled, theOccluder.bMoveable));
            // Choosing Blue must also tint every vertex colour of the shared mesh, checked by a
            // full blue channel.
            Assert.All(theOccluder.GetComponent<MeshFilter>().sharedMesh.colors, c => Assert.Equal(1f, c.b));
            // This strength is set in edit mode before any source exists, so the play-mode check
            // shows it reaching the engine for sources created later.
            Answer(theInspector, ("Percent Absorbed", 75));

            Place<RealSpace3D_AudioSource>("AudioSource").transform.position = new Vector3(0f, 0f, -3f);
            RealSpace3D_AudioSource_SpatialParameters theSpatialSource = Place<RealSpace3D_AudioSource_SpatialParameters>("AudioSource_SpatialParameters");
            Inspect(theSpatialSource);
            theSpatialSource.GetComponent<AudioSource>().clip = AudioClip.Create("Hum", 44100, 1, 44100, false);
            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            theOccluder = Object.FindObjectOfType<RealSpace3D_Occluder>();
            string sSource = Object.FindObjectOfType<RealSpace3D_AudioSource>().GetSoundSourceTag();
            foreach (string sTag in new[] { sSource, Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>().GetSoundSourceTag() })
            {
                // Each source's copy of the occluder must report 4 vertices, start active and
                // carry GetStrength; rounding to five places pins that value at 0.2 for 75 percent
                // absorbed.
                int nVertices = Engine.vsInspectOccluder(sTag, theOccluder.GetTag(), new float[12], out double lfStart, out int nStartActive);
                Assert.Equal((4, 1, 0.2, theOccluder.GetStrength()), (nVertices, nStartActive, System.Math.Round(lfStart, 5), lfStart));
            }
            theInspector = Inspect(theOccluder);
            // A play-mode edit must go straight to the engine, whose strength again equals
            // GetStrength.
            Answer(theInspector, ("Percent Absorbed", 50));
            Engine.vsInspectOccluder(sSource, theOccluder.GetTag(), new float[12], out double lfStrength, out int nActive);
            Assert.Equal((50, theOccluder.GetStrength()), (theOccluder.nTransmissionStrength, lfStrength));
        }

        [Fact]
        public void RoomInspector_ChoosesPresetsColoursAndWallOccluders()
        {
            EditScene();
            RealSpace3D_VirtualRoom theRoom = Place<RealSpace3D_VirtualRoom>("Virtual Room");
            Editor theInspector = Inspect(theRoom);
            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            // Office must copy each wall's reflection coefficient from the drone's wall presets,
            // ordered left, right, front, back, ceiling, floor; the first and sixth entries are
            // checked, and every child occluder must take Blue (index 1).
            Answer(theInspector, ("Virtual Room", "Office"), ("Virtual Room Color", "Blue"), ("Manage Occluders", true));
            theDrone.GetVirtualRoom_WallPresets(out int[] theWalls, theDrone.GetVirtualRoom_Index("Office"));
            Assert.Equal(theDrone.GetVirtualRoom_Index("Office"), theRoom.nRoomType);
            Assert.Equal(theDrone.GetRCCoefficient(theWalls[0]), theRoom.fLeftWall);
            Assert.Equal(theDrone.GetRCCoefficient(theWalls[5]), theRoom.fFloor);
            Assert.All(theRoom.GetComponentsInChildren<RealSpace3D_Occluder>(), w => Assert.Equal(1, w.nOccluderColor));

            // 'Percent Absorbed#1' is the second wall, the right one as checked below; disabling
            // the left occluder deactivates its GameObject, hence the lookup that includes
            // inactive children.
            Answer(theInspector, ("Left Occluder Enabled", false), ("Percent Absorbed#1", 50), ("Advanced", true));
            Assert.False(theRoom.GetComponentsInChildren<RealSpace3D_Occluder>(true).Single(w => w._wallID == eWALL_ID.eLEFT).gameObject.activeSelf);
            Assert.Equal(50, theRoom.GetComponentsInChildren<RealSpace3D_Occluder>().Single(w => w._wallID == eWALL_ID.eRIGHT).nTransmissionStrength);

            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            theRoom = Object.FindObjectOfType<RealSpace3D_VirtualRoom>();
            theInspector = Inspect(theRoom);
            // In play mode a preset change must reach the engine room: its six coefficients equal
            // the component's fields in wall order, and Cathedral's left wall is the Marble
            // coefficient.
            Answer(theInspector, ("Virtual Room", "Cathedral"));
            double[] theEngineWalls = new double[6];
            Engine.vsInspectRoom(theRoom.GetVirtualRoomID(), new double[3], new double[3], theEngineWalls);
            Assert.Equal(new double[] { theRoom.fLeftWall, theRoom.fRightWall, theRoom.fFrontWall, theRoom.fBackWall, theRoom.fCeiling, theRoom.fFloor }, theEngineWalls);
            Assert.Equal((double)theDrone.GetRCCoefficient(theDrone.GetMaterialIndex("Marble")), theEngineWalls[0], 5);
        }

        // Custom: a new preset named in the text field, five walls from the list and a floor of a
        // new material typed in with its coefficient, then Add.
        private static void AddCustomPreset(Editor theInspector, string sName)
        {
            Answer(theInspector, ("Room Reflection Coefficients", true));
            Answer(theInspector, ("Virtual Room", "Custom"));
            Answer(theInspector, ("#0", sName), ("Left Wall", "Glass"), ("Right Wall", "Glass"), ("Front Wall", "Glass"), ("Back Wall", "Glass"), ("Ceiling", "Glass"), ("#11", "Felt"));
            // 0.3 is the coefficient of the newly typed Felt material, which callers check on the
            // drone and in the engine.
            Answer(theInspector, ("#12", 0.3f));
            Answer(theInspector, ("Add", true));
        }

        /// <summary>
        /// Maps a preset's six wall indices to material names through the drone's material array; a
        /// negative index becomes null instead of indexing out of range.
        /// </summary>
        private static string[] Walls(RealSpace3D_XMLDrone theDrone, string sPreset)
        {
            theDrone.GetReflectionMaterialsArray(out string[] theMaterials);
            theDrone.GetVirtualRoom_WallPresets(out int[] theWalls, theDrone.GetVirtualRoom_Index(sPreset));
            return theWalls.Select(n => n < 0 ? null : theMaterials[n]).ToArray();
        }

        [Fact]
        public void RoomInspector_AddsEditsAndDeletesUserPresetsAndMaterials()
        {
            EditScene();
            RealSpace3D_VirtualRoom theRoom = Place<RealSpace3D_VirtualRoom>("Virtual Room");
            Editor theInspector = Inspect(theRoom);
            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;

            // Cancel on a new preset: the default room with its own coefficients.
            Answer(theInspector, ("Room Reflection Coefficients", true));
            Answer(theInspector, ("Virtual Room", "Custom"));
            Answer(theInspector, ("Left Wall", "Glass"));
            Answer(theInspector, ("Cancel", true));
            // Cancel must leave the coefficient the default room uses for its left wall, Brick
            // Wall, not the Glass just picked.
            Assert.Equal(theDrone.GetRCCoefficient(theDrone.GetMaterialIndex("Brick Wall")), theRoom.fLeftWall);

            AddCustomPreset(theInspector, "Studio");
            Assert.Equal(new[] { "Glass", "Glass", "Glass", "Glass", "Glass", "Felt" }, Walls(theDrone, "Studio"));
            Assert.Equal(0.3f, theDrone.GetRCCoefficient(theDrone.GetMaterialIndex("Felt")));
            // One more repaint after Add, after which the new preset is the room's type.
            EditorHost.InspectorGUI(theInspector);
            Assert.Equal(theDrone.GetVirtualRoom_Index("Studio"), theRoom.nRoomType);

            // Edit reopens the current preset; changing the left wall and pressing Add again
            // updates Studio, so its first wall reads Marble.
            Answer(theInspector, ("Edit", true));
            Answer(theInspector, ("Left Wall", "Marble"));
            Answer(theInspector, ("Add", true));
            Assert.Equal("Marble", Walls(theDrone, "Studio")[0]);

            EditorHost.QueueDialogAnswer(1); // closed with Escape: Unity answers the cancel index
            Answer(theInspector, ("Delete", true));
            // Answer 1 cancels the dialog, so Studio stays; answer 0 confirms the delete.
            Assert.NotEqual(-1, theDrone.GetVirtualRoom_Index("Studio"));
            EditorHost.QueueDialogAnswer(0);
            Answer(theInspector, ("Delete", true));
            Assert.Equal(-1, theDrone.GetVirtualRoom_Index("Studio"));
            Assert.Equal(theDrone.GetRCCoefficient(theRoom.nFloor_Selected), theRoom.fFloor); // the preset now shown
            Assert.True(TestProject.Logged("Dialog: Notice: You have choosen to delete the current custom preset."));

            // Deleting Felt while Booth uses it for its floor: the material is gone and Booth's
            // floor falls back to the name Custom.
            AddCustomPreset(theInspector, "Booth");
            EditorHost.QueueDialogAnswer(0);
            Answer(theInspector, ("Delete Reflection Coefficient", "Felt"));
            Assert.Equal(-1, theDrone.GetMaterialIndex("Felt"));
            Assert.Equal("Custom", Walls(theDrone, "Booth")[5]);

            // Quitting writes the user presets to the data file read below, with the deleted
            // material recorded as Custom.
            UnityHost.Quit();
            string sUserPresets = System.IO.File.ReadAllText(Application.dataPath + "/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-up-ahg9.bytes");
            Assert.Contains("<Type>Booth</Type>", sUserPresets);
            Assert.Contains("<Floor>Custom</Floor>", sUserPresets);
        }

        [Fact]
        public void RoomInspector_PresetAddedInTheEditorIsChosenInPlayModeAndKept()
        {
            EditScene();
            // A preset added in edit mode must still exist in play mode; choosing it by name gives
            // the engine room a floor of 0.3, the Felt value typed in.
            AddCustomPreset(Inspect(Place<RealSpace3D_VirtualRoom>("Virtual Room")), "Studio");
            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            RealSpace3D_VirtualRoom theRoom = Object.FindObjectOfType<RealSpace3D_VirtualRoom>();
            theRoom.rs3d_SetRoomPreset("Studio");
            double[] theEngineWalls = new double[6];
            Engine.vsInspectRoom(theRoom.GetVirtualRoomID(), new double[3], new double[3], theEngineWalls);
            Assert.Equal(0.3, theEngineWalls[5], 5);

            UnityHost.Quit(); // stops play mode
            UnityHost.Quit(); // closes the editor
            Assert.Contains("<Type>Studio</Type>", System.IO.File.ReadAllText(Application.dataPath + "/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-up-ahg9.bytes"));
        }

        [Fact]
        public void RoomInspector_AddingATakenNameGetsASuffix()
        {
            EditScene();
            Editor theInspector = Inspect(Place<RealSpace3D_VirtualRoom>("Virtual Room"));
            AddCustomPreset(theInspector, "Studio");
            EditorHost.InspectorGUI(theInspector);
            AddCustomPreset(theInspector, "Studio");
            // User presets follow the built-in ones, so skipping GetNumRS3DPresets entries leaves
            // only the two added, the second Studio stored as Studio_1.
            RealSpace3D_XMLDrone.Instance.GetVirtualRoom_Types(out string[] theTypes);
            Assert.Equal(new[] { "Studio", "Studio_1" }, theTypes.Skip(RealSpace3D_XMLDrone.Instance.GetNumRS3DPresets()));
        }
    }
}
