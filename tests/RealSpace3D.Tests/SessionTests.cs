/*
 * Drives a Unity project through a test host to check the listener's on-screen messages, its
 * session log file and the warning for combined-ambisonics sources. Each test opens a fresh
 * project and adds the listener to a camera. It then steps the host and asserts on the host's
 * recorded GUI and console lines, on the log file, or on private message flags read by reflection.
 * The message component is fetched from the camera after only the listener was added, so the tests
 * rely on the listener bringing that component with it.
 */
using System.IO;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R9 the on-screen messages, R10 the session log, R11 combined ambisonics.
    public class SessionTests
    {
        [Fact]
        public void LicenceRefusal_IsShownOnScreenForTenSeconds_WithoutTheEvaluationSplash()
        {
            TestProject.Open(false);
            GameObject theCamera = new GameObject("Main Camera");
            theCamera.AddComponent<RealSpace3D_AudioListener>();
            RealSpace3D_GameScreen_Msg theMessage = theCamera.GetComponent<RealSpace3D_GameScreen_Msg>();
            // The flag is private, so it is read by reflection; the casts to bool below need a
            // bool instance field under exactly this name.
            FieldInfo theShown = typeof(RealSpace3D_GameScreen_Msg).GetField("bShowErrorMsg", BindingFlags.Instance | BindingFlags.NonPublic);

            // After 495 steps the refusal must be drawn and flagged, and ten steps later it must
            // be gone, which fixes both when it appears and how long it stays.
            UnityHost.Step(495);
            Assert.True(TestProject.Logged("GUI Label: License error: The product has not been activated."));
            Assert.True((bool)theShown.GetValue(theMessage));
            UnityHost.Step(10);
            Assert.False((bool)theShown.GetValue(theMessage));
            // A failed licence check must create no splash object anywhere in the scene.
            Assert.Null(Object.FindObjectOfType<RealSpace3D_SplashScreen>());

            // The splash as ShowSplash sets it up, where a licence check passes.
            theCamera.AddComponent<RealSpace3D_SplashScreen>().SetDisplayText("VelsaVo RS3D Audio - Free 60 Day Evaluation");
            // One step is enough for the added splash to draw its text as a label.
            UnityHost.Step();
            Assert.True(TestProject.Logged("GUI Label: VelsaVo RS3D Audio - Free 60 Day Evaluation"));
        }

        [Fact]
        public void UpgradeNotice_OnFirstRun_KeepsItsTextUntilOK_AndANewerNotificationItsTenSeconds()
        {
            TestProject.Open(false);
            RealSpace3D_AudioListener theListener = new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            RealSpace3D_GameScreen_Msg theMessage = theListener.GetComponent<RealSpace3D_GameScreen_Msg>();
            FieldInfo theShown = typeof(RealSpace3D_GameScreen_Msg).GetField("bShowErrorMsg", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo theDialog = typeof(RealSpace3D_GameScreen_Msg).GetField("bShowDialog", BindingFlags.Instance | BindingFlags.NonPublic);

            theListener.CheckVersionUpgrade();
            // The check must store the listener assembly's full version string under this key.
            Assert.Equal(typeof(RealSpace3D_AudioListener).Assembly.GetName().Version.ToString(), PlayerPrefs.GetString("RS3D_UpgradeVersionCheck"));
            UnityHost.Step(250);
            // A newer notice arrives while the upgrade notice is up; 300 steps later only the
            // first text may have been drawn, and it must still be flagged as shown.
            theMessage.SpecialNotification("Second notice");
            UnityHost.Step(300);
            Assert.True((bool)theShown.GetValue(theMessage));
            Assert.True(TestProject.Logged("GUI TextField: Notice: If this is an upgrade"));
            Assert.False(TestProject.Logged("GUI TextField: Second notice"));

            // Pressing OK must close the dialog and clear the shown flag within 250 steps.
            UnityHost.AnswerControl("OK", true);
            UnityHost.Step(250);
            Assert.False((bool)theDialog.GetValue(theMessage));
            Assert.False((bool)theShown.GetValue(theMessage));
        }

        [Fact]
        public void SessionLog_WithLogOn_HoldsTheHeaderAndThePlaySessionsCombinedEntries()
        {
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            // The switch is set before play mode starts, so the session written to the file is a
            // logged one.
            PlayerPrefs.SetInt("RS3D_LogOn", 1);
            UnityHost.EnterPlayMode();
            UnityHost.Step(5);
            UnityHost.Quit();

            // The file is read after Quit, so the quit entry is already in it; the banner is the
            // first line and the dated version line the third, with the second left unchecked.
            string[] theLines = File.ReadAllLines(Application.persistentDataPath + "/RealSpace3D/DontTouch/rs.log");
            Assert.Equal("          ***** RealSpace3D Log Session ****", theLines[0]);
            // The stamp must be two-digit day and month, four-digit year, then a dash and a time
            // with seconds, followed by two spaces.
            Assert.Matches(@"^- \d\d/\d\d/\d{4}-\d\d:\d\d:\d\d  RealSpace3D Version: [\d.]+ for Unity$", theLines[2]);
            Assert.Contains(theLines, l => l.EndsWith(" Application is in Unity Play mode."));
            Assert.Contains(theLines, l => l.Contains(" RS3D_AudioListener Awake called... : "));
            Assert.Contains(theLines, l => l.EndsWith(" RS3D_AudioListener: OnApplicationQuit called."));
        }

        [Fact]
        public void CombinedSource_WarnsWithoutAConvolver_TheConvolversHelperSetsItsSourceToOutput()
        {
            // The doubled prefix is part of the exact line the asserts compare against.
            const string sWarning = "Warning: Warning: You have selected RS3D AudioSource(s) to be combined ambisonics.";
            TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/AudioSource");
            // The toggle is answered before the inspector is drawn, so the combine choice is
            // applied by that GUI pass before play.
            UnityHost.AnswerControl("Combine Ambisonics", true);
            EditorHost.InspectorGUI(Editor.CreateEditor(((GameObject)Selection.activeObject).GetComponent<RealSpace3D_AudioSource>()));
            UnityHost.EnterPlayMode();
            UnityHost.Step();
            Assert.True(TestProject.Logged(sWarning));
            UnityHost.Quit();

            // Clearing the host log makes the later absence check see only the second play
            // session.
            UnityHost.theLog.Clear();
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/AmbisonicConvolver");
            RealSpace3D_AudioSource theConvolver = ((GameObject)Selection.activeObject).GetComponent<RealSpace3D_AudioSource>();
            UnityHost.Step();
            // The helper's own source must come out combined with the type flag false, and with it
            // in the scene the warning must not be logged again.
            Assert.True(theConvolver.theSoundOptions[0].bCombineAmbisonics);
            Assert.False(theConvolver.theSoundOptions[0].bCombineAmbisonicsType);
            UnityHost.EnterPlayMode();
            UnityHost.Step();
            Assert.False(TestProject.Logged(sWarning));
        }
    }
}
