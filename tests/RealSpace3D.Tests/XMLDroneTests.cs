/*
 * These tests check how the XML data drone merges its built-in reflection materials and room
 * presets with the user lists in the project's data folder, and what it writes back. The first
 * test writes user files before asking for any list, then checks ordering, counts, index lookups
 * and the written output. The second edits a preset in an editor session, replaces the user file
 * on disk, answers the save dialog through a queued answer, runs the finalizer directly and
 * reopens the project to see which file survived.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // The XML data layer's lists: built-ins sorted after the UI's own first entries, user entries last.
    public class XMLDroneTests
    {
        [Fact]
        public void Drone_LoadsBuiltInThenUserLists_WithCustomAndDefaultFirst()
        {
            string sProject = TestProject.Open();
            string sData = sProject + "/Assets/RealSpace3D/Resources/DontTouch/DataFiles/";
            // "Aardvark Felt" sorts before every built-in name shown here, so if user entries were
            // sorted in with the built-ins it would sit at index 1; the check on the last entry
            // proves they are appended instead.
            File.WriteAllText(sData + "hrtf-urc-jjh2-9.bytes", "<?xml version=\"1.0\"?><ArrayOfRealSpace3D_ReflectionCoefficients><RealSpace3D_ReflectionCoefficients><ReflectionMaterial>Aardvark Felt</ReflectionMaterial><Coefficient>0.25</Coefficient></RealSpace3D_ReflectionCoefficients></ArrayOfRealSpace3D_ReflectionCoefficients>");
            // The user preset names the user material as a wall, so it can only resolve once the
            // user materials are loaded.
            File.WriteAllText(sData + "hrtf-up-ahg9.bytes", "<?xml version=\"1.0\"?><ArrayOfRealSpace3D_VirtualRoomPresets><RealSpace3D_VirtualRoomPresets><Type>Attic</Type><LeftWall>Aardvark Felt</LeftWall><RightWall>Plaster</RightWall><FrontWall>Plaster</FrontWall><BackWall>Plaster</BackWall><Ceiling>Plaster</Ceiling><Floor>Plaster</Floor></RealSpace3D_VirtualRoomPresets></ArrayOfRealSpace3D_VirtualRoomPresets>");

            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            theDrone.GetReflectionMaterialsArray(out string[] theMaterials);
            theDrone.GetVirtualRoom_Types(out string[] theTypes);

            Assert.Equal("Custom", theMaterials[0]);
            // The built-in count includes the leading Custom, so skipping one and taking count
            // minus one leaves just the built-in names, which must already be in sorted order.
            Assert.Equal(theMaterials.Skip(1).Take(theDrone.GetNumRS3DMaterials() - 1).OrderBy(s => s), theMaterials.Skip(1).Take(theDrone.GetNumRS3DMaterials() - 1));
            Assert.Equal("Aardvark Felt", theMaterials.Last());
            // The user coefficient sits at the same last index as its name.
            Assert.Equal(0.25f, theDrone.GetRCCoefficient(theMaterials.Length - 1));
            Assert.Equal(new[] { "Custom", "Default", "Cathedral", "Office", "Outside", "Attic" }, theTypes);
            // Custom and Default count among the five built-ins; Attic is the one user preset.
            Assert.Equal(5, theDrone.GetNumRS3DPresets());
            Assert.Equal(1, theDrone.GetNumUserPresets());
            // Wall presets are indices into the materials array, mapped back to names here.
            theDrone.GetVirtualRoom_WallPresets(out int[] theWalls, theDrone.GetVirtualRoom_Index("Default"));
            Assert.Equal(new[] { "Brick Wall", "Brick Wall", "Acoustic Tile", "Acoustic Tile", "Plaster", "Office Carpet" }, theWalls.Select(n => theMaterials[n]));

            // Writing the built-in lists keeps the live lists in step with the name lists.
            theDrone.WriteReflectionCoefficients();
            theDrone.WriteVirtualRoomPresets();
            Assert.Equal(0.3f, theDrone.GetRCCoefficient(theDrone.GetMaterialIndex("Acoustic Tile")));
            // After writing, Default still follows Custom at index 1.
            Assert.Equal(1, theDrone.GetVirtualRoom_Index("Default"));
            // Custom is a UI entry, so it must stay out of the written file.
            Assert.DoesNotContain("Custom", File.ReadAllText(Application.persistentDataPath + "/RealSpace3D/DontTouch/hrtf-p-rjh9"));
        }

        // Keep chosen in the conflict dialog on save: the next load reads the kept file, also
        // after the saving instance is finalized.
        [Fact]
        public void SavedUserPresets_AreWhatTheNextLoadReads_AfterFinalize()
        {
            string sProject = TestProject.OpenEditor();
            new GameObject("Main Camera").AddComponent<RealSpace3D_AudioListener>();
            RealSpace3D_XMLDrone theDrone = RealSpace3D_XMLDrone.Instance;
            theDrone.AddPreset("Mine", "Plaster", "Plaster", "Plaster", "Plaster", "Plaster", "Plaster");
            // The file now differs from the in-memory "Mine", so saving on quit meets a conflict.
            File.WriteAllText(sProject + "/Assets/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-up-ahg9.bytes", "<?xml version=\"1.0\"?><ArrayOfRealSpace3D_VirtualRoomPresets><RealSpace3D_VirtualRoomPresets><Type>Theirs</Type><LeftWall>Glass</LeftWall><RightWall>Glass</RightWall><FrontWall>Glass</FrontWall><BackWall>Glass</BackWall><Ceiling>Glass</Ceiling><Floor>Glass</Floor></RealSpace3D_VirtualRoomPresets></ArrayOfRealSpace3D_VirtualRoomPresets>");
            EditorHost.QueueDialogAnswer(2);
            UnityHost.Quit();
            // Finalize is protected, so reflection runs it now rather than waiting for garbage
            // collection.
            typeof(RealSpace3D_XMLDrone).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(theDrone, null);

            UnityHost.OpenProject(sProject);
            RealSpace3D_XMLDrone.Instance.GetVirtualRoom_Types(out string[] theTypes);
            // "Theirs" being last shows the finalizer did not overwrite the kept file.
            Assert.Equal("Theirs", theTypes.Last());
        }
    }
}
