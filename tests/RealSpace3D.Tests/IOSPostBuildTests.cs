/*
 * Builds a throwaway Xcode-style folder under the temp directory and runs the platform switcher's
 * iOS post-build step on it three times. The first run must patch the app controller header and
 * source and turn bitcode off in the project file. The second run on the same folder must only
 * warn, leaving a single plugin import in the header. A run on a path that does not exist must log
 * an error. The log is cleared before each run, so each assertion sees only that run's messages.
 */
using System.IO;
using RealSpace3DPlatformSwitcher;
using UnityEngine;
using Xunit;

namespace RealSpace3D.Tests
{
    // R12: the iOS post-build edits of an Xcode build folder.
    public class IOSPostBuildTests
    {
        /// <summary>
        /// Writes only the three files the step edits, each seeded with the line it must change:
        /// preStartUnity has an empty body, bitcode is YES, and the header's import is expected at
        /// index 2, right after the CADisplayLink import.
        /// </summary>
        private static string MakeXcodeBuild()
        {
            string sBuild = Path.Combine(Path.GetTempPath(), "rs3d-xcode-" + Path.GetRandomFileName());
            Directory.CreateDirectory(sBuild + "/Classes");
            Directory.CreateDirectory(sBuild + "/Unity-iPhone.xcodeproj");
            File.WriteAllLines(sBuild + "/Classes/UnityAppController.h", new[] { "#pragma once", "#import <QuartzCore/CADisplayLink.h>", "@interface UnityAppController" });
            File.WriteAllLines(sBuild + "/Classes/UnityAppController.mm", new[] { "@implementation UnityAppController", "- (void)preStartUnity {}", "@end" });
            File.WriteAllLines(sBuild + "/Unity-iPhone.xcodeproj/project.pbxproj", new[] { "{", "\t\tENABLE_BITCODE = YES;", "}" });
            return sBuild;
        }

        [Fact]
        public void SetupiOSRun_EditsTheProjectOnceAndReportsLaterRuns()
        {
            string sBuild = MakeXcodeBuild();
            RealSpace3D_PlatformSwitcher theSwitcher = RealSpace3D_PlatformSwitcher.Instance;

            UnityHost.theLog.Clear();
            theSwitcher.SetupiOSRun(sBuild);

            string[] theHeader = File.ReadAllLines(sBuild + "/Classes/UnityAppController.h");
            Assert.Equal("#import \"AudioPluginInterface.h\"", theHeader[2]);
            Assert.Contains("- (void)preStartUnity {UnityRegisterAudioPlugin(&UnityGetAudioEffectDefinitions);}", File.ReadAllLines(sBuild + "/Classes/UnityAppController.mm"));
            string sProject = File.ReadAllText(sBuild + "/Unity-iPhone.xcodeproj/project.pbxproj");
            Assert.Contains("ENABLE_BITCODE = NO;", sProject);
            Assert.DoesNotContain("ENABLE_BITCODE = YES;", sProject);
            Assert.Contains(UnityHost.theLog, l => l.StartsWith("Log: iOS Post Build complete."));

            UnityHost.theLog.Clear();
            // Same folder again: the step must notice its own earlier edit instead of inserting
            // the import a second time.
            theSwitcher.SetupiOSRun(sBuild);
            Assert.Contains(UnityHost.theLog, l => l.StartsWith("Warning: RS3D Audio has performed grunt work already."));
            Assert.Single(File.ReadAllLines(sBuild + "/Classes/UnityAppController.h"), l => l.Contains("AudioPluginInterface.h"));

            UnityHost.theLog.Clear();
            // A subfolder that was never created, so the step finds none of its files.
            theSwitcher.SetupiOSRun(sBuild + "/missing");
            Assert.Contains(UnityHost.theLog, l => l.StartsWith("Error: iOS Post Build errored."));
            Directory.Delete(sBuild, true);
        }
    }
}
