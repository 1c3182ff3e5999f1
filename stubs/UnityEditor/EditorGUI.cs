// Stand-in for Unity's editor (UnityEditor): inspector controls. Nothing is drawn; a control
// returns the value it was given unless the host, acting as the user, answered the control
// with its label (see UnityHost.AnswerControl), which it returns once.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorStyles
    {
        public static GUIStyle whiteLabel { get; } = new GUIStyle { name = "whiteLabel" };
        public static GUIStyle whiteBoldLabel { get; } = new GUIStyle { name = "whiteBoldLabel" };
    }

    public static class EditorGUIUtility
    {
        public static float labelWidth { get; set; } = 150f;
    }

    public static class EditorGUI
    {
        public static void FocusTextInControl(string name) => GUI.FocusControl(name);
    }

    public static class EditorGUILayout
    {
        private static T Answer<T>(string sLabel, T theValue, Func<object, T> theConvert)
        {
            if (!GUI.TakeAnswer(sLabel, out object theAnswer)) return theValue;
            T theResult = theConvert(theAnswer);
            if (!Equals(theResult, theValue)) GUI.changed = true;
            return theResult;
        }

        private static T Plain<T>(string sLabel, T theValue) =>
            Answer(sLabel, theValue, o => o is T t ? t : (T)Convert.ChangeType(o, typeof(T), System.Globalization.CultureInfo.InvariantCulture));

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space() { }

        public static void LabelField(string label, params GUILayoutOption[] options) { }

        public static bool Foldout(bool foldout, string content) => Plain(content, foldout);
        public static bool Foldout(bool foldout, GUIContent content) => Plain(content?.text, foldout);

        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options) => Plain(label?.text, value);

        public static string TextField(string text, params GUILayoutOption[] options) => Plain("", text);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => Plain("", text);
        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options) => Plain(label?.text, text);
        public static string TextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options) => Plain(label?.text, text);

        public static int IntField(string label, int value, params GUILayoutOption[] options) => Plain(label, value);

        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Plain(label, value);
        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Plain(label?.text, value);

        public static int IntSlider(GUIContent label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) => Plain(label?.text, value);

        // An answer may be the option's index or its text.
        private static int Choice(string sLabel, int nSelected, string[] theOptions) =>
            Answer(sLabel, nSelected, o => o is string s ? Array.IndexOf(theOptions, s) : Convert.ToInt32(o));

        /// <summary>
        /// An answer text that is not among the options yields -1 here; in Unity a user's pick
        /// always returns an index within the options.
        /// </summary>
        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Choice(label, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Choice(label?.text, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) =>
            Choice(label?.text, selectedIndex, Array.ConvertAll(displayedOptions, c => c.text));

        public static Enum EnumPopup(GUIContent label, Enum selected, params GUILayoutOption[] options) =>
            Answer(label?.text, selected, o => o is string s ? (Enum)Enum.Parse(selected.GetType(), s) : (Enum)Enum.ToObject(selected.GetType(), o));

        /// <summary>
        /// objType and allowSceneObjects are ignored, so an answer of any Object type is returned;
        /// Unity's field accepts only objects assignable to objType.
        /// </summary>
        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => Answer("", obj, o => o as Object);
    }
}
