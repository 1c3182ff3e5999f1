// Stand-in for Unity (UnityEngine): immediate-mode GUI. Nothing is drawn: the text of a label,
// window or text field shown during a frame's OnGUI is printed when it first appears or changes,
// so that a run shows what a player would see. A control returns the value it was given unless
// the host, acting as the user, has answered the control with that label (returned once).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIContent
    {
        public GUIContent() : this("") { }
        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image) : this(text) { this.image = image; }
        public GUIContent(Texture image) : this("") { this.image = image; }
        public GUIContent(GUIContent src) : this(src.text, src.tooltip) { image = src.image; }
        public string text { get; set; }
        public string tooltip { get; set; }
        public Texture image { get; set; }
        public static GUIContent none => new GUIContent("");
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string sKind, float fValue) { }
    }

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
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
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
        public static void Label(Rect position, GUIContent content) => Show("Label", content?.text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Show("Label", content?.text);
        public static void Box(Rect position, string text) => Show("Box", text);
        public static void Box(Rect position, string text, GUIStyle style) => Show("Box", text);
        public static bool Button(Rect position, string text) => Control(text, false);
        public static bool Button(Rect position, string text, GUIStyle style) => Control(text, false);
        public static string TextField(Rect position, string text) { Show("TextField", text); return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { Show("TextField", text); return text; }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Show("Window", text);
            func?.Invoke(id);
            return clientRect;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Window(id, clientRect, func, text);

        public static void SetNextControlName(string name) => sNextControlName = name;
        public static void FocusControl(string name) => sFocusedControl = name ?? "";
        public static string GetNameOfFocusedControl() => sFocusedControl;
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand ? 1 : 0);

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Show("Label", text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Show("Label", text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => GUI.Show("Label", content?.text);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Show("Label", content?.text);
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { }

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Control(text, false);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Control(text, false);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Control(content?.text, false);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Control(content?.text, false);

        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Show("TextField", text); return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show("TextField", text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Control(text, value);
    }
}
