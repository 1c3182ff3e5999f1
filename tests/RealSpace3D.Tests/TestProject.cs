using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using RealSpace3DPlatformSwitcher;
using UnityEngine;

namespace RealSpace3D.Tests
{
    // A fresh Unity project with the plug-in imported (its Resources and the editor assembly
    // under Assets/RealSpace3D), opened as the editor or as a player, with the engine stopped.
    internal static class TestProject
    {
        internal static string Open(bool bEditor = true)
        {
            string sHere = AppContext.BaseDirectory;
            string sProject = Path.Combine(Path.GetTempPath(), "rs3d-test-" + Path.GetRandomFileName());
            foreach (string sFile in Directory.GetFiles(Path.Combine(sHere, "Plugin/Resources"), "*", SearchOption.AllDirectories))
            {
                string sTarget = Path.Combine(sProject, "Assets/RealSpace3D/Resources", Path.GetRelativePath(Path.Combine(sHere, "Plugin/Resources"), sFile));
                Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                File.Copy(sFile, sTarget);
            }
            Directory.CreateDirectory(sProject + "/Assets/RealSpace3D/Editor");
            File.Copy(Path.Combine(sHere, "RealSpace3DEditor.dll"), sProject + "/Assets/RealSpace3D/Editor/RealSpace3DEditor.dll");

            UnityHost.bEchoLog = false;
            UnityHost.theLog.Clear();
            UnityHost.OpenProject(sProject, bEditor);
            RealSpace3D_PlatformSwitcher.Instance.Shutdown3DSoundEngine();
            return sProject;
        }

        // The same project opened in the editor, which loads the editor assemblies.
        internal static string OpenEditor()
        {
            string sProject = Open();
            UnityEditor.EditorHost.Open();
            return sProject;
        }

        // A GameObject/RealSpace3D menu item, as the user clicks it; the object it selects.
        internal static GameObject Menu(string sItem)
        {
            UnityEditor.EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sItem);
            return (GameObject)UnityEditor.Selection.activeObject;
        }

        // The rest of the play scene: a virtual room (10 x 5 x 10) centred at z = 12 and an
        // occluder beside the path of a source at z = -6; then Play and a few frames.
        internal static void PlayWithRoomAndOccluder()
        {
            Menu("Virtual Room").transform.position = new Vector3(0f, 0f, 12f);
            Menu("Occluder").transform.position = new Vector3(5f, 0f, -3f);
            UnityHost.EnterPlayMode();
            UnityHost.Step(5);
        }

        // The object walks along z at 0.25 m a frame, then waits the given frames.
        internal static void MoveTo(Component theObject, float fZ, int nFrames = 25)
        {
            while (Math.Abs(theObject.transform.position.z - fZ) > 0.01f)
            {
                theObject.transform.position += new Vector3(0f, 0f, Math.Clamp(fZ - theObject.transform.position.z, -0.25f, 0.25f));
                UnityHost.Step();
            }
            UnityHost.Step(nFrames);
        }

        internal static bool Logged(string sStart) => UnityHost.theLog.Exists(l => l.StartsWith(sStart));

        // The source made by the menu item, deleted in the editor, leaves no handler on the static
        // events that sources subscribe to in Awake.
        internal static bool DeletedInTheEditorLeavesNoHandler(string sItem)
        {
            OpenEditor();
            UnityEngine.Object.DestroyImmediate(Menu(sItem));
            return new[] { (typeof(RealSpace3D_Occluder), "OnOccluderAlive"), (typeof(RealSpace3D_AudioListener), "OnListenerAlive") }
                .All(t => t.Item1.GetField(t.Item2, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == null);
        }
    }

    // What the native engine stand-in holds, read as a debugger would.
    internal static class Engine
    {
        [DllImport("__Internal")] internal static extern int vsInspectOccluder(string sTag, string sOccluderTag, float[] theVertices, out double lfStrength, out int nActive);
        [DllImport("__Internal")] internal static extern IntPtr vsInspectPointer(float fSoundSourceID);
        [DllImport("__Internal")] private static extern IntPtr vsInspectSourceRoom(string sTag, double[] theRoomCentre);
        [DllImport("__Internal")] internal static extern int vsInspectRoom(string sTag, double[] theCentre, double[] theSize, double[] theWalls);

        internal static string SourceRoom(string sTag) => Marshal.PtrToStringUTF8(vsInspectSourceRoom(sTag, new double[3]));
    }
}
