/*
 * Adds a listener to the main camera in three situations: play mode in a project opened normally,
 * edit mode, and a project opened with Open(false). In play mode it must raise OnListenerAlive
 * with itself, start the engine with a default room and create a data file under
 * persistentDataPath, and leave the engine stopped on quit without exceptions. In the other two it
 * must report no licence and log the activation error, and with Open(false) the engine must not
 * run.
 */
using System.IO;
using RealSpace3DPlatformSwitcher;
using RealSpace3D_StatusCodes;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R1: the listener's start-up, its licence branches and its teardown.
    public class ListenerTests
    {
        /// <summary>
        /// The exact log text; the GUI label carries the same message without the 'Error: ' prefix.
        /// </summary>
        private const string sActivationExpected = "Error: License error: The product has not been activated.";

        [Fact]
        public void Listener_InPlayMode_StartsTheEngineWithTheDefaultRoom()
        {
            string sProject = TestProject.Open();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();

            UnityHost.EnterPlayMode();
            RealSpace3D_AudioListener theListener = Object.FindObjectOfType<RealSpace3D_AudioListener>();
            bool bAlive = false;
            // Attached after entering play mode but before the first Step, so it catches the event
            // raised during that step and checks that it carries this listener.
            RealSpace3D_AudioListener.OnListenerAlive += l => bAlive = l == theListener;
            UnityHost.Step();

            RealSpace3D_PlatformSwitcher theSwitcher = RealSpace3D_PlatformSwitcher.Instance;
            Assert.True(bAlive);
            Assert.True(theListener.GetLicenseActivated());
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING, theSwitcher.Is3DSoundEngineRunning());
            Assert.True(File.Exists(Application.persistentDataPath + "/RealSpace3D/DontTouch/hrtf-rc-reh9"));

            UnityHost.Quit();
            Assert.DoesNotContain(UnityHost.theLog, l => l.StartsWith("Exception"));
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, theSwitcher.Is3DSoundEngineRunning());
        }

        [Fact]
        public void Listener_DefaultRoomIsSetUpInTheEngine()
        {
            TestProject.Open();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            UnityHost.EnterPlayMode();
            // Destroying the room by its tag can only succeed if the listener created it in the
            // engine.
            Assert.Equal(vsSTATUS.kSUCCESS, RealSpace3D_PlatformSwitcher.Instance.DestroyVirtualRoom("Default_VirtualRoom"));
        }

        [Fact]
        public void Listener_InEditMode_IsRefusedAndAborts()
        {
            TestProject.Open();
            RealSpace3D_AudioListener theListener = new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();

            Assert.False(theListener.GetLicenseActivated());
            Assert.True(TestProject.Logged(sActivationExpected));
            // The abort flag is stored in PlayerPrefs as 1, while the error label only appears
            // after a frame.
            Assert.Equal(1, PlayerPrefs.GetInt("RS3D_Abort"));
            UnityHost.Step();
            Assert.True(TestProject.Logged("GUI Label: License error: The product has not been activated."));
        }

        [Fact]
        public void Listener_InAPlayerWithoutLicence_AbortsWithoutStartingTheEngine()
        {
            TestProject.Open(false);
            RealSpace3D_AudioListener theListener = new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            UnityHost.Step();

            Assert.False(theListener.GetLicenseActivated());
            Assert.True(TestProject.Logged(sActivationExpected));
            Assert.Equal(vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, RealSpace3D_PlatformSwitcher.Instance.Is3DSoundEngineRunning());
        }
    }
}
