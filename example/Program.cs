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
        /// <summary>
        /// Only a return of exactly 51 prints running; any other value, zero included, prints not
        /// running.
        /// </summary>
        private static string Engine() => _rs3dIs3DSoundEngineRunning() == 51 ? "running" : "not running";

        /// <summary>
        /// Runs one scripted session in a fixed order. The plug-in files are copied into the
        /// project, then the project and editor are opened. The scene is built through the
        /// plug-in's menu items and inspectors, play mode runs for a series of stepped frames, and
        /// UnityHost.Quit is called twice: the first call is announced as stopping play mode, the
        /// second as closing the editor.
        /// </summary>
        public static void Main()
        {
            string sHere = AppContext.BaseDirectory;
            // The project folder sits beside the running executable, so a later run copies into
            // and opens the same folder again.
            string sProject = Path.Combine(sHere, "UnityProject");

            // Importing the plug-in: its Resources, the editor's images and the editor assembly
            // under Assets/RealSpace3D.
            CopyFolder(Path.Combine(sHere, "Plugin/Resources"), sProject + "/Assets/RealSpace3D/Resources");
            CopyFolder(Path.Combine(sHere, "Plugin/Editor"), sProject + "/Assets/RealSpace3D/Editor");
            // EditorHost.Open loads only DLLs whose path contains /Editor/, so the editor assembly
            // has to land in this folder and be copied before Open is called; overwriting lets a
            // rerun replace an older copy.
            File.Copy(Path.Combine(sHere, "RealSpace3DEditor.dll"), sProject + "/Assets/RealSpace3D/Editor/RealSpace3DEditor.dll", true);

            Console.WriteLine("== Editor: opening " + sProject);
            UnityHost.OpenProject(sProject, true);
            EditorHost.Open();
            // NameToLayer gives the layer's index in the project's tag manager, or -1 when no
            // layer has that name, so -1 here means the name is not among the layers.
            Console.WriteLine("== Layers: " + string.Join(", ", new[] { "RS3D_Audio", "RS3D_Occluders", "RS3D_VirtualRoom" }.Select(s => s + "=" + LayerMask.NameToLayer(s))));

            Console.WriteLine("== Editor: a camera with the RealSpace3D AudioListener");
            GameObject theCamera = new GameObject("Main Camera");
            theCamera.AddComponent<RealSpace3D_AudioListener>();
            UnityHost.Step();

            Console.WriteLine("== Menu GameObject/RealSpace3D/AudioSource, given a clip, 6 m behind the camera");
            // Menu returns null if the menu item did not leave a GameObject selected, and the next
            // line would then throw.
            GameObject theSource = Menu("AudioSource");
            theSource.transform.position = new Vector3(0f, 0f, -6f);
            // This source gets a 2 s clip through its rsAudioClips list, while the
            // spatial-parameters source below gets its clip on the plain AudioSource component.
            theSource.GetComponent<RealSpace3D_AudioSource>().rsAudioClips.Add(Tone("Tone", 2f));

            Console.WriteLine("== Menu GameObject/RealSpace3D/AudioSource_SpatialParameters (its inspector shown), given a clip, 4 m to the left");
            GameObject theSpatial = Menu("AudioSource_SpatialParameters");
            // CreateEditor returns null when no loaded editor type carries a [CustomEditor] for
            // exactly this component type, so that attribute is a precondition here; one
            // InspectorGUI call is one repaint.
            EditorHost.InspectorGUI(Editor.CreateEditor(theSpatial.GetComponent<RealSpace3D_AudioSource_SpatialParameters>()));
            theSpatial.transform.position = new Vector3(-4f, 0f, 0f);
            theSpatial.GetComponent<AudioSource>().clip = Tone("Hum", 1f);
            theSpatial.GetComponent<AudioSource>().loop = true;

            Console.WriteLine("== Menu GameObject/RealSpace3D/Virtual Room, centred 12 m ahead; its inspector: preset Office");
            GameObject theRoom = Menu("Virtual Room");
            theRoom.transform.position = new Vector3(0f, 0f, 12f);
            Editor theInspector = Editor.CreateEditor(theRoom.GetComponent<RealSpace3D_VirtualRoom>());
            // The answer is queued before the repaint so that the control labelled Virtual Room
            // returns Office once during it; a popup maps the text to its option index, or to -1
            // if it is not an option.
            UnityHost.AnswerControl("Virtual Room", "Office");
            EditorHost.InspectorGUI(theInspector);
            UnityHost.Step();
            Console.WriteLine("   preset " + theRoom.GetComponent<RealSpace3D_VirtualRoom>().rs3d_GetPresetName() + ", left wall " + theRoom.GetComponent<RealSpace3D_VirtualRoom>().rs3d_GetLeftWall());

            Console.WriteLine("== Menu GameObject/RealSpace3D/Occluder, beside the source");
            Menu("Occluder").transform.position = new Vector3(5f, 0f, -3f);
            UnityHost.Step();

            Console.WriteLine("== Play (with the RS3D_LogOn pref at 1: the plug-in logs its session)");
            // SetInt writes the prefs file at once, so the value is already stored when play mode
            // starts.
            PlayerPrefs.SetInt("RS3D_LogOn", 1);
            UnityHost.bEchoLog = false;
            // The log's length before play mode marks where Print starts, so only lines recorded
            // from here on are shown.
            int nPlayLog = UnityHost.theLog.Count;
            UnityHost.EnterPlayMode();
            UnityHost.Step(10);
            RealSpace3D_AudioSource theRS3DSource = UnityEngine.Object.FindObjectOfType<RealSpace3D_AudioSource>();
            Report("after 10 frames", theRS3DSource);
            RealSpace3D_AudioSource_SpatialParameters theSpatialSource = UnityEngine.Object.FindObjectOfType<RealSpace3D_AudioSource_SpatialParameters>();
            Console.WriteLine("   spatial-parameters source: ready = " + theSpatialSource.isRS3DReady() + ", playing = " + theSpatialSource.rs3d_IsPlaying() + ", clip = " + theSpatialSource.GetComponent<AudioSource>().clip.name);
            // Pause and UnPause bracket one read of rs3d_IsPlaying, with no frame stepped in
            // between.
            theSpatialSource.Pause();
            Console.WriteLine("   after Pause: playing = " + theSpatialSource.rs3d_IsPlaying());
            theSpatialSource.UnPause();

            Console.WriteLine("== The source walks into the virtual room");
            // From its start at z = -6 to the room's centre at z = 12 is 18 m, so 72 one-frame
            // steps of 0.25 m, then 25 more frames.
            Walk(theRS3DSource, 12f);
            Report("inside the room", theRS3DSource);

            Console.WriteLine("== The source's calls: volume 0.5, pitch 1.2, pause, resume, a bad index, a bad clip name");
            theRS3DSource.rs3d_AdjustVolume(0.5f);
            theRS3DSource.rs3d_AdjustPitch(1.2f, "Tone");
            theRS3DSource.rs3d_PauseSound();
            Console.WriteLine("   paused: playing = " + theRS3DSource.rs3d_IsPlaying());
            theRS3DSource.rs3d_ResumeSound("Tone");
            Console.WriteLine("   resumed: playing = " + theRS3DSource.rs3d_IsPlaying() + ", volume = " + theRS3DSource.rs3d_GetVolume() + ", time = " + theRS3DSource.rs3d_GetTime().ToString("F2") + " s");
            // Index 3 and the name NoSuchClip are the invalid arguments announced above; whatever
            // the source records about them appears in the Print after the walks.
            theRS3DSource.rs3d_StopSound(3);
            theRS3DSource.rs3d_StopSound("NoSuchClip");

            Console.WriteLine("== The room's preset becomes Cathedral");
            UnityEngine.Object.FindObjectOfType<RealSpace3D_VirtualRoom>().rs3d_SetRoomPreset("Cathedral");
            Report("in the Cathedral", theRS3DSource);

            Console.WriteLine("== The source walks out of the room, then out of the listener's range and back");
            Walk(theRS3DSource, -6f);
            Report("back outside", theRS3DSource);
            // From z = -6 to z = -22 is 16 m, so 64 one-frame steps before the 25-frame wait.
            Walk(theRS3DSource, -22f);
            Report("22 m away", theRS3DSource);
            Walk(theRS3DSource, -6f);
            Report("back in range", theRS3DSource);

            Console.WriteLine("   play mode printed, besides its session log:");
            Print(nPlayLog);
            Console.WriteLine("== Stop play mode (the edit scene comes back)");
            // The log length is taken again so the second Print shows only what stopping play mode
            // records.
            nPlayLog = UnityHost.theLog.Count;
            UnityHost.Quit();
            Print(nPlayLog);
            UnityHost.bEchoLog = true;
            Console.WriteLine("== Engine: " + Engine());
            Console.WriteLine("== Close the editor");
            UnityHost.Quit();
            Console.WriteLine("== Done");
        }

        /// <summary>
        /// Skips the first nFrom log lines and drops every line with the Log: prefix that Debug.Log
        /// adds, so warnings, errors, exceptions and dialogs recorded since nFrom are printed while
        /// plain Debug.Log output is not.
        /// </summary>
        private static void Print(int nFrom)
        {
            foreach (string sLine in UnityHost.theLog.Skip(nFrom).Where(l => !l.StartsWith("Log: ")))
                Console.WriteLine("   " + sLine);
        }

        /// <summary>
        /// ExecuteMenuItem's result is ignored and the object is taken from Selection.activeObject,
        /// so the menu method must select what it creates; an unknown item leaves the previous
        /// selection in place.
        /// </summary>
        private static GameObject Menu(string sItem)
        {
            EditorApplication.ExecuteMenuItem("GameObject/RealSpace3D/" + sItem);
            Console.WriteLine("   selected: " + Selection.activeObject);
            return Selection.activeObject as GameObject;
        }

        // A sine tone, as a user's imported clip would be.
        private static AudioClip Tone(string sName, float fSeconds)
        {
            // The length is 44100 samples a second, truncated to int: 2 s gives 88200 samples, one
            // channel at 44100 Hz, not streamed.
            AudioClip theClip = AudioClip.Create(sName, (int)(44100 * fSeconds), 1, 44100, false);
            float[] theSamples = new float[theClip.samples];
            // A 440 Hz sine at half amplitude; one period is 44100 / 440, about 100.2 samples.
            for (int i = 0; i < theSamples.Length; i++) theSamples[i] = 0.5f * (float)Math.Sin(2.0 * Math.PI * 440.0 * i / 44100.0);
            theClip.SetData(theSamples, 0);
            return theClip;
        }

        // A walk along z at 0.25 m a frame, then half a second.
        private static void Walk(RealSpace3D_AudioSource theSource, float fZ)
        {
            // Each step is at most 0.25 m and the clamp makes the last one exactly the remainder,
            // so the source never passes fZ and the 0.01 m tolerance ends the loop there.
            while (Math.Abs(theSource.transform.position.z - fZ) > 0.01f)
            {
                theSource.transform.position += new Vector3(0f, 0f, Math.Clamp(fZ - theSource.transform.position.z, -0.25f, 0.25f));
                UnityHost.Step();
            }
            // Every walk ends with 25 extra frames at the target before anything is reported.
            UnityHost.Step(25);
        }

        private static void Report(string sWhen, RealSpace3D_AudioSource theSource)
        {
            // The F3 here and the F2 above format with the current culture, so the decimal
            // separator follows the machine's settings.
            Console.WriteLine("   " + sWhen + ": engine " + Engine() + ", playing = " + theSource.rs3d_IsPlaying() + ", clip = " + theSource.rs3d_GetClipName()
                + ", RT60 of the source's room = " + theSource.rs3d_QuerySoundSourceRT60Value().ToString("F3") + " s");
        }

        private static void CopyFolder(string sFrom, string sTo)
        {
            // Searches every subfolder, recreates each file's relative path under sTo and
            // overwrites existing files; a missing sFrom makes Directory.GetFiles throw
            // DirectoryNotFoundException.
            foreach (string sFile in Directory.GetFiles(sFrom, "*", SearchOption.AllDirectories))
            {
                string sTarget = Path.Combine(sTo, Path.GetRelativePath(sFrom, sFile));
                Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                File.Copy(sFile, sTarget, true);
            }
        }
    }
}
