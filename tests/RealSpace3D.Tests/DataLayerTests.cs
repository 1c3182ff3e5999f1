/*
 * Calls RealSpace3D_XMLDrone's data methods directly and checks what they return. The calls cover
 * presets and reflection coefficients with their automatic name suffixes, coefficients estimated
 * from names, the prefab path, and the HRTF list with the exposed-HRTF setting. The file also
 * covers locating the plug-in through a custom data path after its folder has moved, and migrating
 * old .icb files. Exposed gathers the three out-parameters into a tuple so one Assert can compare
 * them all.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R13: the XML data layer's public calls.
    public class DataLayerTests
    {
        private static (bool, bool, string) Exposed()
        {
            RealSpace3D_XMLDrone.Instance.rs3d_ReadExposedHRTFs(out bool bExposed, out bool bCustom, out string sFile);
            return (bExposed, bCustom, sFile);
        }

        [Fact]
        public void PublicCalls_PresetsCoefficientsAndHRTFs()
        {
            TestProject.Open();
            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            theDrone.AddPreset("Office", "Glass", "Glass", "Glass", "Glass", "Glass", "Glass");
            theDrone.AddPreset("Office", "Glass", "Glass", "Glass", "Glass", "Glass", "Glass", false);
            theDrone.GetVirtualRoom_Types(out string[] theTypes);
            // Two adds leave three Office entries, so one existed beforehand. The default call
            // stored its copy as Office_1, while the call passing false kept the name exactly as
            // given.
            Assert.Equal(new[] { "Office", "Office_1", "Office" }, theTypes.Where(s => s.StartsWith("Office")));
            // A copy added after an earlier one was removed gets a name of its own.
            theDrone.AddPreset("Office", "Glass", "Glass", "Glass", "Glass", "Glass", "Glass");
            theDrone.RemovePreset("Office_1");
            theDrone.AddPreset("Office", "Glass", "Glass", "Glass", "Glass", "Glass", "Glass");
            // After Office_1 is removed, the newest copy becomes Office_4 rather than taking the
            // freed name.
            Assert.Equal("Office_4", theDrone.GetVirtualRoom_Name(theDrone.GetVirtualRoom_NumPresets() - 1));
            theDrone.AddReflectionCoefficient("Metal", 0.1f);
            theDrone.AddReflectionCoefficient("Metal", 0.2f);
            // The second Metal was stored as Metal_1, since that is the name removed here.
            theDrone.RemoveReflectionCoefficient(theDrone.GetMaterialIndex("Metal_1"));
            Assert.Equal(-1, theDrone.GetMaterialIndex("Metal_3"));
            // AddReflectionCoefficient returns the index of the new entry, which takes the name
            // Metal_3.
            Assert.Equal(theDrone.AddReflectionCoefficient("Metal", 0.3f), theDrone.GetMaterialIndex("Metal_3"));

            theDrone.GetReflectionMaterialsArray(out string[] theMaterials);
            Assert.Equal(0.97f, theDrone.GetRCCoefficient(System.Array.IndexOf(theMaterials, "Brick Wall")));
            // The lookup ignores case and partial words: "brick" gives 0.97, "Glassy" gives 0.96,
            // and a name matching nothing gives 0.
            Assert.Equal(new[] { 0.97f, 0.96f, 0f }, new[] { "brick", "Glassy", "Zzz" }.Select(theDrone.FindApproximateReflectionCoefficient));
            Assert.Equal("Assets/RealSpace3D/Resources/DontTouch/", theDrone.GetPrefabsPath());

            theDrone.rs3d_GetHRTF_FilesAndDescriptions(out List<string> theFiles, out string[] theDescriptions);
            Assert.Equal(5, theFiles.Count);
            Assert.Equal(("hrtf-cp048-r1", "Default"), (theFiles[0], theDescriptions[0]));
            // By default no HRTF is exposed. Setting a custom file exposes it, and setting ""
            // clears all three values again.
            Assert.Equal((false, false, ""), Exposed());
            theDrone.rs3d_SetCustomHRTF("mine");
            Assert.Equal((true, true, "mine"), Exposed());
            theDrone.rs3d_SetCustomHRTF("");
            Assert.Equal((false, false, ""), Exposed());
        }

        // The plug-in moved under Assets/<folder>, its data path file naming that folder.
        [Theory]
        [InlineData("Plugins", "Plugins/")]
        [InlineData("/Plugins", "Plugins/")]
        [InlineData("Plugins/", "Plugins/")]
        [InlineData("/Plugins/", "Plugins/")]
        [InlineData("Missing", "")]
        public void CustomDataPath_FindsThePluginUnderAssets_OrFallsBackToAssets(string sCustomPath, string sFolder)
        {
            string sProject = TestProject.Open();
            // When sFolder is "", the plug-in stays at Assets/RealSpace3D. This is the fallback
            // case.
            string sPlugin = sProject + "/Assets/" + sFolder + "RealSpace3D";
            if (sFolder != "")
            {
                Directory.CreateDirectory(sProject + "/Assets/" + sFolder);
                Directory.Move(sProject + "/Assets/RealSpace3D", sPlugin);
            }
            // The path file is written before the editor opens, so the plug-in reads it at load
            // time.
            File.WriteAllText(sPlugin + "/Resources/DontTouch/DataFiles/can_touch_my.bytes", "<?xml version=\"1.0\"?><ArrayOfRealSpace3D_CustomDataPath><RealSpace3D_CustomDataPath><CustomDataPath>"
                + sCustomPath + "</CustomDataPath></RealSpace3D_CustomDataPath></ArrayOfRealSpace3D_CustomDataPath>");
            EditorHost.Open();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();

            RealSpace3D_XMLDrone.Instance.ReadCustomDataPath(out string sRead);
            Assert.Equal(sCustomPath, sRead);
            // Every slash spelling of the path resolves to the same Assets/Plugins/ prefix, and a
            // folder that does not exist falls back to Assets.
            Assert.Equal("Assets/" + sFolder + "RealSpace3D/Resources/DontTouch/", RealSpace3D_XMLDrone.Instance.GetPrefabsPath());
            // The custom-path error is logged only when the named folder does not exist.
            Assert.Equal(sFolder == "", TestProject.Logged("Error: RealSpace3D detected an error in your custom path"));
            // Placing an occluder proves the prefab is found through the resolved path.
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/Occluder");
            Assert.NotNull(Object.FindObjectOfType<RealSpace3D_Occluder>());
            Assert.False(TestProject.Logged("Exception"));
        }

        [Fact]
        public void UpgradeMigration_MovesTheTwoIcbFilesToBytes_AndCopiesThemIntoTheResourceFolder_OnceWhenRunTwice()
        {
            string sProject = TestProject.Open();
            // The old files live under StreamingAssets, away from the Resources folder.
            string sOld = Application.streamingAssetsPath + "/RealSpace3D/DontTouch/";
            string[] theFiles = { "hrtf-up-ahg9", "hrtf-urc-jjh2-9" };
            Directory.CreateDirectory(sOld);
            foreach (string s in theFiles) File.WriteAllText(sOld + s + ".icb", "<!-- " + s + " -->");

            RealSpace3D_XMLDrone.Instance.DoUpgradeMigration();
            // The second run must find the already migrated files and neither fail nor change
            // their content.
            RealSpace3D_XMLDrone.Instance.DoUpgradeMigration();

            foreach (string s in theFiles)
            {
                Assert.False(File.Exists(sOld + s + ".icb"));
                Assert.Equal("<!-- " + s + " -->", File.ReadAllText(sOld + s + ".bytes"));
                Assert.Equal("<!-- " + s + " -->", File.ReadAllText(sProject + "/Assets/RealSpace3D/Resources/DontTouch/DataFiles/" + s + ".bytes"));
            }
        }
    }
}
