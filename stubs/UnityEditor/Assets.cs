// Stand-in for Unity's editor (UnityEditor): assets, prefabs, selection, undo, dialogs, the tag
// manager's serialized layers, build settings, script execution order and scene dirtiness.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        private static string FullPath(string sAssetPath) => Path.GetDirectoryName(Application.dataPath) + "/" + sAssetPath.Replace('\\', '/').TrimStart('/');

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            string sFile = FullPath(assetPath);
            if (!File.Exists(sFile)) return null;
            Object theAsset = Resources.LoadFile(sFile);
            return theAsset != null && type.IsInstanceOfType(theAsset) ? theAsset : null;
        }


        // Only the tag manager is served this way.
        public static Object[] LoadAllAssetsAtPath(string assetPath) =>
            assetPath == "ProjectSettings/TagManager.asset" ? new Object[] { new TagManagerAsset() } : new Object[0];

        public static string GetAssetPath(Object assetObject) =>
            assetObject != null && Resources.theAssetPaths.TryGetValue(assetObject, out string s) ? s : "";

    }

    internal class TagManagerAsset : Object
    {
        internal string[] theLayers = TagManager.Read();
    }

    public class SerializedObject
    {
        private readonly Object _theObject;
        public SerializedObject(Object obj) { _theObject = obj; }

        public SerializedProperty FindProperty(string propertyPath) =>
            _theObject is TagManagerAsset theTags && propertyPath == "layers" ? new SerializedProperty(theTags.theLayers, -1) : null;

        public bool ApplyModifiedProperties()
        {
            if (_theObject is TagManagerAsset theTags) TagManager.Write(theTags.theLayers);
            return true;
        }
    }

    public class SerializedProperty
    {
        private readonly string[] _theArray;
        private readonly int _nIndex;
        internal SerializedProperty(string[] theArray, int nIndex) { _theArray = theArray; _nIndex = nIndex; }

        public int arraySize => _theArray.Length;
        public SerializedProperty GetArrayElementAtIndex(int index) => new SerializedProperty(_theArray, index);
        public string stringValue { get => _theArray[_nIndex]; set => _theArray[_nIndex] = value ?? ""; }
    }

    public static class PrefabUtility
    {
        // A scene copy of the prefab, named as the prefab.
        public static Object InstantiatePrefab(Object target)
        {
            Object theCopy = Object.Instantiate(target);
            theCopy.name = target.name;
            return theCopy;
        }
    }

    public static class Selection
    {
        public static Object activeObject { get; set; }
    }

    public static class Undo
    {
        // An object's state from its first record in an event; when the event (the host's
        // inspector repaint) ends, a state that differs from the object's becomes an undo step.
        private static readonly Dictionary<Object, object> _thePending = new Dictionary<Object, object>();
        private static readonly Stack<(Object, object)> _theSteps = new Stack<(Object, object)>();

        public static void RecordObject(Object objectToUndo, string name)
        {
            if (!_thePending.ContainsKey(objectToUndo)) _thePending[objectToUndo] = State(objectToUndo);
        }

        // The host's Edit/Undo: the last step's object gets its recorded state back.
        public static void PerformUndo()
        {
            Flush();
            if (_theSteps.Count == 0) return;
            (Object theObject, object theState) = _theSteps.Pop();
            World.CopySerialized(theState, theObject, new Dictionary<object, object>(), 0);
        }

        internal static void Flush()
        {
            foreach (KeyValuePair<Object, object> p in _thePending)
                if (!SameFields(p.Value, State(p.Key))) _theSteps.Push((p.Key, p.Value));
            _thePending.Clear();
        }

        private static object State(Object o)
        {
            object theState = RuntimeHelpers.GetUninitializedObject(o.GetType());
            World.CopySerialized(o, theState, new Dictionary<object, object>(), 0);
            return theState;
        }

        private static bool Same(object a, object b) =>
            a is IList la && b is IList lb ? la.Count == lb.Count && Enumerable.Range(0, la.Count).All(i => Same(la[i], lb[i]))
            : a == null || b == null || a is Object || a is string || a.GetType().IsValueType ? Equals(a, b) : SameFields(a, b);

        private static bool SameFields(object a, object b)
        {
            for (Type t = a.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (World.IsSerializedField(f) && !Same(f.GetValue(a), f.GetValue(b))) return false;
            return true;
        }
    }

    public static class EditorUtility
    {
        public static void SetDirty(Object target) { }

        // Printed; the host's queued answer (a button index), else the first button.
        public static bool DisplayDialog(string title, string message, string ok, string cancel = "")
        {
            UnityHost.Record("Dialog: " + title + " | " + message + " [" + ok + (cancel == "" ? "" : " / " + cancel) + "]");
            return EditorHost.TakeDialogAnswer() == 0;
        }

        public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt)
        {
            UnityHost.Record("Dialog: " + title + " | " + message + " [" + ok + " / " + cancel + " / " + alt + "]");
            return EditorHost.TakeDialogAnswer();
        }
    }

    public enum BuildTarget
    {
        iOS = 9, Android = 13, StandaloneLinux64 = 24
    }

    public static class EditorUserBuildSettings
    {
        public static BuildTarget activeBuildTarget { get; set; } = BuildTarget.StandaloneLinux64;
    }

    public class MonoScript : TextAsset
    {
        internal Type theClass;
        public Type GetClass() => theClass;
    }

    public static class MonoImporter
    {
        // A MonoScript per MonoBehaviour class of the loaded scripts, named after it.
        public static MonoScript[] GetAllRuntimeMonoScripts() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(a) == System.Runtime.Loader.AssemblyLoadContext.Default && a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine") && !a.GetReferencedAssemblies().Any(r => r.Name == "UnityEditor") && a.GetName().Name != "UnityEditor")
                .SelectMany(a => a.GetTypes()).Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => new MonoScript { name = t.Name, theClass = t }).ToArray();

        public static int GetExecutionOrder(MonoScript script) => World.ExecutionOrder(script.theClass);
        public static void SetExecutionOrder(MonoScript script, int order) => World.theExecutionOrder[script.theClass] = order;
    }
}

namespace UnityEditor.SceneManagement
{
    public static class EditorSceneManager
    {
        public static bool MarkSceneDirty(UnityEngine.SceneManagement.Scene scene) => true;
    }
}
