/*
 * Connects a Unity AudioListener GameObject to the native 3D and ambisonics sound engine, reached
 * through the platform switcher and an XML/player-prefs helper. Awake resets state, loads the HRTF
 * file list and settles license validity; OnEnable, or a later scene load, then runs
 * InitAudioListener, which reads the DSP buffer size and sample rate and starts the engine. Start
 * only announces the listener and checks for an ambisonic convolver. Failures funnel through
 * AbortError, which sets bProblems and the RS3D_Abort pref; Start and InitAudioListener check
 * bProblems. Static events let other components follow the listener's alive, enabled and disabled
 * moments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RealSpace3DPlatformSwitcher;
using RealSpace3DLoggerHandler;
using RealSpace3DXMLDrone;
using RealSpace3DMiscDrone;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RealSpace3D
{    
/// <summary>
/// Backend components are required to interface with Unity's AudioAPI.  This class is the interface for all the Unity AudioListener calls.
/// </summary>
    
    [AddComponentMenu("RealSpace3D/AudioListener")]
	[ExecuteInEditMode]
	[Serializable]
    public class RealSpace3D_AudioListener : MonoBehaviour
    {
        /// <summary>
        /// Overrideable HTN unit types.
        /// </summary>
        [Serializable]
        public enum UNITType
        {
            /// <summary>
            /// Only the enum type is declared here; nothing in this class reads its members apart
            /// from the eUNITType field and the unitType property.
            /// </summary>
            Centimeter,
            Meter,
            UserType,
            Reserved
        }

        /// <summary>
        /// Ambisonics Channel Counts supported.
        /// </summary>
        [Serializable]
        public enum AMBI_CHANNELCOUNT_Type
        {
            /// <summary>
            /// The numeric values equal the channel counts and are cast to int when passed to
            /// InitAmbisonicsSoundEngine, so they must stay in step with what the engine expects.
            /// </summary>
            Four = 4,
            Nine = 9,
            Sixteen = 16
        }

        /// <summary>
        /// Ambisonics formats supported.
        /// </summary>
        [Serializable]
        public enum AMBI_FORMAT_Type
        {
            /// <summary>
            /// Cast to int and passed to the engine as the ambisonics format, so these explicit
            /// values are part of the engine call.
            /// </summary>
            FUMA_FUMA = 0,
            ACN_SN3D = 1,
            ACN_N3D = 2
        }

        /// <summary>
        /// Chooses how far AbortRS3D goes: eAwake stops after setting the abort pref, while
        /// eEverythingElse also checks whether the component is active.
        /// </summary>
        private enum eABORTSTATE
        {
            eAwake = 0,
            eEverythingElse = 1
        }

        /// <summary>
        /// Kept with the component by Unity serialization, so the type found during edit-mode
        /// activation is what CheckLicenseActivation switches on in a standalone player.
        /// </summary>
        [Serializable]
        private enum eLICENSETYPE
        {
            eNONE = 0,
            eEVAL = 1,
            ePAID = 2
        }
		
		// Event delgates
		public delegate void AliveAction( RealSpace3D_AudioListener theAudioListener ); 
		/// <summary>
		/// Static events are shared by every listener instance, so subscribers stay attached across
		/// listeners and scenes until they unsubscribe themselves.
		/// </summary>
		public static event AliveAction OnListenerAlive;
		public delegate void DisableAction( );
		public static event DisableAction OnListenerDisabled;
		public delegate void EnableAction( RealSpace3D_AudioListener theAudioListener ); 
		public static event EnableAction OnListenerEnabled;
		
		/// <summary>
		/// Guards InitAudioListener so the engine setup runs once per Awake, even though both
		/// OnEnable and sceneLoaded can call it.
		/// </summary>
		private bool bInitAudioListenerHandled = false;
		private RealSpace3D_DNA_Status_Codes.ErrorMsg theErrorMsg = RealSpace3D_DNA_Status_Codes.ErrorMsg.Instance;

		private UnityEngine.AudioConfiguration tempAudioConfig;
		private DateTime dtUserPresets_Modified;
		private DateTime dtUserRCs_Modified;
		
        /// <summary>
        /// Engine type selected.
        /// </summary>
        private const int kUNITY = 3;

		/// <summary>
		/// The HRTF file name passed to the engine is drawn from hrtfList by nHRTFSelected, or
		/// replaced by the exposed name read from XML.
		/// </summary>
		private List<string> sHRTF_Filenames;
		private string sHRTFFilename;
		private RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler theLogHandler;
		private RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher _theSwitcher;
		private RealSpace3DXMLDrone.RealSpace3D_XMLDrone _xmlDrone;
		private RealSpace3D_GameScreen_Msg theGameScreen_Msg;
		private RealSpace3D_SplashScreen theSplashScreen;
		private RealSpace3DMiscDrone.RealSpace3D_MiscDrone theMiscDrone;

		/// <summary>
		/// Serialized so the chosen ambisonics format and channel count survive editor sessions and
		/// reach the player build.
		/// </summary>
		[SerializeField]
		private AMBI_FORMAT_Type eAMBI_FORMAT_Type = AMBI_FORMAT_Type.ACN_SN3D;
		[SerializeField]
		private AMBI_CHANNELCOUNT_Type eAMBI_CHANNELCOUNT_Type = AMBI_CHANNELCOUNT_Type.Four;
		[HideInInspector]
		public bool bUseCustomHRTFSelection = false;
		[HideInInspector]
		public bool bSuggestHRTFInterp = false;
		/// <summary>
		/// Head, neck and torso sizes passed to SetPersonalization; AdjustHTN divides them in
		/// place.
		/// </summary>
		public float fHeadRadius = 0.1f;
		public float fNeckHeight = 0.05f;
		public float fTorsoRadius = 0.23f;
		[HideInInspector]
		public float fHeadRadius_Default = 0.1f;
		[HideInInspector]
		public float fNeckHeight_Default = 0.05f;
		[HideInInspector]
		public float fTorsoRadius_Default = 0.23f;
		/// <summary>
		/// Only fUnitScaleFactor is used in this class: AdjustHTN reads it and it is passed to the
		/// engine at init.
		/// </summary>
		[HideInInspector]
		public float fPrevUnitScaleFactor = 1f;
		[HideInInspector]
		public float fUnitScaleFactor = 1f;
		[HideInInspector]
		public int nDeepLogging = 0;
		/// <summary>
		/// Index into hrtfList; an index past the list end makes RunRealSpace3D_Engine and
		/// CheckHRTFInterpolation throw.
		/// </summary>
		[HideInInspector]
		public int nHRTFSelected = 0;
		/// <summary>
		/// Passed to the engine as a 0/1 flag; set from bLoggingOn in the editor and from the
		/// RS3D_LogOn pref in a player.
		/// </summary>
		[HideInInspector]
		public int nLoggingOn = 0;
		[HideInInspector]
		public string[] sHRTFDescriptions = null;
		/// <summary>
		/// Serialized so the selected unit type persists with the component.
		/// </summary>
		[SerializeField]
		private UNITType eUNITType = UNITType.Meter;
		/// <summary>
		/// Filled in OnDestroy to count the scene's remaining AudioSource components before
		/// deciding on engine shutdown.
		/// </summary>
		private AudioSource[] theAudioSources = null;
		private bool bDNAValidated = false;
		private bool bListenerStartupCompleted = false;
		private bool bListenerDestroyedSources = false;
		private bool bLoggingOn = false;
		private bool bProblems = false;
		private bool bShowOnce = true;
		private bool bQuittingPlay = false;
		private bool bRealSpace3D_Engine_Running = false;
		private int nBufferCount = 0;
		private int nDNAResult = 0;
		private int nDSPBufferSize = 0;
		private int nSampleRate = 0;
		/// <summary>
		/// Serialized license type; edit-mode activation writes it and the player path reads it.
		/// </summary>
		[SerializeField]
		private eLICENSETYPE theLicenseType = eLICENSETYPE.eNONE;
		private List<string> hrtfList = null;
		private string sLogFile = "";
		private string sSplashText_60Day = "VelsaVo RS3D Audio - Free 60 Day Evaluation";

		/// <summary>
		/// Static, so these values are shared by all instances and last for the whole script domain
		/// rather than one component.
		/// </summary>
		private static bool bCheckedVersionUpgrade = false;
		private static bool bJustOnce = true;
		private static int nLevelCounter = 0;

        /// <summary>
        /// Initialize AudioListener class.
        /// </summary>
        private void Awake()
		{
			// These flags are reset on every Awake because ExecuteInEditMode also runs Awake in
			// the editor, and the same instance can go through it again.
			bInitAudioListenerHandled = false;
			bDNAValidated = false;
			bProblems = false;
			bQuittingPlay = false;
			theLogHandler = RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler.Instance;
			_theSwitcher = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;
			_xmlDrone = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;
			theMiscDrone = RealSpace3DMiscDrone.RealSpace3D_MiscDrone.Instance;
			
			// Logging state is read once here; later log calls in this instance use this cached
			// value.
			bLoggingOn = theLogHandler.GetLoggingOn();
			if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Awake called...", " : ", Time.realtimeSinceStartup );

			if (Application.isEditor) _xmlDrone.SetEditorRun(true); else _xmlDrone.SetEditorRun(false);
			// Clears any abort flag left by an earlier run before the checks below can set it
			// again.
			_xmlDrone.SetPlayerPrefInt("RS3D_Abort",0);
			_xmlDrone.Init(); // do XML checks first
			// Fills hrtfList with file names and sHRTFDescriptions with matching labels; the index
			// nHRTFSelected relies on the two lists lining up.
			_xmlDrone.GetHRTF_FilesAndDescriptions(out hrtfList, out sHRTFDescriptions);
			
			// License handling runs last in Awake because it needs the XML helper and switcher set
			// up above.
			HandleLicense();
		}
        
        /// <summary>
        /// Handle Start method.
        /// </summary>
        private void Start()
		{
			// A license or setup failure in Awake or InitAudioListener leaves bProblems true, so
			// no alive event or convolver check happens.
			if( bProblems )
			{
				return;
			}
			
			if( OnListenerAlive != null ) 
			{
				if( bLoggingOn && theLogHandler != null ) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Alive message sent...", " : ", Time.realtimeSinceStartup );
				OnListenerAlive(this);
			}
			// The combined-ambisonics warning is only relevant when no GameObject named
			// RS3D_Ambisonic_Convolver exists.
			if (GameObject.Find("RS3D_Ambisonic_Convolver") == null)
			{
				bool bDoWarning = false;
				RealSpace3D_AudioSource[] theRS3DAudioSources = GameObject.FindObjectsOfType(typeof(RealSpace3D_AudioSource)) as RealSpace3D_AudioSource[];
				for (int i = 0; i < theRS3DAudioSources.Length; i++)
				{
					// The loop breaks on the first source using combined ambisonics, so deep
					// logging is applied only to the sources checked before it.
					if (theRS3DAudioSources[i].rs3d_GetAmbiComboSet())
					{
						bDoWarning = true;
						break;
					}
					
					if (bLoggingOn) theRS3DAudioSources[i].SetDeepLogging(nDeepLogging==1?true:false);
				}
				
				// also check the spatial parameter components
				if (!bDoWarning)
				{
					// Spatial parameter components are scanned only when no audio source already
					// triggered the warning.
					RealSpace3D_AudioSource_SpatialParameters[] theRS3DSpatialSources = GameObject.FindObjectsOfType(typeof(RealSpace3D_AudioSource_SpatialParameters)) as RealSpace3D_AudioSource_SpatialParameters[];
					for (int j = 0; j < theRS3DSpatialSources.Length; j++)
					{
						if (theRS3DSpatialSources[j].rs3d_GetAmbiComboSet())
						{
							bDoWarning = true;
							break;
						}						
					}
				}
				
				if (bDoWarning) Debug.LogWarning("Warning: You have selected RS3D AudioSource(s) to be combined ambisonics. You must place a RS3D Ambisonic Convolver in the scene." + "\n" +
					"Please add via the RealSpace3D menu option. You will not hear ambisonic combined audio otherwise.");
			}
        }

        /// <summary>
        /// handle OnApplicationQuit method.
        /// </summary>
        private void OnApplicationQuit()
		{
			// Marks quitting so OnDisable skips the disabled event and OnDestroy skips writing
			// editor room data while play stops.
			if( bLoggingOn && theLogHandler != null ) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: OnApplicationQuit called.");
			bQuittingPlay = true;
			
			if (theGameScreen_Msg != null)
			{
				// DestroyImmediate is used in the editor and Destroy in a player for the same
				// cleanup.
				if (Application.isEditor) DestroyImmediate(theGameScreen_Msg); else Destroy(theGameScreen_Msg);
				theGameScreen_Msg = null;
			}
			if (theSplashScreen != null)
			{
				if (Application.isEditor) DestroyImmediate(theSplashScreen); else Destroy(theSplashScreen);
				theSplashScreen = null;				
			}
			if( bLoggingOn && theLogHandler != null ) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: (Additive level load) OnApplicationQuit completed.");

		}
		
        /// <summary>
        /// Destroy AudioListener component.
        /// </summary>
		private void OnDestroy()
		{
			// In the editor, virtual room user data is written only when the destroy is not part
			// of quitting play mode.
			if (Application.isEditor)
			{
				if  (_xmlDrone != null && !bQuittingPlay)
				{
					_xmlDrone.WriteVirtualRoomUserData();
					_xmlDrone.SetPlayerPrefInt("RS3D_DoOnce",1);
				}
			}
            // In a player the RS3D_DoOnce pref is set on every destroy, whether quitting or not.
            if (!Application.isEditor) _xmlDrone.SetPlayerPrefInt("RS3D_DoOnce",1);
			
			// Reset so a later instance or play session starts with the flag cleared.
			bQuittingPlay = false;

			if( bLoggingOn && theLogHandler != null ) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: OnDestroy called.");

			// The shutdown checks below need the logger because it holds the RS3D source counter.
			if (theLogHandler != null)
			{
				if (bLoggingOn) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: OnDestroy has completed");

				// The engine is shut down only when no audio source is left in the scene and the
				// logger counts no RS3D sources. Otherwise sources may still rely on it.
				theAudioSources = FindObjectsOfType<AudioSource>();
				if (theAudioSources != null && theAudioSources.Length == 0)
				{
					if (theLogHandler.GetRS3DAudioSourceCounter() == 0)
					{
						// Shutdown is only called when the switcher reports the engine running, so
						// a second listener being destroyed does not shut it down twice.
						if (_theSwitcher.Is3DSoundEngineRunning() == RealSpace3D_StatusCodes.vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING)
						{
							if (bLoggingOn) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: calling rs3d_vsengine shutting down.");
							_theSwitcher.Shutdown3DSoundEngine();
							if (bLoggingOn) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener: completed rs3d_vsengine shutdown.");
						}
						if (bLoggingOn) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "***** RealSpace3D Audio is completely shutdown! ****");
					}
				}
			}
		}

        /// <summary>
        /// Handle OnDisable method.
        /// </summary>
		private void OnDisable()
		{
			// Unsubscribing here keeps a disabled or destroyed listener from being called by later
			// scene loads.
			UnregisterForMessages();
			// The disabled event is raised only during play and not while play is stopping.
			if (Application.isPlaying && !bQuittingPlay)
			{
				if (OnListenerDisabled != null) OnListenerDisabled();
			}
		}

        /// <summary>
        /// Handle OnEnable method.
        /// </summary>
		private void OnEnable()
		{
			// Nothing here runs in edit mode, so the engine is never started by enabling the
			// component in the editor.
			if (Application.isPlaying)
			{
				RegisterForMessages();
				// InitAudioListener is skipped when the engine already runs, for example when
				// another listener has started it.
				if (_theSwitcher.Is3DSoundEngineRunning() != RealSpace3D_StatusCodes.vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING) InitAudioListener();
				if (OnListenerEnabled != null) OnListenerEnabled(this);
			}
		}

		/// <summary>
		/// Called through SceneManager.sceneLoaded; because bInitAudioListenerHandled is already
		/// true after the first init, this call returns at once within the same instance.
		/// </summary>
		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			InitAudioListener();
		}

        /// <summary>
        /// Scale the head, torso and neck measurements by the unit scale factor.
        /// </summary>
		internal void AdjustHTN()
		{
			// A factor of 1 is treated as 100, so the default meter sizes are divided by 100: a
			// head radius of 0.1 becomes 0.001. A factor of 2 gives 0.05.
			float fScale = fUnitScaleFactor;
			// Each call divides again, so calling twice with the factor 100 turns 0.1 into
			// 0.00001.
			if (fScale == 1f) fScale = 100f;
			fHeadRadius /= fScale;
			fTorsoRadius /= fScale;
			fNeckHeight /= fScale;
		}

		/// <summary>
		/// True once license checks have passed; RunRealSpace3D_Engine starts the engine only when
		/// this holds.
		/// </summary>
		internal bool GetLicenseActivated()
		{
			return bDNAValidated;
		}

		internal bool GetStartupCompleted()
		{
			return bListenerStartupCompleted;
		}

		/// <summary>
		/// Internal wrappers over the serialized fields so editor code can read and set them.
		/// </summary>
		internal UNITType unitType
		{
			get { return eUNITType; }
			set { eUNITType = value; }
		}

		internal AMBI_FORMAT_Type ambiType
		{
			get { return eAMBI_FORMAT_Type; }
			set { eAMBI_FORMAT_Type = value; }
		}

		internal AMBI_CHANNELCOUNT_Type ambiChannelCountType
		{
			get { return eAMBI_CHANNELCOUNT_Type; }
			set { eAMBI_CHANNELCOUNT_Type = value; }
		}

		/// <summary>
		/// Always returns true, so callers that return this value report a failure; the error goes
		/// to the Unity console before the abort is recorded.
		/// </summary>
		private bool AbortError(string sErrorMsg, eABORTSTATE eAbortState = eABORTSTATE.eEverythingElse)
		{
			bProblems = true;
			Debug.LogError(sErrorMsg);
			AbortRS3D(eAbortState);
			return bProblems;
		}

		/// <summary>
		/// The pref is set in every case; only eEverythingElse goes on to check whether the
		/// component is active.
		/// </summary>
		private void AbortRS3D(eABORTSTATE eAbortState)
		{
			_xmlDrone.SetPlayerPrefInt("RS3D_Abort",1);
			if (eAbortState == eABORTSTATE.eAwake) return;

			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
			}
		}

        /// <summary>
        /// Show an upgrade notice once when the package version has increased.
        /// </summary>
		internal void CheckVersionUpgrade()
		{
			// The version check uses fresh singleton instances rather than the fields, so it also
			// works when Awake has not run on this instance.
			RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler theLogger = RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler.Instance;
			if (bLoggingOn && theLogHandler != null) theLogger.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener CheckVersionUpgrade Called...", " : ", Time.realtimeSinceStartup );

			RealSpace3DXMLDrone.RealSpace3D_XMLDrone theXMLDrone = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;
			// The assembly version is always a valid version string, so the Version constructor in
			// UpgradeNoticeNeeded can parse it.
			string sCurrentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			string sPreviousVersion = theXMLDrone.GetPlayerPrefString("RS3D_UpgradeVersionCheck");

			if (UpgradeNoticeNeeded(sPreviousVersion, sCurrentVersion))
			{
				string sNotice = "Notice: If this is an upgrade of the RS3D Audio package you must close the Unity Editor and re-start in order for the upgrade to complete. Also, you must go to the Unity /Help/RealSpace3D/Upgrade Migration and run the data migration tool. Please ignore if your project is not using v1.0.3 or less.";
				Debug.LogWarning(sNotice);

				theGameScreen_Msg = FindObjectOfType<RealSpace3D_GameScreen_Msg>();
				if (theGameScreen_Msg == null)
				{
					theGameScreen_Msg = gameObject.AddComponent<RealSpace3D_GameScreen_Msg>();
					theGameScreen_Msg.gameObject.SetActive(true);
					theGameScreen_Msg.hideFlags = HideFlags.HideInInspector;
				}
				theGameScreen_Msg.UpgradeNotification("RS3D Upgrade", sNotice);
				// Storing the current version means the notice appears once per version increase.
				theXMLDrone.SetPlayerPrefString("RS3D_UpgradeVersionCheck", sCurrentVersion);
			}

			// Static flag, so it stays set for every listener until the script domain reloads.
			bCheckedVersionUpgrade = true;
			if (bLoggingOn && theLogHandler != null) theLogger.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener CheckVersionUpgrade Completed", " : ", Time.realtimeSinceStartup );
		}

        /// <summary>
        /// Verify that the plugin libraries are present for the current platform.
        /// </summary>
		private bool CheckDLLsMissing()
		{
			// Returns true when a required plugin file is missing; the first missing required file
			// stops the checks and records the abort.
			string sMissingError = " is missing. Please make sure that you have imported the package properly or have not deleted the file.";

			// Editor checks look under Assets/RealSpace3D for every platform's plugin; the editor
			// DLL and the Android library only produce log warnings, the others abort.
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				string sRoot = Application.dataPath + "/RealSpace3D";

				string sFile = sRoot + "/Editor/RealSpace3DEditor.dll";
				if (!CheckFileExists(sFile))
				{
					if (bLoggingOn && theLogHandler != null)
					{
						string sWarning = "RealSpace3D Warning: " + sFile + " is missing. Please make sure that you have imported the package properly or have not deleted the file. This will not effect the running of the plugin but will effect the UI in the Inspector.";
						theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, false, sWarning);
					}
				}

				sFile = sRoot + "/Plugins/AudioPluginRealSpace3D_vsEngine.bundle/Contents/MacOS/AudioPluginRealSpace3D_vsEngine";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);

				sFile = sRoot + "/Plugins/Android/libs/armeabi-v7a/libAudioPluginRealSpace3D_vsEngine.so";
				if (!CheckFileExists(sFile))
				{
					if (bLoggingOn && theLogHandler != null)
					{
						string sWarning = "RealSpace3D Warning: " + sFile + " is missing. Please make sure that you have imported the package properly or have not deleted the file. Please do this before building for Android device.";
						theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sWarning);
					}
				}

				sFile = sRoot + "/Plugins/x86/AudioPluginRealSpace3D_vsEngine.dll";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);

				sFile = sRoot + "/Plugins/x86_64/AudioPluginRealSpace3D_vsEngine.dll";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);
			}

			// Player checks use the build's data folder; platforms other than the editors and the
			// Windows and macOS players get no file checks and pass.
			if (Application.platform == RuntimePlatform.WindowsPlayer)
			{
				string sDataPath = Application.dataPath;

				string sFile = sDataPath + "/Managed/RealSpace3D.dll";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);

				sFile = sDataPath + "/Plugins/AudioPluginRealSpace3D_vsEngine.dll";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);
			}

			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				string sDataPath = Application.dataPath;

				string sFile = sDataPath + "/Plugins/AudioPluginRealSpace3D_vsEngine.bundle/Contents/MacOS/AudioPluginRealSpace3D_vsEngine";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);

				sFile = sDataPath + "/Resources/Data/Managed/RealSpace3D.dll";
				if (!CheckFileExists(sFile)) return AbortError("RealSpace3D Error: " + sFile + sMissingError, eABORTSTATE.eAwake);
			}

			// Reached only when no required file was missing, so the method reports success and
			// clears bProblems.
			bProblems = false;
			return false;
		}

		private bool CheckFileExists(string sFile)
		{
			return File.Exists(sFile);
		}

		/// <summary>
		/// On a failed read the file name from the helper is still passed out, but the result is
		/// false; otherwise the result is the exposed flag, and the read flag is ignored.
		/// </summary>
		private bool CheckHRTFExposed(out string sHRTFFilename)
		{
			bool bRead, bExposed;
			string sFilename;
			if (!_xmlDrone.ReadExposedHRTFs(out bRead, out bExposed, out sFilename))
			{
				sHRTFFilename = sFilename;
				return false;
			}
			sHRTFFilename = sFilename;
			return bExposed;
		}

		/// <summary>
		/// Same check for a list of file names; the caller gets false on a failed read whatever the
		/// exposed flag holds.
		/// </summary>
		private bool CheckHRTFExposed(out List<string> sHRTFFilenames)
		{
			bool bRead, bExposed;
			if (!_xmlDrone.ReadExposedHRTFs(out bRead, out bExposed, out sHRTFFilenames)) return false;
			return bExposed;
		}

        /// <summary>
        /// Read the header of the selected HRTF file and report whether it is an interpolated set.
        /// </summary>
		internal bool CheckHRTFInterpolation()
		{
			// Four 32-bit integers make up the 16-byte header read below.
			int[] nHeader = new int[4];
			string sFile = hrtfList[nHRTFSelected];
			string sPath = Application.persistentDataPath;

			// The HRTF file must be under persistentDataPath/RealSpace3D/DontTouch; File.Open
			// throws if it is missing, and ReadInt32 throws if the file is shorter than 16 bytes.
			using (BinaryReader theReader = new BinaryReader(File.Open(sPath + "/RealSpace3D/DontTouch/" + sFile, FileMode.Open)))
			{
				int nIndex = 0;
				int nBytesRead = 0;
				int nHeaderSize = 16;
				// Each pass reads one little-endian Int32 and adds 4 bytes, so the loop runs
				// exactly four times for the 16-byte header.
				while (nBytesRead < nHeaderSize)
				{
					nHeader[nIndex++] = theReader.ReadInt32();
					nBytesRead += 4;
				}
			}

			// Only the fourth header integer is compared, against 1250.
			return nHeader[3] == 1250;
		}

		/// <summary>
		/// Delegates to the switcher with the persistent data path; a true result skips license
		/// evaluation in HandleLicense and in the player path of CheckLicenseActivation.
		/// </summary>
		private bool BypassLicenseCheck()
		{
			return _theSwitcher.BypassLicenseCheck(Application.persistentDataPath);
		}

		/// <summary>
		/// Sets bDNAValidated and theLicenseType by mode: edit mode asks the switcher, a standalone
		/// player uses the serialized license type, and every other case, including editor play
		/// mode and mobile builds, counts as validated.
		/// </summary>
		private void CheckLicenseActivation()
		{
			// Any message component already in the scene is removed first, so the one added below
			// is the only one.
			theGameScreen_Msg = FindObjectOfType<RealSpace3D_GameScreen_Msg>();
			if (theGameScreen_Msg != null)
			{
				DestroyImmediate(theGameScreen_Msg);
			}

			// Static flag, so the hidden message component is added at most once per script
			// domain.
			if (bJustOnce)
			{
				if (theGameScreen_Msg == null)
				{
					theGameScreen_Msg = gameObject.AddComponent<RealSpace3D_GameScreen_Msg>();
					theGameScreen_Msg.gameObject.SetActive(false);
					theGameScreen_Msg.hideFlags = HideFlags.HideInInspector;
				}
				bJustOnce = false;
			}

			// Edit mode on a non-mobile build validates through the switcher; ShowSplash returns
			// at once outside play, so the evaluation branch shows no splash here.
			if (!Application.isPlaying && Application.isEditor && !IsMobileDevice())
			{
				nDNAResult = _theSwitcher.CheckValidation(Application.persistentDataPath);
				// A result of 0 records a paid license and -4000 an evaluation; any other result
				// fails validation.
				if (nDNAResult == 0)
				{
					bDNAValidated = true;
					theLicenseType = eLICENSETYPE.ePAID;
					if (!Application.isPlaying)
					{
						Debug.Log("Your RS3D Audio Authoring license has been activated along with your initial free commercial platform release.");
						Debug.Log("Reminder: For additional commercial plaform releases, a run-time library license must be purchased. Visit www.vendor-site.example for details.");
					}
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - Valid License Activation", " : ", Time.realtimeSinceStartup );
				}
				else if (nDNAResult == -4000)
				{
					Debug.Log("RS3D Audio Free 60 Day Eval Activated");
					bDNAValidated = true;
					theLicenseType = eLICENSETYPE.eEVAL;
					ShowSplash(sSplashText_60Day);
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - Valid 60 Day Evaluation License Activation", " : ", Time.realtimeSinceStartup );
				}
				else
				{
					bDNAValidated = false;
					string sError;
					// Results 16 and 15 log the same expiry message; 4 uses the
					// activation-expected message; other codes are mapped to text by the error
					// message table.
					if (nDNAResult == 16)
					{
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - RS3D License has expired.", " : ", Time.realtimeSinceStartup );
						sError = theErrorMsg.GetErrorMsg((RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA)nDNAResult);
					}
					else if (nDNAResult == 15)
					{
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - RS3D License has expired.", " : ", Time.realtimeSinceStartup );
						sError = theErrorMsg.GetErrorMsg((RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA)nDNAResult);
					}
					else if (nDNAResult == 4)
					{
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - RS3D License is not activated.", " : ", Time.realtimeSinceStartup );
						sError = theErrorMsg.GetErrorMsg(RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED);
					}
					else
					{
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - RS3D License validation has produced an error.", " : ", Time.realtimeSinceStartup );
						sError = theErrorMsg.GetErrorMsg((RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA)nDNAResult);
					}

					// The error is shown on screen, the license type cleared and the abort
					// recorded before returning, so the cleanup at the end is skipped.
					if (theGameScreen_Msg != null)
					{
						theGameScreen_Msg.gameObject.SetActive(true);
						theGameScreen_Msg.SpecialNotification(sError);
					}
					theLicenseType = eLICENSETYPE.eNONE;
					AbortError(sError, eABORTSTATE.eAwake);
					return;
				}
			}

			// In a standalone player the serialized license type from edit mode decides, unless
			// the bypass check passes.
			if (Application.isPlaying && !Application.isEditor && !IsMobileDevice())
			{
				if (BypassLicenseCheck())
				{
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - 3rd Party License...bypassing authentication.");
					bDNAValidated = true;
				}
				else
				{
					switch (theLicenseType)
					{
						// With no recorded license the player shows the activation message and
						// aborts; returning here leaves the message component in place.
						case eLICENSETYPE.eNONE:
							bDNAValidated = false;
							string sError = theErrorMsg.GetErrorMsg(RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED);
							if (theGameScreen_Msg != null)
							{
								theGameScreen_Msg.gameObject.SetActive(true);
								theGameScreen_Msg.SpecialNotification(sError);
							}
							AbortError(sError, eABORTSTATE.eAwake);
							return;
						// An evaluation license still validates but shows the evaluation splash on
						// each run.
						case eLICENSETYPE.eEVAL:
							bDNAValidated = true;
							ShowSplash(sSplashText_60Day);
							break;
						case eLICENSETYPE.ePAID:
							bDNAValidated = true;
							break;
					}
				}
			}
			else
			{
				// Editor play mode and mobile builds are treated as validated with no check.
				bDNAValidated = true;
			}

			// On success paths the temporary message component is removed again.
			if (theGameScreen_Msg != null)
			{
				theGameScreen_Msg.gameObject.SetActive(true);
				if (Application.isEditor) DestroyImmediate(theGameScreen_Msg); else Destroy(theGameScreen_Msg);
				theGameScreen_Msg = null;
			}
		}

		/// <summary>
		/// Warnings only fire in set bands: 25 to 30 days, 10 to 15, 2 to 5, and 1; for example 7
		/// or 20 days left produce no warning.
		/// </summary>
		private void CheckLicenseExpiration()
		{
			int nDaysLeft = _theSwitcher.CheckExpiration(Application.persistentDataPath);

			if (nDaysLeft <= 30 && nDaysLeft >= 25)
			{
				string sWarning30 = "License warning: Your RealSpace3D license will expire in 30 days. Please visit www.vendor-site.example to purchase or renew your license key.";
				Debug.LogWarning(sWarning30);
			}
			if (nDaysLeft <= 15 && nDaysLeft >= 10)
			{
				string sWarning15 = "License warning: Your RealSpace3D license will expire in 15 days. Please visit www.vendor-site.example to purchase or renew your license key.";
				Debug.LogWarning(sWarning15);
			}
			if (nDaysLeft <= 5 && nDaysLeft >= 2)
			{
				// The text includes the actual count, so 3 days left reads as 3 days.
				string sWarningDays = "License warning: Your RealSpace3D license will expire in " + nDaysLeft + " days. Please visit www.vendor-site.example to purcahse or renew your license key.";
				Debug.LogWarning(sWarningDays);
			}
			if (nDaysLeft == 1)
			{
				string sWarning1 = "License warning: Your RealSpace3D license will expire in 1 day. Please visit www.vendor-site.example to purchase or renew your license key.";
				Debug.LogWarning(sWarning1);
			}
			// Zero or fewer days clears validation, which makes RunRealSpace3D_Engine refuse to
			// start the engine later.
			if (nDaysLeft <= 0)
			{
				bDNAValidated = false;
				string sExpired = "License error: Your RealSpace3D license has expired. Please visit www.vendor-site.example to purchase or renew your license key.";
				Debug.LogError(sExpired);
			}
		}

		/// <summary>
		/// Returns false only for result 3, after aborting; HandleLicense runs activation and
		/// expiry checks only when this returns true.
		/// </summary>
		private bool DoLicenseEvaluation()
		{
			// A license already upgraded to paid skips evaluation and leaves bDNAValidated as it
			// was.
			if (_theSwitcher.GetUpgradedToPaid(Application.persistentDataPath)) return true;

			// Any editor other than Windows or macOS is reported as LINUX.
			string sPlatform = "";
			if (Application.platform == RuntimePlatform.WindowsEditor) sPlatform = "WIN";
			else if (Application.platform == RuntimePlatform.OSXEditor) sPlatform = "MAC";
			else sPlatform = "LINUX";

			int nBitSize = _theSwitcher.GetProcessorBitSize();
			int nResult = _theSwitcher.DoLicenseEvaluation(sPlatform, Application.persistentDataPath, nBitSize);

			if (nResult == 0)
			{
				bDNAValidated = true;
				ShowSplash(sSplashText_60Day);
			}
			else if (nResult == -4000)
			{
				// Results 0 and -4000 both validate and request the evaluation splash.
				bDNAValidated = true;
				ShowSplash(sSplashText_60Day);
			}
			else if (nResult == 1000)
			{
				// Result 1000 only logs notices and leaves bDNAValidated unchanged.
				Debug.Log("Your RS3D Audio Authoring license has been activated along with your initial free commercial platform release.");
				Debug.Log("Reminder: For additional commercial plaform releases, a run-time library license must be purchased. Visit www.vendor-site.example for details.");
			}
			else if (nResult == 3)
			{
				// Result 3 shows the mapped error on screen and aborts; any other unlisted result
				// falls through to true with bDNAValidated unchanged.
				bDNAValidated = false;
				string sError = theErrorMsg.GetErrorMsg((RealSpace3D_DNA_Status_Codes.vsSTATUS_DNA)nResult);
				if (theGameScreen_Msg != null)
				{
					theGameScreen_Msg.gameObject.SetActive(true);
					theGameScreen_Msg.SpecialNotification(sError);
				}
				AbortError(sError, eABORTSTATE.eAwake);
				return false;
			}
			// Unhandled result codes also return true.
			return true;
		}

		/// <summary>
		/// Reads audio settings and starts the engine once per Awake; it acts only while playing or
		/// loading a level.
		/// </summary>
		private void InitAudioListener()
		{
			// Unity's overloaded equality reports a destroyed component as null, so a listener
			// destroyed before a scene-load callback does nothing here.
			if (this == null || bInitAudioListenerHandled) return;

			if (Application.isPlaying || Application.isLoadingLevel)
			{
				if (bLoggingOn && theLogHandler != null)
				{
					theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener is attached to: ", transform.root.gameObject.name);
					theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Level: ", Application.loadedLevelName, " is being loaded...");
				}

				// Cleared at each init so a new scene starts with sources not marked as destroyed
				// by the listener.
				bListenerDestroyedSources = false;

				// A disabled component sets bProblems and returns before the handled flag is set,
				// so a later call can come back here.
				if (enabled)
				{
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener is enabled.");

					// In the editor the engine flag follows the logger setting; in a player it
					// comes from the RS3D_LogOn pref.
					if (Application.isEditor)
					{
						if (bLoggingOn && theLogHandler != null) nLoggingOn = 1; else nLoggingOn = 0;
					}
					else
					{
						// A missing key returns an error value that would be passed to the engine
						// as a flag, so it is replaced with 0.
						nLoggingOn = _xmlDrone.GetPlayerPrefInt("RS3D_LogOn");
						if (nLoggingOn == (int)ePLAYERPREF_ERRORS.eKEY_DOESNT_EXIST) nLoggingOn = 0;
					}

					// The engine receives the same log file path the logger writes to.
					sLogFile = theLogHandler.GetLogFile();

					// Buffer size and sample rate are read from Unity's audio settings because the
					// native engine must match Unity's DSP setup.
					if (Application.isPlaying)
					{
						AudioSettings.GetDSPBufferSize(out nDSPBufferSize, out nBufferCount);
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener GetDSPBufferSize: BufferSize = ", nDSPBufferSize, " BufferCount = ", nBufferCount);
						nSampleRate = AudioSettings.outputSampleRate;
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Sample Rate = ", nSampleRate);
					}
				}
				else
				{
					// Marks a problem without starting the engine; Start then returns early.
					bProblems = true;
					return;
				}

				// A problem left from Awake, such as a failed license, stops the engine from
				// starting here.
				if (!bProblems)
				{
					if (Application.isPlaying) bRealSpace3D_Engine_Running = StartRealSpace3D_Engine();
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Awake completed...", " : ", Time.realtimeSinceStartup );
				}

				// Set even when the engine failed to start, so init is not retried for this
				// instance.
				bInitAudioListenerHandled = true;
			}
		}

		private bool IsMobileDevice()
		{
			// Any stored active build other than -1 counts as a mobile build, which changes which
			// license path runs.
			int nActiveBuild = _xmlDrone.GetPlayerPrefInt("RS3D_ActiveBuild");
			return nActiveBuild != -1;
		}

		/// <summary>
		/// In edit mode on a non-mobile build, license evaluation runs before activation and expiry
		/// checks; in every other case only CheckLicenseActivation runs.
		/// </summary>
		private void HandleLicense()
		{
			if (!Application.isPlaying && Application.isEditor && !IsMobileDevice())
			{
				if (BypassLicenseCheck())
				{
					if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener - 3rd Party License...bypassing authentication.");
					bDNAValidated = true;
				}
				else
				{
					// bShowOnce is per instance, so each new listener instance logs the notice
					// once.
					if (bShowOnce)
					{
						Debug.Log("Special Notice: To activate your RS3D Audio license go to the Unity Editor menu and select Help/RealSpace3D/Manage License.");
						bShowOnce = false;
					}

					// Activation and expiry checks are skipped when evaluation returned false,
					// which already aborted.
					if (DoLicenseEvaluation())
					{
						CheckLicenseActivation();
						CheckLicenseExpiration();
					}
				}
			}
			else
			{
				CheckLicenseActivation();
			}
		}

		/// <summary>
		/// Hooks scene loads to InitAudioListener; OnEnable adds it and OnDisable removes it, so
		/// the two must stay paired.
		/// </summary>
		private void RegisterForMessages()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		/// <summary>
		/// Groups RS3D audio sources by GameObject name; the first seen with a name is kept, and a
		/// later one with the same name but a different sound source tag is destroyed.
		/// </summary>
		private void RemoveDanglingAudioSources()
		{
			Dictionary<string, RealSpace3D_AudioSource> theSourcesByName = new Dictionary<string, RealSpace3D_AudioSource>();
			RealSpace3D_AudioSource[] theRS3DAudioSources = FindObjectsOfType<RealSpace3D_AudioSource>();

			foreach (RealSpace3D_AudioSource theSource in theRS3DAudioSources)
			{
				RealSpace3D_AudioSource theExisting = null;
				// A later source whose tag matches the kept one is neither destroyed nor added, so
				// only the first name entry is compared against.
				if (theSourcesByName.TryGetValue(theSource.name, out theExisting))
				{
					if (theSource.GetSoundSourceTag() != theExisting.GetSoundSourceTag())
					{
						if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "removing dangling: ", theSource.name);
						// Besides that source, the first RealSpace3D_AudioSource on this
						// listener's own GameObject is also destroyed.
						DestroyImmediate(theSource);
						DestroyImmediate(gameObject.GetComponent<RealSpace3D_AudioSource>());
					}
				}
				else
				{
					theSourcesByName.Add(theSource.name, theSource);
				}
			}
		}

		/// <summary>
		/// Initializes the engine, sets personalization and ambisonics, then starts it only with a
		/// valid license; on failure it shuts down and aborts.
		/// </summary>
		private bool RunRealSpace3D_Engine()
		{
			if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener RunRealSpace3D_Engine Called...", " : ", Time.realtimeSinceStartup );

			RealSpace3D_StatusCodes.vsSTATUS eStatus = RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS;

			// This first assignment is overwritten by the out parameter on the next line.
			sHRTFFilename = hrtfList[nHRTFSelected];
			CheckHRTFExposed(out sHRTFFilename);
			// When the exposed HRTF lookup yields nothing, the list entry for nHRTFSelected is
			// used, so an empty name never reaches the engine.
			if (string.IsNullOrEmpty(sHRTFFilename)) sHRTFFilename = hrtfList[nHRTFSelected];

			string sAppDataPath = Application.persistentDataPath;
			if (bLoggingOn && theLogHandler != null)
			{
				theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "HRTF path = ", sAppDataPath, "/RealSpace3D/DontTouch");
				theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "Using HRTF file = ", sHRTFFilename);
			}

			// kUNITY is passed as the engine type; the unit scale factor goes to the engine
			// together with the buffer size and sample rate read during init.
			_theSwitcher.Init3DSoundEngine(sAppDataPath, kUNITY, nDSPBufferSize, nSampleRate, nLoggingOn, nDeepLogging, sLogFile, fUnitScaleFactor);
			// The HRTF path is relative to the app data path given to Init3DSoundEngine above.
			_theSwitcher.SetPersonalization("/RealSpace3D/DontTouch/" + sHRTFFilename, fHeadRadius, fTorsoRadius, fNeckHeight);
			_theSwitcher.InitAmbisonicsSoundEngine(sAppDataPath, "/RealSpace3D/DontTouch/" + sHRTFFilename, (int)ambiChannelCountType, (int)ambiType);

			// Init and personalization run even without a license, so the shutdown calls below
			// have an initialized engine to close.
			if (GetLicenseActivated())
			{
				eStatus = _theSwitcher.Start3DSoundEngine();
				if (eStatus != RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS)
				{
					// rs3d_Shutdown3DSoundEngine only shuts down while this component is active
					// and enabled.
					rs3d_Shutdown3DSoundEngine();
					string sError = "Error: RealSpace3D has encountered an internal error: " + eStatus + " Please contact support@vendor-site.example in regards to this error for assistance.";
					AbortError(sError, eABORTSTATE.eEverythingElse);
					return false;
				}

				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener GetLicenseActivated has completed...", " : ", Time.realtimeSinceStartup );
				return true;
			}

			// Reached when validation failed in Awake or the license expired.
			rs3d_Shutdown3DSoundEngine();
			string sLicenseError = "License Error: RealSpace3D has terminated due to invalid license activation. Check the console for error or contact support@vendor-site.example\nSorry, you will not hear RealSpace3D audio.";
			AbortError(sLicenseError, eABORTSTATE.eAwake);
			return false;
		}

		/// <summary>
		/// Only runs during play; the splash is created on this GameObject and hidden from the
		/// Inspector.
		/// </summary>
		private void ShowSplash(string sText)
		{
			if (!Application.isPlaying) return;

			// A splash tracked by this instance is removed first so the text is set on one fresh
			// component.
			if (theSplashScreen != null)
			{
				if (Application.isEditor) DestroyImmediate(theSplashScreen); else Destroy(theSplashScreen);
				theSplashScreen = null;
			}

			// A splash from another component is reused instead of adding a second one.
			theSplashScreen = FindObjectOfType<RealSpace3D_SplashScreen>();
			if (theSplashScreen == null)
			{
				theSplashScreen = gameObject.AddComponent<RealSpace3D_SplashScreen>();
				theSplashScreen.hideFlags = HideFlags.HideInInspector;
			}
			theSplashScreen.SetDisplayText(sText);
		}

		private void SpecialNotification(string sMsg)
		{
			Debug.LogWarning(sMsg);
		}

		/// <summary>
		/// The default room is set up only after the engine has started successfully.
		/// </summary>
		private bool StartRealSpace3D_Engine()
		{
			if (!RunRealSpace3D_Engine()) return false;

			// Installs a room named Default_VirtualRoom with fixed values.
			_theSwitcher.SetupVirtualRoom("Default_VirtualRoom", 0d, 0d, 0d, 3d, 4d, 5d, 0d, 0d, 0d, 0d, 0d, 0d, 2d, 0, 1);
			if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioListener Awake completed...", " : ", Time.realtimeSinceStartup );
			return true;
		}

		private void UnregisterForMessages()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		/// <summary>
		/// Returns true when the stored version cannot be parsed or is older than the current one.
		/// </summary>
		private static bool UpgradeNoticeNeeded(string sPreviousVersion, string sCurrentVersion)
		{
			// A previous value that is empty, missing or not a version (first run) counts as older.
			Version theCurrent = new Version(sCurrentVersion);
			Version thePrevious;
			// Version.TryParse fails on null or empty input, so a first run with no stored value
			// shows the notice.
			if (!Version.TryParse(sPreviousVersion, out thePrevious)) return true;
			// CompareTo is positive only when the current version is newer; a downgrade returns
			// false.
			return theCurrent.CompareTo(thePrevious) > 0;
		}

		/// <summary>
		/// Returns the shared description array itself, not a copy, so callers that change it
		/// change the listener's copy.
		/// </summary>
		internal void rs3d_GetHRTFs(out string[] sHRTFs)
		{
			// An inactive or disabled listener returns null instead of descriptions.
			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
				sHRTFs = null;
			}
			else sHRTFs = sHRTFDescriptions;
		}

		/// <summary>
		/// Public wrappers below pass calls straight to the switcher only while the component is
		/// active and enabled; otherwise they do nothing apart from an optional warning.
		/// </summary>
		public void rs3d_Init3DSoundEngine(string sAppDataPath, int nEngineType, int nDSPBufferSize, int nSampleRate, int nLoggingOn, int nDeepLogging, string sLogFile, double fUnitScaleFactor)
		{
			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
			}
			else _theSwitcher.Init3DSoundEngine(sAppDataPath, nEngineType, nDSPBufferSize, nSampleRate, nLoggingOn, nDeepLogging, sLogFile, fUnitScaleFactor);
		}

		/// <summary>
		/// Same gate as the init wrapper, so personalization changes on a disabled listener are
		/// silently dropped unless logging is on.
		/// </summary>
		public void rs3d_SetPersonalization(string sHRTFSelected, float fHeadRadius, float fTorsoRadius, float fNeckHeight)
		{
			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
			}
			else _theSwitcher.SetPersonalization(sHRTFSelected, fHeadRadius, fTorsoRadius, fNeckHeight);
		}

		/// <summary>
		/// The shutdown is skipped on an inactive listener, including the calls made from
		/// RunRealSpace3D_Engine on failure.
		/// </summary>
		public void rs3d_Shutdown3DSoundEngine()
		{
			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
			}
			else _theSwitcher.Shutdown3DSoundEngine();
		}

		/// <summary>
		/// Returns the engine status as an int; callers get 0 when the listener is inactive.
		/// </summary>
		public int rs3d_Start3DSoundEngine()
		{
			if (!isActiveAndEnabled)
			{
				if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log( RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioListener is not active or enabled.");
				// 0 is returned here without starting the engine.
				return 0;
			}
			return (int)_theSwitcher.Start3DSoundEngine();
		}
    }
}
