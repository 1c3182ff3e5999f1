using UnityEngine;
using UnityEditor;
using RealSpace3D;
using System;

namespace RealSpace3DEditor
{
    [CustomEditor(typeof(RealSpace3D_AudioSource))]	//Attaches to RealSpace3D_AudioSource.cs
    [CanEditMultipleObjects]
    public class RealSpace3D_AudioSource_Editor : Editor
    {
        bool bWarnOnce                      = true;
        bool bWarnOnce_Play3D               = true;
        bool bWarnOnce_PlayAmbisonics       = true;
        bool bWarnOnce_MultiOutput          = true;

		//editor window rect
		public Rect windowRect = new Rect(20, 20, 120, 50);

		bool[] bAudioClipEntered,
			   bPrevFastSpatialization,
			   bPrevDopplerDamper,
			   bPrevUseHRTFInterpolation,
			   bPrevLoopSound,
			   bPrevMuteSound,
			   bPrevPlay3DSound,
			   bPrevPlayAmbisonics,
               bPrevCombineAmbisonics,
               bPrevCombineAmbisonicsType,
			   bPrevUseMicrophone,
			   bPrevFXReverb;
		float[] fPrevVolume,
				fPrevPitch,
				fPrevDopplerLevel;
		double[] lfPrevDirectArrival,
				 lfPrevEarlyReflections,
				 lfPrevLateTail;

		int _nHours,
			_nMins,
			_nSecs;

		int _nRunTimeHours,
			_nRunTimeMins,
			_nRunTimeSecs;

		Texture2D vsLogo;

        RealSpace3D_AudioSource _theTarget;

        RealSpace3D_AudioSource.ATTENUATION_Type prevAttenuationType;

        void Awake()
        {
            _theTarget = (RealSpace3D_AudioSource)target;

			Undo.RecordObject(_theTarget, "RealSpace3D Inspector");

			//find the logo
			vsLogo = (Texture2D)AssetDatabase.LoadAssetAtPath(RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance.GetLogoPath(), typeof(Texture2D));
			if (!vsLogo)
			{
				Debug.LogWarning("Warning: RealSpace3D_AudioSource_Editor missing non-critical asset.");
			}

			//if not playing, reset the shown clips so they are set up again
			if (!Application.isPlaying)
			{
                 _theTarget.nShownClips = 0;
			}

			if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
			{
				_theTarget.theBuildTarget = BUILD_TARGETS._ANDROID;
			}
			else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
			{
				_theTarget.theBuildTarget = BUILD_TARGETS._IOS;
			}
			else
			{
				_theTarget.theBuildTarget = BUILD_TARGETS._DESKTOP;
			}

			//allocate the size of the spat fast flag
			_theTarget.AllocateFastSpatArray(_theTarget.theBuildTarget);
		}

		public override void OnInspectorGUI()
		{
			//record before any control changes the target, so undo restores this pass's start
			Undo.RecordObject(_theTarget, "RealSpace3D Inspector");

			if (vsLogo)
			{
				GUILayout.Label(vsLogo);
			}

			//start the beginning of the vertical style
			EditorGUILayout.BeginVertical();

            DisableEntry();

            //show the node/probe count
            {
				_theTarget.nNodeCount = EditorGUILayout.IntField("Num of Audio Clips:", _theTarget.nNodeCount);

				//sanity check
				if (_theTarget.nNodeCount <= 0)
				{
                    _theTarget.nNodeCount = 1;
				}
				if (_theTarget.nNodeCount > 50)
				{
                    _theTarget.nNodeCount = 50;
				}
            }

            EnableEntry();

            EditorGUILayout.EndVertical();

			//start the beginning of the horizontal style
			EditorGUILayout.BeginHorizontal();

			//allocate the amount to arrays (so we can save properties)
			bAudioClipEntered = new bool[_theTarget.nNodeCount];
			_theTarget.sAudioClipPath = new string[_theTarget.nNodeCount];
			_theTarget.sAudioClipLength = new string[_theTarget.nNodeCount];

			//reset the resizing
			if (Application.isPlaying)
			{
				for (int i = 0; i < _theTarget.rsAudioClips.Count; i++)
				{
					_theTarget.sAudioClipPath = new string[_theTarget.nNodeCount];
					_theTarget.sAudioClipLength = new string[_theTarget.nNodeCount];
				}
			}

			//update the options
			_theTarget.UpdateSoundOptions(_theTarget.nNodeCount, _theTarget.theBuildTarget);

			//only create more clips if nodes > clips; decrease clip allocation otherwise
			if (_theTarget.nNodeCount > _theTarget.nShownClips)
			{
				//node/probe count
				_theTarget.sAudioClipPath = new string[_theTarget.nNodeCount];
				_theTarget.sAudioClipLength = new string[_theTarget.nNodeCount];
				_theTarget.nShownClips = _theTarget.nNodeCount;

				if (_theTarget.nShownClips > _theTarget.rsAudioClips.Count)
				{
					int nShownClips = _theTarget.nShownClips - _theTarget.rsAudioClips.Count;

					for (int i = 0; i < nShownClips; i++)
					{
						_theTarget.rsAudioClips.Add(AudioClip.Create("Null", 1024, 1, 88200, false));
					}
				}
			}
			else if (_theTarget.nNodeCount < _theTarget.nShownClips)
			{
                _theTarget.nShownClips = _theTarget.nNodeCount;

				_theTarget.sAudioClipPath = null;
				_theTarget.sAudioClipLength = null;
				_theTarget.sAudioClipPath = new string[_theTarget.nNodeCount];
				_theTarget.sAudioClipLength = new string[_theTarget.nNodeCount];
			}

			//end of the horizontal group
			EditorGUILayout.EndHorizontal();

            prevAttenuationType = _theTarget.attenuationType;

			bPrevDopplerDamper = new bool[_theTarget.nNodeCount];
			bPrevUseHRTFInterpolation = new bool[_theTarget.nNodeCount];
			bPrevLoopSound = new bool[_theTarget.nNodeCount];
			bPrevMuteSound = new bool[_theTarget.nNodeCount];
			bPrevPlay3DSound = new bool[_theTarget.nNodeCount];
			bPrevPlayAmbisonics = new bool[_theTarget.nNodeCount];
            bPrevCombineAmbisonics = new bool[_theTarget.nNodeCount];
            bPrevCombineAmbisonicsType = new bool[_theTarget.nNodeCount];
			bPrevUseMicrophone = new bool[_theTarget.nNodeCount];
			bPrevFXReverb = new bool[_theTarget.nNodeCount];

			fPrevVolume = new float[_theTarget.nNodeCount];
			fPrevPitch = new float[_theTarget.nNodeCount];
			fPrevDopplerLevel = new float[_theTarget.nNodeCount];
			lfPrevDirectArrival = new double[_theTarget.nNodeCount];
			lfPrevEarlyReflections = new double[_theTarget.nNodeCount];
			lfPrevLateTail = new double[_theTarget.nNodeCount];

			bPrevFastSpatialization = new bool[_theTarget.nNodeCount];

			if (_theTarget.theSoundOptions != null)
			{
				for (int i = 0; i < _theTarget.nNodeCount; i++)
				{
					bPrevDopplerDamper[i] = _theTarget.theSoundOptions[i].bDopplerDamper;
					bPrevUseHRTFInterpolation[i] = _theTarget.theSoundOptions[i].bUseHRTFInterpolation;
					bPrevLoopSound[i] = _theTarget.theSoundOptions[i].bLoopSound;
					bPrevMuteSound[i] = _theTarget.theSoundOptions[i].bMuteSound;
					bPrevPlay3DSound[i] = _theTarget.theSoundOptions[i].bPlay3DSound;
					bPrevPlayAmbisonics[i] = _theTarget.theSoundOptions[i].bPlayAmbisonics;
                    bPrevCombineAmbisonics[i] = _theTarget.theSoundOptions[i].bCombineAmbisonics;
                    bPrevCombineAmbisonicsType[i] = _theTarget.theSoundOptions[i].bCombineAmbisonicsType;
					bPrevUseMicrophone[i] = _theTarget.theSoundOptions[i].bUseMicrophone;
					bPrevFXReverb[i] = _theTarget.theSoundOptions[i].bFXReverb;

					fPrevVolume[i] = _theTarget.theSoundOptions[i].fVolume;
					fPrevPitch[i] = _theTarget.theSoundOptions[i].fPitch;
					fPrevDopplerLevel[i] = _theTarget.theSoundOptions[i].fDopplerLevel;
					lfPrevDirectArrival[i] = _theTarget.theSoundOptions[i].lfDirectArrival;
					lfPrevEarlyReflections[i] = _theTarget.theSoundOptions[i].lfEarlyReflections;
					lfPrevLateTail[i] = _theTarget.theSoundOptions[i].lfLateTail;

					bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
				}
			}

			//show the audio clips
			_theTarget.bShowAudioClips = EditorGUILayout.Foldout(_theTarget.bShowAudioClips, "Audio Clip(s):");

			if (_theTarget.bShowAudioClips && Selection.activeObject)
			{
				//iterate the radio buttons
				for (int i = 0; i < _theTarget.nShownClips; i++)
				{
					//begin the horizontal part of the drop box
					EditorGUILayout.BeginHorizontal();

					DisableEntry();

					DisableMicInUse(_theTarget, i);

					//get the audio clip from the user
					_theTarget.rsAudioClips[i] = (AudioClip)EditorGUILayout.ObjectField(_theTarget.rsAudioClips[i],
															typeof(AudioClip),
															true,
															GUILayout.Width(250));

					EnableMicInUse(_theTarget, i);

					EnableEntry();

                    EditorGUILayout.Space();

					//only display if we have a clip loaded
					if (_theTarget.rsAudioClips[i] == null)
					{
						bAudioClipEntered[i] = false;
					}
					else
					{
						bAudioClipEntered[i] = true;

						if (_theTarget.rsAudioClips[i])
						{
							//for display purposes only (do not edit)
							GUI.enabled = false;

							if (Application.isPlaying)
							{
								if (_theTarget.gameObject.activeSelf)
								{
									//get the audio current output time
									ConvertAudioLength(_theTarget.rs3d_GetTime(i), out _nRunTimeHours, out _nRunTimeMins, out _nRunTimeSecs);

									//build the current running time
									TimeSpan theTimeSpanRunTime = new TimeSpan(_nRunTimeHours, _nRunTimeMins, _nRunTimeSecs);

									//get the layout of the display
									EditorGUIUtility.labelWidth = 110f;
									EditorGUILayout.TextField(new GUIContent("Audio running time: ", "Running time of selected sound clip."), theTimeSpanRunTime.ToString(), EditorStyles.whiteBoldLabel);

                                    Undo.RecordObject(_theTarget, "RealSpace3D Inspector");
                                    EditorUtility.SetDirty(_theTarget);
                                }
							}
							else
							{
								_theTarget.sAudioClipPath[i] = AssetDatabase.GetAssetPath(_theTarget.rsAudioClips[i]);

								//get the audio total time
								ConvertAudioLength(_theTarget.rsAudioClips[i].length, out _nHours, out _nMins, out _nSecs);

								//get the layout of the display
								EditorGUIUtility.labelWidth = 98f;

								//show the audio file length
								System.TimeSpan theTimeSpan = new System.TimeSpan(_nHours, _nMins, _nSecs);

								_theTarget.sAudioClipLength[i] = EditorGUILayout.TextField(new GUIContent("Audio Length", "Time length of selected sound clip."), theTimeSpan.ToString());
							}

							GUI.enabled = true;
						}
					}

					//end the horizontal part of the drop box
					EditorGUILayout.EndHorizontal();
				}
			}

			//start the beginning of the vertical style (for future potential)
			EditorGUILayout.BeginVertical();

			//add padding
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			EditorGUILayout.Space();

			//always reset
			EditorGUIUtility.labelWidth = 100f;

			//reset the state
			for (int i = 0; i < _theTarget.nShownClips; i++)
			{
				if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
				{
					bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization = _theTarget.bFastSpatState_Android[i];
				}
				else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
				{
					bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization = _theTarget.bFastSpatState_iOS[i];
				}
				else
				{
					bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization = _theTarget.bFastSpatState_Desktop[i];
				}
			}

			//allow for iteration of the audio clips
			for (int i = 0; i < _theTarget.nShownClips; i++)
			{
				//set here too, as the clip list above is not drawn while its foldout is closed
				bAudioClipEntered[i] = _theTarget.rsAudioClips[i] != null;

				//sanity check
				string _sAudioClipLabel = "Audio Clip: (Please Select)";

				//allow for a label of which audio object we acting upon
				if (bAudioClipEntered[i])
				{
					_sAudioClipLabel = "Audio Clip: " + _theTarget.rsAudioClips[i];

					//strip the type name
					_sAudioClipLabel = _sAudioClipLabel.Replace("(UnityEngine.AudioClip)", "");
				}

				EditorGUILayout.BeginHorizontal();

				Color _standardColor = GUI.color;

				GUI.color = Color.white;

				GUILayout.Label(_sAudioClipLabel, EditorStyles.whiteLabel);

                EditorGUILayout.Space();

                GUI.color = _standardColor;

				EditorGUILayout.EndHorizontal();

				EditorGUILayout.Space();
				EditorGUILayout.Space();

				_theTarget.theSoundOptions[i].bShowSoundOptions = EditorGUILayout.Foldout(_theTarget.theSoundOptions[i].bShowSoundOptions, "Audio Properties");

				if (_theTarget.theSoundOptions[i].bShowSoundOptions && Selection.activeObject)
				{
					EditorGUILayout.Space();

					//select audio mixer group
					GUILayout.Label("Audio Mixer Group");
					_theTarget.theSoundOptions[i].theAudioMixerGroup = (UnityEngine.Audio.AudioMixerGroup)EditorGUILayout.ObjectField(_theTarget.theSoundOptions[i].theAudioMixerGroup,
															typeof(UnityEngine.Audio.AudioMixerGroup),
															true,
															GUILayout.Width(250));

					EditorGUILayout.Space();

					//set the volume
					_theTarget.theSoundOptions[i].fVolume = EditorGUILayout.Slider(new GUIContent("Volume", "0.0 - 1.0"), _theTarget.theSoundOptions[i].fVolume, 0.0f, 1.0f);

					//set the pitch
					_theTarget.theSoundOptions[i].fPitch = EditorGUILayout.Slider(new GUIContent("Pitch", "-3.0 - 3.0"), _theTarget.theSoundOptions[i].fPitch, -3.0f, 3.0f);

					//set the doppler level
					_theTarget.theSoundOptions[i].fDopplerLevel = EditorGUILayout.Slider(new GUIContent("Doppler Level", "[0.0 - 5.0]"), _theTarget.theSoundOptions[i].fDopplerLevel, 0.0f, 5.0f);

					//loop the sound
					_theTarget.theSoundOptions[i].bLoopSound = EditorGUILayout.Toggle(new GUIContent("Loop", "Play the sound continuously"), _theTarget.theSoundOptions[i].bLoopSound);

					//mute the sound
					_theTarget.theSoundOptions[i].bMuteSound = EditorGUILayout.Toggle(new GUIContent("Mute", "Mutes the sound"), _theTarget.theSoundOptions[i].bMuteSound);

					DisableEntry();

					//play on awake
					_theTarget.theSoundOptions[i].bPlayOnStart = EditorGUILayout.Toggle(new GUIContent("PlayOnAwake", "Play the sound when the scene awakes."), _theTarget.theSoundOptions[i].bPlayOnStart);

					EnableEntry();

					EditorGUILayout.Space();
					EditorGUILayout.Space();

					//RealSpace3D playback options
					EditorGUILayout.LabelField("Audio Playback:");

					EditorGUILayout.Space();

					DisableEntry_ForAmbisonics(i);

					//microphone usage
					_theTarget.theSoundOptions[i].bUseMicrophone = EditorGUILayout.Toggle(new GUIContent("Use Microphone", "Microphone input is used instead of audio clip (only for 1st entry)"), _theTarget.theSoundOptions[i].bUseMicrophone);

					EnableEntry_ForAmbisonics(i);

					EditorGUILayout.Space();

					EditorGUILayout.BeginHorizontal();

					if(Application.isPlaying)
					{
						DisableEntry_ForAmbisonics(i);
					}

					//play the sound  in 3D
					_theTarget.theSoundOptions[i].bPlay3DSound = EditorGUILayout.Toggle(new GUIContent("Play 3D Sound", "Toggle 3D sound on/off (off = 2D)"), _theTarget.theSoundOptions[i].bPlay3DSound);

                  	if(Application.isPlaying && _theTarget.theSoundOptions[i].bPlay3DSound)
					{
						DisableEntry();
					}

					//play the sound in ambisonics
					_theTarget.theSoundOptions[i].bPlayAmbisonics = EditorGUILayout.Toggle(new GUIContent("Play Ambisonics", "Toggle Ambisonics on/off (off = 2D / on = 3D)"), _theTarget.theSoundOptions[i].bPlayAmbisonics);
					if (_theTarget.theSoundOptions[i].bPlayAmbisonics && _theTarget.theSoundOptions[i].bCombineAmbisonicsType)
                    {
                        _theTarget.theSoundOptions[i].bCombineAmbisonics = false;
                    }

                    if (_theTarget.theSoundOptions[i].bPlay3DSound)
                    {
                        EditorGUIUtility.labelWidth = 120f;
                        //combine (sum) the ambisonics output
                        _theTarget.theSoundOptions[i].bCombineAmbisonics = EditorGUILayout.Toggle(new GUIContent("Combine Ambisonics", "Combines All Flagged Ambisonics Into One."), _theTarget.theSoundOptions[i].bCombineAmbisonics);
						if (_theTarget.theSoundOptions[i].bCombineAmbisonics)
						{
							_theTarget.theSoundOptions[i].bCombineAmbisonicsType = true;
						}
                    }
					if(Application.isPlaying)
					{
						EnableEntry_ForAmbisonics(i);
					}
					DisableEntry();

					//sanity check (for 2D or 3D audio sound file types)
                    if (bAudioClipEntered[i])
                    {
						if (_theTarget.theSoundOptions[i].bPlay3DSound && _theTarget.rsAudioClips[i].channels > 2)
							{
							if (bWarnOnce_Play3D)
                            {
                                Debug.LogWarning("Warning: The playback type does not match the audio clip type. You will not hear audio for this clip. Check the number of channels of your audio clip.");
                                bWarnOnce_Play3D = false;
                            }
                        }
                        else if (_theTarget.theSoundOptions[i].bPlayAmbisonics && _theTarget.rsAudioClips[i].channels != 4)
                        {
                            if (bWarnOnce_PlayAmbisonics)
                            {
                                Debug.LogWarning("Warning: The playback type does not match the audio clip type. You will not hear audio for this clip. Check the number of channels of your audio clip.");
                                bWarnOnce_PlayAmbisonics = false;
                            }
                        }

						if (!Application.isPlaying && _theTarget.nNodeCount > 1)
						{
							int nSummations = 1;
							for (int j = 1; j < _theTarget.nNodeCount; j++)
							{
								if (_theTarget.theSoundOptions[j].bCombineAmbisonics)
								{
                                    if (!_theTarget.theSoundOptions[j].bCombineAmbisonicsType)
                                    {
                                        nSummations += 1;
                                    }
								}
							}

							if (nSummations >= 2)
							{
								if (bWarnOnce_MultiOutput)
								{
									Debug.LogWarning("Warning: The combine ambisonics playback detects two or more output streams, which is unsupported. Please remove one or more of the output streams.");
									bWarnOnce_MultiOutput = false;
								}
							}
						}
					}

					EditorGUIUtility.labelWidth = 100f;

					EditorGUILayout.EndHorizontal();

					EnableEntry();

					EditorGUILayout.Space();

					//RealSpace3D optimized playback options
					if (_theTarget.theSoundOptions[i].bPlayAmbisonics || _theTarget.theSoundOptions[i].bCombineAmbisonics)
					{
						GUI.enabled = false;
					}
					_theTarget.theSoundOptions[i].bFastSpatialization = EditorGUILayout.Toggle(new GUIContent("Fast Spatialization", "Speedy spatialization calculations(lower quality but, best for mobile devices). See manual for details and implications"), _theTarget.theSoundOptions[i].bFastSpatialization);
					GUI.enabled = true;

					Undo.RecordObject(_theTarget, "RealSpace3D Inspector");
					EditorUtility.SetDirty(_theTarget);
				}

                EditorGUILayout.Space();

                _theTarget.bShowAdvanceOptions = EditorGUILayout.Foldout(_theTarget.bShowAdvanceOptions, "Advance Audio Properties");

				if (_theTarget.bShowAdvanceOptions)
				{
					if (Selection.activeObject)
					{
						EditorGUILayout.Space();

						EditorGUILayout.BeginHorizontal();

						//fx reverb
						bool bAmbiOnOff = DisableEntry_ForAmbisonics(i);

						if (bAmbiOnOff == false)
						{
							DisableEntry();
						}

						_theTarget.theSoundOptions[i].bFXReverb = EditorGUILayout.Toggle(new GUIContent("FX Reverb", "Reverberates the sound"), _theTarget.theSoundOptions[i].bFXReverb);

						//set the reverb length
						_theTarget.theSoundOptions[i].fFXReverbLength = EditorGUILayout.Slider(new GUIContent("Length in ms", "0.0 - 2.0"), _theTarget.theSoundOptions[i].fFXReverbLength, 0.0f, 2.0f);

						EditorGUILayout.EndHorizontal();

						EditorGUILayout.BeginVertical();

						//doppler damper
						bAmbiOnOff = DisableEntry_ForAmbisonics(i);
						
						if (bAmbiOnOff == false)
						{
							EnableEntry();
						}

						_theTarget.theSoundOptions[i].bDopplerDamper = EditorGUILayout.Toggle(new GUIContent("Smooth Doppler", "Improves pure or near-pure tones doppler."), _theTarget.theSoundOptions[i].bDopplerDamper);

						//sound quality
						bAmbiOnOff = DisableEntry_ForAmbisonics(i);

						if (bAmbiOnOff == false)
						{
							DisableEntry();
						}

						_theTarget.theSoundOptions[i].bUseHRTFInterpolation = EditorGUILayout.Toggle(new GUIContent("HRTF Interpolator", "Smoother sound quality."), _theTarget.theSoundOptions[i].bUseHRTFInterpolation);

						bAmbiOnOff = DisableEntry_ForAmbisonics(i);

						if (bAmbiOnOff == false)
						{
							EnableEntry();
						}

						//add padding
						EditorGUILayout.Space();

						//gain
						GUILayout.Label("Gain");

						_theTarget.theSoundOptions[i].lfDirectArrival = EditorGUILayout.Slider(new GUIContent("Direct Arrival (dB)", "Direct Path of sound emitting object to listener, w/out environment interaction."), (float)_theTarget.theSoundOptions[i].lfDirectArrival, -30.0f, 10.0f);

						_theTarget.theSoundOptions[i].lfEarlyReflections = EditorGUILayout.Slider(new GUIContent("Early Reflxns (dB)", "Indirect sound reflections produced by sound object interacting w/ environment."), (float)_theTarget.theSoundOptions[i].lfEarlyReflections, -30.0f, 10.0f);

						_theTarget.theSoundOptions[i].lfLateTail = EditorGUILayout.Slider(new GUIContent("Late Tail (dB)", "Secondary reverberation effect which completes the early reflections within an environment."), (float)_theTarget.theSoundOptions[i].lfLateTail, -30.0f, 10.0f);

						EditorGUILayout.EndVertical();	//end of vertical group

						EditorUtility.SetDirty(_theTarget);
					}

					EnableEntry_ForAmbisonics(i);
				}

				//padding
				EditorGUILayout.Space();
				EditorGUILayout.Space();
			}

			EditorGUILayout.Space();

			//3D attenuation properties (this is the straightforward correlation to Unity's 2D/3D spatializer options)
			_theTarget.bShow3DProperties = EditorGUILayout.Foldout(_theTarget.bShow3DProperties, "3D Properties");

			if (_theTarget.bShow3DProperties && Selection.activeObject)
			{
				EditorGUILayout.Space();

				//attenuation type
				_theTarget.attenuationType = (RealSpace3D_AudioSource.ATTENUATION_Type)EditorGUILayout.EnumPopup(new GUIContent("Rolloff Mode", "Sound Attenuation"), _theTarget.attenuationType);

				EditorGUILayout.Space();

				//min/max rolloff
				EditorGUILayout.LabelField("Rolloff Range");

				//space the labels properly
				EditorGUIUtility.labelWidth = 150f;

				//start control over min/max ranges
				EditorGUILayout.BeginVertical();

				//show min/max range
				_theTarget.bShowMinRange = EditorGUILayout.Toggle(new GUIContent("Show Min Range (green):", "Show the min sound range"), _theTarget.bShowMinRange);
				_theTarget.bShowMaxRange = EditorGUILayout.Toggle(new GUIContent("Show Max Range (red):", "Show the max sound range"), _theTarget.bShowMaxRange);

				EditorGUILayout.EndVertical();

                DisableEntry();

                //space the range values
                EditorGUIUtility.labelWidth = 120f;
				
                //control the size of the spherical region (for 3d attenuation)
                _theTarget.fSoundRange_MinDist = EditorGUILayout.Slider(new GUIContent("Min Distance", "[0.0 - 500.0]"), _theTarget.fSoundRange_MinDist, 0.0f, 500.0f);
                _theTarget.fSoundRange_MaxDist = EditorGUILayout.Slider(new GUIContent("Max Distance", "Must be greater than the Min Distance"), _theTarget.fSoundRange_MaxDist, 0.0f, 1000.0f);

				if (_theTarget.fSoundRange_MaxDist < _theTarget.fSoundRange_MinDist)
				{
					if (bWarnOnce)
					{
						Debug.LogWarning("The Max Distance must be greater than the Min Distance. Please enter a size greater than the Min Distance.");
						bWarnOnce = false;
					}
				}

				EditorGUILayout.Space();
				EditorGUILayout.Space();

				//always restore to standard
				EditorGUIUtility.labelWidth = 180f;

				Undo.RecordObject(_theTarget, "RealSpace3D Inspector");
				EditorUtility.SetDirty(_theTarget);
			}

			//optimal playback of RealSpace3D
			_theTarget.bShowOptimization = EditorGUILayout.Foldout(_theTarget.bShowOptimization, "Optimizations");

			if (_theTarget.bShowOptimization && Selection.activeObject)
			{
                DisableEntry();

				EditorGUILayout.Space();

				_theTarget.bOptimize = EditorGUILayout.Toggle(new GUIContent("Optimize", "Use optimal 3D sound processing. Refer to manual for details and implications"), _theTarget.bOptimize);

				EnableEntry();
			}

			//end the vertical
			EditorGUILayout.Space();
			EditorGUILayout.EndVertical();

			//which object is selected
			if (GUI.changed)
			{
				//we must do 2 things:
				//1) Save those values.
				//2) Record and reflect inside of Unity's Editor.
				Undo.RecordObject(_theTarget, "RealSpace3D Inspector");
				EditorUtility.SetDirty(_theTarget);

				/////////////////////////////////////////////////////////////
				//warnings
				/////////////////////////////////////////////////////////////
				int nOutputs = 0;
				for (int i = 0; i < _theTarget.nShownClips; i++)
				{
					if (bAudioClipEntered[i])
					{
						if (_theTarget.theSoundOptions[i].bPlay3DSound && _theTarget.rsAudioClips[i].channels <= 2)
						{
							bWarnOnce_Play3D = true;
						}
                    else if (_theTarget.theSoundOptions[i].bPlayAmbisonics && _theTarget.rsAudioClips[i].channels == 4)
						{
                        bWarnOnce_PlayAmbisonics = true;
					}

                    if (!_theTarget.theSoundOptions[i].bCombineAmbisonicsType)
                    {
                        nOutputs++;
                    }

                    if (nOutputs < 2)
                    {
                        bWarnOnce_MultiOutput = true;
                    }
                }
                }
                ///////////////////////////////////////////////////////////

				//actions while playing
				if (Application.isPlaying)
				{
					//player setting updateter
					for (int i = 0; i < _theTarget.nShownClips; i++)
					{
						//loop the sound
						if (_theTarget.theSoundOptions[i].bLoopSound != bPrevLoopSound[i])
						{
							_theTarget.rs3d_LoopSound(_theTarget.theSoundOptions[i].bLoopSound, i);

							bPrevLoopSound[i] = _theTarget.theSoundOptions[i].bLoopSound;
						}

						//mute the sound
						if (_theTarget.theSoundOptions[i].bMuteSound != bPrevMuteSound[i])
						{
							_theTarget.rs3d_MuteSound(_theTarget.theSoundOptions[i].bMuteSound, i);

							bPrevMuteSound[i] = _theTarget.theSoundOptions[i].bMuteSound;
						}

						//play the sound in 3D
						if (_theTarget.theSoundOptions[i].bPlay3DSound != bPrevPlay3DSound[i])
						{
							_theTarget.rs3d_SetPlay3DSound(_theTarget.theSoundOptions[i].bPlay3DSound, i);

							bPrevPlay3DSound[i] = _theTarget.theSoundOptions[i].bPlay3DSound;
						}

						//play the soudn in ambisonics
						if (_theTarget.theSoundOptions[i].bPlayAmbisonics != bPrevPlayAmbisonics[i])
						{
							_theTarget.rs3d_SetPlayAmbisonics(_theTarget.theSoundOptions[i].bPlayAmbisonics, i);

							bPrevPlayAmbisonics[i] = _theTarget.theSoundOptions[i].bPlayAmbisonics;
						}

						//update the volume
						if (_theTarget.theSoundOptions[i].fVolume != fPrevVolume[i])
						{
							_theTarget.rs3d_AdjustVolume(_theTarget.theSoundOptions[i].fVolume, i);

							fPrevVolume[i] = _theTarget.theSoundOptions[i].fOriginalVolume = _theTarget.theSoundOptions[i].fVolume;
						}

						//update the pitch
						if (_theTarget.theSoundOptions[i].fPitch != fPrevPitch[i])
						{
							_theTarget.rs3d_AdjustPitch(_theTarget.theSoundOptions[i].fPitch, i);

							fPrevPitch[i] = _theTarget.theSoundOptions[i].fPitch;
						}

						//update the doppler damper
						if (_theTarget.theSoundOptions[i].bDopplerDamper != bPrevDopplerDamper[i])
						{
							_theTarget.rs3d_SetDopplerDamper(_theTarget.theSoundOptions[i].bDopplerDamper, i);

							bPrevDopplerDamper[i] = _theTarget.theSoundOptions[i].bDopplerDamper;
						}

						//update the doppler level
						if (_theTarget.theSoundOptions[i].fDopplerLevel != fPrevDopplerLevel[i])
						{
							_theTarget.rs3d_AdjustDopplerLevel(_theTarget.theSoundOptions[i].fDopplerLevel, i);

							fPrevDopplerLevel[i] = _theTarget.theSoundOptions[i].fDopplerLevel;
						}

						//update the gain control
						if (_theTarget.theSoundOptions[i].lfDirectArrival != lfPrevDirectArrival[i])
						{
							_theTarget.rs3d_SetDirectArrival(i, _theTarget.theSoundOptions[i].lfDirectArrival);

							lfPrevDirectArrival[i] = _theTarget.theSoundOptions[i].lfDirectArrival;

							_theTarget.DoSmoothSlidersUpdate();
						}

						if (_theTarget.theSoundOptions[i].lfEarlyReflections != lfPrevEarlyReflections[i])
						{
							_theTarget.rs3d_SetEarlyReflections(i, _theTarget.theSoundOptions[i].lfEarlyReflections);

							lfPrevEarlyReflections[i] = _theTarget.theSoundOptions[i].lfEarlyReflections;

							_theTarget.DoSmoothSlidersUpdate();
						}

						if (_theTarget.theSoundOptions[i].lfLateTail != lfPrevLateTail[i])
						{
							_theTarget.rs3d_SetLateTail(i, _theTarget.theSoundOptions[i].lfLateTail);

							lfPrevLateTail[i] = _theTarget.theSoundOptions[i].lfLateTail;

							_theTarget.DoSmoothSlidersUpdate();
						}

						//fast spatialization option
						if (_theTarget.theSoundOptions[i].bFastSpatialization != bPrevFastSpatialization[i])
						{
							_theTarget.rs3d_SetFastSpatialization(_theTarget.theSoundOptions[i].bFastSpatialization, i);

							bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            
                            if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
                            {
                                _theTarget.bFastSpatState_Android[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
                            else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
                            {
                                _theTarget.bFastSpatState_iOS[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
                            else
                            {
                                _theTarget.bFastSpatState_Desktop[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
						}
					}

					//update curve type
					if (_theTarget.attenuationType != prevAttenuationType)
                    {
                        _theTarget.rs3d_SetRolloffMode(_theTarget.attenuationType);

                        prevAttenuationType = _theTarget.attenuationType;
                    }
                }
				else
				{
					//update these vars
					for (int i = 0; i < _theTarget.nShownClips; i++)
					{
						_theTarget.theSoundOptions[i].fOriginalVolume = _theTarget.theSoundOptions[i].fVolume;

						//fx reverb
						if (_theTarget.theSoundOptions[i].bFXReverb != bPrevFXReverb[i])
						{
							bPrevFXReverb[i] = _theTarget.theSoundOptions[i].bFXReverb;
						}

						//update the hrtf interpolator
						if (_theTarget.theSoundOptions[i].bUseHRTFInterpolation != bPrevUseHRTFInterpolation[i])
						{
							bPrevUseHRTFInterpolation[i] = _theTarget.theSoundOptions[i].bUseHRTFInterpolation;
						}

						//update the 3D variable
						if (_theTarget.theSoundOptions[i].bPlay3DSound != bPrevPlay3DSound[i])
						{
							_theTarget.theSoundOptions[i].bPlayAmbisonics = !_theTarget.theSoundOptions[i].bPlay3DSound && _theTarget.theSoundOptions[i].bPlayAmbisonics;

							bPrevPlay3DSound[i] = _theTarget.theSoundOptions[i].bPlay3DSound;
						}

						//update the ambisonics variable
						if (_theTarget.theSoundOptions[i].bPlayAmbisonics != bPrevPlayAmbisonics[i])
						{
							_theTarget.theSoundOptions[i].bPlay3DSound = !_theTarget.theSoundOptions[i].bPlayAmbisonics && _theTarget.theSoundOptions[i].bPlay3DSound;

							bPrevPlayAmbisonics[i] = _theTarget.theSoundOptions[i].bPlayAmbisonics;
						}
						
						//fast spatialization option
						if (_theTarget.theSoundOptions[i].bFastSpatialization != bPrevFastSpatialization[i])
						{
							_theTarget.rs3d_SetFastSpatialization(_theTarget.theSoundOptions[i].bFastSpatialization, i);

                            bPrevFastSpatialization[i] = _theTarget.theSoundOptions[i].bFastSpatialization;

                            if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android)
                            {
                                _theTarget.bFastSpatState_Android[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
                            else if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS)
                            {
                                _theTarget.bFastSpatState_iOS[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
                            else
                            {
                                _theTarget.bFastSpatState_Desktop[i] = _theTarget.theSoundOptions[i].bFastSpatialization;
                            }
						}
					}

					//just toggles the bool designating we wish to optimize
					if (_theTarget.bOptimize)
					{
						_theTarget.rs3d_SetOptimization(true);
					}
					else
					{
						_theTarget.rs3d_SetOptimization(false);
					}
				}
			}
		}

		void ConvertAudioLength(float _fAudioLength, out int _nHours, out int _nMins, out int _nSecs)
		{
			//get time in hours/min/secs
			_nSecs = (int)_fAudioLength % 60;
			_nMins = (int)(_fAudioLength / 60.0f) % 60;
			_nHours = (int)_fAudioLength / 60 / 60;
		}

		void DisableEntry()
		{
			//disable the ability to enter changes
			if (Application.isPlaying)
			{
				GUI.enabled = false;
			}
		}

		void EnableEntry()
		{
			//enable the ability to enter changes
			if (Application.isPlaying)
			{
				GUI.enabled = true;
			}
		}

		//Ambisonics and Combined Ambisonics (optional arg)
		bool DisableEntry_ForAmbisonics(int nIndex = 0)
		{
			if (_theTarget.theSoundOptions[nIndex].bPlayAmbisonics || _theTarget.theSoundOptions[nIndex].bCombineAmbisonics)
			{
				GUI.enabled = false;
                return true;
			}

            return false;
		}

		//Ambisonics and Combined Ambisonics (optional arg)
		bool EnableEntry_ForAmbisonics(int nIndex = 0)
		{
			if (_theTarget.theSoundOptions[nIndex].bPlayAmbisonics ||_theTarget.theSoundOptions[nIndex].bCombineAmbisonics)
			{
				GUI.enabled = true;
                return true;
			}

            return false;
		}

		void DisableMicInUse(RealSpace3D_AudioSource theTarget, int nIndex)
		{
			if(theTarget.theSoundOptions[nIndex].bUseMicrophone)
			{
				GUI.enabled = false;
			}
		}

		void EnableMicInUse(RealSpace3D_AudioSource theTarget, int nIndex)
		{
			if(theTarget.theSoundOptions[nIndex].bUseMicrophone)
			{
				GUI.enabled = true;
			}
		}
    }
}
