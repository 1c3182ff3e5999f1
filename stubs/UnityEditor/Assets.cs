// Stand-in for Unity's editor (UnityEditor): assets, prefabs, selection, undo, dialogs, the tag
// manager's serialized layers, build settings, script execution order and scene dirtiness.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // inspector repaint) ends, it becomes an undo step.
        private static readonly Dictionary<Object, object> _thePending = new Dictionary<Object, object>();
        private static readonly Stack<(Object, object)> _theSteps = new Stack<(Object, object)>();

        public static void RecordObject(Object objectToUndo, string name)
        {
            if (!_thePending.ContainsKey(objectToUndo))
            {
                object theState = RuntimeHelpers.GetUninitializedObject(objectToUndo.GetType());
                World.CopySerialized(objectToUndo, theState, new Dictionary<object, object>(), 0);
                _thePending[objectToUndo] = theState;
            }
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
            foreach (KeyValuePair<Object, object> p in _thePending) _theSteps.Push((p.Key, p.Value));
            _thePending.Clear();
        }
    }

    public static class EditorUtility
    {
        /// <summary>
        /// Does nothing in this stub; Unity marks the object as changed so the editor saves it.
        /// </summary>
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
        /// <summary>
        /// Settable in this stub; in Unity it is read-only and changes through
        /// EditorUserBuildSettings.SwitchActiveBuildTarget.
        /// </summary>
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
        /// <summary>
        /// Returns true and marks nothing in this stub; Unity flags the scene as modified so it
        /// gets saved.
        /// </summary>
        public static bool MarkSceneDirty(UnityEngine.SceneManagement.Scene scene) => true;
    }
}
