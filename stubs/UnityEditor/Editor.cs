// Stand-in for Unity's editor (UnityEditor): inspectors, menus, load-time attributes, and the
// host's side of the editor (opening it, clicking a menu, answering dialogs). Kept plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CanEditMultipleObjects : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomEditor : Attribute
    {
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        internal Type inspectedType { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public MenuItem(string itemName, bool isValidateFunction, int priority) { menuItem = itemName; validate = isValidateFunction; this.priority = priority; }
        public string menuItem;
        public bool validate;
        public int priority;
    }

    public class Editor : ScriptableObject
    {
        public Object target { get; set; }
        public Object[] targets => target == null ? new Object[0] : new[] { target };
        public virtual void OnInspectorGUI() { }

        // Finds the [CustomEditor] for the object's type, sets its target, sends Awake/OnEnable.
        public static Editor CreateEditor(Object targetObject)
        {
            Type theEditorType = EditorHost.EditorTypes()
                .FirstOrDefault(t => t.GetCustomAttributes<CustomEditor>().Any(a => a.inspectedType == targetObject.GetType()));
            if (theEditorType == null) return null;
            Editor theEditor = (Editor)Activator.CreateInstance(theEditorType, true);
            theEditor.target = targetObject;
            World.SendScriptableMessage(theEditor, "Awake");
            World.SendScriptableMessage(theEditor, "OnEnable");
            return theEditor;
        }
    }

    // Stand-in only: the host's side of the editor.
    public static class EditorHost
    {
        private static readonly Queue<int> _theDialogAnswers = new Queue<int>();

        internal static IEnumerable<Type> EditorTypes() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => AssemblyLoadContext.GetLoadContext(a) == AssemblyLoadContext.Default && a.GetReferencedAssemblies().Any(r => r.Name == "UnityEditor"))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });

        // Opening the editor loads the project's editor assemblies and runs their
        // [InitializeOnLoad] static constructors, each time in a fresh copy of the assembly, as
        // Unity does in a freshly loaded script domain.
        public static void Open()
        {
            foreach (string sFile in Directory.GetFiles(Application.dataPath, "*.dll", SearchOption.AllDirectories).Where(f => f.Replace('\\', '/').Contains("/Editor/")))
                Assembly.LoadFrom(sFile);
            foreach (Assembly a in EditorTypes().Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)).Select(t => t.Assembly).Distinct().ToList())
            {
                AssemblyLoadContext theFresh = new AssemblyLoadContext(null, true);
                foreach (Type t in theFresh.LoadFromAssemblyPath(a.Location).GetTypes().Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)))
                {
                    try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); }
                    catch (TypeInitializationException e) { Debug.LogException(e.InnerException); }
                }
                theFresh.Unload();
            }
        }

        // The user's answer for the next dialog: the index of the button pressed (0 is the first).
        public static void QueueDialogAnswer(int nButton) => _theDialogAnswers.Enqueue(nButton);
        internal static int TakeDialogAnswer() => _theDialogAnswers.Count > 0 ? _theDialogAnswers.Dequeue() : 0;

        // One repaint of the inspector window.
        public static void InspectorGUI(Editor theEditor)
        {
            GUI.BeginRepaint();
            GUI.changed = false;
            theEditor.OnInspectorGUI();
            Undo.Flush();
        }
    }

    public static class EditorApplication
    {
        public static bool isPlaying => Application.isPlaying;

        // The host's menu click: runs the method that carries the [MenuItem].
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            MethodInfo theMethod = EditorHost.EditorTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttributes<MenuItem>().Any(a => a.menuItem == menuItemPath && !a.validate));
            if (theMethod == null) return false;
            try { theMethod.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }
}
