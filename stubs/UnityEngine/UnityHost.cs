// Stand-in only: the host's side of Unity (the editor or player program that loads the plug-in).
// It opens a project folder in the editor or as a player, enters play mode, steps frames,
// presses keys, answers GUI controls as the user and quits. Kept small on purpose.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class UnityHost
    {
        private static List<GameObject> _theEditScene;

        // What the engine printed: "Log: ...", "Warning: ...", "Error: ...", "Exception: ...".
        public static readonly List<string> theLog = new List<string>();
        public static bool bEchoLog = true;

        public static string sProjectPath { get; private set; }

        // Opens a project as the editor (edit mode) or as a player (playing at once).
        public static void OpenProject(string sPath, bool bEditor = true)
        {
            foreach (GameObject g in World.SceneObjects()) { g._bDestroyed = true; }
            World.Reset();
            World.theLevels.Clear();
            World.nLoadedLevel = 0;
            Time.Reset();
            PlayerPrefs.Unload();
            Resources.Unload();
            _theEditScene = null;
            sProjectPath = Path.GetFullPath(sPath);
            Application.dataPath = sProjectPath + "/Assets";
            Application.persistentDataPath = sProjectPath + "/Library/PersistentData";
            Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";
            Directory.CreateDirectory(Application.dataPath);
            Directory.CreateDirectory(Application.persistentDataPath);
            TagManager.EnsureFile();
            World.bEditor = bEditor;
            World.bPlaying = !bEditor;
        }

        // The host's scene list (the build settings): a name and the steps that build it.
        public static void AddScene(string sName, Action theBuild = null) => World.theLevels.Add((sName, theBuild));

        // Play: the edit scene is kept aside and a copy of it is loaded, so every script gets
        // Awake, OnEnable and Start again, in execution order.
        public static void EnterPlayMode()
        {
            if (!World.bEditor || World.bPlaying) return;
            List<GameObject> theRoots = World.SceneObjects().Where(g => g.transform.parent == null && (g.hideFlags & HideFlags.DontSaveInEditor) == 0).ToList();
            Dictionary<object, object> theMap = new Dictionary<object, object>();
            _theEditScene = CopyScene(theRoots, theMap, true);
            foreach (GameObject g in World.SceneObjects().Where(g => g.transform.parent == null)) World.DestroyNow(g);
            World.bPlaying = true;
            Time.Reset();
            LoadCopy(_theEditScene);
        }

        private static List<GameObject> CopyScene(List<GameObject> theRoots, Dictionary<object, object> theMap, bool bAsAsset)
        {
            List<(Component, Component)> thePairs = new List<(Component, Component)>();
            List<GameObject> theCopies = theRoots.Select(g => World.CloneObjects(g, null, theMap, true, thePairs)).ToList();
            World.CopyFields(thePairs, theMap);
            return theCopies;
        }

        private static void LoadCopy(List<GameObject> theScene)
        {
            World.AddToScene(CopyScene(theScene, new Dictionary<object, object>(), false));
        }

        // One frame: Start, fixed steps (FixedUpdate, physics, triggers), Update, coroutines,
        // LateUpdate, audio, OnGUI, gizmos, then end-of-frame destruction and level loads.
        public static void Step(int nFrames = 1, float fDeltaTime = 0.02f)
        {
            for (int n = 0; n < nFrames; n++)
            {
                Time.Advance(fDeltaTime);
                World.RunStarts();
                if (World.bPlaying)
                {
                    while (Time.TakeFixedStep())
                    {
                        World.RunStarts();
                        World.SendAll("FixedUpdate", true);
                        Physics.Simulate();
                        World.RunCoroutines(w => w is WaitForFixedUpdate);
                    }
                }
                World.RunStarts();
                World.SendAll("Update", true);
                World.RunCoroutines(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
                World.SendAll("LateUpdate", true);
                if (World.bPlaying) AudioSource.AdvanceAll(fDeltaTime);
                GUI.BeginFrame();
                World.SendAll("OnGUI");
                GUI.EndFrame();
                if (World.bEditor) World.SendAll("OnDrawGizmos");
                World.RunCoroutines(w => w is WaitForEndOfFrame);
                World.ProcessDestroyQueue();
                World.LoadPendingLevel();
                Input.EndFrame();
                if (Application._bQuitRequested) { Quit(); return; }
            }
        }

        public static void PressKey(KeyCode theKey) => Input.Press(theKey);

        // The user's answer for the GUI control with this label; the control returns it once.
        public static void AnswerControl(string sLabel, object theValue) => GUI.Answer(sLabel, theValue);

        // Quit: OnApplicationQuit, then every object's OnDisable and OnDestroy. In the editor this
        // leaves play mode and the edit scene comes back.
        public static void Quit()
        {
            Application._bQuitRequested = false;
            if (!World.bPlaying) return;
            foreach (MonoBehaviour mb in World.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
                if (mb._bAwoken) World.Send(mb, "OnApplicationQuit");
            foreach (GameObject g in World.SceneObjects().Where(g => g.transform.parent == null)) World.DestroyNow(g);
            World.Reset();
            PlayerPrefs.Save();
            World.bPlaying = false;
            if (World.bEditor && _theEditScene != null) LoadCopy(_theEditScene);
            _theEditScene = null;
        }

        internal static void Record(string sLine)
        {
            theLog.Add(sLine);
            if (bEchoLog) Console.WriteLine(sLine);
        }
    }
}
