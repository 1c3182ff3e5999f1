/*
 * Exercises the spatial-parameters audio source end to end in an editor project. Most tests build
 * the standard scene through Play, enter play mode and then check three things: the source's own
 * getters, the spatializer and ambisonic-decoder parameters of its Unity AudioSource, and
 * engine-side state read through native inspection calls. Play finds the live source by search
 * after play starts instead of keeping the edit-mode reference. Answer sets inspector controls
 * between two GUI passes, so the same path serves edit-mode settings and play-mode changes.
 * Movement, room lookups and the host log come from the shared test helpers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RealSpace3DPlatformSwitcher;
using RealSpace3D_StatusCodes;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R4 the spatial-parameters source, E8 its inspector.
    public class SpatialSourceTests
    {
        /// <summary>
        /// In these tests vsInspectSource returns 0 for a 3D source, 1 in ambisonic mode and 2 in
        /// combined mode; it also fills two reset flags and three reset gains. The occluder call
        /// returns 1 and writes an x, y, z centre.
        /// </summary>
        [DllImport("__Internal")] private static extern int vsInspectOccluderCentre(string sTag, string sOccluderTag, double[] theCentre);
        [DllImport("__Internal")] private static extern int vsInspectSource(string sTag, out float fVolume, int[] theResetFlags, double[] theResetGains);

        // The editor scene a user makes: listener at the origin, the source placed by its menu
        // (its inspector shown on selection, answered as given) at z = -6 with a looping clip on
        // its AudioSource (none for 0 s), a virtual room (10 x 5 x 10) centred at z = 12, an
        // occluder; then Play.
        private static RealSpace3D_AudioSource_SpatialParameters Play(float fClipSeconds = 2f, params (string sLabel, object theValue)[] theAnswers)
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            GameObject theSource = TestProject.Menu("AudioSource_SpatialParameters");
            Answer(Editor.CreateEditor(theSource.GetComponent<RealSpace3D_AudioSource_SpatialParameters>()), theAnswers);
            theSource.transform.position = new Vector3(0f, 0f, -6f);
            // Length is in seconds at 44100 Hz mono, so the default 2 s gives 88200 samples; zero
            // or less leaves the AudioSource without a clip, which the microphone test relies on.
            theSource.GetComponent<AudioSource>().clip = fClipSeconds > 0f ? AudioClip.Create("Tone", (int)(44100 * fClipSeconds), 1, 44100, false) : null;
            theSource.GetComponent<AudioSource>().loop = true;
            TestProject.PlayWithRoomAndOccluder();
            // The component is looked up again after play rather than taken from the menu object.
            return Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>();
        }

        // A repaint of the selected object's inspector, then one with the user's answers.
        private static Editor Answer(Editor theInspector, params (string sLabel, object theValue)[] theAnswers)
        {
            // The target is selected and drawn once so the inspector is in its usual state; only
            // the second draw sees the answers and applies them.
            Selection.activeObject = ((Component)theInspector.target).gameObject;
            EditorHost.InspectorGUI(theInspector);
            foreach ((string sLabel, object theValue) in theAnswers) UnityHost.AnswerControl(sLabel, theValue);
            EditorHost.InspectorGUI(theInspector);
            return theInspector;
        }

        private static float Spatializer(Component theSource, int nIndex)
        {
            // The bool result of the call is ignored; whatever the out value holds is returned.
            theSource.GetComponent<AudioSource>().GetSpatializerFloat(nIndex, out float f);
            return f;
        }

        private static float Decoder(Component theSource, int nIndex)
        {
            theSource.GetComponent<AudioSource>().GetAmbisonicDecoderFloat(nIndex, out float f);
            return f;
        }

        /// <summary>
        /// Missing arrays are replaced by the sizes the native call fills, two flags and three
        /// gains, so only callers that read them pass their own.
        /// </summary>
        private static int EngineSource(RealSpace3D_AudioSource_SpatialParameters theSource, out float fVolume, int[] theResetFlags = null, double[] theResetGains = null) =>
            vsInspectSource(theSource.GetSoundSourceTag(), out fVolume, theResetFlags ?? new int[2], theResetGains ?? new double[3]);

        [Fact]
        public void Source_StartsWithTheListener_In3D_PausesOutOfRange_IsReleasedOnQuit()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            RealSpace3D_SoundProcessor_New theProcessor = theSource.GetComponent<RealSpace3D_SoundProcessor_New>();
            RealSpace3D_PlatformSwitcher theSwitcher = RealSpace3D_PlatformSwitcher.Instance;

            Assert.True(theSource.rs3d_IsPlaying() && theSource.isRS3DReady());
            // The engine reports volume at ten times the Unity value: the AudioSource's default 1
            // shows as 10, and the 0.5 one-shot later shows as 5.
            Assert.Equal(0, EngineSource(theSource, out float fVolume));
            Assert.Equal(10f, fVolume);
            Assert.NotEqual(System.IntPtr.Zero, Engine.vsInspectPointer(theProcessor.GetSoundSourceID()));
            // Spatializer slot 0 must carry the processor's sound-source ID as a float, and slots
            // 1 and 2 must both be 1.
            Assert.Equal(new[] { theProcessor.GetSoundSourceID(), 1f, 1f }, new[] { 0, 1, 2 }.Select(i => Spatializer(theSource, i)));

            // At z = -22 the source is 22 units from the listener and must pause; back at -6 it
            // must play again.
            TestProject.MoveTo(theSource, -22f, 1);
            Assert.False(theSource.rs3d_IsPlaying());
            TestProject.MoveTo(theSource, -6f, 1);
            Assert.True(theSource.rs3d_IsPlaying());

            UnityHost.Quit();
            // After Quit the engine must be down and the processor's engine pointer zero, with no
            // exception logged during teardown.
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, theSwitcher.Is3DSoundEngineRunning());
            Assert.Equal(System.IntPtr.Zero, Engine.vsInspectPointer(theProcessor.GetSoundSourceID()));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void Source_InAmbisonicOrCombinedMode_IsRegisteredAndDrivenForThatMode()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play(2f, ("Play Ambisonics", true));
            Assert.Equal(1, EngineSource(theSource, out _));
            // Ambisonic mode sets decoder slots 1 and 5 and leaves spatializer slot 1 at 0, and it
            // must add no Rigidbody; combined mode sets spatializer slots 1 and 8 instead and
            // zeroes slot 2.
            Assert.Equal((1f, 1f, 0f), (Decoder(theSource, 1), Decoder(theSource, 5), Spatializer(theSource, 1)));
            Assert.Null(theSource.GetComponent<Rigidbody>());

            theSource = Play(2f, ("Combine Ambisonics", true));
            Assert.Equal(2, EngineSource(theSource, out _));
            Assert.Equal((1f, 1f, 0f), (Spatializer(theSource, 1), Spatializer(theSource, 8), Spatializer(theSource, 2)));
        }

        [Fact]
        public void UnityStyleCalls_PlayPauseAndStop_AVolumeScaleStaysInUnityUnits()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            // Pause must clear both the playing and the ready state and UnPause restore both;
            // after Stop, a start scheduled 0.1 s ahead on the DSP clock must be playing within
            // ten steps.
            theSource.Pause();
            Assert.False(theSource.rs3d_IsPlaying() || theSource.isRS3DReady());
            theSource.UnPause();
            Assert.True(theSource.rs3d_IsPlaying() && theSource.isRS3DReady());
            theSource.Stop();
            theSource.PlayScheduled(AudioSettings.dspTime + 0.1);
            UnityHost.Step(10);
            Assert.True(theSource.rs3d_IsPlaying() && theSource.isRS3DReady());

            theSource.PlayOneShot(AudioClip.Create("Shot", 44100, 1, 44100, false), 0.5f);
            UnityHost.Step(2);
            EngineSource(theSource, out float fEngineVolume);
            Assert.Equal(("Shot", true), (theSource.rs3d_GetClipName(), theSource.rs3d_IsPlaying()));
            // The one-shot at 0.5 becomes the reported clip, and 0.5 must show on both the source
            // and its AudioSource; the engine shows it as 5 under the tenfold scale.
            Assert.Equal((0.5f, 0.5f, 5f), (theSource.rs3d_GetVolume(), theSource.rs3d_GetAudioSource().volume, fEngineVolume));
        }

        [Fact]
        public void SourceStoppedOrSwitchedTo2D_TheSpatializerStopsRunning()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play(0.2f);
            // With looping off, the 0.2 s clip ends within 20 steps, and then spatializer slot 2
            // must drop to 0.
            theSource.rs3d_LoopSound(false);
            UnityHost.Step(20);
            Assert.False(theSource.rs3d_IsPlaying() || theSource.isRS3DReady());
            Assert.Equal(0f, Spatializer(theSource, 2));

            theSource.Play();
            // Switching to 2D must also turn off the AudioSource's spatialize flag and zero slot 2
            // within two steps.
            theSource.rs3d_SetPlay3DSound(false);
            UnityHost.Step(2);
            Assert.False(theSource.rs3d_GetPlay3DSound());
            Assert.Equal((false, 0f), (theSource.rs3d_GetAudioSource().spatialize, Spatializer(theSource, 2)));
        }

        [Fact]
        public void LoadAudioClips_PlaysTheLoadedClipAndCrossesRooms_IndexesPastTheNodeCountAreRefused()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            AudioClip[] theClips = { AudioClip.Create("One", 44100, 1, 44100, false) };
            // The array is passed by ref; its clip must become both the reported name and the
            // AudioSource's clip.
            theSource.rs3d_LoadAudioClips(ref theClips);
            theSource.rs3d_PlaySound();
            Assert.Equal(("One", "One", true), (theSource.rs3d_GetClipName(), theSource.rs3d_GetAudioSource().clip.name, theSource.rs3d_IsPlaying()));
            // The room is 10 deep centred at z = 12, so it spans z 7 to 17: 7.5 is inside and -6
            // is outside, and afterwards the engine must report the default room.
            TestProject.MoveTo(theSource, 7.5f);
            TestProject.MoveTo(theSource, -6f);
            Assert.Equal("Default_VirtualRoom", Engine.SourceRoom(theSource.GetSoundSourceTag()));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));

            // Index 1 lies past the single node, so the pause is refused with a logged error and
            // the source keeps playing.
            theSource.rs3d_PauseSound(1);
            Assert.True(theSource.rs3d_IsPlaying());
            Assert.True(TestProject.Logged("Error: Error: invalid index or string on RealSpace3D_AudioSource method: rs3d_PauseSound"));
        }

        [Fact]
        public void Room_TakesTheSourceInAndOut_TheCrossedWallIsCentredOnTheRoomEntered()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            string sTag = theSource.GetSoundSourceTag();
            RealSpace3D_Occluder theCrossedWall = Object.FindObjectsOfType<RealSpace3D_Occluder>().Single(o => o.name == "RS3D_Occluder_backwall");
            double[] theCentre = new double[3];

            TestProject.MoveTo(theSource, 7.5f, 2);
            // Crossing the back wall must report that occluder centred on the entered room at (0,
            // 0, 12); after 20 steps the engine's room must match the source's room in use and not
            // the default.
            Assert.Equal(1, vsInspectOccluderCentre(sTag, theCrossedWall.GetTag(), theCentre));
            Assert.Equal(new[] { 0.0, 0.0, 12.0 }, theCentre);
            UnityHost.Step(20);
            Assert.Equal(theSource.GetVirtualRoomInUse(), Engine.SourceRoom(sTag));
            Assert.NotEqual("Default_VirtualRoom", Engine.SourceRoom(sTag));

            TestProject.MoveTo(theSource, -6f);
            Assert.Equal("Default_VirtualRoom", Engine.SourceRoom(sTag));
        }

        [Fact]
        public void NestedRooms_TheSmallestRoomEntered_AlsoAfterEarlierNestedRooms()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            RealSpace3D_VirtualRoom Room(float fZ, float fSize)
            {
                GameObject theRoom = TestProject.Menu("Virtual Room");
                theRoom.transform.position = new Vector3(0f, 0f, fZ);
                theRoom.transform.localScale = new Vector3(fSize, 5f, fSize);
                return theRoom.GetComponent<RealSpace3D_VirtualRoom>();
            }
            // There is a 2-wide room at z = 12 inside the 10-wide scene room, and at z = -30 a
            // 4-wide room made before a 10-wide one; the smaller must win both times, whatever the
            // order of creation.
            RealSpace3D_VirtualRoom theInner = Room(12f, 2f), theOther = Room(-30f, 4f);
            Room(-30f, 10f);
            UnityHost.Step(5);

            TestProject.MoveTo(theSource, 12f);
            Assert.Equal(theInner.GetVirtualRoomID(), Engine.SourceRoom(theSource.GetSoundSourceTag()));
            TestProject.MoveTo(theSource, -30f);
            Assert.Equal(theOther.GetVirtualRoomID(), Engine.SourceRoom(theSource.GetSoundSourceTag()));
        }

        [Fact]
        public void Microphone_FeedsTheSource_WithOrWithoutAClip()
        {
            foreach (float fClipSeconds in new[] { 2f, 0f })
            {
                // The test runs once with a 2 s clip and once with none; either way the microphone
                // clip must take over and the source must play with a listener present.
                RealSpace3D_AudioSource_SpatialParameters theSource = Play(fClipSeconds, ("Use Microphone", true));
                Assert.Equal(("Microphone", true, true), (theSource.rsAudioClip.name, theSource.rs3d_IsPlaying(), theSource.GetAudioListenerPresent()));
                Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
            }
        }

        [Fact]
        public void SourcesAreCountedOnce_TheEngineStaysUpWhileOneIsLeft_AndIsCleanedUpAfterTheLast()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            // A source destroyed before any setup must not change the count, so the engine stays
            // up for the remaining one.
            Object.DestroyImmediate(new GameObject("Never set up").AddComponent<RealSpace3D_AudioSource_SpatialParameters>().gameObject);
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING, RealSpace3D_PlatformSwitcher.Instance.Is3DSoundEngineRunning());

            // A source without a clip is set up but not started, so the listener's enable sets it
            // up again.
            GameObject theEmpty = new GameObject("No clip yet");
            theEmpty.AddComponent<RealSpace3D_AudioSource_SpatialParameters>();
            UnityHost.Step(2);
            GameObject theCamera = Object.FindObjectOfType<RealSpace3D_AudioListener>().gameObject;
            // Toggling the camera runs the listener's disable and enable, which must set up the
            // clip-less source again without counting it twice; once both sources are destroyed
            // the engine must stop.
            theCamera.SetActive(false);
            theCamera.SetActive(true);
            Object.DestroyImmediate(theEmpty);
            Object.DestroyImmediate(theSource.gameObject);
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, RealSpace3D_PlatformSwitcher.Instance.Is3DSoundEngineRunning());
        }

        [Fact]
        public void SourceDeletedInTheEditor_NoLongerHearsListenersOrOccluders()
        {
            Assert.True(TestProject.DeletedInTheEditorLeavesNoHandler("AudioSource_SpatialParameters"));
        }

        [Fact]
        public void FXReverb_TheLongerClipKeepsTheClipsChannelsAndRate_AndEndsInSilence()
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            GameObject theObject = TestProject.Menu("AudioSource_SpatialParameters");
            // The clip has four mono samples at 22050 Hz; with reverb at 1 the result must have
            // eight samples on the same channels and rate, the original four followed by four
            // zeros.
            AudioClip theClip = AudioClip.Create("Tone", 4, 1, 22050, false);
            theClip.SetData(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, 0);
            theObject.GetComponent<AudioSource>().clip = theClip;
            Answer(Editor.CreateEditor(theObject.GetComponent<RealSpace3D_AudioSource_SpatialParameters>()));
            UnityHost.EnterPlayMode();
            Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>().rs3d_SetFXReverb(true, 1f);   // as a script's Awake does
            UnityHost.Step();
            AudioClip theFX = Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>().rs3d_GetAudioSource().clip;
            float[] theData = new float[8];
            theFX.GetData(theData, 0);
            Assert.Equal((1, 22050, 8), (theFX.channels, theFX.frequency, theFX.samples));
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0f, 0f, 0f, 0f }, theData);
        }

        private static IEnumerator WaitFor(MonoBehaviour theOwner, string sRoutine, List<string> theDone)
        {
            // The private coroutine is found by name and run nested, so the name is added only
            // after it has finished; an unknown name makes GetMethod return null, and the Invoke
            // then throws.
            yield return theOwner.StartCoroutine((IEnumerator)theOwner.GetType().GetMethod(sRoutine, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(theOwner, null));
            theDone.Add(sRoutine);
        }

        [Fact]
        public void ResetCompleteQuery_EndsWhenTheEngineAnswersComplete()
        {
            RealSpace3D_AudioSource_SpatialParameters theSource = Play();
            List<string> theDone = new List<string>();
            theSource.StartCoroutine(WaitFor(theSource, "QuerySoundSourceResetComplete", theDone));
            // The query must finish within three steps of being started.
            UnityHost.Step(3);
            Assert.Single(theDone);
        }

        [Fact]
        public void Inspector_KeepsFastSpatialisationPerPlatform_PlayModeChangesReachTheEngine()
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            RealSpace3D_AudioSource_SpatialParameters theSource = TestProject.Menu("AudioSource_SpatialParameters").GetComponent<RealSpace3D_AudioSource_SpatialParameters>();
            // Answers given while Android is the target must go to Android's fast-spatialisation
            // state only; after switching to desktop Linux, the desktop state and the current
            // getter stay false while iOS keeps true.
            EditorUserBuildSettings.activeBuildTarget = BuildTarget.Android;
            Editor theInspector = Answer(Editor.CreateEditor(theSource), ("Fast Spatialization", false), ("Smooth Doppler", true), ("Optimize", false));
            EditorUserBuildSettings.activeBuildTarget = BuildTarget.StandaloneLinux64;
            EditorHost.InspectorGUI(theInspector);
            Assert.Equal((false, false, true, false), (theSource.bFastSpatState_Android, theSource.bFastSpatState_Desktop, theSource.bFastSpatState_iOS, theSource.rs3d_GetFastSpatialization()));
            // Smooth Doppler must land on the first sound option's damper, and the node count
            // stays 1.
            Assert.Equal((1, true, false), (theSource.nNodeCount, theSource.theSoundOptions[0].bDopplerDamper, theSource.bOptimize));

            theSource.GetComponent<AudioSource>().clip = AudioClip.Create("Tone", 44100, 1, 44100, false);
            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            theSource = Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>();
            // Play-mode answers must reach the engine: both reset flags become 1, the first and
            // last gains -6 and 3 with the middle one 0, and the desktop fast-spatialisation state
            // becomes true.
            Answer(Editor.CreateEditor(theSource), ("Fast Spatialization", true), ("Direct Arrival (dB)", -6f), ("Late Tail (dB)", 3f));
            int[] theFlags = new int[2];
            double[] theGains = new double[3];
            EngineSource(theSource, out _, theFlags, theGains);
            Assert.Equal(new[] { 1.0, 1.0, -6.0, 0.0, 3.0 }, theFlags.Select(n => (double)n).Concat(theGains));
            Assert.True(theSource.bFastSpatState_Desktop);
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }
    }
}
