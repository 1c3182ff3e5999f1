// Stand-in for Unity (UnityEngine): immediate-mode GUI. Nothing is drawn: the text of a label,
// window or text field shown during a frame's OnGUI is printed when it first appears or changes,
// so that a run shows what a player would see. A control returns the value it was given unless
// the host, acting as the user, has answered the control with that label (returned once).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() : this("") { }
        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public string text { get; set; }
        public string tooltip { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Only the name and the normal text colour are copied, whereas Unity's copy constructor
        /// copies every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other) { name = other.name; normal = new GUIStyleState { textColor = other.normal.textColor }; }
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        private static HashSet<string> _theShownBefore = new HashSet<string>();
        private static HashSet<string> _theShownNow = new HashSet<string>();
        private static readonly Dictionary<string, Queue<object>> _theAnswers = new Dictionary<string, Queue<object>>();
        private static readonly Dictionary<string, int> _theOccurrences = new Dictionary<string, int>();
        private static bool _bInFrame;

        public delegate void WindowFunction(int id);

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static GUISkin skin { get; set; } = (GUISkin)Activator.CreateInstance(typeof(GUISkin), true);
        internal static string sNextControlName;
        internal static string sFocusedControl = "";

        // ---------------------------------------------------------------- the host's side
        internal static void Answer(string sLabel, object theValue)
        {
            if (!_theAnswers.TryGetValue(sLabel, out Queue<object> q)) _theAnswers[sLabel] = q = new Queue<object>();
            q.Enqueue(theValue);
        }

        // The host's answer for this label, if any: "label#n" answers the n-th control with that
        // label since the last repaint began, "label" the next one. A disabled control takes none.
        internal static bool TakeAnswer(string sLabel, out object theAnswer)
        {
            theAnswer = null;
            if (sLabel == null) return false;
            int n = _theOccurrences.TryGetValue(sLabel, out int k) ? k : 0;
            _theOccurrences[sLabel] = n + 1;
            if (!enabled) return false;
            foreach (string sKey in new[] { sLabel + "#" + n, sLabel })
            {
                if (!_theAnswers.TryGetValue(sKey, out Queue<object> q)) continue;
                theAnswer = q.Dequeue();
                if (q.Count == 0) _theAnswers.Remove(sKey);
                return true;
            }
            return false;
        }

        internal static void BeginRepaint() => _theOccurrences.Clear();

        // A control returns its value unless answered; GUI.changed follows a changed value.
        internal static T Control<T>(string sLabel, T theValue)
        {
            if (!TakeAnswer(sLabel, out object theAnswer)) return theValue;
            T theResult = theAnswer is T t ? t : (T)Convert.ChangeType(theAnswer, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            if (!Equals(theResult, theValue)) changed = true;
            return theResult;
        }

        internal static void BeginFrame()
        {
            _theShownBefore = _theShownNow;
            _theShownNow = new HashSet<string>();
            _bInFrame = true;
            BeginRepaint();
        }

        internal static void EndFrame() => _bInFrame = false;

        internal static void Reset()
        {
            _theShownBefore.Clear();
            _theShownNow.Clear();
            _theAnswers.Clear();
        }

        // Printed when it first appears or changes during a frame's OnGUI.
        internal static void Show(string sKind, string sText)
        {
            if (!_bInFrame || string.IsNullOrEmpty(sText)) return;
            string sKey = sKind + ": " + sText;
            if (_theShownNow.Add(sKey) && !_theShownBefore.Contains(sKey)) UnityHost.Record("GUI " + sKey);
        }

        // ---------------------------------------------------------------- controls
        public static void Label(Rect position, string text) => Show("Label", text);
        public static void Label(Rect position, string text, GUIStyle style) => Show("Label", text);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Show("Window", text);
            func?.Invoke(id);
            // The rect comes back unchanged, whereas Unity returns it moved wherever the user
            // dragged the window.
            return clientRect;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Window(id, clientRect, func, text);

        public static void SetNextControlName(string name) => sNextControlName = name;
        public static void FocusControl(string name) => sFocusedControl = name ?? "";
    }

    public static class GUILayout
    {
        /// <summary>
        /// The width is dropped, because no layout is computed here.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Show("Label", text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Show("Label", text);
        public static void Label(Texture image, params GUILayoutOption[] options) { }

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Control(text, false);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Control(text, false);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Control(content?.text, false);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Control(content?.text, false);

        /// <summary>
        /// The text comes back as given and no host answer is taken, so the field is never edited
        /// here, whereas Unity returns what the user typed.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Show("TextField", text); return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show("TextField", text); return text; }
    }
}
