/*
 * Draws a custom inspector for RealSpace3D_Occluder. On each GUI pass it records the target's
 * show, color and transmission fields, then draws controls that write straight into the target.
 * When Unity reports a change, it marks the target dirty and calls the target's own update method
 * only for each field whose value differs from the recorded one. The Moveable toggle is greyed out
 * in play mode, and a logo loaded in Awake is drawn when it exists.
 */
using System;
using RealSpace3D;
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;

namespace RealSpace3DEditor
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(RealSpace3D_Occluder))]
    public class RealSpace3D_Occluder_Editor : Editor
    {
        /// <summary>
        /// The popup stores an index into this array, so nOccluderColor 0 means Black and 9 means
        /// Yellow.
        /// </summary>
        private readonly String[] sOccluderColors = { "Black", "Blue", "Clear", "Cyan", "Gray", "Green", "Magenta", "Red", "White", "Yellow" };

        /// <summary>
        /// These hold the values from before the controls ran, so each pass can tell which field
        /// the user changed.
        /// </summary>
        private bool _bPrevShowOccluder = false;
        private int _nPrevColor;
        private int _nPrevTransmissionStrength;
        private RealSpace3D_Occluder _theTarget;
        private Texture2D vsLogo;

        private void Awake()
        {
            // The target is cast and cached once, and later passes reuse it.
            _theTarget = (RealSpace3D_Occluder)target;
            vsLogo = (Texture2D)AssetDatabase.LoadAssetAtPath(RealSpace3D_XMLDrone.Instance.GetLogoPath(), typeof(Texture2D));

            // Unity's bool test on an Object is false for null or a missing asset, so a missing
            // logo only gives a warning and skips the label.
            if (!vsLogo)
                Debug.LogWarning("RealSpace3D missing non-critical asset.");
        }

        private void OnApplicationQuit()
        {
                
        }

        private void OnDisable()
        {
        }

        private void OnEnable()
        {
            
        }

        //******************************************
        //              Main Inspector.
        //******************************************
        public override void OnInspectorGUI()
        {
            // Recorded on each pass before the controls change the target, so each edit can be
            // undone.
            Undo.RecordObject(_theTarget, "RealSpace3D Inspector");

            if (vsLogo)
                GUILayout.Label(vsLogo);
            
            _bPrevShowOccluder = _theTarget.bShowOccluder;
            _nPrevColor = _theTarget.nOccluderColor;
            _nPrevTransmissionStrength = _theTarget.nTransmissionStrength;

            _theTarget.nOccluderColor = EditorGUILayout.Popup("Occluder Color", _theTarget.nOccluderColor, sOccluderColors, GUILayout.Width(250));

            _theTarget.bShowOccluder = EditorGUILayout.Toggle(new GUIContent("Reveal Occluder:", "Reveal the occluder."), _theTarget.bShowOccluder);

            // This call and the Enable call must bracket the toggle, because GUI.enabled stays
            // false for every later control until it is reset.
            DisableEntry_WhenApplicationPlaying();
            _theTarget.bMoveable = EditorGUILayout.Toggle(new GUIContent("Moveable", "Occluder moves"), _theTarget.bMoveable);
            EnableEntry_WhenApplicationPlaying();

            // Integer division snaps the slider down to a multiple of 25: 60 gives 60/25 = 2,
            // which becomes 50, 99 gives 75 and 100 stays 100.
            _theTarget.nTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nTransmissionStrength, 25, 100) / 25);

            if (GUI.changed)
            {
                EditorUtility.SetDirty(_theTarget);
                // Each update call fires only when its own field changed, so changing the color
                // does not resend the transmission strength.
                if (_bPrevShowOccluder != _theTarget.bShowOccluder)
                    _theTarget.ShowOccluder(_theTarget.bShowOccluder);

                if (_nPrevColor != _theTarget.nOccluderColor)
                    _theTarget.ColorOccluder();

                if (_nPrevTransmissionStrength != _theTarget.nTransmissionStrength)
                    _theTarget.SendTransmissionStrength();
            }
        }

        private void DisableEntry_WhenApplicationPlaying()
        {
            if (Application.isPlaying)
                GUI.enabled = false;
        }

        /// <summary>
        /// Unlike the play-mode pair, these set GUI.enabled whatever mode the editor is in.
        /// </summary>
        private void DisableEntry_WhenEditMode()
        {
            GUI.enabled = false;
        }

        private void EnableEntry_WhenApplicationPlaying()
        {
            if (Application.isPlaying)
                GUI.enabled = true;
        }

        private void EnableEntry_WhenEditMode()
        {
            GUI.enabled = true;
        }
    }
}
