// The host: does Unity's part and no more. It makes a Unity project with the plug-in imported,
// opens the editor, builds the scene as a user would, presses Play, steps frames and quits.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using RealSpace3D;
using UnityEditor;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        // What the native engine (its stand-in) reports, read as a debugger would.
        [DllImport("__Internal")] private static extern int _rs3dIs3DSoundEngineRunning();
        private static string Engine() => _rs3dIs3DSoundEngineRunning() == 51 ? "running" : "not running";

        public static void Main()
        {
            string sHere = AppContext.BaseDirectory;
            string sProject = Path.Combine(sHere, "UnityProject");

            // Importing the plug-in: its Resources and the editor assembly under Assets/RealSpace3D.
            CopyFolder(Path.Combine(sHere, "Plugin/Resources"), sProject + "/Assets/RealSpace3D/Resources");
            Directory.CreateDirectory(sProject + "/Assets/RealSpace3D/Editor");
            File.Copy(Path.Combine(sHere, "RealSpace3DEditor.dll"), sProject + "/Assets/RealSpace3D/Editor/RealSpace3DEditor.dll", true);

            Console.WriteLine("== Editor: opening " + sProject);
            UnityHost.OpenProject(sProject, true);
            EditorHost.Open();
            Console.WriteLine("== Layers: " + string.Join(", ", new[] { "RS3D_Audio", "RS3D_Occluders", "RS3D_VirtualRoom" }.Select(s => s + "=" + LayerMask.NameToLayer(s))));

            Console.WriteLine("== Editor: a camera with the RealSpace3D AudioListener");
            GameObject theCamera = new GameObject("Main Camera");
            theCamera.AddComponent<RealSpace3D_AudioListener>();
            UnityHost.Step();

            foreach (string sMenu in new[] { "AudioSource", "AudioSource_SpatialParameters", "Virtual Room", "Occluder", "AmbisonicConvolver" })
            {
                Console.WriteLine("== Menu GameObject/RealSpace3D/" + sMenu);
                EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sMenu);
                Console.WriteLine("   selected: " + Selection.activeObject);
            }
            UnityHost.Step();

            Console.WriteLine("== Play (with the RS3D_LogOn pref at 1: the plug-in logs its session)");
            PlayerPrefs.SetInt("RS3D_LogOn", 1);
            UnityHost.EnterPlayMode();
            UnityHost.Step(50);
            Console.WriteLine("== Engine after 50 frames: " + Engine());

            Console.WriteLine("== Stop play mode");
            UnityHost.Quit();
            Console.WriteLine("== Engine: " + Engine());
            Console.WriteLine("== Close the editor");
            UnityHost.Quit();
            Console.WriteLine("== Done");
        }

        private static void CopyFolder(string sFrom, string sTo)
        {
            foreach (string sFile in Directory.GetFiles(sFrom, "*", SearchOption.AllDirectories))
            {
                string sTarget = Path.Combine(sTo, Path.GetRelativePath(sFrom, sFile));
                Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                File.Copy(sFile, sTarget, true);
            }
        }
    }
}
