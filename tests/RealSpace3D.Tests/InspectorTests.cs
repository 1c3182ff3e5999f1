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
        private static T Place<T>(string sMenu) where T : Component
        {
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sMenu);
            return ((GameObject)Selection.activeObject).GetComponent<T>();
        }

        // Unity shows the selected object's inspector; each repaint calls OnInspectorGUI.
        private static Editor Inspect(Object theTarget)
        {
            Selection.activeObject = ((Component)theTarget).gameObject;
            Editor theInspector = Editor.CreateEditor(theTarget);
            EditorHost.InspectorGUI(theInspector);
            return theInspector;
        }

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
            Answer(theInspector, ("Num of Audio Clips:", 2));
            Answer(theInspector, ("#0", AudioClip.Create("One", 44100, 1, 44100, false)), ("#1", AudioClip.Create("Two", 44100, 1, 44100, false)),
                ("Volume#1", 0.4f), ("Loop#1", false), ("Max Distance", 30f), ("Optimize", false));
            Assert.Equal(new[] { "One", "Two" }, theSource.rsAudioClips.Select(c => c.name));
            Assert.Equal((0.4f, false, 30f, false), (theSource.theSoundOptions[1].fVolume, theSource.theSoundOptions[1].bLoopSound, theSource.fSoundRange_MaxDist, theSource.bOptimize));

            UnityHost.EnterPlayMode();
            UnityHost.Step(3);
            theSource = Object.FindObjectOfType<RealSpace3D_AudioSource>();
            theInspector = Inspect(theSource);
            Answer(theInspector, ("Volume#1", 0.7f), ("Smooth Doppler#1", true), ("Fast Spatialization#1", true), ("Pitch", 2f));
            Assert.Equal((0.7f, 2f), (theSource.rs3d_GetAudioSource(1).volume, theSource.rs3d_GetAudioSource(0).pitch));
            Assert.Equal((false, true), (theSource.rs3d_GetDopplerDamper(0), theSource.rs3d_GetDopplerDamper(1)));
            Assert.Equal((false, true), (theSource.rs3d_GetFastSpatialization(0), theSource.rs3d_GetFastSpatialization(1)));
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
        }
    }
}
