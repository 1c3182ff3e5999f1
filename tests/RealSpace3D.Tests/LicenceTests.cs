/*
 * Checks both status-message paths. With the engine set up for Linux, every licence call must come
 * back refused or false, and a listener added afterwards must log the DNA table's text for
 * activation expected. Each status table must give its own text for a code it lists and a fallback
 * beginning 'An undefined error has occured.' for one it does not. The two ErrorMsg aliases tell
 * the licence table apart from the engine's, since both use the same class name.
 */
using RealSpace3D_DNA_Status_Codes;
using RealSpace3D_StatusCodes;
using RealSpace3DPlatformSwitcher;
using UnityEngine;
using Xunit;
using DNAErrorMsg = RealSpace3D_DNA_Status_Codes.ErrorMsg;
using EngineErrorMsg = RealSpace3D_StatusCodes.ErrorMsg;

namespace RealSpace3D.Tests
{
    // R14: the licence-management calls reach the engine's licence side, which refuses them.
    public class LicenceTests
    {
        [Fact]
        public void LicenceCalls_AreRefused_AndTheListenerSaysSoFromTheDNATable()
        {
            TestProject.Open();
            RealSpace3D_PlatformSwitcher s = RealSpace3D_PlatformSwitcher.Instance;
            string sData = Application.persistentDataPath;
            // Setup at the processor's bit size comes before the licence calls, which all take the
            // same data path.
            s.DoSetup("LINUX", sData, s.GetProcessorBitSize());

            // Activation, reactivation and deactivation fail as operations; the state queries
            // instead report activation expected, expiration 0 and every flag false.
            Assert.Equal((int)vsSTATUS_DNA.kSTATUS_OPERATION_FAILED, s.SetActivationCode(sData, "ABCD-1234", "secret", "newer"));
            Assert.Equal((int)vsSTATUS_DNA.kSTATUS_OPERATION_FAILED, s.DoReactivation(sData, "ABCD-1234"));
            Assert.Equal((int)vsSTATUS_DNA.kSTATUS_OPERATION_FAILED, s.DoDeactivation(sData));
            Assert.Equal((int)vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED, s.GetLicenseActivated(sData, vsMODE.EDITOR, vsPLATFORMS.LINUX));
            Assert.Equal((int)vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED, s.CheckValidation(sData));
            Assert.Equal(0, s.CheckExpiration(sData));
            Assert.All(new[] { s.BypassLicenseCheck(sData), s.GetUpgradedToPaid(sData), s.GetSetupActivated(sData),
                s.GetButtonActivated(sData), s.GetButtonDeactivated(sData), s.GetButtonReactivated(sData) }, Assert.False);

            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            Assert.True(TestProject.Logged("Error: " + DNAErrorMsg.Instance.GetErrorMsg(vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED)));
        }

        [Fact]
        public void StatusTables_GiveTheirTextOrTheFallback()
        {
            Assert.StartsWith("License error: Operation failed with the server.", DNAErrorMsg.Instance.GetErrorMsg(vsSTATUS_DNA.kSTATUS_OPERATION_FAILED));
            // Neither the sixty-day evaluation code here nor kSUCCESS in the engine table has text
            // of its own, so each gives the fallback.
            Assert.StartsWith("An undefined error has occured.", DNAErrorMsg.Instance.GetErrorMsg(vsSTATUS_DNA.kSTATUS_SIXTYDAY_EVAL_SET));
            Assert.Equal("Source Tag Exists", EngineErrorMsg.Instance.GetErrorMsg(vsSTATUS.kSTATUS_SOURCE_TAG_EXISTS));
            Assert.StartsWith("An undefined error has occured.", EngineErrorMsg.Instance.GetErrorMsg(vsSTATUS.kSUCCESS));
        }
    }
}
