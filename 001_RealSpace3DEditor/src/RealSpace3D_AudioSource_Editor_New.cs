/*
 * Draws a custom inspector for RealSpace3D_AudioSource_SpatialParameters with three sections:
 * audio playback, advanced audio properties and optimizations. Each OnInspectorGUI pass records an
 * undo step and snapshots slot 0 of theSoundOptions into the bPrev fields. It then draws controls
 * that write straight into the target and, when GUI.changed is set, compares the result with the
 * snapshot. In play mode, changed slot 0 values are forwarded to the target's rs3d_Set methods. In
 * edit mode, the optimize flag is pushed and Play 3D Sound and Play Ambisonics are kept from both
 * being on. Paired helper methods clear and restore GUI.enabled to grey out controls while
 * playing, while ambisonics is on, or while the microphone is in use.
 */
using UnityEditor;
using UnityEngine;
using RealSpace3D;

namespace RealSpace3DEditor
{
    [CustomEditor(typeof(RealSpace3D_AudioSource_SpatialParameters))]
    [CanEditMultipleObjects]
    public class RealSpace3D_AudioSource_Editor_New : Editor
    {
        //----------------------------------------------------

        bool bAudioClipEntered = false;
        /// <summary>
        /// Values of slot 0 taken at the start of each pass; the GUI.changed block compares against
        /// them so it forwards only values that moved during this pass.
        /// </summary>
        bool bPrevFastSpatialization = false, bPrevDopplerDamper = false, bPrevUseHRTFInterpolation = false, bPrevFXReverb = false;
        bool bPrevPlay3DSound = false, bPrevPlayAmbisonics = false, bPrevUseMicrophone = false, bPrevCombineAmbisonics = false, bPrevCombineAmbisonicsType = false;
        /// <summary>
        /// The Play3D and PlayAmbisonics flags let each channel mismatch warning log once; the
        /// changed block sets a flag back to true when the clip's channel count fits its playback
        /// type again.
        /// </summary>
        bool bWarnOnce_Play3D = true, bWarnOnce_PlayAmbisonics = true, bWarnOnce_MultiOutput = true;
        double lfPrevDirectArrival = 0.0, lfPrevEarlyReflections = 0.0, lfPrevLateTail = 0.0;

        //----------------------------------------------------

        public Rect windowRect = new Rect(20, 20, 120, 50);

        /// <summary>
        /// Hour, minute and second parts of the clip length and of the elapsed play time, filled by
        /// ConvertAudioLength and turned into TimeSpan text.
        /// </summary>
        int _nHours = 0, _nMins = 0, _nSecs = 0, _nRunTimeHours = 0, _nRunTimeMins = 0, _nRunTimeSecs = 0;
        Texture2D vsLogo = null;

        RealSpace3D_AudioSource_SpatialParameters _theTarget;

        //----------------------------------------------------
        // Awake
        void Awake()
        {
            // Every later method reads the target through this cached cast, so it has to be set
            // here before the first GUI pass.
            _theTarget = target as RealSpace3D_AudioSource_SpatialParameters;

            Undo.RecordObject(_theTarget, "RealSpace3D Inspector");

            //--------------------------------------
            // logo
            vsLogo = AssetDatabase.LoadAssetAtPath(RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance.GetLogoPath(), typeof(Texture2D)) as Texture2D;

            // A missing logo is not fatal: the warning is logged and OnInspectorGUI simply skips
            // drawing it.
            if (!vsLogo) { Debug.LogWarning("RealSpace3D missing non-critical asset"); }
            //--------------------------------------

            if (!Application.isPlaying)
            {
                // Reset only outside play mode, so during play the stored number of shown clips is
                // kept.
                _theTarget.nShownClips = 0; // via Awake for now
            }
        }

        //----------------------------------------------------
        // OnInspectorGUI
        public override void OnInspectorGUI()
        {
            //----------------------------------------------------

            // Recorded before any control changes the target, so undo brings back the values
            // this pass started from.
            Undo.RecordObject(_theTarget, "RealSpace3D Inspector");

            if (vsLogo) { GUILayout.Label(vsLogo); }

            // Pinned to one on every pass. nShownClips is raised to this value below, so in edit
            // mode, where Awake zeroed it, the clip loops run once.
            _theTarget.nNodeCount = 1;

            //----------------------------------------------------

            bAudioClipEntered = false;

            // The snapshot is skipped when the options array is null. Only slot 0 is read,
            // matching the play mode forwarding, which sends slot 0 values only. bPrevFXReverb is
            // reset to false rather than read.
            if (_theTarget.theSoundOptions != null)
            {
                bPrevDopplerDamper = _theTarget.theSoundOptions[0].bDopplerDamper;
                bPrevUseHRTFInterpolation = _theTarget.theSoundOptions[0].bUseHRTFInterpolation;
                bPrevFXReverb = false;
                bPrevPlay3DSound = _theTarget.theSoundOptions[0].bPlay3DSound;
                bPrevPlayAmbisonics = _theTarget.theSoundOptions[0].bPlayAmbisonics;
                bPrevUseMicrophone = _theTarget.theSoundOptions[0].bUseMicrophone;
                bPrevCombineAmbisonics = _theTarget.theSoundOptions[0].bCombineAmbisonics;
                bPrevCombineAmbisonicsType = _theTarget.theSoundOptions[0].bCombineAmbisonicsType_Input;
                lfPrevDirectArrival = _theTarget.theSoundOptions[0].lfDirectArrival;
                lfPrevEarlyReflections = _theTarget.theSoundOptions[0].lfEarlyReflections;
                lfPrevLateTail = _theTarget.theSoundOptions[0].lfLateTail;
            }

            //--------------------------------------------------------------
            // GameObject Inspector

            EditorGUILayout.BeginVertical(); // - BG BEGIN

            // The foldout state lives on the target component, so it survives reselection and is
            // saved with the object.
            _theTarget.bShowAudioClips = EditorGUILayout.Foldout(_theTarget.bShowAudioClips, "Audio Playback:");
            EditorGUILayout.Space();

            if (_theTarget.bShowAudioClips && Selection.activeObject != null)
            {
                // nShownClips is raised only while this foldout is open and something is selected.
                // After Awake zeroes it in edit mode, the advanced section below stays empty until
                // Audio Playback has been expanded once.
                if (_theTarget.nNodeCount > _theTarget.nShownClips)
                {
                    _theTarget.nShownClips = _theTarget.nNodeCount;
                }

                //----------------------------------------------------
                for (int i = 0; i < _theTarget.nShownClips; i++)
                {

                    // The clip name field is display only: GUI.enabled is cleared before it and
                    // forced back to true right after, whatever the microphone helpers set in
                    // between.
                    GUI.enabled = false;
                    DisableMicInUse(_theTarget, i);
                    string sAudioClipName = string.Empty;
                    // With no clip assigned, the field shows an empty name.
                    if (_theTarget.rsAudioClip == null) 
                    {
                        sAudioClipName = string.Empty;
                    }
                    else 
                    {
                        sAudioClipName = _theTarget.rsAudioClip.name;
                    }
                    EditorGUILayout.TextField(new GUIContent("Audio Clip: ", "Audio clip selected."), sAudioClipName, GUILayout.Width(350));
                    EnableMicInUse(_theTarget, i);
                    GUI.enabled = true;

                    // bAudioClipEntered is reset at the top of each pass and ends up holding the
                    // last slot's result. Both the channel warnings and the output count in the
                    // changed block depend on it.
                    if (_theTarget.rsAudioClip == null)
                    {
                        bAudioClipEntered = false;
                    }
                    else
                    {
                        bAudioClipEntered = true;

                        if (_theTarget.rsAudioClip != null)
                        {
                            GUI.enabled = false;
                            // Length and elapsed time are drawn only while the object is active,
                            // but the clip's asset path is written back to the target each time
                            // this runs.
                            if (_theTarget.gameObject.activeSelf)
                            {
                                _theTarget.sAudioClipPath = AssetDatabase.GetAssetPath(_theTarget.rsAudioClip);

                                ConvertAudioLength(_theTarget.rsAudioClip.length, out _nHours, out _nMins, out _nSecs);

                                System.TimeSpan ts = new System.TimeSpan(_nHours, _nMins, _nSecs);

                                // Because GUI is disabled here, the field returns the formatted
                                // length unchanged, and that text is what sAudioClipLength stores.
                                _theTarget.sAudioClipLength = EditorGUILayout.TextField(new GUIContent("Length: ", "Time length of selected sound clip."), ts.ToString(), GUILayout.Width(350));

                                // Elapsed time comes from the target for slot i and goes through
                                // the same hour, minute and second split as the clip length.
                                ConvertAudioLength(_theTarget.rs3d_GetTime(i), out _nRunTimeHours, out _nRunTimeMins, out _nRunTimeSecs);

                                ts = new System.TimeSpan(_nRunTimeHours, _nRunTimeMins, _nRunTimeSecs);
                                EditorGUILayout.TextField(new GUIContent("Elapsed: ", "Running time of selected sound clip."), ts.ToString(), GUILayout.Width(350));
                            }
                            GUI.enabled = true;
                            EditorGUILayout.Space();
                            EditorGUILayout.Space();
                            EditorGUIUtility.labelWidth = 100;

                            // The ambisonics helpers test slot 0 only: the disable call clears
                            // GUI.enabled when Play Ambisonics or Combine Ambisonics is on, and
                            // the enable call restores it under the same test.
                            DisableEntry_ForAmbisonics();
                            _theTarget.theSoundOptions[i].bUseMicrophone = EditorGUILayout.Toggle(new GUIContent("Use Microphone", "Microphone input is used instead of audio clip"), _theTarget.theSoundOptions[i].bUseMicrophone);
                            EnableEntry_ForAmbisonics();
                            EditorGUILayout.Space();

                            EditorGUILayout.BeginHorizontal();

                            // During play, the playback type toggles below are greyed whenever
                            // ambisonics is on for slot 0.
                            if (Application.isPlaying)
                            {
                                DisableEntry_ForAmbisonics();
                            }

                            EditorGUIUtility.labelWidth = 100;
                            // Both playback toggles show slot i but store into slot 0, the slot
                            // that the ambisonics helpers and the play mode forwarding read.
                            _theTarget.theSoundOptions[0].bPlay3DSound = EditorGUILayout.Toggle(new GUIContent("Play 3D Sound", "Toggle 3D sound on/off (off = 2D)"), _theTarget.theSoundOptions[i].bPlay3DSound);
                            _theTarget.theSoundOptions[0].bPlayAmbisonics = EditorGUILayout.Toggle(new GUIContent("Play Ambisonics", "Toggle Ambisonics on/off (off = 2D or 3D)"), _theTarget.theSoundOptions[i].bPlayAmbisonics);
                            if (_theTarget.theSoundOptions[0].bPlay3DSound == true)
                            {
                                EditorGUIUtility.labelWidth = 120;
                                // Combine Ambisonics is offered only while 3D sound is on. The
                                // slot is also flagged as a combine input, which keeps it out of
                                // the nOutputs count.
                                _theTarget.theSoundOptions[i].bCombineAmbisonics = EditorGUILayout.Toggle(new GUIContent("Combine Ambisonics", "Combines All Flagged Ambisonics Into One."), _theTarget.theSoundOptions[i].bCombineAmbisonics);
                                // Marks this slot as a combine input. The nOutputs count
                                // below only counts slots where this is false.
                                _theTarget.theSoundOptions[i].bCombineAmbisonicsType_Input = true;
                            }


                            EditorGUILayout.EndHorizontal();
                            EditorGUILayout.Space();
                            if (bAudioClipEntered == true)
                            {
                                // 3D playback expects at most 2 channels and ambisonics exactly 4.
                                // For example, a 4 channel clip with 3D on logs the first warning.
                                // Because of the else-if, the ambisonics test runs only when the
                                // 3D test did not fire.
                                if (_theTarget.theSoundOptions[i].bPlay3DSound == true && _theTarget.rsAudioClip.channels > 2)
                                {
                                    if (bWarnOnce_Play3D == true)
                                    {
                                        Debug.LogWarning("Warning: The playback type does not match the audio clip type. You will not hear audio for this clip. Check the number of channels of your audio clip.");
                                        bWarnOnce_Play3D = false;
                                    }
                                }
                                else if (_theTarget.theSoundOptions[i].bPlayAmbisonics == true && _theTarget.rsAudioClip.channels != 4)
                                {
                                    if (bWarnOnce_PlayAmbisonics == true)
                                    {
                                        Debug.LogWarning("Warning: The playback type does not match the audio clip type. You will not hear audio for this clip. Check the number of channels of your audio clip.");
                                        bWarnOnce_PlayAmbisonics = false;
                                    }
                                }
                            }
                            EditorGUILayout.Space();
                            EditorGUIUtility.labelWidth = 150;
                            _theTarget.bShowMinRange = EditorGUILayout.Toggle(new GUIContent("Show Min Range (green):", "Show the min sound range"), _theTarget.bShowMinRange);
                            _theTarget.bShowMaxRange = EditorGUILayout.Toggle(new GUIContent("Show Max Range (red):", "Show the max sound range"), _theTarget.bShowMaxRange);
                        }
                    }
                }
            }

            EditorGUILayout.EndVertical(); // - BG END

            //----------------------------------------------------

            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUIUtility.labelWidth = 100;

            // One advanced block is drawn per shown slot, but every block shares the target's
            // single foldout flag, so all of them open or close together.
            for (int i = 0; i < _theTarget.nShownClips; i++)
            {
                EditorGUILayout.BeginVertical(); // - BG BEGIN
                _theTarget.bShowAdvanceOptions = EditorGUILayout.Foldout(_theTarget.bShowAdvanceOptions, "Advance Audio Properties");

                if (_theTarget.bShowAdvanceOptions && Selection.activeObject != null)
                {
                    EditorGUILayout.Space();
                    EditorGUILayout.BeginHorizontal();

                    // The return value tells whether ambisonics has already greyed the row; only
                    // when it has not is the play mode greying from DisableEntry applied.
                    bool bAmbiOnOff = DisableEntry_ForAmbisonics();
                    if (bAmbiOnOff == false)
                    {
                        DisableEntry();
                    }

                    // The toggle is always fed false, so bFXReverb is written false on every pass
                    // and can be true only for the event in which it is clicked.
                    _theTarget.theSoundOptions[i].bFXReverb = EditorGUILayout.Toggle(new GUIContent("FX Reverb", "Reverberates the sound (Deprecated for now)"), false);
                    // The reverb length is limited to the slider range of 0.0 to 2.0.
                    _theTarget.theSoundOptions[i].fFXReverbLength = EditorGUILayout.Slider(new GUIContent("Length in ms", "0.0 - 2.0"), _theTarget.theSoundOptions[i].fFXReverbLength, 0.0F, 2.0F);

                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.BeginVertical();
                    // Ambisonics greys the following rows again; otherwise EnableEntry undoes the
                    // play mode greying applied to the reverb row.
                    bAmbiOnOff = DisableEntry_ForAmbisonics();
                    if (bAmbiOnOff == false)
                    {
                        EnableEntry();
                    }

                    _theTarget.theSoundOptions[i].bDopplerDamper = EditorGUILayout.Toggle(new GUIContent("Smooth Doppler", "Improves pure or near-pure tones doppler."), _theTarget.theSoundOptions[i].bDopplerDamper);
                    _theTarget.theSoundOptions[i].bUseHRTFInterpolation = EditorGUILayout.Toggle(new GUIContent("HRTF Interpolator", "Smoother sound quality."), _theTarget.theSoundOptions[i].bUseHRTFInterpolation);
                    
                    bAmbiOnOff = DisableEntry_ForAmbisonics();
                    if (bAmbiOnOff == false)
                    {
                        EnableEntry();
                    }
                    EditorGUILayout.Space();
                    GUILayout.Label("Gain");
                    // The gains are stored as double but drawn through float sliders limited to
                    // -30 to 10 dB.
                    _theTarget.theSoundOptions[i].lfDirectArrival = EditorGUILayout.Slider(new GUIContent("Direct Arrival (dB)", "Direct Path of sound emitting object to listener, w/out environment interaction."), (float)_theTarget.theSoundOptions[i].lfDirectArrival, -30.00F, 10.00F);
                    _theTarget.theSoundOptions[i].lfEarlyReflections = EditorGUILayout.Slider(new GUIContent("Early Reflxns (dB)", "Indirect sound reflections produced by sound object interacting w/ environment."), (float)_theTarget.theSoundOptions[i].lfEarlyReflections, -30.00F, 10.00F);
                    _theTarget.theSoundOptions[i].lfLateTail = EditorGUILayout.Slider(new GUIContent("Late Tail (dB)", "Secondary reverberation effect which completes the early reflections within an environment."), (float)_theTarget.theSoundOptions[i].lfLateTail, -30.00F, 10.00F);

                    EditorGUILayout.EndVertical();

                    // The target is flagged dirty after every draw of the open advanced section,
                    // not just on change.
                    EditorUtility.SetDirty(_theTarget);
                }
                EditorGUILayout.EndVertical(); // - BG 
            }


            EditorGUILayout.Space();

            // Fast spatialization is reloaded on every pass from the value stored for the active
            // build target, and the snapshot is set to the same value. A difference found in the
            // changed block can therefore only come from the toggle below.
            if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
            {
                bPrevFastSpatialization = _theTarget.bFastSpatialization = _theTarget.bFastSpatState_Android;
            }
            else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
            {
                bPrevFastSpatialization = _theTarget.bFastSpatialization = _theTarget.bFastSpatState_iOS;
            }
            else
            {
                bPrevFastSpatialization = _theTarget.bFastSpatialization = _theTarget.bFastSpatState_Desktop;
            }
            //----------------------------------------------------
            EditorGUILayout.BeginVertical(); // - BG BEGIN

            _theTarget.bShowOptimization = EditorGUILayout.Foldout(_theTarget.bShowOptimization, "Optimizations");

            if (_theTarget.bShowOptimization && Selection.activeObject != null)
            {

                DisableEntry();
                EditorGUILayout.Space();

                // Optimize is greyed in play mode, so it can only change in edit mode, where the
                // changed block pushes it.
                _theTarget.bOptimize = EditorGUILayout.Toggle(new GUIContent("Optimize", "Use optimal 3D sound processing. Refer to manual for details and implications"), _theTarget.bOptimize);

                EnableEntry();
                // Fast spatialization cannot be toggled while slot 0 plays or combines ambisonics.
                if(_theTarget.theSoundOptions[0].bPlayAmbisonics == true || _theTarget.theSoundOptions[0].bCombineAmbisonics == true)
                {
                    GUI.enabled = false;
                }

                _theTarget.bFastSpatialization = EditorGUILayout.Toggle(new GUIContent("Fast Spatialization", "Speedy spatialization calculations(lower quality but, best for mobile devices). See manual for details and implications"), _theTarget.bFastSpatialization);

                GUI.enabled = true;
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            EditorGUILayout.EndVertical(); // - BG END

            //----------------------------------------------------

            if (GUI.changed)
            {
                //----------------------------------------------------

                MarkDirty();
                
                // Counts slots not flagged as combine inputs. Since turning 3D on flags the slot
                // as an input, a 3D slot adds nothing here.
                int nOutputs = 0;
                for (int i = 0; i < _theTarget.nShownClips; i++)
                {
                    if (bAudioClipEntered == true)
                    {
                        // A clip whose channel count fits its playback type again, such as a
                        // stereo clip with 3D on, re-enables its warning, so a later mismatch logs
                        // once more.
                        if (_theTarget.theSoundOptions[i].bPlay3DSound == true && _theTarget.rsAudioClip.channels <= 2)
                        {
                            if (bWarnOnce_Play3D == false)
                            {
                                bWarnOnce_Play3D = true;
                            }
                        }
                        else if (_theTarget.theSoundOptions[i].bPlayAmbisonics == true && _theTarget.rsAudioClip.channels == 4)
                        {
                            if (bWarnOnce_PlayAmbisonics == false)
                            {
                                bWarnOnce_PlayAmbisonics = true;
                            }
                        }

                        if (_theTarget.theSoundOptions[i].bCombineAmbisonicsType_Input == false)
                            nOutputs++;

                        if (nOutputs < 2)
                        {
                            bWarnOnce_MultiOutput = true;
                        }
                    }
                }
                //----------------------------------------------------
                if (Application.isPlaying)
                {

                    // During play only slot 0 is forwarded, and each snapshot is updated right
                    // away so the same change is not sent twice.
                    if (_theTarget.theSoundOptions[0].bPlay3DSound != bPrevPlay3DSound)
                    {
                        _theTarget.rs3d_SetPlay3DSound(_theTarget.theSoundOptions[0].bPlay3DSound, 0);
                        bPrevPlay3DSound = _theTarget.theSoundOptions[0].bPlay3DSound;
                    }

                    if (_theTarget.theSoundOptions[0].bPlayAmbisonics != bPrevPlayAmbisonics)
                    {
                        _theTarget.rs3d_SetPlayAmbisonics(_theTarget.theSoundOptions[0].bPlayAmbisonics, 0);
                        bPrevPlayAmbisonics = _theTarget.theSoundOptions[0].bPlayAmbisonics;
                    }

                    if (_theTarget.theSoundOptions[0].bDopplerDamper != bPrevDopplerDamper)
                    {
                        _theTarget.rs3d_SetDopplerDamper(_theTarget.theSoundOptions[0].bDopplerDamper, 0);

                        bPrevDopplerDamper = _theTarget.theSoundOptions[0].bDopplerDamper;
                    }

                    // A changed fast spatialization value is sent to the target and stored in the
                    // field for the active build target, so Android, iOS and desktop each keep
                    // their own setting.
                    if (_theTarget.bFastSpatialization != bPrevFastSpatialization)
                    {
                        _theTarget.rs3d_SetFastSpatialization(_theTarget.bFastSpatialization);

                        bPrevFastSpatialization = _theTarget.bFastSpatialization;

                        if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
                        {
                            _theTarget.bFastSpatState_Android = _theTarget.bFastSpatialization;
                        }
                        else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
                        {
                            _theTarget.bFastSpatState_iOS = _theTarget.bFastSpatialization;
                        }
                        else
                        {
                            _theTarget.bFastSpatState_Desktop = _theTarget.bFastSpatialization;
                        }
                    }

                    if (_theTarget.theSoundOptions[0].lfDirectArrival != lfPrevDirectArrival)
                    {
                        _theTarget.rs3d_SetDirectArrival(0, _theTarget.theSoundOptions[0].lfDirectArrival);
                        lfPrevDirectArrival = _theTarget.theSoundOptions[0].lfDirectArrival;
                        // Each gain change is forwarded first and then followed by the target's
                        // smooth slider update.
                        _theTarget.DoSmoothSlidersUpdate();
                    }

                    if (_theTarget.theSoundOptions[0].lfEarlyReflections != lfPrevEarlyReflections)
                    {
                        _theTarget.rs3d_SetEarlyReflections(0, _theTarget.theSoundOptions[0].lfEarlyReflections);
                        lfPrevEarlyReflections = _theTarget.theSoundOptions[0].lfEarlyReflections;
                        _theTarget.DoSmoothSlidersUpdate();
                    }

                    if (_theTarget.theSoundOptions[0].lfLateTail != lfPrevLateTail)
                    {
                        _theTarget.rs3d_SetLateTail(0, _theTarget.theSoundOptions[0].lfLateTail);
                        lfPrevLateTail = _theTarget.theSoundOptions[0].lfLateTail;
                        _theTarget.DoSmoothSlidersUpdate();
                    }

                }
                else
                {
                    // In edit mode the optimize flag is pushed to the target on every GUI change,
                    // whether or not it changed.
                    if (_theTarget.bOptimize == true)
                    {
                        _theTarget.rs3d_SetOptimization(true);
                    }
                    else
                    {
                        _theTarget.rs3d_SetOptimization(false);
                    }

                    for (int i = 0; i < _theTarget.nShownClips; i++)
                    {
                        if (_theTarget.theSoundOptions[i].bFXReverb != bPrevFXReverb)
                        {
                            bPrevFXReverb = _theTarget.theSoundOptions[i].bFXReverb;
                        }

                        if (_theTarget.theSoundOptions[i].bUseHRTFInterpolation != bPrevUseHRTFInterpolation)
                        {
                            bPrevUseHRTFInterpolation = _theTarget.theSoundOptions[i].bUseHRTFInterpolation;
                        }
                    }

                    // Same handling as in play mode: send the new value, then store it for the
                    // active build target.
                    if (_theTarget.bFastSpatialization != bPrevFastSpatialization)
                    {
                        _theTarget.rs3d_SetFastSpatialization(_theTarget.bFastSpatialization);

                        bPrevFastSpatialization = _theTarget.bFastSpatialization;

                        if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
                        {
                            _theTarget.bFastSpatState_Android = _theTarget.bFastSpatialization;
                        }
                        else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
                        {
                            _theTarget.bFastSpatState_iOS = _theTarget.bFastSpatialization;
                        }
                        else
                        {
                            _theTarget.bFastSpatState_Desktop = _theTarget.bFastSpatialization;
                        }
                    }

                    // Keeps the two playback types from both being on. Turning 3D on clears Play
                    // Ambisonics: (false && ambisonics) gives false. Turning ambisonics on clears
                    // Play 3D Sound the same way. Turning either one off leaves the other
                    // unchanged.
                    for (int i = 0; i < _theTarget.nNodeCount; i++)
                    {
                        if (_theTarget.theSoundOptions[i].bPlay3DSound != bPrevPlay3DSound)
                        {
                            _theTarget.theSoundOptions[i].bPlayAmbisonics = ((_theTarget.theSoundOptions[i].bPlay3DSound == false) && (_theTarget.theSoundOptions[i].bPlayAmbisonics == true)) ? true : false;
                            bPrevPlay3DSound = _theTarget.theSoundOptions[i].bPlay3DSound;
                        }

                        if (_theTarget.theSoundOptions[i].bPlayAmbisonics != bPrevPlayAmbisonics)
                        {
                            _theTarget.theSoundOptions[i].bPlay3DSound = ((_theTarget.theSoundOptions[i].bPlayAmbisonics == false) && (_theTarget.theSoundOptions[i].bPlay3DSound == true)) ? true : false;
                            bPrevPlayAmbisonics = _theTarget.theSoundOptions[i].bPlayAmbisonics;
                        }
                    }


                }
            }
        }

        //----------------------------------------------------

        void ConvertAudioLength(float _fAudioLength, out int _nHours, out int _nMins, out int _nSecs)
        {
            // Splits seconds into parts. For 3725.4 s: seconds 3725.4 % 60 = 5.4 gives 5, minutes
            // (3725.4 / 60) % 60 = 2.09 gives 2, and hours 3725.4 / 3600 = 1.03 gives 1, which
            // displays as 01:02:05.
            _nSecs = (int)(_fAudioLength % 60);
            _nMins = (int)((_fAudioLength / 60) % 60);
            _nHours = (int)(_fAudioLength / 3600);
        }

        //----------------------------------------------------
        

        void DisableEntry()
        {
            // Greys controls only while playing; in edit mode GUI.enabled is left as it was.
            // EnableEntry below undoes this under the same test.
            if (Application.isPlaying == true)
            {
                GUI.enabled = false;
            }
        }

        void EnableEntry()
        {
            if (Application.isPlaying == true)
            {
                GUI.enabled = true;
            }
        }

        /// <summary>
        /// Flags the target so the edit gets saved; the undo step is the state recorded at the
        /// top of OnInspectorGUI, before this pass's changes.
        /// </summary>
        void MarkDirty()
        {
            Undo.RecordObject(_theTarget, "RealSpace3D Inspector");
            EditorUtility.SetDirty(_theTarget);
        }

        bool DisableEntry_ForAmbisonics()
        {
            // Tests slot 0 only. The return value tells callers whether GUI.enabled was cleared,
            // so they can skip their own greying.
            if (_theTarget.theSoundOptions[0].bPlayAmbisonics == true || _theTarget.theSoundOptions[0].bCombineAmbisonics == true)
            {
                GUI.enabled = false;
                return true;
            }
            return false;
        }

        bool EnableEntry_ForAmbisonics()
        {
            // Restores GUI.enabled only under the same slot 0 test that the disable helper used.
            if (_theTarget.theSoundOptions[0].bPlayAmbisonics == true || _theTarget.theSoundOptions[0].bCombineAmbisonics == true)
            {
                GUI.enabled = true;
                return true;
            }
            return false;
        }

        void DisableMicInUse(RealSpace3D_AudioSource_SpatialParameters theTarget, int nIndex)
        {
            // Greys what follows while slot nIndex takes microphone input; EnableMicInUse restores
            // it under the same test.
            if (theTarget.theSoundOptions[nIndex].bUseMicrophone == true)
            {
                GUI.enabled = false;
            }
        }

        void EnableMicInUse(RealSpace3D_AudioSource_SpatialParameters theTarget, int nIndex)
        {
            if (theTarget.theSoundOptions[nIndex].bUseMicrophone == true)
            {
                GUI.enabled = true;
            }
        }

        //----------------------------------------------------
    }
}
