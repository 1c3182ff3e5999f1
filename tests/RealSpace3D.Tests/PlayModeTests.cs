/*
 * Plays scenes built through the editor menus and checks, through the engine's inspection calls,
 * what sources, virtual rooms and occluders hand to the engine. Most tests start from Play and
 * then move the source with TestProject.MoveTo, waiting frames because a room only takes the
 * source in some frames after it enters. The source's first sound processor is read by reflection
 * to reach the spatializer parameters of its Unity AudioSource. Engine results are compared with
 * the components' own values, such as GetStrength, the wall coefficients and GetVirtualRoomInUse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RealSpace3DPlatformSwitcher;
using RealSpace3D_StatusCodes;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R2 sources, R3 their calls, R5 virtual rooms, R6 occluders, in play mode.
    public class PlayModeTests
    {
        // The editor scene a user makes: listener at the origin, a source with a looping clip at
        // z = -6, a virtual room (10 x 5 x 10) centred at z = 12, an occluder beside the source's
        // path; then Play, after the given changes to the source.
        private static RealSpace3D_AudioSource Play(float fClipSeconds = 2f, System.Action<RealSpace3D_AudioSource> theSetup = null)
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            GameObject theSource = TestProject.Menu("AudioSource");
            theSource.transform.position = new Vector3(0f, 0f, -6f);
            // The clip has 44100 * fClipSeconds samples at 44100 Hz, so it lasts fClipSeconds: 0.2
            // gives 8820 samples.
            theSource.GetComponent<RealSpace3D_AudioSource>().rsAudioClips.Add(AudioClip.Create("Tone", (int)(44100 * fClipSeconds), 1, 44100, false));
            // theSetup runs before play mode, so its changes are made on the edit-mode component
            // just as inspector edits would be.
            theSetup?.Invoke(theSource.GetComponent<RealSpace3D_AudioSource>());
            TestProject.PlayWithRoomAndOccluder();
            // The source is looked up again after play mode starts rather than returning the one
            // configured above.
            return Object.FindObjectOfType<RealSpace3D_AudioSource>();
        }

        /// <summary>
        /// Reads the private rs3dSoundProcessor list by reflection and returns its first entry; a
        /// renamed field makes GetField return null and the call throw.
        /// </summary>
        private static RealSpace3D_SoundProcessor Processor(RealSpace3D_AudioSource theSource) =>
            ((List<RealSpace3D_SoundProcessor>)typeof(RealSpace3D_AudioSource).GetField("rs3dSoundProcessor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(theSource))[0];

        /// <summary>
        /// Reads the value through the out parameter and ignores whether GetSpatializerFloat
        /// reported success.
        /// </summary>
        private static float Spatializer(RealSpace3D_AudioSource theSource, int nIndex)
        {
            Processor(theSource).spAudio.GetSpatializerFloat(nIndex, out float f);
            return f;
        }

        [Fact]
        public void Source_StartsWithTheListener_PlaysAndIsReleasedOnQuit()
        {
            RealSpace3D_AudioSource theSource = Play();
            RealSpace3D_SoundProcessor theProcessor = Processor(theSource);
            string sTag = theSource.GetSoundSourceTag();
            RealSpace3D_PlatformSwitcher theSwitcher = RealSpace3D_PlatformSwitcher.Instance;

            Assert.True(theSource.rs3d_IsPlaying());
            Assert.Equal(vsSTATUS.kSUCCESS, theSwitcher.IsSourceInRange(sTag));
            // While running, the engine holds a non-zero pointer for the source's ID, and the
            // spatializer sees the engine running (1) and that same ID.
            Assert.NotEqual(System.IntPtr.Zero, Engine.vsInspectPointer(theProcessor.GetSoundSourceID()));
            Assert.Equal(1f, Spatializer(theSource, (int)RealSpaceProcessParams.RealSpaceIsRunning));
            Assert.Equal(theProcessor.GetSoundSourceID(), Spatializer(theSource, (int)RealSpaceProcessParams.RealSpaceIndex));

            // A source added and removed before it was set up leaves the engine to the others.
            GameObject theOther = new GameObject("Other");
            theOther.AddComponent<RealSpace3D_AudioSource>();
            Object.DestroyImmediate(theOther);
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING, theSwitcher.Is3DSoundEngineRunning());

            UnityHost.Quit();
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, theSwitcher.Is3DSoundEngineRunning());
            Assert.Equal(System.IntPtr.Zero, Engine.vsInspectPointer(theProcessor.GetSoundSourceID()));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void Source_OutOfTheListenersRange_PausesAndResumes()
        {
            RealSpace3D_AudioSource theSource = Play();
            // z = -22 is outside the listener's range, so the source pauses; back at its start of
            // -6 it plays again.
            TestProject.MoveTo(theSource, -22f, 1);
            Assert.False(theSource.rs3d_IsPlaying());
            TestProject.MoveTo(theSource, -6f, 1);
            Assert.True(theSource.rs3d_IsPlaying());
        }

        [Fact]
        public void Source_WhoseClipEnds_StopsReportingRunning()
        {
            // A 0.2 s clip with looping turned off must have ended by 20 frames, after which
            // playing and running read false and the spatializer's running flag drops to 0.
            RealSpace3D_AudioSource theSource = Play(0.2f);
            theSource.rs3d_LoopSound(false);
            UnityHost.Step(20);
            Assert.False(theSource.rs3d_IsPlaying());
            Assert.False(theSource.rs3d_IsRS3DRunning());
            Assert.Equal(0f, Spatializer(theSource, (int)RealSpaceProcessParams.RealSpaceIsRunning));
        }

        [Fact]
        public void Source_WithFXReverb_PlaysItsMonoClipAtItsRateThenSilence()
        {
            // 2205 samples at 22050 Hz is 0.1 s of a constant 0.5. With FX reverb the processor's
            // clip stays mono at that rate but has 4410 samples, twice as many: sample 2204 is the
            // last original value and 2205 onward is silence.
            AudioClip theClip = AudioClip.Create("Mono", 2205, 1, 22050, false);
            theClip.SetData(Enumerable.Repeat(0.5f, 2205).ToArray(), 0);
            AudioClip theFXClip = Processor(Play(2f, s => { s.rsAudioClips[0] = theClip; s.theSoundOptions[0].bFXReverb = true; })).spAudio.clip;
            float[] theData = new float[4410];
            theFXClip.GetData(theData, 0);
            Assert.Equal((1, 22050, 4410, 0.5f, 0f), (theFXClip.channels, theFXClip.frequency, theFXClip.samples, theData[2204], theData[2205]));
        }

        [Fact]
        public void SourceCalls_ChangeTheClipsAndTheEngine()
        {
            RealSpace3D_AudioSource theSource = Play();
            AudioSource theUnitySource = theSource.rs3d_GetAudioSource("Tone");

            // Calls naming Tone act on that clip's Unity AudioSource; pitch and Doppler level
            // without a name show up on the same source.
            theSource.rs3d_AdjustVolume(0.5f, "Tone");
            theSource.rs3d_AdjustPitch(1.5f);
            theSource.rs3d_AdjustDopplerLevel(2f);
            theSource.rs3d_MuteSound(true, "Tone");
            Assert.Equal((0.5f, 1.5f, 2f, true), (theUnitySource.volume, theUnitySource.pitch, theUnitySource.dopplerLevel, theSource.rs3d_IsMuted()));
            theSource.rs3d_MuteSound(false);

            theSource.rs3d_SetTime(1.25f, "Tone");
            Assert.Equal(1.25f, theSource.rs3d_GetTime(), 2);
            Assert.Equal((1, "Tone", 2f), (theSource.rs3d_GetClipsCount(), theSource.rs3d_GetClipName(), theSource.rs3d_GetClipLength("Tone")));

            theSource.rs3d_PauseSound("Tone");
            Assert.False(theSource.rs3d_IsPlaying());
            theSource.rs3d_ResumeSound();
            Assert.True(theSource.rs3d_IsPlaying("Tone"));
            theSource.rs3d_StopAllSounds();
            Assert.False(theSource.rs3d_IsPlaying());
            theSource.rs3d_PlaySound("Tone");
            Assert.True(theSource.rs3d_IsPlaying());

            // After LoadAudioClips exactly the two given clips remain, with index 1 named Two.
            theSource.rs3d_LoadAudioClip(AudioClip.Create("Other", 44100, 1, 44100, false));
            Assert.Equal("Other", theSource.rs3d_GetClipName());
            AudioClip[] theClips = { AudioClip.Create("One", 44100, 1, 44100, false), AudioClip.Create("Two", 44100, 1, 44100, false) };
            theSource.rs3d_LoadAudioClips(ref theClips);
            Assert.Equal((2, "Two"), (theSource.rs3d_GetClipsCount(), theSource.rs3d_GetClipName(1)));
            // z = 12 is the room's centre, so the source must leave the default room.
            TestProject.MoveTo(theSource, 12f);
            Assert.NotEqual("Default_VirtualRoom", Engine.SourceRoom(theSource.GetSoundSourceTag()));

            // Mixer group, Doppler damper and fast spatialization are set on clip index 1;
            // ambisonics is set by the name Two, which is that same index.
            theSource.rs3d_LoadAudioMixerGroup(new UnityEngine.Audio.AudioMixer("Music").FindMatchingGroups("Music")[0], 1);
            Assert.Equal("Music", theSource.rs3d_GetAudioSource(1).outputAudioMixerGroup.name);
            theSource.rs3d_SetDopplerDamper(true, 1);
            theSource.rs3d_SetFastSpatialization(true, 1);
            Assert.True(theSource.rs3d_GetDopplerDamper(1) && theSource.rs3d_GetFastSpatialization(1));
            theSource.rs3d_SetPlayAmbisonics(true, "Two");
            Assert.True(theSource.rs3d_GetRegularAmbisonics(1));
            theSource.rs3d_SetDirectArrival(0, 0.5);
            theSource.rs3d_SetEarlyReflections(0, 0.25);
            theSource.rs3d_SetLateTail(0, 0.75);
            theSource.rs3d_SetFXReverb(true, 0.5f, 0);
            Assert.True(theSource.rs3d_QuerySoundSourceRT60Value("One") > 0.0);
            // The jukebox starting at clip 0 returns true, and five frames later clip 0 is the one
            // playing.
            Assert.True(theSource.rs3d_PlayJukeBox(0, true, false));
            UnityHost.Step(5);
            Assert.Equal(0, theSource.rs3d_GetPlayingJukeBoxClip());
            // Besides exceptions, no line may start with the doubled 'Error: Error' prefix that
            // the source's own error messages carry, as the next test shows.
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception") || l.StartsWith("Error: Error"));
        }

        [Fact]
        public void SourceCalls_WithABadIndexOrClipName_ReportTheCodesError()
        {
            RealSpace3D_AudioSource theSource = Play();
            // With one clip, index 1 is out of range and NoSuchClip names nothing; each call logs
            // the error once and the clip keeps playing.
            theSource.rs3d_PauseSound(1);
            theSource.rs3d_PauseSound("NoSuchClip");
            Assert.True(theSource.rs3d_IsPlaying());
            Assert.Equal(2, UnityHost.theLog.Count(l => l.StartsWith("Error: Error: invalid index or string on RealSpace3D_AudioSource method: rs3d_PauseSound")));
        }

        [Fact]
        public void Room_SetUpAtStart_TakesTheSourceInAfterTheWaitAndBackOut()
        {
            RealSpace3D_AudioSource theSource = Play();
            RealSpace3D_VirtualRoom theRoom = Object.FindObjectOfType<RealSpace3D_VirtualRoom>();
            string sTag = theSource.GetSoundSourceTag();
            double[] theCentre = new double[3], theSize = new double[3];

            // The room's faces are at z = 7 and 17, so 7.5 is inside, yet the source stays in the
            // default room for the first frames and moves to the room's tag only after 15 more.
            TestProject.MoveTo(theSource, 7.5f, 5);
            Assert.Equal("Default_VirtualRoom", Engine.SourceRoom(sTag));
            UnityHost.Step(15);
            string sRoomTag = theSource.GetVirtualRoomInUse();
            Assert.Equal(sRoomTag, Engine.SourceRoom(sTag));
            // vsInspectRoom returns 1 for a known room and fills centre then size: (0, 0, 12) and
            // (10, 5, 10).
            Assert.Equal(1, Engine.vsInspectRoom(sRoomTag, theCentre, theSize, new double[6]));
            Assert.Equal(new[] { 0.0, 0.0, 12.0, 10.0, 5.0, 10.0 }, theCentre.Concat(theSize));

            // Moving the room to z = 13 and resizing it to 12 x 5 x 10 must reach the engine after
            // a frame; Cathedral must then give a longer RT60 than the value measured before the
            // change.
            theRoom.transform.position = new Vector3(0f, 0f, 13f);
            theRoom.rs3d_SetRoomSize(new Vector3(12f, 5f, 10f));
            UnityHost.Step();
            double lfRT60 = theSource.rs3d_QuerySoundSourceRT60Value();
            theRoom.rs3d_SetRoomPreset("Cathedral");
            Engine.vsInspectRoom(sRoomTag, theCentre, theSize, new double[6]);
            Assert.Equal(new[] { 0.0, 0.0, 13.0, 12.0, 5.0, 10.0 }, theCentre.Concat(theSize));
            Assert.True(theSource.rs3d_QuerySoundSourceRT60Value() > lfRT60);

            // The moved room spans z = 8 to 18, so -6 is outside and the source returns to
            // Default_VirtualRoom.
            TestProject.MoveTo(theSource, -6f);
            Assert.Equal("Default_VirtualRoom", Engine.SourceRoom(sTag));
        }

        [Fact]
        public void Room_ReverbLength_FollowsTheFacesOfANonCubicRoom()
        {
            Play();
            RealSpace3D_VirtualRoom theRoom = Object.FindObjectOfType<RealSpace3D_VirtualRoom>();
            theRoom.rs3d_SetRoomPreset("Default");
            theRoom.rs3d_SetRoomSize(new Vector3(20f, 4f, 10f));

            // Expected reverb time is Sabine's 0.16 V / A scaled by 0.8, each pair of opposite
            // faces adding its area times (2 minus both coefficients). For 20 x 4 x 10, V = 800
            // and the pairs have areas 40 (left/right), 80 (front/back) and 200 (ceiling/floor),
            // so swapping any two dimensions would change the result.
            double x = 20, y = 4, z = 10;
            double lfAbsorption = y * z * (2 - theRoom.fLeftWall - theRoom.fRightWall) + x * y * (2 - theRoom.fFrontWall - theRoom.fBackWall) + x * z * (2 - theRoom.fCeiling - theRoom.fFloor);
            Assert.Equal(0.8 * 0.16 * x * y * z / lfAbsorption, theRoom.fReverbLength, 3);
        }

        [Fact]
        public void Room_PresetIndexPastTheLast_FallsBackToDefault()
        {
            Play();
            RealSpace3D_VirtualRoom theRoom = Object.FindObjectOfType<RealSpace3D_VirtualRoom>();
            // NumPresets is one past the last valid index, so the room falls back to Default and
            // logs a warning.
            theRoom.rs3d_SetRoomPreset(RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance.GetVirtualRoom_NumPresets());
            Assert.Equal("Default", theRoom.rs3d_GetPresetName());
            Assert.True(TestProject.Logged("Warning: Warning - RS3D_VirtualRoom:"));
        }

        [Fact]
        public void Occluders_AreSentPerSource_TheCrossedWallIsOffUntilTheSourceIsIn()
        {
            RealSpace3D_AudioSource theSource = Play();
            string sTag = theSource.GetSoundSourceTag();
            RealSpace3D_Occluder theOccluder = Object.FindObjectsOfType<RealSpace3D_Occluder>().Single(o => o.name == "RS3D_Occluder");
            RealSpace3D_Occluder theCrossedWall = Object.FindObjectsOfType<RealSpace3D_Occluder>().Single(o => o.name == "RS3D_Occluder_backwall");
            float[] theVertices = new float[12];

            Assert.Equal(4, Engine.vsInspectOccluder(sTag, theOccluder.GetTag(), theVertices, out double lfStrength, out int nActive));
            // Over the four (x, y, z) vertices, the occluder reaches x = 3 at its lowest and z =
            // -3 at its highest, beside a source at -6.
            Assert.Equal((3f, -3f), (theVertices.Where((f, i) => i % 3 == 0).Min(), theVertices.Where((f, i) => i % 3 == 2).Max()));
            theOccluder.rs3d_SetOccluderStrength(50);
            Engine.vsInspectOccluder(sTag, theOccluder.GetTag(), theVertices, out lfStrength, out nActive);
            Assert.Equal(theOccluder.GetStrength(), lfStrength);

            // Just after crossing the back wall at z = 7, that wall's occluder reads inactive for
            // this source; once the room has taken the source in, 20 frames later, it reads
            // active.
            TestProject.MoveTo(theSource, 7.5f, 2);
            Engine.vsInspectOccluder(sTag, theCrossedWall.GetTag(), theVertices, out lfStrength, out nActive);
            Assert.Equal(0, nActive);
            UnityHost.Step(20);
            Engine.vsInspectOccluder(sTag, theCrossedWall.GetTag(), theVertices, out lfStrength, out nActive);
            Assert.Equal(1, nActive);

            // Deactivating sends active = 0, and a strength set while inactive is still converted,
            // 75 percent giving 0.2; after destroy and a frame the engine no longer knows the tag
            // and returns -1.
            theOccluder.rs3d_SetOccluderActive(false);
            Engine.vsInspectOccluder(sTag, theOccluder.GetTag(), theVertices, out lfStrength, out nActive);
            Assert.Equal(0, nActive);
            theOccluder.rs3d_SetOccluderStrength(75);
            Assert.Equal(0.2, theOccluder.GetStrength(), 6);
            Object.Destroy(theOccluder.gameObject);
            UnityHost.Step();
            Assert.Equal(-1, Engine.vsInspectOccluder(sTag, theOccluder.GetTag(), theVertices, out lfStrength, out nActive));
        }

        [Fact]
        public void SourceDeletedInTheEditor_NoLongerHearsListenersOrOccluders()
        {
            Assert.True(TestProject.DeletedInTheEditorLeavesNoHandler("AudioSource"));
        }

        [Fact]
        public void Occluder_ReEnabled_WithOnlyAnEnableListener_KeepsItsPlaceAndSize()
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            TestProject.Menu("Occluder").transform.position = new Vector3(5f, 0f, -3f);
            UnityHost.EnterPlayMode();
            UnityHost.Step(5);
            RealSpace3D_Occluder theOccluder = Object.FindObjectOfType<RealSpace3D_Occluder>();
            Vector3 theScale = theOccluder.transform.localScale;
            int nEnabled = 0;
            // Attached only now, so it counts just the re-enable below: disable then enable must
            // raise it once and keep the new position (6, 0, -3) and the original scale.
            RealSpace3D_Occluder.OnOccluderEnable += o => nEnabled++;

            theOccluder.transform.position = new Vector3(6f, 0f, -3f);
            theOccluder.rs3d_SetOccluderActive(false);
            theOccluder.rs3d_SetOccluderActive(true);
            Assert.Equal((1, new Vector3(6f, 0f, -3f), theScale), (nEnabled, theOccluder.transform.position, theOccluder.transform.localScale));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }

        // Rooms along the source's path as (from z, to z, size length); at each stop between their
        // faces the source is in the shortest room around it. First: a small room entered after
        // leaving another. Second: rooms left so that fewer remain than at an earlier exit.
        [Theory]
        [InlineData(new float[] { -7f, 0f, 8f, -4.5f, 6.5f, 12f, 5f, 7f, 9f })]
        [InlineData(new float[] { -10.2f, -1.2f, 18f, -9.6f, 6f, 17f, -7.8f, -4.8f, 16f, -6f, -5.4f, 21f, 1.8f, 7.2f, 20f, 4.8f, 11.4f, 19f })]
        public void Rooms_Overlapping_TheSourceIsInTheShortestAroundIt(float[] theRooms)
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            GameObject theSource = TestProject.Menu("AudioSource");
            theSource.transform.position = new Vector3(0f, 0f, -12f);
            theSource.GetComponent<RealSpace3D_AudioSource>().rsAudioClips.Add(AudioClip.Create("Tone", 44100, 1, 44100, false));
            for (int i = 0; i < theRooms.Length; i += 3)
            {
                // Each room's depth along z comes from its two faces, with equal x and y sides
                // chosen so the diagonal (the localScale magnitude) equals the third number: (-7,
                // 0, 8) gives depth 7 and side sqrt((64 - 49) / 2), about 2.74.
                float fDepth = theRooms[i + 1] - theRooms[i], fSide = System.MathF.Sqrt((theRooms[i + 2] * theRooms[i + 2] - fDepth * fDepth) / 2f);
                GameObject theRoom = TestProject.Menu("Virtual Room");
                theRoom.transform.position = new Vector3(0f, 0f, (theRooms[i] + theRooms[i + 1]) / 2f);
                theRoom.transform.localScale = new Vector3(fSide, fSide, fDepth);
            }
            UnityHost.Step();
            UnityHost.EnterPlayMode();
            UnityHost.Step(5);
            RealSpace3D_AudioSource theRS3DSource = Object.FindObjectOfType<RealSpace3D_AudioSource>();
            RealSpace3D_VirtualRoom[] theRoomList = Object.FindObjectsOfType<RealSpace3D_VirtualRoom>();

            // Stops are the midpoints between neighbouring sorted faces, plus a point 0.5 past the
            // last face, which lies outside every room and so expects the default room.
            float[] theFaces = theRooms.Where((f, i) => i % 3 != 2).OrderBy(f => f).ToArray();
            foreach (float z in theFaces.Zip(theFaces.Skip(1).Append(theFaces.Last() + 1f), (a, b) => (a + b) / 2f))
            {
                theRS3DSource.transform.position = new Vector3(0f, 0f, z);
                // 15 frames per stop, since a room only takes the source in after a wait.
                UnityHost.Step(15);
                // Among rooms whose z span holds the stop, the expected one has the smallest scale
                // magnitude, and none means Default_VirtualRoom; the rooms differ only along z, so
                // the z test alone decides containment.
                RealSpace3D_VirtualRoom theRoom = theRoomList.Where(r => System.Math.Abs(z - r.transform.position.z) < r.transform.localScale.z / 2f).OrderBy(r => r.transform.localScale.magnitude).FirstOrDefault();
                Assert.Equal(theRoom?.GetVirtualRoomID() ?? "Default_VirtualRoom", theRS3DSource.GetVirtualRoomInUse());
            }
        }
    }
}
