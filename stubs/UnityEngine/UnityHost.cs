// Stand-in only: the host's side of Unity (the editor or player program that loads the plug-in).
// It opens a project folder in the editor or as a player, enters play mode, steps frames,
// presses keys, answers GUI controls as the user and quits. Kept small on purpose.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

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
            GUI.Reset();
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
            ReloadScripts();
        }

        // A script domain reload, as Unity does when a project opens and when play mode starts:
        // the static fields of the script assemblies (those defining Unity objects) return to
        // their initial values, read from a fresh copy of the assembly. Explicit static
        // constructors ([InitializeOnLoad]) are the editor's to run.
        private static void ReloadScripts()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == typeof(Object).Assembly || a.GetName().Name == "UnityEditor" || a.IsDynamic || a.Location == "" || AssemblyLoadContext.GetLoadContext(a) != AssemblyLoadContext.Default) continue;
                Type[] theTypes = Types(a);
                if (!theTypes.Any(t => typeof(Object).IsAssignableFrom(t))) continue;
                AssemblyLoadContext theFresh = new AssemblyLoadContext(null, true);
                Assembly theCopy = theFresh.LoadFromAssemblyPath(a.Location);
                foreach (Type t in theTypes.Where(t => !t.ContainsGenericParameters))
                {
                    Type theCopyType = theCopy.GetType(t.FullName);
                    bool bInitializers = (t.Attributes & TypeAttributes.BeforeFieldInit) != 0 && theCopyType != null;
                    if (bInitializers) RuntimeHelpers.RunClassConstructor(theCopyType.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    {
                        object theInitial = bInitializers ? theCopyType.GetField(f.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) : null;
                        bool bPlain = theInitial != null && (theInitial is string || theInitial.GetType().IsPrimitive || theInitial.GetType().IsEnum);
                        if (bPlain && f.FieldType.IsEnum) theInitial = Enum.ToObject(f.FieldType, Convert.ToInt64(theInitial));
                        f.SetValue(null, bPlain ? theInitial : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
                theFresh.Unload();
            }
        }

        private static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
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
            ReloadScripts();
            LoadCopy(_theEditScene);
        }

        private static List<GameObject> CopyScene(List<GameObject> theRoots, Dictionary<object, object> theMap, bool bAsAsset)
        {
            List<(Component, Component)> thePairs = new List<(Component, Component)>();
            List<GameObject> theCopies = theRoots.Select(g => World.CloneObjects(g, null, theMap, true, thePairs)).ToList();
            World.bCopySceneAssets = true;
            World.CopyFields(thePairs, theMap);
            World.bCopySceneAssets = false;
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
                    }
                }
                World.RunStarts();
                World.SendAll("Update", true);
                World.RunCoroutines();
                World.SendAll("LateUpdate", true);
                if (World.bPlaying) AudioSource.AdvanceAll(fDeltaTime);
                GUI.BeginFrame();
                World.SendAll("OnGUI");
                GUI.EndFrame();
                if (World.bEditor) World.SendAll("OnDrawGizmos");
                World.ProcessDestroyQueue();
                World.LoadPendingLevel();
                Input.EndFrame();
                if (Application._bQuitRequested) { Quit(); return; }
            }
        }

        public static void PressKey(KeyCode theKey) => Input.Press(theKey);

        // The user's answer for the GUI control with this label; the control returns it once.
        public static void AnswerControl(string sLabel, object theValue) => GUI.Answer(sLabel, theValue);

        // Quit: OnApplicationQuit in play mode, then every object's OnDisable and OnDestroy. In
        // the editor, quitting play mode brings the edit scene back; quitting edit mode closes
        // the editor.
        public static void Quit()
        {
            Application._bQuitRequested = false;
            bool bWasPlaying = World.bPlaying;
            if (bWasPlaying)
                foreach (MonoBehaviour mb in World.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
                    if (mb._bAwoken) World.Send(mb, "OnApplicationQuit");
            foreach (GameObject g in World.SceneObjects().Where(g => g.transform.parent == null)) World.DestroyNow(g);
            World.Reset();
            PlayerPrefs.Save();
            World.bPlaying = false;
            if (World.bEditor && bWasPlaying && _theEditScene != null) LoadCopy(_theEditScene);
            _theEditScene = null;
        }

        internal static void Record(string sLine)
        {
            theLog.Add(sLine);
            if (bEchoLog) Console.WriteLine(sLine);
        }
    }
}
