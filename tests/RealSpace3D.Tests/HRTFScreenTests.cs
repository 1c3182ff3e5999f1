/*
 * Runs the HRTF selection screen in a simulated player. The HRTF scene rebuilds the screen each
 * time it loads, and the Game scene counts its loads. Toggles, input fields and buttons are driven
 * through the screen's private fields, read by reflection. The file checks the exposed HRTF
 * written to the data layer, the user entry and file copy, the red messages shown for bad input,
 * and when the Game level is loaded. A local TCP listener stands in for a web server that stalls
 * or answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using RealSpace3DXMLDrone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RealSpace3D.Tests
{
    // R8: the HRTF selection screen, level 0 of a player whose level 1 is the game.
    public class HRTFScreenTests
    {
        /// <summary>
        /// Counts how many times the Game scene was loaded, so a double load would show up.
        /// </summary>
        private int nGameLoads;
        /// <summary>
        /// Reassigned whenever the HRTF scene loads, so it always points at the current screen.
        /// </summary>
        private RealSpace3D_HRTF_Entry theScreen;
        private string sProject;

        private static GameObject Child(GameObject theParent, string sName, Type theType = null)
        {
            GameObject g = new GameObject(sName);
            g.transform.SetParent(theParent.transform);
            if (theType != null) g.AddComponent(theType);
            return g;
        }

        // The screen's scene as loading it gives it: the objects, then the serialized fields.
        private static RealSpace3D_HRTF_Entry BuildScreen()
        {
            // The message canvas starts inactive. The Panel starts empty and is filled by the
            // screen with one button per HRTF.
            GameObject theRoot = new GameObject("HRTF_Screen");
            GameObject theInput = Child(theRoot, "InputCanvas");
            GameObject theMessage = Child(theRoot, "ShowMessageCanvas");
            Child(theMessage, "ContinueMessage", typeof(Text));
            theMessage.SetActive(false);
            Child(theInput, "Panel");
            Dictionary<string, object> theFields = new Dictionary<string, object> { { "messageCanvas", theMessage } };
            foreach ((string sField, Type t) in new[] { ("acceptButton", typeof(Button)), ("cancelButton", typeof(Button)), ("urlInputField", typeof(InputField)),
                ("hrtfFilenameInputField", typeof(InputField)), ("hrtfDescInputField", typeof(InputField)), ("selectionToggleGroup", typeof(ToggleGroup)),
                ("urlToggle", typeof(Toggle)), ("filenameToggle", typeof(Toggle)), ("defaultToggle", typeof(Toggle)), ("showMenuToggle", typeof(Toggle)) })
                theFields[sField] = Child(theInput, sField, t).GetComponent(t);
            RealSpace3D_HRTF_Entry theEntry = theRoot.AddComponent<RealSpace3D_HRTF_Entry>();
            // The private fields are filled before the first UnityHost.Step, so the screen's frame
            // code already finds them set.
            foreach (KeyValuePair<string, object> p in theFields) typeof(RealSpace3D_HRTF_Entry).GetField(p.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(theEntry, p.Value);
            return theEntry;
        }

        private T Field<T>(string sField) => (T)typeof(RealSpace3D_HRTF_Entry).GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(theScreen);

        // A player at the screen; an exposed HRTF saved by an earlier choice keeps the menu shown.
        private void OpenScreen(bool bShowMenu = true)
        {
            sProject = TestProject.Open(false);
            // Registering the scenes lets level loads rebuild the screen or count a game load.
            UnityHost.AddScene("HRTF", () => theScreen = BuildScreen());
            UnityHost.AddScene("Game", () => nGameLoads++);
            // Storing an exposed HRTF first is what keeps the menu visible.
            if (bShowMenu) RealSpace3D_XMLDrone.Instance.rs3d_SetCustomHRTF("hrtf-cp048-r1");
            // The starting level is built by hand, and the Step runs its first frame.
            theScreen = BuildScreen();
            UnityHost.Step();
        }

        private void Enter(string sField, string sText)
        {
            Field<InputField>(sField).text = sText;
            // Setting text from code alone does not raise onEndEdit, so it is invoked to act as
            // though the user finished typing.
            Field<InputField>(sField).onEndEdit.Invoke(sText);
        }

        private static string Exposed()
        {
            RealSpace3D_XMLDrone.Instance.rs3d_ReadExposedHRTFs(out bool bExposed, out bool bCustom, out string sFile);
            return sFile;
        }

        private string DontTouch(bool bCreate)
        {
            string sFolder = Application.streamingAssetsPath + "/RealSpace3D/DontTouch/";
            // The folder is only created on request, which lets some cases run without it.
            if (bCreate) Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        [Fact]
        public void DefaultChoice_ButtonPerHRTF_WritesTheExposedHRTFAndLoadsTheNextLevelOnce()
        {
            OpenScreen();
            Transform thePanel = theScreen.transform.Find("InputCanvas/Panel");
            // There is one button per HRTF in the data layer, labelled with its description.
            Assert.Equal(new[] { "Default", "Bassy_LG_Ear", "Bassy_SM_Ear", "Thin_LG_Ear", "Thin_SM_Ear" }, thePanel.GetComponentsInChildren<Text>().Select(t => t.text));
            // The third button sits at a y of 138.
            Assert.Equal(138f, thePanel.GetChild(2).localPosition.y);

            Field<Toggle>("defaultToggle").isOn = true;
            // Clicking the third button (Bassy_SM_Ear) in default mode selects hrtf-cp165-r1.
            thePanel.GetChild(2).GetComponent<Button>().onClick.Invoke();
            UnityHost.Step();

            Assert.Equal("hrtf-cp165-r1", Exposed());
            Assert.Equal("Game", Application.loadedLevelName);
            Assert.Equal(1, nGameLoads);
        }

        [Theory]
        [InlineData("filenameToggle")]
        [InlineData("urlToggle")]
        public void ValidFileOrURL_WritesTheExposedHRTFAndAUserEntry_AndLoadsTheNextLevel(string sToggle)
        {
            OpenScreen();
            string sFolder = DontTouch(true);
            // In URL mode the source file sits in the project root, and in filename mode it is
            // already in DontTouch. Either way the bytes end up in DontTouch.
            string sFile = (sToggle == "urlToggle" ? sProject + "/" : sFolder) + "ears.bin";
            File.WriteAllBytes(sFile, new byte[] { 1, 2, 3 });
            Field<Toggle>(sToggle).isOn = true;
            if (sToggle == "urlToggle") Enter("urlInputField", new Uri(sFile).AbsoluteUri); else Enter("hrtfFilenameInputField", "ears.bin");
            Enter("hrtfDescInputField", "My ears");
            Field<Button>("acceptButton").onClick.Invoke();
            UnityHost.Step();

            Assert.Equal("ears.bin", Exposed());
            RealSpace3D_XMLDrone.Instance.rs3d_GetHRTF_FilesAndDescriptions(out List<string> theFiles, out string[] theDescriptions);
            // The chosen file is appended as the last user HRTF, with the description typed in.
            Assert.Equal(("ears.bin", "My ears"), (theFiles.Last(), theDescriptions.Last()));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(DontTouch(false) + "ears.bin"));
            Assert.Equal(1, nGameLoads);
        }

        /// <summary>
        /// Each row gives the mode, the entry, the description, the field where the message
        /// appears, and the message. Text like "Enter HRTF Filename (RS3D personalized HRTF)" or
        /// "Enter a description for the HRTF" counts as nothing entered.
        /// </summary>
        [Theory]
        [InlineData("urlToggle", "", "", "urlInputField", "Please enter a URL")]
        [InlineData("filenameToggle", "Enter HRTF Filename (RS3D personalized HRTF)", "Mine", "hrtfFilenameInputField", "Please enter a HRTF filename")]
        [InlineData("filenameToggle", "missing.bin", "Mine", "hrtfFilenameInputField", "The HRTF entered could not be found. Please enter a valid HRTF filename")]
        [InlineData("urlToggle", "ears.bin", "Enter a description for the HRTF", "hrtfDescInputField", "Please enter a description")]
        [InlineData("urlToggle", "missing.bin", "Mine", "urlInputField", "The URL is invalid. Please enter a valid URL")]
        [InlineData("urlToggle", "ears.bin", "Mine", "urlInputField", "The URL failed to open. Please verify you have permission on your device to read/write files")]
        public void InvalidEntry_ShowsItsRedMessageAndStays(string sToggle, string sEntry, string sDescription, string sField, string sMessage)
        {
            OpenScreen();
            // DontTouch is not created here, so a URL that does exist still fails to open, as in
            // the last row.
            File.WriteAllBytes(sProject + "/ears.bin", new byte[] { 1 });
            Field<Toggle>(sToggle).isOn = true;
            bool bURL = sToggle == "urlToggle";
            // An empty URL stays empty rather than becoming a file URI.
            Enter(bURL ? "urlInputField" : "hrtfFilenameInputField", bURL && sEntry != "" ? new Uri(sProject + "/" + sEntry).AbsoluteUri : sEntry);
            Enter("hrtfDescInputField", sDescription);
            Field<Button>("acceptButton").onClick.Invoke();
            UnityHost.Step();

            Assert.Equal(sMessage, Field<InputField>(sField).text);
            Assert.Equal(Color.red, Field<InputField>(sField).textComponent.color);
            // Every bad entry leaves the player on the HRTF level.
            Assert.Equal("HRTF", Application.loadedLevelName);
        }

        [Fact]
        public void MissingDescription_ItsMessageLeftInTheFieldIsNoDescription()
        {
            OpenScreen();
            DontTouch(true);
            File.WriteAllBytes(sProject + "/ears.bin", new byte[] { 1 });
            Field<Toggle>("urlToggle").isOn = true;
            Enter("urlInputField", new Uri(sProject + "/ears.bin").AbsoluteUri);
            Enter("hrtfDescInputField", "");
            Field<Button>("acceptButton").onClick.Invoke();
            // The first accept replaced the empty description with its message, and entering that
            // message again must still count as no description.
            Enter("hrtfDescInputField", Field<InputField>("hrtfDescInputField").text);
            Field<Button>("acceptButton").onClick.Invoke();
            UnityHost.Step();

            Assert.Equal("Please enter a description", Field<InputField>("hrtfDescInputField").text);
            Assert.Equal("HRTF", Application.loadedLevelName);
        }

        // A loopback server that never answers, or that answers a folder's URL, whose file would be the folder.
        [Theory]
        [InlineData(false, "The URL is invalid. Please enter a valid URL")]
        [InlineData(true, "The URL failed to open. Please verify you have permission on your device to read/write files")]
        public void LoopbackURL_ThatStallsOrNamesAFolder_ShowsItsRedMessageAndStays(bool bAnswer, string sMessage)
        {
            OpenScreen();
            DontTouch(true);
            // Port 0 lets the system choose a free loopback port.
            TcpListener theServer = new TcpListener(IPAddress.Loopback, 0);
            theServer.Start();
            Task<TcpClient> theClient = Task.Run(async () =>
            {
                TcpClient c = await theServer.AcceptTcpClientAsync();
                await c.GetStream().ReadAsync(new byte[4096]);
                // With bAnswer the server sends a 200 reply with a one-byte body. Without it, the
                // request is read and never answered.
                if (bAnswer) c.GetStream().Write("HTTP/1.1 200 OK\r\nContent-Length: 1\r\nConnection: close\r\n\r\nx"u8);
                return c;
            });
            Field<Toggle>("urlToggle").isOn = true;
            // The URL ends in a slash, so the file name taken from it would be the folder.
            Enter("urlInputField", "http://127.0.0.1:" + ((IPEndPoint)theServer.LocalEndpoint).Port + "/ears/");
            Enter("hrtfDescInputField", "Mine");
            // The timer bounds the accept call at 30 seconds, so a server that never answers must
            // not hang the screen.
            Stopwatch theClock = Stopwatch.StartNew();
            Field<Button>("acceptButton").onClick.Invoke();
            theClock.Stop();
            theServer.Stop();
            // The client task is given at most a second to finish before its connection is closed.
            if (theClient.Wait(1000)) theClient.Result.Close();
            UnityHost.Step();

            Assert.InRange(theClock.Elapsed.TotalSeconds, 0, 30);
            Assert.Equal(sMessage, Field<InputField>("urlInputField").text);
            Assert.Equal(Color.red, Field<InputField>("urlInputField").textComponent.color);
            Assert.Equal("HRTF", Application.loadedLevelName);
        }

        [Fact]
        public void Toggles_EnableOnlyTheirModesControls_AndCancelContinues()
        {
            OpenScreen();
            Button theHRTFButton = theScreen.transform.Find("InputCanvas/Panel").GetChild(0).GetComponent<Button>();
            // The last control is the first HRTF button in the panel. All are disabled until a
            // mode is chosen.
            Selectable[] theControls = { Field<InputField>("urlInputField"), Field<InputField>("hrtfFilenameInputField"), Field<InputField>("hrtfDescInputField"), Field<Button>("acceptButton"), theHRTFButton };
            Assert.All(theControls, c => Assert.False(c.interactable));

            Field<Toggle>("urlToggle").isOn = true;
            // The URL toggle enables the URL field, the description and Accept. The filename
            // toggle swaps the URL field for the filename field. The default toggle enables only
            // the HRTF buttons.
            Assert.Equal(new[] { true, false, true, true, false }, theControls.Select(c => c.interactable));
            Field<Toggle>("filenameToggle").isOn = true;
            Assert.Equal(new[] { false, true, true, true, false }, theControls.Select(c => c.interactable));
            Field<Toggle>("defaultToggle").isOn = true;
            Assert.Equal(new[] { false, false, false, false, true }, theControls.Select(c => c.interactable));

            // Cancel continues straight to the Game level.
            Field<Button>("cancelButton").onClick.Invoke();
            UnityHost.Step();
            Assert.Equal("Game", Application.loadedLevelName);
        }

        [Fact]
        public void HiddenMenu_CountsDownAndContinues_ReturnBringsTheMenuBack()
        {
            OpenScreen(false);
            // Without an exposed HRTF, the input canvas is hidden and the countdown shows instead.
            Assert.False(theScreen.transform.Find("InputCanvas").gameObject.activeSelf);
            UnityHost.Step(240);
            // After 240 frames the countdown reads 1 and the player is still on the HRTF level. 20
            // more frames reach the Game level.
            Assert.True(TestProject.Logged("UI Text ContinueMessage: Continuing in 1"));
            Assert.Equal("HRTF", Application.loadedLevelName);
            UnityHost.Step(20);
            Assert.Equal("Game", Application.loadedLevelName);

            OpenScreen(false);
            UnityHost.Step(100);
            // Pressing Return 100 frames in stops the countdown. 300 frames later the menu is
            // shown, the message is hidden, and no level has loaded.
            UnityHost.PressKey(KeyCode.Return);
            UnityHost.Step(300);
            Assert.True(theScreen.transform.Find("InputCanvas").gameObject.activeSelf);
            Assert.False(theScreen.transform.Find("ShowMessageCanvas").gameObject.activeSelf);
            Assert.Equal("HRTF", Application.loadedLevelName);
        }
    }
}
