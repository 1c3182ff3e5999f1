using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using RealSpace3D;
using RealSpace3DLoggerHandler;
using RealSpace3DPlatformSwitcher;
using RealSpace3DXMLDrone;
using RealSpace3DMiscDrone;

namespace RealSpace3D
{
    [ExecuteInEditMode]
	[AddComponentMenu("RealSpace3D/AudioSource_SpatialParameters")]
	[Serializable]
	public partial class RealSpace3D_AudioSource_SpatialParameters : MonoBehaviour
    {
        //-----------------------------------------------------------------------------------
        // Allow player setting for Soundfield, Binaural, or Combo type selection
        [Serializable]
        public enum AMBISONICS_TYPE { Regular, Combo }
        /// <summary>
        /// Serialized so the inspector choice is saved with the scene; the ambisonicsType property
        /// below reads and writes it directly, with no checks.
        /// </summary>
        [SerializeField]
        AMBISONICS_TYPE eAMBISONICS_Type = AMBISONICS_TYPE.Regular;

        internal AMBISONICS_TYPE ambisonicsType
        {
            get
            {
                return eAMBISONICS_Type;
            }
            set
            {
                eAMBISONICS_Type = value;
            }
        }
        //-----------------------------------------------------------------------------------

        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SoundOptions
        {
            /// <summary>
            /// Fields are kept in declaration order with no padding between them (Sequential, Pack
            /// = 1). This is the Unity-scale volume; CheckVolume accepts 0 to 10, the Unity
            /// AudioSource keeps its own volume in 0 to 1, and the native engine is sent ten times
            /// this value.
            /// </summary>
            public float fVolume;
            /// <summary>
            /// Set to the starting volume by the constructor and by SetupSoundOptions, in step with
            /// fVolume when the options are built.
            /// </summary>
            public float fOriginalVolume;
            public float fPitch;
            public float fDopplerLevel;
            /// <summary>
            /// Mirrors the Unity loop flag; rs3d_LoopSound writes both, and HandleNullClipFXReverb
            /// reads it to decide whether the FX cycle stops or starts over.
            /// </summary>
            public bool bLoopSound;
            public bool bMuteSound;
            /// <summary>
            /// Read in the first FixedUpdate after SetupAndRunAudioSource, which starts clip 0 when
            /// it is set; rs3d_PlayOnStart only stores it.
            /// </summary>
            public bool bPlayOnStart;
            /// <summary>
            /// Mode flags: object spatialization is bPlay3DSound alone, ambisonics is
            /// bPlayAmbisonics, and the combo is bPlay3DSound together with bCombineAmbisonics.
            /// bCombineAmbisonicsType_Input is passed as is to the combo type setters in
            /// FixedUpdate and ValidateStartSoundSource.
            /// </summary>
            public bool bPlay3DSound;
            public bool bPlayAmbisonics;
            public bool bCombineAmbisonics;
            public bool bCombineAmbisonicsType_Input;
            /// <summary>
            /// When true, CreateSoundProcessors feeds the processor from the default microphone
            /// instead of a clip.
            /// </summary>
            public bool bUseMicrophone;
            public bool bShowSoundOptions;
            /// <summary>
            /// Set by the object path of rs3d_PlaySound and by PlayScheduled, cleared by
            /// rs3d_StopSound. A pause leaves it true, which is what lets the optimization code and
            /// ListenerIsEnabled resume the sound later.
            /// </summary>
            public bool bWasPlaying;
            /// <summary>
            /// Latch pair for the optimization in FixedUpdate: after a pause PauseOn is true and
            /// ResumeOn false, after a resume the reverse, so one rs3d_PauseSound is issued per
            /// exit from range and one rs3d_ResumeSound per return, not one per physics step.
            /// </summary>
            public bool bOptimizePauseOn;
            public bool bOptimizeResumeOn;
            /// <summary>
            /// When set, rs3d_StartSoundSource swaps in a clip padded with silence and FixedUpdate
            /// drives eFXReverbState through HandleFXReverb.
            /// </summary>
            public bool bFXReverb;
            /// <summary>
            /// Seconds that HandleNullClipFXReverb counts in the PLAYFXCLIP state before it stops
            /// the sound or loops back to the original clip.
            /// </summary>
            public float fFXReverbLength;
            /// <summary>
            /// Moves from PLAYORIGINALCLIP to PLAYFXCLIP when the original clip time is used up,
            /// then to RESET or back to PLAYORIGINALCLIP; rs3d_PlaySound and PlayScheduled set
            /// PLAYORIGINALCLIP again.
            /// </summary>
            public FXReverbState eFXReverbState;
            /// <summary>
            /// Starts false in the constructor and in SetupSoundOptions;
            /// VirtualRoomChange_MuteSound writes it and IsVirtualRoomChange_MuteSound reads it.
            /// </summary>
            public bool bVirtualRoomChange_MuteSound;
            /// <summary>
            /// Sent to the native engine when object spatialization starts and with each
            /// ResetSoundSource call.
            /// </summary>
            public bool bDopplerDamper;
            /// <summary>
            /// Passed by rs3d_StartSoundSource when it starts object spatialization;
            /// rs3d_SetHRTFInterpolation only stores it.
            /// </summary>
            public bool bUseHRTFInterpolation;
            /// <summary>
            /// Written together with the processor source's output group by the
            /// rs3d_LoadAudioMixerGroup overloads; SetupSoundOptions resets it to null.
            /// </summary>
            public AudioMixerGroup theAudioMixerGroup;
            /// <summary>
            /// The three reflection levels start at 0 and go to the native ResetSoundSource calls;
            /// their rs3d_Set methods store a new value and, while playing an object source, reset
            /// the native source straight away.
            /// </summary>
            public double lfDirectArrival;
            public double lfEarlyReflections;
            public double lfLateTail;

            /// <summary>
            /// Copies each argument into its field; fOriginalVolume starts equal to fVolume and
            /// bVirtualRoomChange_MuteSound starts false, since neither has a parameter of its own.
            /// </summary>
            public SoundOptions(float fVolume, float fPitch, float fDopplerLevel, bool bLoopSound, bool bMuteSound, bool bPlayOnStart, bool bPlay3DSound, bool bPlayAmbisonics, bool bCombineAmbisonics, bool bCombineAmbisonicsType_Input, bool bUseMicrophone, bool bShowSoundOptions, bool bWasPlaying, bool bOptimizePauseOn, bool bOptimizeResumeOn, bool bFXReverb, float fFXReverbLength, FXReverbState eFXReverbState, bool bDopplerDamper, bool bUseHRTFInterpolation, AudioMixerGroup theAudioMixerGroup, double lfDirectArrival, double lfEarlyReflections, double lfLateTail)
            {
                this.fVolume = fVolume;
                this.fOriginalVolume = fVolume;
                this.fPitch = fPitch;
                this.fDopplerLevel = fDopplerLevel;
                this.bLoopSound = bLoopSound;
                this.bMuteSound = bMuteSound;
                this.bPlayOnStart = bPlayOnStart;
                this.bPlay3DSound = bPlay3DSound;
                this.bPlayAmbisonics = bPlayAmbisonics;
                this.bCombineAmbisonics = bCombineAmbisonics;
                this.bCombineAmbisonicsType_Input = bCombineAmbisonicsType_Input;
                this.bUseMicrophone = bUseMicrophone;
                this.bShowSoundOptions = bShowSoundOptions;
                this.bWasPlaying = bWasPlaying;
                this.bOptimizePauseOn = bOptimizePauseOn;
                this.bOptimizeResumeOn = bOptimizeResumeOn;
                this.bFXReverb = bFXReverb;
                this.fFXReverbLength = fFXReverbLength;
                this.eFXReverbState = eFXReverbState;
                this.bDopplerDamper = bDopplerDamper;
                this.bUseHRTFInterpolation = bUseHRTFInterpolation;
                this.theAudioMixerGroup = theAudioMixerGroup;
                this.bVirtualRoomChange_MuteSound = false;
                this.lfDirectArrival = lfDirectArrival;
                this.lfEarlyReflections = lfEarlyReflections;
                this.lfLateTail = lfLateTail;
            }
        }

        /// <summary>
        /// Passed to the native engine at start and with each reset; rs3d_SetFastSpatialization
        /// stores it and, while playing an object source, resets the native source so it applies at
        /// once.
        /// </summary>
        [HideInInspector]
        public bool bFastSpatialization = false;
        /// <summary>
        /// When true, FixedUpdate pauses a sound that was playing once the listener leaves range
        /// and resumes it on return.
        /// </summary>
        [HideInInspector]
        public bool bOptimize = true;

        [HideInInspector]
        public bool bShowAdvance = false;
        [HideInInspector]
        public bool bShowAudioClips = true;
        [HideInInspector]
        public bool bShowPlayFrom = true;
        [HideInInspector]
        public bool bShow3DProperties = true;
        [HideInInspector]
        public bool bShowAdvanceOptions = true;
        [HideInInspector]
        public bool bShowOptimization = true;
        [HideInInspector]
        public bool bShowMinRange = false;
        [HideInInspector]
        public bool bShowMaxRange = false;
        [HideInInspector]
        public bool bFastSpatState_Android = true;
        [HideInInspector]
        public bool bFastSpatState_Desktop = false;
        [HideInInspector]
        public bool bFastSpatState_iOS = true;
        [HideInInspector]
        public bool bUnityVersion_NAP = false;

        [HideInInspector]
        public float fAdvanceUnitScaleFactor = 1.0f;
        /// <summary>
        /// Outer range in world units. It sizes the red gizmo sphere, goes to the native source at
        /// start, and sets the optimization range: the listener counts as in range while closer
        /// than this plus 0.5, so 15 gives 15.5. Occluders count as in range up to this plus the
        /// last room length. DoUnitScaleFactorChangeWork divides it.
        /// </summary>
        [HideInInspector]
        public float fSoundRange_MaxDist = 15.0f;
        /// <summary>
        /// Inner range, drawn as the green gizmo sphere and passed to the native source at start
        /// beside the outer one.
        /// </summary>
        [HideInInspector]
        public float fSoundRange_MinDist = 0.5f;

        [HideInInspector] // Not used when creating any RealSpace3D binary builds. But here in case it is needed again in the future.
        public string sAudioClipPath; // Specify path for all audioclips for interpolation for this game object

        [HideInInspector]
        public string sAudioClipLength;

        /// <summary>
        /// Awake creates a one-element array when this is still null after loading; the
        /// rs3d_LoadAudioClips methods replace it through CreateSoundOptions.
        /// </summary>
        [HideInInspector]
        public SoundOptions[] theSoundOptions = null; // Sound options

        /// <summary>
        /// Upper bound used by IsIndexGood and the loop count for DoDestroy, rs3d_StartSoundSource
        /// and rs3d_StopAllSounds. While it is 0, every indexed call is refused. The
        /// rs3d_LoadAudioClips methods set it to 1 when a clip ends up loaded.
        /// </summary>
        [HideInInspector] // This needs to remain public so the serializer can store this information.
		public int nNodeCount = 0; // How many AudioClips to play

        [HideInInspector]
		public int nShownClips = 0; //How many clips to show in inspector

        [HideInInspector]
        public int nPlayFromHours = 0; // Play from slider position in hours

        [HideInInspector]
        public int nPlayFromMins = 0; // Play from slider position in mins

        [HideInInspector]
        public int nPlayFromSecs = 0; // Play from slider position in secs

        [HideInInspector]
        public float fPlayFromLength = 0; // Play from slider length in secongs

        /// <summary>
        /// Set from the GameObject name in Awake; used in log lines and, with a _0 suffix, as the
        /// processor name.
        /// </summary>
        [HideInInspector]
        public string sSourceName; //This is used internally

        /// <summary>
        /// Clip last assigned to the processor: the Unity source's clip, the null clip resource, or
        /// a microphone clip. FindClipIndex matches names against it, and rs3d_GetClipLength
        /// reports its length, not that of the clip the processor holds now.
        /// </summary>
        [HideInInspector]
        public AudioClip rsAudioClip = null;

        [HideInInspector]
        public List<AudioClip> tempAudioClips; // This is the drag/drop/add/remove AudioClip control

        /// <summary>
        /// Set when SetupAndRunAudioSource adds a BoxCollider itself; bOurBoxCollider records that,
        /// so OnDestroy removes a collider this component added, and does so in player builds.
        /// </summary>
        BoxCollider theBoxCollider;

        RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler theLogHandler;

        RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher _theSwitcher;

        RealSpace3DXMLDrone.RealSpace3D_XMLDrone _xmlDrone;

        RealSpace3DMiscDrone.RealSpace3D_MiscDrone theMiscDrone;

        /// <summary>
        /// Holds the Rigidbody found or added for room tracking; when it was added here,
        /// bOurRigidBody is set and OnDestroy removes it in player builds.
        /// </summary>
        Rigidbody theRigidBody;

        /// <summary>
        /// Twelve floats: x, y and z of four occluder corners in the order AssignOccluder writes
        /// them. Allocated in SetupAndRunAudioSource.
        /// </summary>
        float[] planeData;

        /// <summary>
        /// Unmanaged copy of planeData handed to the native SetOccluder call. Allocated in
        /// SetupAndRunAudioSource when still IntPtr.Zero, 4 bytes times 12 floats = 48 bytes, and
        /// freed in OnDestroy.
        /// </summary>
        IntPtr _pDataBuffer;

        /// <summary>
        /// tmpHIVR is used by the entering-room methods and tmpHOVR by the leaving-room ones; each
        /// holds the vroomList entry last read for an edit and write-back.
        /// </summary>
        virtualroomData tmpHIVR;

        virtualroomData tmpHOVR;

        /// <summary>
        /// Six-slot buffer for Physics.RaycastNonAlloc, created in Start; the occluder turn-off
        /// methods read slot 0.
        /// </summary>
        RaycastHit[] _hitInfo = null;

        /// <summary>
        /// Filled once by Update with every listener in the scene, then scanned each frame for an
        /// active one until theAudioListener is set.
        /// </summary>
        RealSpace3D_AudioListener[] _listeners = null;

        /// <summary>
        /// Sound processors for this source. The code reads and writes element 0; Awake fills it
        /// through CreateSoundProcessors and the rs3d_LoadAudioClips methods clear and rebuild it.
        /// </summary>
        List<RealSpace3D_SoundProcessor_New> rs3dSoundProcessor = new List<RealSpace3D_SoundProcessor_New>();

        /// <summary>
        /// Original clip saved when SetFXReverbAudioClip swaps in the padded clip, so DoDestroy can
        /// put it back.
        /// </summary>
        AudioClip _tempAudioClip = null;

        /// <summary>
        /// Occluders this source sends to the engine, matched by tag. Filled by OccluderIsAlive,
        /// HandleOccluderMoved, SetOccludersListFromVirtualRoom and
        /// GetOccludersCreatedWhenWasDisabled, and emptied by DisposeAllOccluders.
        /// </summary>
        List<RealSpace3D_Occluder> theOccludersList = new List<RealSpace3D_Occluder>();

        /// <summary>
        /// Copy of the occluder pool fetched from theMiscDrone when this component is enabled
        /// again.
        /// </summary>
        List<RealSpace3D_Occluder> _pOccluderPoolList = new List<RealSpace3D_Occluder>();

        AudioSource unityAS = null; // This will give you access to the unity AudioSource

        /// <summary>
        /// Set true at the end of SetupAndRunAudioSource and false when the license check fails;
        /// OnEnable and OnDisable do nothing while it is false.
        /// </summary>
        bool bAudioListenerPresent = false; // Has an audio listener be set up?
        /// <summary>
        /// Set by FixedUpdate once an active RealSpace3D_AudioListener exists; until then
        /// FixedUpdate searches the scene on every physics step and skips all audio work.
        /// </summary>
        bool bAudioListenerFound = false;

        /// <summary>
        /// Set by rs3d_PlayJukeBox; while true, FixedUpdate calls HandleJukeBox, which clears it
        /// when playback is over.
        /// </summary>
        bool bJukeBox_Playing = false; // Is the jukebox playing?

        bool bJukeBox_Loop = false; // Should we start over again or loop through output?

        /// <summary>
        /// When true the jukebox moves on to the next clip at the end of each one; when false it
        /// stops at the end of the current clip.
        /// </summary>
        bool bJukeBox_PlayRest = false; // Enable jukebox play all start to finish or just play current clip?

        /// <summary>
        /// Set by TurnOffOccluderOnEntry when the move into a room crossed an occluder, and cleared
        /// by DoInVirtualRoomWork; while it is set, UpdateOccluders does not mark in-range
        /// occluders active again.
        /// </summary>
        bool bCrossingOccluder = false;

        /// <summary>
        /// Cleared in Awake, set by SetupAndRunAudioSource; the first FixedUpdate that sees it set
        /// starts play-on-start, skips the pause and resume checks, and clears it at the end of
        /// that step.
        /// </summary>
        bool bDoOnce = true;

        /// <summary>
        /// Makes the "listener not active" warning in FixedUpdate appear once per component.
        /// </summary>
        bool bWarnOnce = true;

        bool bLoggingOn = false;

        bool bOurBoxCollider = false;

        bool bOurRigidBody = false;

        /// <summary>
        /// Chosen in Awake from the 3D flag; RegisterForMessages and UnregisterForMessages both
        /// test it, so the occluder events are added and removed as a pair.
        /// </summary>
        bool bSetupOccluders = false;

        /// <summary>
        /// Set by ValidateStartSoundSource after a successful start and cleared by DoDestroy. The
        /// Set wrappers, SetupOccluder and FixedUpdate's audio work do nothing while it is false.
        /// </summary>
        bool bSoundSourceStarted = false;

        /// <summary>
        /// When true, FixedUpdate stops moving theRoomCenter to the source position, because a
        /// virtual room has set it; ResetSoundSource stores its bResetFlag here.
        /// </summary>
        bool bSoundSourceSetByVirtualRoom = false;

        /// <summary>
        /// Set true at the end of rs3d_ApplicationQuit. OnDestroy then skips a second teardown, and
        /// the occluder methods return early.
        /// </summary>
        bool bSourcesDestroyed = false;

        /// <summary>
        /// Written through SetSoundSourceStartedByListener and read through
        /// GetSoundSourceStartedByListener; both refuse while the component is inactive.
        /// </summary>
        bool bStartedByListener = false;

        /// <summary>
        /// Copy of bWasPlaying taken in OnDisable, before stopping clears it, so OnEnable can start
        /// the sound again.
        /// </summary>
        bool bWasDisabled = false;

        /// <summary>
        /// Task flags: each is cleared while the matching occluder work runs and set again when it
        /// ends. Event handlers and ResetSoundSource that find one cleared skip their own call into
        /// that work.
        /// </summary>
        bool bCreateOccluders_TaskComplete = true;

        bool bSetOccluderCenter_TaskComplete = true;

        bool bSetupOccluders_TaskComplete = true;

        bool bUpdateOccluders_TaskComplete = true;

        /// <summary>
        /// Set by SetVirtualRoomDetected; nothing in this class clears it.
        /// </summary>
        bool bVirtualRoomDetected = false;

        /// <summary>
        /// Turns a native status into the text used by ValidateStartSoundSource's error message.
        /// </summary>
        RealSpace3D_StatusCodes.ErrorMsg theErrorMsg = RealSpace3D_StatusCodes.ErrorMsg.Instance;

        eTRIGGERSTATE theTriggerState = eTRIGGERSTATE.eNONE;

        /// <summary>
        /// Playback time plus one step, as last seen above zero; HandleJukeBox compares it with the
        /// clip length to spot the end of a clip.
        /// </summary>
        float fCurJBLastTime = 0.0f;

        /// <summary>
        /// Candidate value, accepted into fCurJBLastTime only when above zero.
        /// </summary>
        float fCurJBLastTime_Temp = 0.0f;

        float fInOut_VirtualRoom_Time = 0.0f;

        /// <summary>
        /// Length of the room last entered through HandleInVirtualRoom; IsOccluderInSourceRange
        /// adds it to the outer range.
        /// </summary>
        float fVirtualRoomLength = 0.0f;

        /// <summary>
        /// Index the jukebox is on; rs3d_GetPlayingJukeBoxClip returns it.
        /// </summary>
        int nCurJBClip = 0;

        /// <summary>
        /// Reset to 0 by the object path of rs3d_PlaySound and returned by
        /// rs3d_GetCurrentClipPlaying.
        /// </summary>
        int nCurrentClipPlaying = 0;

        /// <summary>
        /// Set at the top of SetupAndRunAudioSource and cleared in OnDestroy.
        /// GetListenerInSourceRange measures distance to it, and Update stops looking for listeners
        /// once it is set.
        /// </summary>
        RealSpace3D_AudioListener theAudioListener = null;

        /// <summary>
        /// Result of FixedUpdate's scene search; its active state decides bAudioListenerFound.
        /// </summary>
        RealSpace3D_AudioListener thePresentAudioListener = null; 

        /// <summary>
        /// First eight characters of a GUID from GenerateTagName, copied from the processor. The
        /// native switcher and each occluder's active state know this source by it.
        /// </summary>
        string _sSoundSourceTag = null;

        /// <summary>
        /// "Default_VirtualRoom" while outside every room; HandleSoundSourceMoved resends occluders
        /// only in that state.
        /// </summary>
        string sVirtualRoomInUse = "Default_VirtualRoom";

        /// <summary>
        /// Names captured at the end of SetupAndRunAudioSource. When both read "Null", Update and
        /// rs3d_StartSoundSource take the clip from unityAS again.
        /// </summary>
        string sUnityClipName = null;

        string sRSAudioClipName = null;

        /// <summary>
        /// Toggled by the ";" and "'" keys in Update; the gizmo methods draw the shoebox cube
        /// instead of the icon while it is true.
        /// </summary>
        bool bShowVirtualShoebox = false;

        float fLeftWall = 0.0f;

        float fRightWall = 0.0f; 

        float fFrontWall = 0.0f;

        float fBackWall = 0.0f;

        float fCeiling = 0.0f;

        float fFloor = 0.0f;

        /// <summary>
        /// Timers for the FX reverb states: each step adds the step time or reads the clip time,
        /// and the value is kept only when above zero.
        /// </summary>
        float fElapsedTime = 0.0f;

        float fElapsedLastTime_Temp = 0.0f;

        float fReverbLength = 1.0f;

        /// <summary>
        /// GameObject whose transform frames the shoebox gizmo: a room's display object while in a
        /// room, this object otherwise.
        /// </summary>
        GameObject _theVirtualShoebox = null;

        /// <summary>
        /// SetVirtualShoeboxSize scales Vector3.one by this, which leaves 3.5 x 4.75 x 2.5 when the
        /// source is in no room.
        /// </summary>
        Vector3 theDefaultRoomSize = new Vector3(3.5f, 4.75f, 2.5f); // Our default "small" sized room vs unity default which is a 1mx1mx1m

        /// <summary>
        /// Movement from the position five steps back to the current one, used as the raycast
        /// direction when crossing a room boundary.
        /// </summary>
        Vector3 theDirection = new Vector3 (0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Follows the source position in FixedUpdate unless a virtual room set it;
        /// ShowVirtualShoebox draws the icon here.
        /// </summary>
        Vector3 theRoomCenter = new Vector3 (0.0f, 0.0f, 0.0f); // Our VR center - Zone

        /// <summary>
        /// Center handed to the native engine with each occluder plane. SetOccluderCenter,
        /// TurnOffOccluder and HandleSoundSourceMoved set it, and SetupOccluder passes this field,
        /// so it has to be set before SetupOccluder runs.
        /// </summary>
        Vector3 theOccluderCenter = new Vector3(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Extent of the green gizmo cube, in the local space of _theVirtualShoebox; set by
        /// SetVirtualShoeboxSize.
        /// </summary>
        Vector3 virtualShoeboxSize = new Vector3(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Size of the trigger box added when the object has no collider of its own.
        /// </summary>
        Vector3 theColliderSize = new Vector3(0.10f, 0.10f, 0.10f);

        /// <summary>
        /// v3CurrPos and v3LastPos are compared exactly by HandleSoundSourceMoved; v3LastPos starts
        /// at the origin, so a source placed anywhere else counts as moved on its first check.
        /// </summary>
        Vector3 v3CurrPos = new Vector3(0.0f, 0.0f, 0.0f); // temp setting position of audiosource to see if it moved

        Vector3 v3LastPos = new Vector3(0.0f, 0.0f, 0.0f); // temp setting position of audiosource to see if it moved

        // For Virtual Room tracking of Active rooms by state
        //
        List<virtualroomData> vroomList = null;

        /// <summary>
        /// Spare room entries. InitVirtualRoomEntry takes one for each new room ID and calls
        /// FillVroomPool when the queue is empty.
        /// </summary>
        Queue<virtualroomData> vroomPool = null;

        /// <summary>
        /// Scratch lists for sorting rooms by length. Each use fills them from the start and sorts
        /// only that part; entries past it are left from earlier uses. Padding slots carry a length
        /// of 10000.
        /// </summary>
        List<virtualroomData> tempInList = null;

        /// <summary>
        /// Same scheme as tempInList, used by HandleOutVirtualRoom and GetRoomEntering.
        /// </summary>
        List<virtualroomData> tempOutList = null;

        // These are the virtual room tracking search routine delegates
        Predicate<virtualroomData> CheckIDDelegate = new Predicate<virtualroomData>(CheckID);
        /// <summary>
        /// These predicates take no argument beyond the entry, so each compares against a static
        /// field below that the caller sets just before the search. Being static, those fields are
        /// shared with every instance.
        /// </summary>
        Predicate<virtualroomData> CheckCurrentDelegate = new Predicate<virtualroomData>(CheckCurrent);
        Predicate<virtualroomData> CheckINDelegate = new Predicate<virtualroomData>(CheckIN);
        Predicate<RealSpace3D_Occluder> CheckTagDelegate = new Predicate<RealSpace3D_Occluder>(CheckTag);
        /// <summary>
        /// Both searches by current room set this to true first, so CheckCurrentDelegate finds the
        /// entry marked current.
        /// </summary>
        static bool bCheckCurrent = false;
        static bool bCheckIN = false;
        /// <summary>
        /// Has to be assigned immediately before each Find, FindIndex or Exists by ID, since
        /// CheckID reads it at search time.
        /// </summary>
        static string sCheckID = null;
        /// <summary>
        /// Has to be assigned immediately before each search of an occluder list by tag, since
        /// CheckTag reads it at search time.
        /// </summary>
        static string sCheckTag = null;


        /// <summary>
        /// Starts with six zero vectors; see the end of FixedUpdate for how it rolls.
        /// </summary>
        List<Vector3> previousPos = new List<Vector3>(new Vector3[6]);

         /// <summary>
         /// Runs in edit mode too (ExecuteInEditMode). Collects the singletons, makes sure a Unity
         /// AudioSource exists, builds the options and the processor, decides occluder subscription
         /// from the 3D flag and subscribes to the events; it does not start the native source.
         /// </summary>
         void Awake()
        {
            // The XML helper is told whether this is an editor run, play mode or not.
            _xmlDrone = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;

            // This is the editor regardless of play state
            if (Application.isEditor == true)
            {
                _xmlDrone.SetEditorRun(true);
            }
            else
            {
                _xmlDrone.SetEditorRun(false);
            }

            theLogHandler = RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler.Instance;
            _theSwitcher = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;
            // Read once here; a later change to the handler's logging switch is not seen by this
            // instance.
            bLoggingOn = theLogHandler.GetLoggingOn();

            // Initialize these here to avoid issues related to sequencing of initialization
            this.rsAudioClip = null;
            // Kept false so FixedUpdate does not try play-on-start before SetupAndRunAudioSource
            // has set it.
            bDoOnce = false;
            bWarnOnce = true;
            bAudioListenerFound = false;

            // Check which version of Unity we are on
            bUnityVersion_NAP = GetUnityNAPVersion();

            // Grab the source object name for the source log
            sSourceName = this.name;

            this.sVirtualRoomInUse = "Default_VirtualRoom";
            // Puts the source on the RS3D_Audio layer; the occluder raycasts use the separate
            // RS3D_Occluders layer.
            this.gameObject.layer = LayerMask.NameToLayer("RS3D_Audio"); 
            // Every later setting copy starts from this AudioSource, so it is found or added
            // before the options are built.
            unityAS = gameObject.GetComponent<AudioSource>();
            if (unityAS == null)
            {
                unityAS = gameObject.AddComponent<AudioSource>();
            }

            // Just to get us out of any null/none setups!
            if (this.theSoundOptions == null)
               SetupSoundOptions();

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"AudioSource: ", this.sSourceName, " Node Count = ", this.nNodeCount);

            // Runs after the options exist, because CreateSoundProcessors reads bUseMicrophone
            // from element 0 and copies settings from unityAS.
            CreateSoundProcessors();

            this.bAudioListenerPresent = false;
            this.bSetupOccluders = false;  // initialize this here so Awake, Start and getting disabled don't confuse it later
            // Element 0 exists here, because the block above filled a null array.
            if (theSoundOptions[0].bPlay3DSound == true) // We only need to have us set to true
                this.bSetupOccluders = true;

            // Subscribes to static events; as Awake runs in edit mode too, the subscription
            // happens in the editor as well, and OnDestroy removes it.
            RegisterForMessages();
        }

        void Start()
        {
            // The raycast buffer the occluder turn-off methods need; they are not safe to call
            // before Start.
            this._hitInfo = new RaycastHit[6];
        }

        void OnApplicationQuit()
        {
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams OnApplicationQuit called on: ", this.sSourceName);

            // Marked before teardown so that the OnDestroy that brings the source counter to zero
            // takes the Shutdown3DSoundEngine branch rather than Cleanup3DSoundEngine.
            theLogHandler.SetShuttingDown(true);
            // Sets bSourcesDestroyed at its end, so the OnDestroy that follows skips its own call.
            this.rs3d_ApplicationQuit();


            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams OnApplicationQuit completed on: ", this.sSourceName);
        }
	    void OnDestroy()
	    {
            // theLogHandler is set in Awake; without it there is nothing of this component to
            // release.
            if (theLogHandler == null)
                return;

            // Awake subscribed in edit mode too, so the static events let go of this source
            // whatever the mode.
            UnregisterForMessages();
            // We have play mode or the editor is closing for a [re]start (which on restart, it doesn't always call OnApplicationQuit)
            if (Application.isPlaying == true || theLogHandler.GetShuttingDown() == true)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", this.sSourceName, " OnDestroy called");

                // Later steps of teardown do not go through the listener.
                theAudioListener = null;
                _listeners = null;

                // Releases the plane buffer, also when rs3d_ApplicationQuit already ran on quit,
                // before the native sources are torn down below.
                Marshal.FreeHGlobal(_pDataBuffer);
                // True when rs3d_ApplicationQuit already finished, as on the quit path; otherwise
                // teardown happens here.
                if (this.GetSoundSourcesDestroyed () == false)
                {
                    // We have no audio listeners so OnApplicationQuit was never called... this could happen if just adding RS3D_AudioSources to a scene
                    // and deleting them without running. Need this so that marshalled memory works correctly.
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", this.sSourceName, " OnDestroy calling rs3d_ApplicationQuit - Straight no chaser!");
                    rs3d_ApplicationQuit();
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", this.sSourceName, " OnDestroy calling rs3d_ApplicationQuit completed.");
                }

                // Components this script added are removed in player builds; in the editor they
                // stay on the object.
                if (Application.isEditor == false && bOurRigidBody == true)
                {
                    Destroy(this.theRigidBody);
                    theRigidBody = null;
                }

                if (Application.isEditor == false && bOurBoxCollider == true)
                {
                    Destroy(this.theBoxCollider);
                    theBoxCollider = null;
                }

                if (theLogHandler != null)
                {
                    if (bLoggingOn)
                        theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " OnDestroy completed");
                    // The count rises once in SetupAndRunAudioSource, which alone sets theMiscDrone,
                    // and falls here; the source that brings it to zero shuts down or cleans up
                    // the engine. A source never set up was not counted.
                    if (this.theMiscDrone == null)
                        return;
                    theLogHandler.DecRS3DAudioSourceCounter ();

                    // This is supposed to be the last RS3D Audio Source to be destroyed...
                    if (theLogHandler.GetRS3DAudioSourceCounter () == 0 && theLogHandler.GetShuttingDown () == true)
                    {
                        // Only an engine that reports itself running is shut down.
                        if( _theSwitcher.Is3DSoundEngineRunning() == RealSpace3D_StatusCodes.vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING ) 
                        {
                                _theSwitcher.Shutdown3DSoundEngine();
                        }

                        if( bLoggingOn )
                            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ***** RealSpace3D Audio is completely shutdown! ****");
                    }
                    else if (theLogHandler.GetRS3DAudioSourceCounter() == 0)
                    {
                            // Counter at zero while not shutting down, for example when the last
                            // source is deleted during play: the engine is cleaned up instead of
                            // shut down.
                            _theSwitcher.Cleanup3DSoundEngine();
                    }
                }
            }
        }


        /// <summary>
        /// In play mode with a listener attached, stops this source when it is disabled while
        /// noting whether it was playing; the native engine is told through rs3d_StopSound.
        /// </summary>
        void OnDisable()
        {
            // Set JUST this source to mute since Unity disables AudioSources with turned off GameObjects
             if (Application.isPlaying == true && this.bAudioListenerPresent == true)
            {
                if (rs3dSoundProcessor.Count > 0)
                {
                    // Taken before stopping, because rs3d_StopSound clears bWasPlaying; OnEnable
                    // reads this copy.
                    bWasDisabled = this.theSoundOptions[0].bWasPlaying;
                    if (rs3dSoundProcessor[0] != null)
                    {
                        // A muted source is left alone.
                        if (this.theSoundOptions[0].bMuteSound == false) // only mute clip if we're not already muted.
                            this.rs3d_StopSound(0);
                    }
                }
            if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParameters::OnDisabled called current virtualroomID is: ", this.GetVirtualRoomInUse());
            }
        }

        /// <summary>
        /// Draws in the editor whether or not play mode is on.
        /// </summary>
        void OnDrawGizmos()
        {
            //-----------------------------------------------------------------------
            // This our range visualization here.
                if( bShowMaxRange == true )
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireSphere(transform.position, fSoundRange_MaxDist);
                }

                if( bShowMinRange == true )
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireSphere(transform.position, fSoundRange_MinDist);
                }

             // With the shoebox shown, the icon is drawn at theRoomCenter inside
             // ShowVirtualShoebox instead of at the source.
             if (bShowVirtualShoebox == true)
            {
                ShowVirtualShoebox();
            }
            else
            {
                Gizmos.DrawIcon(transform.position, "RealSpace3D_AudioSource icon.png", true);
            }
            //-----------------------------------------------------------------------
        }

        /// <summary>
        /// Draws the same gizmos as OnDrawGizmos plus the selection sphere.
        /// </summary>
        void OnDrawGizmosSelected ()
        {
            //-----------------------------------------------------------------------
            // This our range visualization here.
                if( bShowMaxRange == true )
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireSphere(transform.position, fSoundRange_MaxDist);
                }

                if( bShowMinRange == true )
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireSphere(transform.position, fSoundRange_MinDist);
                }

            if (bShowVirtualShoebox == true)
            {
                ShowVirtualShoebox();
            }
            else
            {
                Gizmos.DrawIcon(transform.position, "RealSpace3D_AudioSource icon.png", true);
            }

            // Adds a cyan unit sphere in this object's local space, drawn once _theVirtualShoebox
            // has been set.
            this.ShowSphere();
        }

        /// <summary>
        /// In play mode with a listener attached, restarts a sound that was playing when disabled
        /// and refreshes the occluder list that may have changed meanwhile.
        /// </summary>
        void OnEnable()
        {
            // Check for just this audiosource being on and if this was the status for it and the audio listener is present
            // turn this source back on.

            if (Application.isPlaying == true && this.bAudioListenerPresent == true)
            {
            if (rs3dSoundProcessor.Count > 0)
            {
                    if (rs3dSoundProcessor[0] != null)
                    {
                        // Plays again only when not muted and OnDisable found it playing.
                        if (this.theSoundOptions[0].bMuteSound == false && this.bWasDisabled == true) // only play clip if we're not muted.
                            this.rs3d_PlaySound(0);
                    }
                    // Cleared either way, so a later enable does not replay from an old state.
                    this.bWasDisabled = false;
                    if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParameters::OnEnabled called current virtualroomID is: ", this.GetVirtualRoomInUse());
	    }
                // Reads from theMiscDrone, which is set before bAudioListenerPresent can become
                // true, so this call comes after SetupAndRunAudioSource.
                GetOccludersCreatedWhenWasDisabled();
            }
        }

        /// <summary>
        /// Per physics step: find a listener, then, once the source is started, keep the engine's
        /// running flags matched to the Unity source, start play-on-start, pause or resume by
        /// distance, step FX reverb and jukebox, and follow movement with occluder updates.
        /// </summary>
        void FixedUpdate()
		{
            // This is for player launch
            if (this.bAudioListenerFound == false)
            {
                // Scene search on every physics step until an active listener is found.
                thePresentAudioListener = GameObject.FindObjectOfType<RealSpace3D_AudioListener>();
                if (thePresentAudioListener != null)
                {
                    if (thePresentAudioListener.isActiveAndEnabled == true)
                        this.bAudioListenerFound = true;
                }
            }
            if (Application.isPlaying == true && bAudioListenerFound == true)
            {
                // Waits for ValidateStartSoundSource; every processor call below needs a started
                // source.
                if (this.bSoundSourceStarted == false)
                    return;

                if (this.transform == null)
                {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING,true,"RS3D_AudioSource: ", sSourceName, " does not have a transform. No sound will be heard.");
                    return;
                }

                    // Catches volume changes made straight on the Unity source, such as from the
                    // inspector, and forwards them through rs3d_AdjustVolume so the native engine
                    // gets ten times the new value.
                    if (this.theSoundOptions[0].fVolume != this.unityAS.volume)
                        this.rs3d_AdjustVolume(this.unityAS.volume);
                    //-------------------------------------------------------------------------------
                    // Set flags per type of processing
                    //
                    if (this.theSoundOptions[0].bPlay3DSound == true)
                    {
                        // The native running flag follows what is audible: playing and muted gives
                        // false, playing gives true, stopped or queued gives false. Combo sources
                        // push their type first and use the combo flag instead.
                        if (this.rs3dSoundProcessor[0].spAudio.isPlaying == true && this.rs3dSoundProcessor[0].spAudio.mute == true)
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpace3DComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpace3DComboRunning(false, 0);
                            }
                            else
                                this.SetRealSpace3DRunning(false, 0);
                        }

                        else if (this.rs3dSoundProcessor[0].spAudio.isPlaying == true)
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpace3DComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpace3DComboRunning(true, 0);
                            }
                            else
                                this.SetRealSpace3DRunning(true, 0);
                        }
                        else // queued or less than playback time...
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpace3DComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpace3DComboRunning(false, 0);
                            }
                            else
                                this.SetRealSpace3DRunning(false, 0);

                        }
                    }
                    else
                    {
                        // The same three cases for ambisonic sources, using the ambisonic running
                        // and combo setters.
                        if (this.rs3dSoundProcessor[0].spAudio.isPlaying == true && this.rs3dSoundProcessor[0].spAudio.mute == true)
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpaceAmbisonicsComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpaceAmbisonicsComboRunning(false, 0);
                            }
                            else
                                this.SetRealSpaceAmbisonicsRunning(false, 0);
                        }
                        else if (this.rs3dSoundProcessor[0].spAudio.isPlaying == true)
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpaceAmbisonicsComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpaceAmbisonicsComboRunning(true, 0);
                            }
                            else
                                this.SetRealSpaceAmbisonicsRunning(true, 0);
                        }
                        else // queued or less than playback time...
                        {
                            if (this.theSoundOptions[0].bCombineAmbisonics == true)
                            {
                                this.SetRealSpaceAmbisonicsComboType(this.theSoundOptions[0].bCombineAmbisonicsType_Input, 0);
                                this.SetRealSpaceAmbisonicsComboRunning(false, 0);
                            }
                            else
                                this.SetRealSpaceAmbisonicsRunning(false, 0);
                        }
                    }
                          //-------------------------------------------------------------------------------
					if ( bDoOnce == true )
                    {
                        // First step after setup: start clip 0 if play-on-start is set; the pause
                        // and resume checks wait for the next step.
                        if (this.theSoundOptions[0].bPlayOnStart == true)
                            this.rs3d_PlaySound(0); // Start the default clip
                    }
					else
					{
                        // Optimization pause and resume
                        //
                        // Should we Pause/Resume the sound
						if (bOptimize == true && this.GetListenerInSourceRange () == false)
                        {
                            // Listener out of range: pause once, if the source was playing. With
                            // fSoundRange_MaxDist 15, a listener 16 units away triggers it.
                            if (this.theSoundOptions[0].bWasPlaying == true)
                            {
                                if (this.theSoundOptions[0].bOptimizePauseOn == false)
                                {
                                    this.rs3d_PauseSound(0);
                                    this.theSoundOptions[0].bOptimizePauseOn = true;
                                    this.theSoundOptions[0].bOptimizeResumeOn = false;
                                }
                            }
                        }
						else if (bOptimize == true && this.GetListenerInSourceRange () == true)
                        {
                            // Listener back in range: resume once. UnPause on a source that was
                            // never paused leaves it playing.
                            if (this.theSoundOptions[0].bWasPlaying == true)
                            {
                                // Check for resume
                                if (this.theSoundOptions[0].bOptimizeResumeOn == false)
                                {
                                    this.rs3d_ResumeSound(0);
                                    this.theSoundOptions[0].bOptimizePauseOn = false;
                                    this.theSoundOptions[0].bOptimizeResumeOn = true;
                                }
                            }
                        }
                        //
                        // End of Pause/Resume		
                    }
                    //
                      //------------------------------------------------------------------------------
                      if (GetFXReverb(0) == true)
                      {
                        // GetFXReverb refuses while inactive, so FX timing stops while the
                        // component is disabled.
                        this.HandleFXReverb(0);
                      }
                    //---------------------

                    if (GetSoundSourceSetByVirtualRoom() == false)
                        this.theRoomCenter = transform.position;

                        // Cleared here, at the end of the first step, so play-on-start happens
                        // once per setup.
                        this.bDoOnce = false;
                        //
                        //----------------------------
                        // Check Jukebox and progress as needed!
                        //
                        if (this.bJukeBox_Playing == true)
                            this.HandleJukeBox();

                    // Resends occluders when the source moved while in the default room.
                    this.HandleSoundSourceMoved();
            }
            else // Let user know we cannot hear audio since there is no AudioListener
            {
                // Reached when no active listener has been found or outside play mode; the warning
                // is written to the Unity console once.
                if (bWarnOnce == true)
                {
                UnityEngine.Debug.LogWarning("Warning: RS3D Audio will not be heard. The audio listener is not active. Please stop the editor and activate the RS3D AudioListener component.");
                    bWarnOnce = false;
                }
            }

			//
			//---------------------
            //
            this.previousPos.Add (this.transform.position);
            // Runs every step, listener or not. Each step appends the position and drops the
            // oldest entry once more than five remain, so the list stays at six and previousPos[0]
            // is the position five steps before the newest, the origin for the first steps;
            // TurnOffOccluderOnEntry and TurnOffOccluderOnExit measure movement from it.
            if (this.previousPos.Count > 5)
                this.previousPos.RemoveAt (0);

        }

	    /// <summary>
	    /// Per frame: keyboard toggles for the shoebox gizmo, an editor check for a changed clip,
	    /// and in play mode the search for a listener to attach to.
	    /// </summary>
	    void Update()
	    {
            // Show VirtualRoom visualization
            if (Input.GetKey(";"))
            {
                // Input.GetKey is true on every frame the key is held, so holding either key keeps
                // setting the flag.
                bShowVirtualShoebox = true;
            }
            // Hide VirtualRoom visualization
            if (Input.GetKey("'"))
            {
                bShowVirtualShoebox = false;
            }

			if (Application.isEditor == true) {
				// Check to see if AudioClip changed and update.
				if (rs3dSoundProcessor != null && rs3dSoundProcessor.Count > 0)
				{
						// Both names read "Null" only after SetupAndRunAudioSource recorded them
						// that way; the clip now on unityAS is then copied to the processor and,
						// during play, started if playOnAwake is set.
						if (this.sRSAudioClipName == "Null" && this.sUnityClipName == "Null")
						{
							this.rsAudioClip = unityAS.clip;
							this.rs3dSoundProcessor[0].spAudio.clip = this.rsAudioClip;
							if (this.rs3dSoundProcessor[0].spAudio.playOnAwake)
							{
								if (Application.isPlaying)
									this.rs3d_PlaySound(0); // This is in case the clip is being changed while running at runtime.
							}
						}
				}
			} // end of editor only update for playonstart and AudioClips;

			// Let the editor try to find 1 AudioListener only
			if (Application.isPlaying == true)
			{

				// Runs until SetupAndRunAudioSource stores a listener; that method sets
				// theAudioListener before its license check, so a failed check does not bring the
				// search back.
				if (theAudioListener == null)
				{
					// Cached on first use; a listener created later is not found here, though its
					// OnListenerAlive event still reaches ListenerIsAlive.
					if (this._listeners == null) {
						_listeners = GameObject.FindObjectsOfType<RealSpace3D_AudioListener> ();
					}

					if (_listeners != null) {

						foreach (var _listener in _listeners) {

							// The first active listener wins; the rest are ignored.
							if (_listener.isActiveAndEnabled) {
								if (bLoggingOn && theLogHandler != null)
									theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource::Update - Calling SetupAndRunAudioSource.");
								SetupAndRunAudioSource (_listener);
								break;
							}
						}
					}
				}
			}
	    }

        /// <summary>
        /// CheckCurrent, CheckIN and CheckID compare one room field with the static value set by
        /// the caller.
        /// </summary>
        private static bool CheckCurrent(virtualroomData p)
        {
            return p.bCurrent == bCheckCurrent;
        }

        private static bool CheckIN(virtualroomData p)
        {
            return p.bIn == bCheckIN;
        }

        private static bool CheckID(virtualroomData p)
        {
            return p.sID == sCheckID;
        }

        /// <summary>
        /// Matches occluders whose tag equals sCheckTag exactly.
        /// </summary>
        private static bool CheckTag(RealSpace3D_Occluder p)
        {
            return p.GetTag() == sCheckTag;
        }

        /// <summary>
        /// Accepts 0 to 5 inclusive; outside that, it returns false and writes a warning when
        /// logging is on.
        /// </summary>
        private bool CheckDopplerLevel(float fDopplerLevel)
        {
            if (fDopplerLevel < 0.0f || fDopplerLevel > 5.0f)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Warning: RS3D Audio - The doppler level you are requesting is out of range 0.0f - 5.0f");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a warning when the pitch lies outside -3 to 3 and logging is on.
        /// </summary>
        private void CheckPitch(float fPitch)
        {
            if (fPitch < -3.0f || fPitch > 3.0f)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Warning: RS3D Audio - The pitch you are requesting is out of range -3.0f - 3.0f it has been truncated.");
                if (fPitch < 0.0f)
                    fPitch = -3.0f;
                else
                    fPitch = 3.0f;
            }
        }

        /// <summary>
        /// Accepts 0 to 10 inclusive; outside that, it returns false and writes a warning when
        /// logging is on.
        /// </summary>
        private bool CheckVolume(float fVolume)
        {
            if (fVolume < 0.0f || fVolume > 10.0f)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Warning: RS3D Audio - The volume you are requesting is out of range 0.0f - 10.0f");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when no options exist yet; otherwise it replaces them with one fresh
        /// element built from unityAS, so mode flags such as ambisonics or FX reverb go back to
        /// their defaults.
        /// </summary>
        private void CreateSoundOptions()
        {
            if (this.theSoundOptions == null)
                return;

            Array.Clear(this.theSoundOptions, 0, this.theSoundOptions.Length);
            this.theSoundOptions = null;
            this.theSoundOptions = new RealSpace3D_AudioSource_SpatialParameters.SoundOptions[1];
            SetupSoundOptions(out this.theSoundOptions[0], this.unityAS);
        }

        /// <summary>
        /// Makes sure slot nIndex holds the processor component on this object and gives it a clip.
        /// On the first call the component already on the object is reused, or one is added, and
        /// CreateSoundProcessor runs on it; when the list is not empty and the object has a
        /// component, that component takes slot nIndex without that call.
        /// </summary>
        private void CreateSoundProcessors(int nIndex = 0)
        {
            RealSpace3D_SoundProcessor_New theProcessor = gameObject.GetComponent<RealSpace3D_SoundProcessor_New>();

            if (this.rs3dSoundProcessor.Count == 0)
            {
                if (theProcessor == null)
                    this.rs3dSoundProcessor.Add(gameObject.AddComponent<RealSpace3D_SoundProcessor_New>());
                else
                    this.rs3dSoundProcessor.Add(theProcessor);
                this.rs3dSoundProcessor[nIndex].CreateSoundProcessor();
            }
            else if (theProcessor == null)
            {
                this.rs3dSoundProcessor.Add(gameObject.AddComponent<RealSpace3D_SoundProcessor_New>());
                this.rs3dSoundProcessor[nIndex].CreateSoundProcessor();
            }
            else
            {
                this.rs3dSoundProcessor[nIndex] = theProcessor;
            }

            // No clip on the Unity source means we play the null clip, unless the microphone feeds us
            if (this.unityAS.clip == null && this.theSoundOptions[nIndex].bUseMicrophone == false)
            {
                // Without a clip or microphone, the processor's own AudioSource gets the null clip
                // resource and unityAS keeps no clip.
                this.rsAudioClip = Resources.Load<AudioClip>("RealSpace3D_Sounds/null");
                this.rs3dSoundProcessor[nIndex].spAudio.clip = this.rsAudioClip;
            }
            else if (this.theSoundOptions[nIndex].bUseMicrophone == false)
            {
                this.rsAudioClip = this.unityAS.clip;
                // The processor's spAudio becomes the Unity source itself, so later processor
                // calls and unityAS act on one AudioSource, and the setting copy below assigns
                // each value to itself.
                this.rs3dSoundProcessor[nIndex].spAudio = this.unityAS;
            }
            else
            {
                // Microphone.Start with a null device uses the default microphone, recording into
                // a looping 10-second clip at 44100 Hz; that clip becomes both rsAudioClip and the
                // processor clip.
                this.rsAudioClip = this.rs3dSoundProcessor[nIndex].spAudio.clip = Microphone.Start(null, true, 10, 44100);
            }

            // Carry over the Unity AudioSource settings
            AudioSource theProcessorAudio = this.rs3dSoundProcessor[nIndex].spAudio;
            // Mixer group, volume, pitch, distances, loop, mute and doppler follow unityAS, which
            // matters when the processor has an AudioSource of its own.
            theProcessorAudio.outputAudioMixerGroup = this.unityAS.outputAudioMixerGroup;
            theProcessorAudio.volume = this.unityAS.volume;
            theProcessorAudio.pitch = this.unityAS.pitch;
            theProcessorAudio.maxDistance = this.unityAS.maxDistance;
            theProcessorAudio.minDistance = this.unityAS.minDistance;
            theProcessorAudio.loop = this.unityAS.loop;
            theProcessorAudio.mute = this.unityAS.mute;
            theProcessorAudio.dopplerLevel = this.unityAS.dopplerLevel;

            this.rs3dSoundProcessor[nIndex].SetSourceName(this.sSourceName + "_0");
            // A new tag is drawn each time this runs, and the source keeps the processor's copy so
            // occluder and native calls use the same tag.
            this.rs3dSoundProcessor[nIndex].SetSoundSourceTag(GenerateTagName());
            this.SetSoundSourceTag(this.rs3dSoundProcessor[nIndex].GetSoundSourceTag());

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "Created AudioSource: ", this.sSourceName, " tag: ", this.rs3dSoundProcessor[nIndex].GetSoundSourceTag(), " completed...", " : ", Time.realtimeSinceStartup);
        }

        /// <summary>
        /// For each counted node, stops playback, puts back the original clip when FX reverb had
        /// swapped it, frees the native source by its ID, and in a player build destroys the
        /// processor component; in the editor the component stays and only the list slot is
        /// cleared.
        /// </summary>
        private void DoDestroy()
        {
            // With no clip assigned nothing is torn down, but the started flag below is still
            // cleared.
            if (this.rsAudioClip != null)
            {
                for (int n = 0; n < this.nNodeCount; n++)
                {
                    if (this.rs3dSoundProcessor.Count == 0)
                        continue;

                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "Destroying SoundProcessor: ", this.rs3dSoundProcessor[0].GetSoundProcessorName());

                    this.rs3d_StopSound(0);
                    if (this.theSoundOptions[0].bFXReverb == true)
                        this.rs3dSoundProcessor[0].spAudio.clip = this._tempAudioClip; // put the original clip back

                    // Releases the native side before the component goes, using the ID set by
                    // ValidateStartSoundSource.
                    this.rs3dSoundProcessor[0].DestroySoundSourcePtr(this.rs3dSoundProcessor[0].GetSoundSourceID());

                    if (Application.isEditor == true)
                    {
                        if (bLoggingOn && theLogHandler != null)
                        {
                            if (this.rs3dSoundProcessor[0] != null)
                                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams DestroyedImmediate SoundProcessor in Editor");
                            else
                                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams SoundProcessor was null");
                        }
                    }
                    else
                    {
                        Destroy(this.rs3dSoundProcessor[0]);
                        if (bLoggingOn && theLogHandler != null)
                            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "Destroyed SoundProcessor in Player");
                    }
                    // The slot stays in the list as null; the rs3d_LoadAudioClips methods clear
                    // the list after this, and the null checks elsewhere test this slot.
                    this.rs3dSoundProcessor[0] = null;
                }
            }
            // Clears the started flag, so the FixedUpdate work stops until the source is started
            // again.
            this.bSoundSourceStarted = false;
        }

        /// <summary>
        /// Plays clip 0 through rs3d_PlaySound.
        /// </summary>
        public void Play()
        {
            this.rs3d_PlaySound();
        }
        public void PlayDelayed(float fDelay)
        {
            this.rs3d_PlaySound();
        }
        /// <summary>
        /// fVolumeScale becomes the stored volume for later plays too, and the clip replaces the
        /// loaded one, which rs3d_LoadAudioClip stops first; the new clip then plays from the
        /// start.
        /// </summary>
        public void PlayOneShot(AudioClip theAudioClip, float fVolumeScale)
        {
            this.rs3d_AdjustVolume(fVolumeScale);
            this.rs3d_LoadAudioClip(theAudioClip);
            this.rs3d_PlaySound();
        }

        /// <summary>
        /// Takes the object spatialization steps of rs3d_PlaySound whatever the mode, then leaves
        /// timing to Unity: AudioSource.PlayScheduled starts at lfTime on the AudioSettings.dspTime
        /// clock.
        /// </summary>
        public void PlayScheduled(double lfTime)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ",sSourceName, " is not active or enabled.");
                return;
            }
            if (bLoggingOn && theLogHandler != null)
            {
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " rs3d_PlaySound called.");
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " Audio clip: ", this.rs3dSoundProcessor[0].spAudio.clip.name);
            }

            this.SetFXReverbState(0, FXReverbState.PLAYORIGINALCLIP);
            this.theSoundOptions[0].bWasPlaying = true;
            // Re-applying the current 3D flag pushes it to the processor again when the source is
            // started.
            this.rs3d_SetPlay3DSound(this.rs3d_GetPlay3DSound(0), 0); // This starts the sound source to make sure it's running
            this.rs3dSoundProcessor[0].spAudio.volume = this.theSoundOptions[0].fVolume; // Restore volume so we can hear it again...

            // Native volume is ten times the Unity value, for example 0.8 becomes 8.
            this._theSwitcher.SetVolume(this.rs3dSoundProcessor[0].GetSoundSourceTag(), this.theSoundOptions[0].fVolume * 10.0f); // 10.0f is for default vol - not unity vol.
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " volume: ", this.rs3dSoundProcessor[0].spAudio.volume);
            this.rs3dSoundProcessor[0].spAudio.PlayScheduled(lfTime);
        }

        /// <summary>
        /// False when no processor exists or it has no AudioSource; otherwise the processor's own
        /// running flag.
        /// </summary>
        public bool isRS3DReady()
        {
            if (rs3dSoundProcessor.Count > 0 && rs3dSoundProcessor[0].spAudio != null)
            {
                return rs3dSoundProcessor[0].GetRealSpace3DRunning();
            }
            return false;

        }

        public void Stop()
        {
            this.rs3d_StopSound();
        }
        /// <summary>
        /// Resumes through rs3d_ResumeSound, which also turns the native running flag back on.
        /// </summary>
        public void UnPause()
        {
            this.rs3d_ResumeSound(0); // Should only be one audio source per RS3D_AudioSource object.
        }

        public void Pause()
        {
            this.rs3d_PauseSound(0);
        }

		/// <summary>
		/// After CheckDopplerLevel accepts the value, the same number goes to the processor's Unity
		/// source and to the stored option.
		/// </summary>
		public void rs3d_AdjustDopplerLevel(float _fDopplerLevel, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.CheckDopplerLevel(_fDopplerLevel) == false)
                return;

            this.rs3dSoundProcessor[0].spAudio.dopplerLevel = this.theSoundOptions[0].fDopplerLevel = _fDopplerLevel ;
	    }

		/// <summary>
		/// Writes the pitch to both the processor's Unity source and the stored option once the
		/// index passes IsIndexGood.
		/// </summary>
		public void rs3d_AdjustPitch(float _fPitch, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            this.CheckPitch(_fPitch);
			if( IsIndexGood(nIndex, "rs3d_AdjustPitch") == true )
			{
		       this.rs3dSoundProcessor[0].spAudio.pitch = this.theSoundOptions[0].fPitch = _fPitch;
			}
	    }

		/// <summary>
		/// The name overloads go through FindClipIndex, which gives 0 when the name matches the
		/// current clip and -1 otherwise; -1 is then refused with an error in the Unity console.
		/// </summary>
		public void rs3d_AdjustPitch(float _fPitch, string sClipName)
		{
			this.rs3d_AdjustPitch (_fPitch, this.FindClipIndex (sClipName));
		}

		/// <summary>
		/// Rejected outside 0 to 10. The Unity source and the stored option get the value as given;
		/// the native engine gets ten times it, for example 0.5 becomes 5.
		/// </summary>
		public void rs3d_AdjustVolume(float _fVolume, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.CheckVolume(_fVolume) == false)
                return;

            if (this.IsIndexGood(nIndex, "rs3d_AdjustVolume") == true)
                {
                    this.rs3dSoundProcessor[0].spAudio.volume = _fVolume;
                    this.theSoundOptions[0].fVolume =  _fVolume;
                    this._theSwitcher.SetVolume(this.rs3dSoundProcessor[0].GetSoundSourceTag(), this.theSoundOptions[0].fVolume * 10.0f);
                }
            }

		public void rs3d_AdjustVolume(float _fVolume, string sClipName)
	    {
			this.rs3d_AdjustVolume (_fVolume, this.FindClipIndex (sClipName));
	    }


	    /// <summary>
	    /// Removes this source's occluders and native sources. The destroyed flag is false while
	    /// the work runs and true when both steps have finished; OnDestroy reads it to avoid a
	    /// second run, and the occluder methods return early once it is set.
	    /// </summary>
	    public void rs3d_ApplicationQuit()
	    {
            this.SetSoundSourcesDestroyed(false);

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", this.sSourceName, " rs3d_ApplicationQuit called");
            // Release/dispose any occluders created and destroy sound sources
            this.DisposeAllOccluders();
            this.DoDestroy ();
            this.SetSoundSourcesDestroyed(true);

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", this.sSourceName, " rs3d_ApplicationQuit completed.");
	    }

		/// <summary>
		/// Returns whatever the processor reports as its AudioSource, or null when inactive or the
		/// index is refused.
		/// </summary>
		public AudioSource rs3d_GetAudioSource (int nIndex=0)
		{
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return null;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetAudioSource") == true)
                return this.rs3dSoundProcessor[0].GetAudioSource();

            return null;
    		}

		public AudioSource rs3d_GetAudioSource (string sClipName )
		{
			return this.rs3d_GetAudioSource (this.FindClipIndex (sClipName));
		    }

	    /// <summary>
	    /// Returns nNodeCount, or 0 while inactive.
	    /// </summary>
	    public int rs3d_GetClipsCount()
            {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0;
            }
		    return this.nNodeCount;
	    }

		/// <summary>
		/// Reports rsAudioClip's length. While FX reverb's padded clip is loaded this is the
		/// unpadded length, half of rs3d_GetTimeLength.
		/// </summary>
		public float rs3d_GetClipLength ( int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0.0f;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetClipLength") == true)
			return this.rsAudioClip.length;
		    return 0.0f;
	    }

		public float rs3d_GetClipLength (string sClipName)
		{
			return this.rs3d_GetClipLength (this.FindClipIndex (sClipName));
	    }

		/// <summary>
		/// Reads the processor's current clip, so with FX reverb active the name is "fxaudioclip".
		/// </summary>
		public string rs3d_GetClipName ( int nIndex=0 )
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return string.Empty;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetClipName") == true)
			return this.rs3dSoundProcessor[0].spAudio.clip.name;
		    return string.Empty;
	    }

        /// <summary>
        /// Reads element 0 without an activity or index check.
        /// </summary>
        public bool rs3d_GetAmbiComboSet()
        {
            return this.theSoundOptions[0].bCombineAmbisonics;
        }

        public int rs3d_GetCurrentClipPlaying()
        {
            return this.nCurrentClipPlaying;
        }

        /// <summary>
        /// Returns the stored damper flag; an inactive component or a refused index gives false.
        /// </summary>
        public bool rs3d_GetDopplerDamper(int nIndex=0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetDopplerDamper") == true)
                return this.theSoundOptions[0].bDopplerDamper;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " could not find Smooth Doppler for requested index.");
            return false;
        }

        /// <summary>
        /// Reads element nIndex of the options, after IsIndexGood accepts it.
        /// </summary>
        public bool rs3d_GetRegularAmbisonics(int nIndex=0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }

            if (this.IsIndexGood(nIndex, "rs3d_GetRegularAmbisonics") == true)
                return this.theSoundOptions [nIndex].bPlayAmbisonics;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " could not find GetRegularAmbisonics for requested index.");
            return false;
        }

        /// <summary>
        /// True only for a 3D source with combine set; any other case, valid index or not, writes a
        /// warning when logging is on and returns false.
        /// </summary>
        public bool rs3d_GetObjectCombo(int nIndex=0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetObjectCombo") == true)
	    	{
                if (this.theSoundOptions[nIndex].bPlay3DSound == true && this.theSoundOptions[nIndex].bCombineAmbisonics == true)
                    return true;
            }
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " could not find GetObjectCombo for requested index.");
            return false;
        }

        /// <summary>
        /// Returns the stored flag without an activity check.
        /// </summary>
        public bool rs3d_GetFastSpatialization()
        {
            return this.bFastSpatialization;
        }

        /// <summary>
        /// Returns bOptimize, or false while inactive.
        /// </summary>
        public bool rs3d_GetOptimization()
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            return this.bOptimize;
        }

        /// <summary>
        /// Returns the jukebox index, or 0 while inactive.
        /// </summary>
        public int rs3d_GetPlayingJukeBoxClip()
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0;
            }
            return this.nCurJBClip;
        }

        /// <summary>
        /// Returns the stored 3D flag, or false while inactive or with a refused index.
        /// </summary>
        public bool rs3d_GetPlay3DSound(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetPlay3DSound") == true)
                return (this.theSoundOptions[0].bPlay3DSound);

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " cannot find specified index for rs3d_GetPlay3DSound.");
            return false;
        }

        public bool rs3d_GetPlay3DSound(string sClipName)
        {
            return this.rs3d_GetPlay3DSound (this.FindClipIndex (sClipName));
        }

        public string rs3d_GetSourceName()
        {
            return this.sSourceName;
        }

        /// <summary>
        /// Playback position in seconds of the processor's source; 0 when inactive, refused, or no
        /// processor source exists.
        /// </summary>
        public float rs3d_GetTime(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0.0f;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetTime") == true)
            {
                if (this.rs3dSoundProcessor.Count == 0 || this.rs3dSoundProcessor[0].spAudio == null)
                    return 0.0f;
                return this.rs3dSoundProcessor[0].spAudio.time;
            }
            return 0.0f;
        }
        public float rs3d_GetTime(string sClipName)
        {
            return this.rs3d_GetTime (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Length of the clip the processor holds, which with FX reverb's padded clip is twice the
        /// original.
        /// </summary>
        public float rs3d_GetTimeLength(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0.0f;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetTimeLength") == true)
	    	   return this.rs3dSoundProcessor[0].spAudio.clip.length;
	    	return 0.0f;
        }
        public float rs3d_GetTimeLength(string sClipName)
        {
            return this.rs3d_GetTimeLength (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Playback position in samples of the processor's source; 0 when inactive or refused.
        /// </summary>
        public int rs3d_GetTimeSamples(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetTimeSamples") == true)
                return this.rs3dSoundProcessor[0].spAudio.timeSamples;
            return 0;
        }
        public int rs3d_GetTimeSamples(string sClipName)
        {
            return this.rs3d_GetTimeSamples (this.FindClipIndex (sClipName));
	    }

        /// <summary>
        /// Returns the stored Unity-scale volume, not the native one.
        /// </summary>
        public float rs3d_GetVolume(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return 0.0f;
            }
            if (this.IsIndexGood(nIndex, "rs3d_GetVolume") == true)
                return this.theSoundOptions[0].fVolume;
            return 0.0f;
        }
        public float rs3d_GetVolume(string sClipName)
        {
            return this.rs3d_GetVolume (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Reads the Unity mute flag of the processor's source.
        /// </summary>
        public bool rs3d_IsMuted(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (this.IsIndexGood(nIndex, "rs3d_IsMuted") == true)
                return this.rs3dSoundProcessor[0].spAudio.mute;
            return false;
        }
        public bool rs3d_IsMuted(string sClipName)
        {
            return this.rs3d_IsMuted (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// The error text names rs3d_IsClipPlaying when the index is refused.
        /// </summary>
        public bool rs3d_IsPlaying(int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (this.IsIndexGood(nIndex, "rs3d_IsClipPlaying") == true)
                return this.HandleIsPlaying (nIndex);
            return false;
        }
        public bool rs3d_IsPlaying(string sClipName)
        {
            return this.rs3d_IsPlaying (this.FindClipIndex (sClipName));
	    }

        /// <summary>
        /// Reads the processor's running flag, or false while inactive.
        /// </summary>
        public bool rs3d_IsRS3DRunning()
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            return this.GetRealSpace3DRunning();
        }

        /// <summary>
        /// Writes the deprecation warning to the Unity console on every call, then forwards.
        /// </summary>
        public bool rs3d_IsSoundSourceRunning()
        {
            UnityEngine.Debug.LogWarning("RS3D Audio: This method has been deprecated. Please use rs3d_IsRS3DRunning.");
            return rs3d_IsRS3DRunning();
        }

        /// <summary>
        /// A null clip leaves the current clip playing and writes a warning when logging is on.
        /// Otherwise playback stops and the clip goes to rsAudioClip and the processor; it is not
        /// started here.
        /// </summary>
        public void rs3d_LoadAudioClip(AudioClip theAudioClip, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            if (theAudioClip == null)
            {
                if (bLoggingOn && theLogHandler != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Warning: rs3d_LoadAudioClip failed. The audio clip ");
                    sb.Append(theAudioClip);
                    sb.Append(" could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The current audio clip will continue to play.");

                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sb.ToString());
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sb.ToString());
            }
                // We got a problem, but keep running if one exists!
                return;
            }
            if (IsIndexGood(nIndex, "rs3d_LoadAudioClip") == true) // This is for only 1 clip at the moment
			{
				this.rs3d_StopSound (nIndex);
                this.rsAudioClip = theAudioClip;
                this.rs3dSoundProcessor[0].spAudio.clip = this.rsAudioClip;
            }

        }


        /// <summary>
        /// The path is resolved by Resources.Load relative to a Resources folder, without
        /// extension. A failed load leaves the current clip playing; a found clip stops playback
        /// and replaces the current one without starting it.
        /// </summary>
        public void rs3d_LoadAudioClip(ref string sTheAudioClip, int nIndex=0 )
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            AudioClip theAudioClip = Resources.Load(sTheAudioClip) as AudioClip;
            if (theAudioClip == null)
            {
                if (bLoggingOn && theLogHandler != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Warning: rs3d_LoadAudioClip failed. The audio clip ");
                    sb.Append(sTheAudioClip);
                    sb.Append(" could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The current audio clip will continue to play.");

                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sb.ToString());
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sb.ToString());
            }
                return;
            }
            if (IsIndexGood(nIndex, "rs3d_LoadAudioClip") == true) // This is for only 1 clip at the moment
			{
			this.rs3d_StopSound (0);
                this.rsAudioClip = Resources.Load(sTheAudioClip) as AudioClip;
                this.rs3dSoundProcessor [0].spAudio.clip = this.rsAudioClip;
			}
	    }

        /// <summary>
        /// Same as the AudioClip overload, with the clip passed by reference.
        /// </summary>
        public void rs3d_LoadAudioClip(ref AudioClip theAudioClip, int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (theAudioClip == null)
            {
                if (bLoggingOn && theLogHandler != null)
                {
                    string sErrorMsg = "Warning: rs3d_LoadAudioClip failed. The audio clip could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The current audio clip will continue to play.";
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sErrorMsg);
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sErrorMsg);
                }
                return;
            }
            if (IsIndexGood(nIndex, "rs3d_LoadAudioClip") == true) // This is for only 1 clip at the moment
            {
                this.rs3d_StopSound(0);
                this.rsAudioClip = theAudioClip;
                this.rs3dSoundProcessor[0].spAudio.clip = this.rsAudioClip;
            }
        }

        /// <summary>
        /// Looks the names up in Resources, replacing a missing clip with the null resource, then
        /// rebuilds everything: DoDestroy, an empty processor list, fresh options from unityAS, new
        /// processors, nNodeCount 1 when a clip was assigned, and a new native start.
        /// </summary>
        public void rs3d_LoadAudioClips(ref string[] sTheAudioClips) 
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            AudioClip[] theAudioClips = new AudioClip[sTheAudioClips.Length];
	    	for( int n=0; n < sTheAudioClips.Length; n++ )
	    	{
                theAudioClips[0] = Resources.Load(sTheAudioClips[0]) as AudioClip;
 				if( theAudioClips[0] == null )
				{
					// If we can't find the clip tell the user and load a zero data clip
                theAudioClips[0] = Resources.Load ("RealSpace3D_Sounds/Null") as AudioClip;
                if (bLoggingOn && theLogHandler != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Warning: rs3d_LoadAudioClips failed. The audio clip ");
                        sb.Append(sTheAudioClips[0]);
                        sb.Append(" could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The invalid clip will not play.");

                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sb.ToString());
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sb.ToString());
				}
			}
	    	}
            // Tears down the native source and clears bSoundSourceStarted before the processors
            // are rebuilt.
            DoDestroy();
            rs3dSoundProcessor.Clear(); // clear out container

			// We set the "default" NULL AudioClip with the object and then put in the rest of the sound processors from the list above
			this.rsAudioClip = null;
	   	    // Options are rebuilt from unityAS, so mode settings made earlier through the setters
	   	    // return to their defaults.
	   	    this.CreateSoundOptions ();
			for( int n=0; n < sTheAudioClips.Length; n++ )
			{
				this.unityAS.clip = theAudioClips[0];
				this.CreateSoundProcessors (0);
			}
            if (this.rsAudioClip != null) // Is there a clip?
                this.nNodeCount = 1;
            // Starts the native source again for the new clip; it is not played here.
            this.rs3d_StartSoundSource();
	    }

        /// <summary>
        /// Same rebuild as the string overload, with clips passed directly; a missing clip is
        /// replaced with the null resource in the caller's list.
        /// </summary>
        public void rs3d_LoadAudioClips(ref List<AudioClip> theAudioClips)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            for (int n = 0; n < theAudioClips.Count; n++)
            {
                if (theAudioClips[0] == null)
                {
                    // If we can't find the clip tell the user and load a zero data clip
                    theAudioClips[0] = Resources.Load("RealSpace3D_Sounds/Null") as AudioClip;
                    if (bLoggingOn && theLogHandler != null)
                    {
                        string sErrorMsg = "Warning: rs3d_LoadAudioClips failed. The audio clip  could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The invalid clip will not play.";
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sErrorMsg);
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sErrorMsg);
                    }
                }
            }
            DoDestroy();
            rs3dSoundProcessor.Clear(); // clear out container

            // We set the "default" NULL AudioClip with the object and then put in the rest of the sound processors from the list above
            this.rsAudioClip = null;
            this.CreateSoundOptions();
            for (int n = 0; n < theAudioClips.Count; n++)
            {
                this.unityAS.clip = theAudioClips[0];
                this.CreateSoundProcessors(0);
            }
            if (this.rsAudioClip != null) // Is there a clip?
                this.nNodeCount = 1;
            this.rs3d_StartSoundSource();
        }


        /// <summary>
        /// Same rebuild as the string overload, with clips passed directly; a missing clip is
        /// replaced with the null resource in the caller's array.
        /// </summary>
        public void rs3d_LoadAudioClips(ref AudioClip[] theAudioClips)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            for (int n = 0; n < theAudioClips.Length; n++)
            {
                if (theAudioClips[0] == null)
                {
                    // If we can't find the clip tell the user and load a zero data clip
                    theAudioClips[0] = Resources.Load("RealSpace3D_Sounds/Null") as AudioClip;
                    if (bLoggingOn && theLogHandler != null)
                    {
                        string sErrorMsg = "Warning: rs3d_LoadAudioClips failed. The audio clip  could not be found. Please be sure to have your AudioClips in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The invalid clip will not play.";
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sErrorMsg);
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sErrorMsg);
                    }
                }
            }
            DoDestroy();
            rs3dSoundProcessor.Clear(); // clear out container

            this.rsAudioClip = null;
            this.CreateSoundOptions();
            for (int n = 0; n < theAudioClips.Length; n++)
            {
                this.unityAS.clip = theAudioClips[0];
                this.CreateSoundProcessors(0);
            }
            if (this.rsAudioClip != null) // Is there a clip?
                this.nNodeCount = 1;
            this.rs3d_StartSoundSource();
        }

    /// <summary>
    /// Loads the mixer from Resources by path, then uses the first group FindMatchingGroups returns
    /// for sAudioMixerGroup as the output of both the processor's source and the stored option.
    /// </summary>
    public void rs3d_LoadAudioMixerGroup(string sAudioMixer, string sAudioMixerGroup, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_LoadAudioMixerGroup") == false)
                return;

            AudioMixer theAudioMixer = Resources.Load(sAudioMixer) as AudioMixer;
            if (theAudioMixer == null)
            {
                if (bLoggingOn && theLogHandler != null)
               theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Warning - Could not load the audio mixer: ", sAudioMixer);
                return;

            }
            this.rs3dSoundProcessor[0].spAudio.outputAudioMixerGroup = this.theSoundOptions[0].theAudioMixerGroup = theAudioMixer.FindMatchingGroups(sAudioMixerGroup)[0];

    }

        /// <summary>
        /// Sets the given group as the output of the processor's source and stores it in the
        /// options.
        /// </summary>
        public void rs3d_LoadAudioMixerGroup(AudioMixerGroup theAMG, int nIndex=0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            if (theAMG == null)
            {
                if (bLoggingOn && theLogHandler != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Warning: rs3d_LoadAudioMixerGroup failed. The audio mixer group ");
                    sb.Append(theAMG);
                    sb.Append(" could not be found. Please be sure to have your AudioMixer in a folder labeled /Resources. See manual API guide for assistance or contact support@velsavo.com The current audio clip will continue to play without mixing.");

                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sb.ToString());
                    return;
                }
            }
            if (this.IsIndexGood(0, "rs3d_LoadAudioMixerGroup") == false)
                return;

            this.rs3dSoundProcessor[0].spAudio.outputAudioMixerGroup = this.theSoundOptions[0].theAudioMixerGroup = theAMG;

        }

        /// <summary>
        /// Returns quietly while inactive, without the warning other setters write.
        /// </summary>
        public void rs3d_LoopSound(bool bFlag, int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
                return;

            if (this.IsIndexGood(nIndex, "rs3d_LoopSound") == true)
            {
                this.theSoundOptions[0].bLoopSound = bFlag;
                if (bFlag == true)
                    this.rs3dSoundProcessor[0].spAudio.loop = true;
                else
                    this.rs3dSoundProcessor[0].spAudio.loop = false;
            }
        }
        public void rs3d_LoopSound(bool bFlag, string sClipName)
        {
            this.rs3d_LoopSound (bFlag, this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Muting turns the native running flag off and unmuting turns it on before the Unity mute
        /// changes; FixedUpdate keeps the flag off for as long as a playing source stays muted.
        /// </summary>
        public void rs3d_MuteSound(bool _bFlag, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_MuteSound") == true)
                    {
                        if (_bFlag == true)
                                this.SetRealSpace3DRunning (false, 0);
                            else
                                this.SetRealSpace3DRunning (true, 0);

                            this.rs3dSoundProcessor[0].spAudio.mute = this.theSoundOptions[0].bMuteSound = _bFlag;
                        }
	    }

        public void rs3d_MuteSound(bool _bFlag, string sClipName)
        {
            this.rs3d_MuteSound (_bFlag, this.FindClipIndex (sClipName));
        }


	    /// <summary>
	    /// No activity check, so OnDisable-time and listener-disabled calls still work; the native
	    /// flag goes off before the Unity source pauses.
	    /// </summary>
	    public void rs3d_PauseSound(int nIndex=0)
	    {
                if (this.IsIndexGood(nIndex, "rs3d_PauseSound") == true)
                {
                        this.SetRealSpace3DRunning (false, nIndex);
			            this.rs3dSoundProcessor[0].spAudio.Pause();
                }
	    }

        public void rs3d_PauseSound(string sClipName)
        {
            this.rs3d_PauseSound (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Stores the jukebox settings and plays clip nIndex; HandleJukeBox moves on from there in
        /// FixedUpdate. Returns false while inactive or when nIndex is negative or greater than the
        /// clip count.
        /// </summary>
        public bool rs3d_PlayJukeBox(int nIndex, bool bPlayRest, bool bLoop)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING,true,"Num audio clips: ", this.rs3d_GetClipsCount());
            if (nIndex < 0 || nIndex > this.rs3d_GetClipsCount())
                return false;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING,true,"Starting JukeBox!");

            this.bJukeBox_Loop = bLoop;
            this.bJukeBox_PlayRest = bPlayRest;
            this.bJukeBox_Playing = true;
            this.nCurJBClip = nIndex;

            // With a clip loaded, playback stops first and the Unity loop flag follows bLoop.
            if (this.rsAudioClip != null)
            {
                this.rs3d_StopSound(0);
                // Set the loop variable for the SDK
                this.rs3d_LoopSound(bLoop, 0);
            }

            if (bLoggingOn && theLogHandler != null) 
                theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Playing Sound: ", nIndex);
            this.rs3d_PlaySound(nIndex);

            return true;
        }

        /// <summary>
        /// Only stores the flag; it is read in the first FixedUpdate after setup.
        /// </summary>
        public void rs3d_PlayOnStart(bool bFlag, int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_PlayOnStart") == true)
            {
                    this.theSoundOptions[0].bPlayOnStart = bFlag;
            }
        }

        public void rs3d_PlayOnStart(bool bFlag, string sClipName)
	    {
			this.rs3d_PlayOnStart (bFlag, this.FindClipIndex (sClipName));
	    }

		/// <summary>
		/// Picks the Unity settings for the mode, then starts playback at zero volume on both Unity
		/// and native sides and restores the stored volume after Play, so the engine begins from a
		/// defined state before it is heard.
		/// </summary>
		public void rs3d_PlaySound(int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_PlaySound") == true)
                    {
                if (bLoggingOn && theLogHandler != null)
                        {
                     theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " rs3d_PlaySound called.");
                     theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " Audio clip: ", this.rs3dSoundProcessor[0].spAudio.clip.name);
                        }
                        // Let's check the sound option we're operating on
                        if (this.theSoundOptions [0].bPlayAmbisonics == true)
                        {
                    // Ambisonic path: Unity spread 180, no spatial blend and no spatializer
                    // plugin.
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,  true, "RS3D_AudioSource: ", this.sSourceName, " is Ambisonic.");
                            this.rs3dSoundProcessor [0].spAudio.spread = 180.0f;
                            this.rs3dSoundProcessor [0].spAudio.spatialBlend = 0.0f;
                            this.rs3dSoundProcessor [0].spAudio.spatialize = false;
                            this.rs3dSoundProcessor [nIndex].spAudio.Play ();
                        }
                        else if (this.theSoundOptions [0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true)
                        {
                            // Combo path: the Unity source is routed to the spatializer plugin
                            // through UnitySoundOn(false).
                            this.UnitySoundOn (false, 0);
                        }
                        else
                        {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,  true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " is 3D object spatialization.");
                            // Object path: clip index and FX state reset, the playing flag set,
                            // and the 3D flag pushed to the processor again.
                            this.nCurrentClipPlaying = 0;
                            this.SetFXReverbState(0, FXReverbState.PLAYORIGINALCLIP);
                            this.theSoundOptions[0].bWasPlaying = true;
                            this.rs3d_SetPlay3DSound (this.rs3d_GetPlay3DSound (0), 0); // This starts the sound source to make sure it's running
                        }
                        this.rs3dSoundProcessor[0].spAudio.volume = 0.0f; // Mute but let this continue to run in block mode - all values reset, etc. so we're not
				                                                          // in an undefined state when unpaused whenever that occurs.
					    this._theSwitcher.SetVolume (this.rs3dSoundProcessor [0].GetSoundSourceTag (), 0.0f);
				        this.rs3dSoundProcessor[0].spAudio.Play();
                        this.rs3dSoundProcessor[0].spAudio.volume = this.theSoundOptions[0].fVolume; // Restore volume so we can hear it again...
                if (bLoggingOn && theLogHandler != null)
                            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", this.sSourceName, " volume: ", this.rs3dSoundProcessor[0].spAudio.volume);
				        this._theSwitcher.SetVolume (this.rs3dSoundProcessor [0].GetSoundSourceTag (), this.theSoundOptions [0].fVolume * 10.0f); // 10.0f is for default vol - not unity vol. 
			    }
	    }

        public void rs3d_PlaySound(string sFilename)
        {
            this.rs3d_PlaySound(this.FindClipIndex(sFilename));
        }

        /// <summary>
        /// Asks the processor for the source's RT60 value. Returns -98 while inactive, -97 outside
        /// play mode, -96 for a refused index.
        /// </summary>
        public double rs3d_QuerySoundSourceRT60Value(int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");
                // When logging is off, the play-mode warning goes to the Unity console instead of
                // the log handler.
                return -98.0d;
            }
            if (Application.isPlaying == false )
	    	 {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource::rs3d_QuerySoundSourceRT60Value - ", this.sSourceName, " can only return value if RS3D Audio is running.");
				else
					UnityEngine.Debug.LogWarning("RS3D_AudioSource::rs3d_QuerySoundSourceRT60Value - " + this.sSourceName + " can only return value if RS3D Audio is running.");
				return -97.0d;
	    	}

            if (this.IsIndexGood(nIndex, "rs3d_QuerySoundSourceRT60Value") == true)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource: ", this.sSourceName, " rs3d_QuerySoundSourceRT60Value called.");
                return this.rs3dSoundProcessor[0].QuerySoundSourceRT60Value();
            }
        return -96.0d;
	    }

        public double rs3d_QuerySoundSourceRT60Value(string sClipName)
        {
            return this.rs3d_QuerySoundSourceRT60Value (this.FindClipIndex (sClipName));
    }

        /// <summary>
        /// Native running flag on, then the Unity source unpauses.
        /// </summary>
        public void rs3d_ResumeSound(int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_ResumeSound") == true)
                {
                    this.SetRealSpace3DRunning (true, 0);
                    this.rs3dSoundProcessor[0].spAudio.UnPause();
                }
        }

        public void rs3d_ResumeSound(string sClipName)
        {
            this.rs3d_ResumeSound (this.FindClipIndex (sClipName));
        }

        /// <summary>
        /// Stores the flag on element nIndex, sets the Unity source to spread 180 with the
        /// spatializer plugin off, and tells the processor once the source is started.
        /// </summary>
        public void rs3d_SetPlayAmbisonics(bool bFlag, int nIndex=0)
		{
			if( this.isActiveAndEnabled == false )
				return;
			if( this.IsIndexGood(nIndex, "rs3d_SetPlayAmbisonics") == true )
			{
		        this.theSoundOptions[nIndex].bPlayAmbisonics = bFlag;
				// UnitySoundOn(false) turns the spatializer on; the next line turns it off again,
				// leaving its spread and blend settings.
				this.UnitySoundOn (false, nIndex);
				this.rs3dSoundProcessor[0].spAudio.spatialize = false;
				if( this.bSoundSourceStarted == true )
					this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning( bFlag );
			}
		}

		public void rs3d_SetPlayAmbisonics(bool bFlag, string sClipName)
		{
			this.rs3d_SetPlayAmbisonics (bFlag, this.FindClipIndex (sClipName));
		}

	    /// <summary>
	    /// Stores the level and, in play mode for an object source, resets the native source with
	    /// all three levels while keeping its playing state; ambisonic and 3D combo sources only
	    /// store it.
	    /// </summary>
	    public void rs3d_SetDirectArrival(int nIndex, double lfLevel)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");
                return;
            }

            if (this.IsIndexGood(0, "rs3d_SetDirectArrival") == true)
                    {
                        this.theSoundOptions[0].lfDirectArrival = lfLevel;

                    if (Application.isPlaying == true)
                    {
                        if (this.rs3dSoundProcessor[0] == null || this.theSoundOptions[0].bPlayAmbisonics == true)
                            return;
                        if (this.theSoundOptions[0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true  )
                            return;

                        this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, lfLevel, this.theSoundOptions[0].lfEarlyReflections, this.theSoundOptions[0].lfLateTail);
                    }
                }
	    }

	    /// <summary>
	    /// Takes the level first and the clip name second.
	    /// </summary>
	    public void rs3d_SetDirectArrival(double lfLevel, string sClipName)
	    {
		    this.rs3d_SetDirectArrival(this.FindClipIndex(sClipName), lfLevel);
	    }

	    /// <summary>
	    /// Same handling as rs3d_SetDirectArrival, for the early reflections level.
	    /// </summary>
	    public void rs3d_SetEarlyReflections(int nIndex, double lfLevel)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");
                return;
            }

            if (this.IsIndexGood(0, "rs3d_SetEarlyReflections") == true)
            {
                this.theSoundOptions[0].lfEarlyReflections = lfLevel;

                    if (Application.isPlaying == true)
                    {
                        if (this.rs3dSoundProcessor[0] == null || this.theSoundOptions[0].bPlayAmbisonics == true)
                            return;
                        if (this.theSoundOptions[0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true)
                            return;

                        this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, this.theSoundOptions[0].lfDirectArrival, lfLevel, this.theSoundOptions[0].lfLateTail);
                    }
                }
            }

	    public void rs3d_SetEarlyReflections(double lfLevel, string sClipName)
	    {
            this.rs3d_SetEarlyReflections(this.FindClipIndex(sClipName), lfLevel);
	    }

	    /// <summary>
	    /// Same handling as rs3d_SetDirectArrival, for the late tail level.
	    /// </summary>
	    public void rs3d_SetLateTail(int nIndex, double lfLevel)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");
                return;
            }

            if (this.IsIndexGood(0, "rs3d_SetLateTail") == true)
            {
                this.theSoundOptions[0].lfLateTail = lfLevel;

                    if (Application.isPlaying == true)
                    {
                        if (this.rs3dSoundProcessor[0] == null || this.theSoundOptions[0].bPlayAmbisonics == true)
                            return;
                        if (this.theSoundOptions[0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true)
                            return;

                        this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, this.theSoundOptions[0].lfDirectArrival, this.theSoundOptions[0].lfEarlyReflections, lfLevel);
                    }
                }
            }

	    /// <summary>
	    /// Clip name overload of rs3d_SetLateTail.
	    /// </summary>
	    public void rs3d_SetLatTail(double lfLevel, string sClipName)
	    {
            this.rs3d_SetLateTail(this.FindClipIndex(sClipName), lfLevel);
	    }

	    /// <summary>
	    /// Stores the flag, works out the occluder center again, resets an object source in play
	    /// mode, and resends the occluders. SetOccluderCenter searches vroomList, so this needs
	    /// SetupAndRunAudioSource to have created it.
	    /// </summary>
	    public void rs3d_SetDopplerDamper(bool bFlag, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_SetDopplerDamper") == true)
            {
                this.theSoundOptions[0].bDopplerDamper = bFlag; // Now we don't have to reset all occluders
                this.SetOccluderCenter();

                    if (Application.isPlaying == true)
                    {
                        // Ambisonics and 3D combo sources are not reset
                        if (this.rs3dSoundProcessor[0] != null && this.theSoundOptions[0].bPlayAmbisonics == false)
                        {
                            if (this.theSoundOptions[0].bPlay3DSound == false || this.theSoundOptions[0].bCombineAmbisonics == false)
                                this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, this.theSoundOptions[0].lfDirectArrival, this.theSoundOptions[0].lfEarlyReflections, this.theSoundOptions[0].lfLateTail);
                        }
                    }

                    this.UpdateOccluders();
                }
            }

	    public void rs3d_SetDopplerDamper(bool bFlag, string sClipName)
	    {
            this.rs3d_SetDopplerDamper(bFlag, this.FindClipIndex(sClipName));
	    }

	    /// <summary>
	    /// Stores the flag in any mode; in play mode it resets the native source, except for
	    /// ambisonic and 3D combo sources.
	    /// </summary>
	    public void rs3d_SetFastSpatialization(bool bFlag)
	    {
			if( this.isActiveAndEnabled == false )
				return;
			this.bFastSpatialization = bFlag;

				if( Application.isPlaying == true )
				{
                    if (this.rs3dSoundProcessor[0] == null || this.theSoundOptions[0].bPlayAmbisonics == true)
                        return;
                    if (this.theSoundOptions[0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true)
                        return;

                    this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, this.theSoundOptions[0].lfDirectArrival, this.theSoundOptions[0].lfEarlyReflections, this.theSoundOptions[0].lfLateTail);
                }
	    }

	    /// <summary>
	    /// Only stores the flag and length. rs3d_StartSoundSource builds the padded clip when the
	    /// flag is set, and HandleFXReverb runs the state changes in FixedUpdate.
	    /// </summary>
	    public void rs3d_SetFXReverb( bool bFlag, float fFXReverbLength, int nIndex=0 )
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_SetFXReverb") == true)
            {
                    this.theSoundOptions[0].bFXReverb = bFlag;
                    this.theSoundOptions[0].fFXReverbLength = fFXReverbLength;
                 }
            }

        public void rs3d_SetFXReverb(bool bFlag, float fFXReverbLength, string sClipName)
        {
			this.rs3d_SetFXReverb (bFlag, fFXReverbLength, this.FindClipIndex (sClipName));
                }

	    /// <summary>
	    /// No activity check; rs3d_StartSoundSource passes the stored flag at the next start.
	    /// </summary>
	    public void rs3d_SetHRTFInterpolation(bool bFlag, int nIndex=0)
	    {
            if (this.IsIndexGood(nIndex, "rs3d_SetHRTFInterpolation") == true)
                this.theSoundOptions[0].bUseHRTFInterpolation = bFlag;
	    }

	    /// <summary>
	    /// Refused only when inactive during play; in edit mode the flag is always stored.
	    /// </summary>
	    public void rs3d_SetOptimization(bool bFlag)
	    {
			if( Application.isPlaying == true && this.isActiveAndEnabled == false )
			{
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            this.bOptimize = bFlag;
	    }

	    /// <summary>
	    /// True sends the Unity source to the spatializer plugin with spread 180; false leaves it
	    /// as plain non-spatial Unity audio. The processor hears of it once the source is started.
	    /// </summary>
	    public void rs3d_SetPlay3DSound(bool bFlag, int nIndex=0)
	    {
			if( this.isActiveAndEnabled == false )
				return;
			if( this.IsIndexGood(nIndex, "rs3d_SetPlay3DSound") == true )
			{
				this.theSoundOptions[0].bPlay3DSound = bFlag;
				if(bFlag == true)
					this.UnitySoundOn (false, 0);
				else
					this.UnitySoundOn (true, 0);
				if( this.bSoundSourceStarted == true )
					this.rs3dSoundProcessor[0].SetPlay3DSound( bFlag );
			}
	    }

        public void rs3d_SetPlay3DSound(bool bFlag, string sClipName)
        {
            this.rs3d_SetPlay3DSound(bFlag, this.FindClipIndex(sClipName));
        }

	    /// <summary>
	    /// Applies eight of the options through their setters: volume, pitch, doppler, loop, mute,
	    /// play-on-start, 3D and FX reverb. Each setter keeps its own checks, so a volume of 12 is
	    /// refused while the rest still apply.
	    /// </summary>
	    public void rs3d_SetSoundOptions(RealSpace3D_AudioSource_SpatialParameters.SoundOptions sOpts, int nIndex=0 )
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            if (this.IsIndexGood(nIndex, "rs3d_SetSoundOptions") == true)
            {
			this.rs3d_AdjustVolume(sOpts.fVolume, nIndex);
			this.rs3d_AdjustPitch(sOpts.fPitch, nIndex);
			this.rs3d_AdjustDopplerLevel(sOpts.fDopplerLevel, nIndex);
			this.rs3d_LoopSound(sOpts.bLoopSound, nIndex);
			this.rs3d_MuteSound(sOpts.bMuteSound, nIndex);
			this.rs3d_PlayOnStart(sOpts.bPlayOnStart, nIndex);
			this.rs3d_SetPlay3DSound(sOpts.bPlay3DSound, nIndex);
            this.rs3d_SetFXReverb(sOpts.bFXReverb, sOpts.fFXReverbLength, nIndex);
            }
        }

        public void rs3d_SetSoundOptions(RealSpace3D_AudioSource_SpatialParameters.SoundOptions sOpts, string sClipName)
        {
            this.rs3d_SetSoundOptions(sOpts, this.FindClipIndex(sClipName));
        }

        /// <summary>
        /// The upper bound is rs3d_GetTimeLength, the processor clip's length, so with FX reverb's
        /// padded clip the silent half can be reached too.
        /// </summary>
        public void rs3d_SetTime(float fTime, int nIndex = 0)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            float fTimeLength = 0.0f;
            fTimeLength = this.rs3d_GetTimeLength(nIndex);
            if (fTime < 0.0f || fTime > fTimeLength)
            {
                if (bLoggingOn && theLogHandler != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Warning: RS3D Audio - The time requested is not in the range of the audio clip: ");
                    sb.Append(this.rs3dSoundProcessor[0].spAudio.name);
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, sb.ToString());
                    return;
                }
            }

            if (this.IsIndexGood(nIndex, "rs3d_SetTime") == true)
                this.rs3dSoundProcessor[0].spAudio.time = fTime;
        }

        public void rs3d_SetTime(float fTime, string sClipName)
        {
            this.rs3d_SetTime(fTime, this.FindClipIndex(sClipName));
        }


	    /// <summary>
	    /// Starts the native side for each counted node by mode: object spatialization with ranges,
	    /// fast flag, damper, HRTF and room ID; the combo with first argument 1; ambisonics with 0.
	    /// ValidateStartSoundSource handles the result, and the last status is returned, kSUCCESS
	    /// when nNodeCount is 0.
	    /// </summary>
	    internal int rs3d_StartSoundSource()
	    {
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, this.sSourceName,  ": StartSoundSource Called");
		    bool bNULLClipPassed = false;
		    RealSpace3D_StatusCodes.vsSTATUS kResult = RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS;

		    for(int n=0; n < nNodeCount; n++ )
		    {
				// The padded clip is built before the native start so the engine starts on it.
				if( this.theSoundOptions[0].bFXReverb == true )
					this.SetFXReverbAudioClip (n);

				// For Updating unity editor boolean states refresh
				if (this.sRSAudioClipName == "Null" && this.sUnityClipName == "Null")
				{
					this.rsAudioClip = unityAS.clip;
					this.rs3dSoundProcessor[0].spAudio.clip = this.rsAudioClip;
				}
				//

				if( this.theSoundOptions[n].bPlay3DSound == true &&  this.theSoundOptions[n].bCombineAmbisonics == false )
				{
					// Starts inside the room named by sVirtualRoomInUse, "Default_VirtualRoom"
					// until a room is entered.
					kResult = rs3dSoundProcessor[n].StartSoundSource( this.fSoundRange_MinDist, this.fSoundRange_MaxDist, this.bFastSpatialization, this.theSoundOptions[n].bDopplerDamper, this.theSoundOptions[n].bUseHRTFInterpolation, this.sVirtualRoomInUse, bNULLClipPassed );
					kResult = (RealSpace3D_StatusCodes.vsSTATUS) ValidateStartSoundSource( kResult, n, AUDIO_PLAYBACK.OBJECT_SPATIALIZATION );
				}
				else if( this.theSoundOptions[n].bPlay3DSound == true &&  this.theSoundOptions[n].bCombineAmbisonics == true )
				{
					kResult = rs3dSoundProcessor[n].StartSoundSource( 1, this.fSoundRange_MinDist, this.fSoundRange_MaxDist );
					kResult = (RealSpace3D_StatusCodes.vsSTATUS) ValidateStartSoundSource( kResult, n, AUDIO_PLAYBACK.OBJECT_SPATIALIZATION_COMBO );
				}
				else
				{
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams::rs3d_StartSoundSource (Ambisonics): ", sSourceName, " completed...", " : ", Time.realtimeSinceStartup);
						// Ambisonics are started without spatialization
						kResult = rs3dSoundProcessor[n].StartSoundSource
								 ( 0, this.fSoundRange_MinDist, this.fSoundRange_MaxDist );
						// Each start result is replaced by ValidateStartSoundSource's, which is
						// kSUCCESS after a good start.
						kResult = (RealSpace3D_StatusCodes.vsSTATUS) ValidateStartSoundSource( kResult, n, AUDIO_PLAYBACK.AMBISONICS );
				}
			}
        if (bLoggingOn && theLogHandler != null)
            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: Start on AudioSource: ", sSourceName, " completed...", " : ", Time.realtimeSinceStartup);

	    return (int) kResult;
	    }

	    /// <summary>
	    /// Stops element 0 once per counted node.
	    /// </summary>
	    public void rs3d_StopAllSounds()
	    {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            for (int n = 0; n < this.nNodeCount; n++)
                this.rs3d_StopSound();
	    }


	    /// <summary>
	    /// No activity check, so OnDisable and DoDestroy can call it. Clears bWasPlaying, stops the
	    /// Unity source and turns the native running flag off.
	    /// </summary>
	    public void rs3d_StopSound(int nIndex=0)
	    {
                if (this.IsIndexGood(nIndex, "rs3d_StopSound") == true)
                {
                    this.theSoundOptions[0].bWasPlaying = false;
                    this.rs3dSoundProcessor[0].spAudio.Stop();
                    this.SetRealSpace3DRunning(false, 0);
                }
	}

	    public void rs3d_StopSound(string sClipName)
	    {
		    this.rs3d_StopSound (this.FindClipIndex (sClipName));
	    }


        /// <summary>
        /// Waits for WaitForResetCompleteReady to finish; started by DoSmoothSlidersUpdate.
        /// </summary>
        IEnumerator QuerySoundSourceResetComplete()
        {
            yield return StartCoroutine(WaitForResetCompleteReady());
        }

        /// <summary>
        /// Asks the native engine each frame until it reports that reset is complete (1). The
        /// question is asked only while the listener is in range or optimization is off.
        /// </summary>
        IEnumerator WaitForResetCompleteReady()
        {
            bool bAllDone = false;

            while (bAllDone == false)
            {
                // && binds tighter than ||, so this reads (bOptimize and in range) or not
                // bOptimize: with optimization off the engine is asked every frame, with it on
                // only while the listener is within range. If the answer is never 1, polling goes
                // on frame after frame.
                if (this.bOptimize == true && this.GetListenerInSourceRange() == true || this.bOptimize == false)
                {
                    int nResult = this._theSwitcher.QuerySoundSourceResetComplete(this._sSoundSourceTag);
                    if( nResult == 1 )
                        bAllDone = true;
                }
                if (bAllDone == false)
                    yield return null; // wait a frame before asking again
            }
            yield return null;
        }


        //
        //-----------------------------------------------------
        // Internal Methods - Use at your own peril!
        //
        internal void DoSmoothSlidersUpdate ()
        {
            // Starts the reset wait as a coroutine on this component.
            StartCoroutine(QuerySoundSourceResetComplete());
        }


		/// <summary>
		/// Divides both ranges by fScaleFactor: with 15 and 0.5 and a factor of 2 they become 7.5
		/// and 0.25. A factor of 0 gives infinity under float division.
		/// </summary>
		internal void DoUnitScaleFactorChangeWork (float fScaleFactor)
		{
            if (Application.isPlaying == true && this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }

            // Refused only while playing and inactive; edit-mode changes go through.
            this.fSoundRange_MinDist /= fScaleFactor;
            this.fSoundRange_MaxDist /= fScaleFactor;
		}

        internal bool GetAudioListenerPresent()
        {
            return this.bAudioListenerPresent;
        }

        /// <summary>
        /// The error text names rs3d_SetFXReverb when the index is refused.
        /// </summary>
        internal bool GetFXReverb(int nIndex)
        {
            if (this.isActiveAndEnabled == false)
                return false;
            if (this.IsIndexGood(nIndex, "rs3d_SetFXReverb") == true)
            {
                return this.theSoundOptions[0].bFXReverb;
            }
            return false;
        }

		/// <summary>
		/// Needs theAudioListener, which SetupAndRunAudioSource sets before any FixedUpdate call
		/// gets here.
		/// </summary>
		internal bool GetListenerInSourceRange()
		{
           
            if (this.theAudioListener.transform == null || this.transform == null)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " the RS3D AudioListener does not have a transfrorm.");
                return false;
            }
			var v3ListenerPos = this.theAudioListener.transform.position;
			var v3SourcePos = this.transform.position;

			var v3ToListener = (v3ListenerPos - v3SourcePos);

			// Strictly less than the outer range plus 0.5: with 15, a listener 15.4 away is in
			// range and one 15.5 away is not.
			if (v3ToListener.magnitude < this.fSoundRange_MaxDist + 0.5f)
                return true;
            return false;
        }

		/// <summary>
		/// Writes the processor's name to the log; nothing else.
		/// </summary>
		internal void GetSoundProcessorNames()
		{
            if (this.rs3dSoundProcessor == null || this.rs3dSoundProcessor.Count == 0)
                return;

            if( this.rs3dSoundProcessor[0] != null )
            {
                if (bLoggingOn && theLogHandler != null) theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, this.rs3dSoundProcessor[0].GetSoundProcessorName ());
            }
        }

        internal bool GetSoundSourcesDestroyed()
        {
            return this.bSourcesDestroyed;
        }

        /// <summary>
        /// False when no rooms are tracked or the ID is not among them.
        /// </summary>
        internal bool GetSoundSourceInVirtualRoom(string sVirtualRoomID)
        {
            if ( vroomList.Count == 0 )
               return false;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if ( nIndex < 0 )
               return false;
            return vroomList[nIndex].bSoundSourceInVirtualRoom;
        }

        internal bool GetSoundSourceStarted()
        {
            return this.bSoundSourceStarted;
        }

        internal bool GetSoundSourceStartedByListener()
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return false;
            }
            return this.bStartedByListener;
        }

        internal bool GetSoundSourceSetByVirtualRoom()
        {
            return this.bSoundSourceSetByVirtualRoom;
        }

        internal string GetSoundSourceTag()
        {
            return this._sSoundSourceTag;
        }

        /// <summary>
        /// eNONE when no rooms are tracked or the ID is not among them.
        /// </summary>
        internal eTRIGGERSTATE GetTriggerState(string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return eTRIGGERSTATE.eNONE;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return eTRIGGERSTATE.eNONE;
            return (vroomList[nIndex].theTriggerState);
        }

        /// <summary>
        /// Asks the platform switcher; Awake stores the answer in bUnityVersion_NAP.
        /// </summary>
        internal bool GetUnityNAPVersion ()
        {
            return this._theSwitcher.IsUnityNAPVersion ();
        }

        internal bool GetVirtualRoomDetected()
        {
            return this.bVirtualRoomDetected;
        }

        internal string GetVirtualRoomInUse()
        {
            return this.sVirtualRoomInUse;
        }


        /// <summary>
        /// Decides whether entering room sID changes the current room. The shortest of the rooms
        /// the source is sorted into wins; with one or no room sorted in, sID takes over directly.
        /// </summary>
        internal void HandleInVirtualRoom(string sID, string sName, float fLength, Vector3 vCenter, GameObject roomDisplay, bool bResetFlag)
        {
            // Stored whatever the outcome, and added to the range of IsOccluderInSourceRange.
            this.fVirtualRoomLength = fLength;
			int nSortedInRoom = 0;
			for (int n = 0; n < vroomList.Count; n++)
			{
                if (vroomList[n].bSortIn == true)
                    nSortedInRoom++;
            }

			// More than one room sorted in: every room is marked not current, the sorted-in ones
			// are copied to the front of tempInList, and the shortest decides.
			if (nSortedInRoom > 1)
			{
				nSortedInRoom = 0;
				for (int n = 0; n < vroomList.Count; n++)
				{
					tmpHIVR = vroomList[n];
					tmpHIVR.bCurrent = false;
					vroomList[n] = tmpHIVR;
					if (vroomList[n].bSortIn == true)
					    tempInList[nSortedInRoom++] = vroomList[n];
				}

				// Mark all entering rooms as not current
				if (nSortedInRoom > 1)
				{
					// Only the entries just written are sorted, so a room left earlier cannot come first.
					tempInList.Sort(0, nSortedInRoom, Comparer<virtualroomData>.Create((a, b) => (a.fLength.CompareTo(b.fLength))));

					// Rooms A (length 10) and B (length 4) both sorted in: after the sort B is
					// first. Entering B makes B current and resets the source to it; entering A
					// changes nothing here, and the loop above has left no room current.
					if (tempInList[0].sID == sID) // only reset if we've found a virtual room with a smaller length.
					{
					    DoInVirtualRoomWork(tempInList[0].sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
					}

				}
				else
				{
					DoInVirtualRoomWork(tempInList[0].sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
				}
			}
			else
			{
                // One room or none sorted in: the room marked current loses the mark and sID
                // becomes current through DoInVirtualRoomWork.
                bCheckCurrent = true;
                int nIndex = vroomList.FindIndex(CheckCurrentDelegate);
                if (nIndex >= 0)
                {
                    tmpHIVR = vroomList[nIndex];
                    tmpHIVR.bCurrent = false;
                    vroomList[nIndex] = tmpHIVR;
                }
                DoInVirtualRoomWork(sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
			}

        }

        /// <summary>
        /// Find returns null when no room matches, and then nothing changes.
        /// </summary>
        internal void HandleOutVirtualRoom(string sID)
        {
            // The leaving room loses its current, in and sorted-in marks, and the shortest room
            // still sorted in takes over; when none remains, every room is cleared and the default
            // room returns.
            sCheckID = sID;
            virtualroomData theRoom = vroomList.Find(CheckIDDelegate);
            if (theRoom == null || theRoom.sID == null)
                return;

            // When virtualroomData is a class, as the null test above allows, these edits already
            // act on the list entry, and the write-back below stores the same reference.
            theRoom.bCurrent = false;
            theRoom.bIn = false;
            theRoom.bSortIn = false;
            sCheckID = sID;
            int nRoomIndex = vroomList.FindIndex(CheckIDDelegate);
            vroomList[nRoomIndex] = theRoom;

            // Collect the rooms we are still sorted into
            int nOutCount = 0;
            // tempOutList is filled from the start; slots past nOutCount keep entries from earlier
            // uses and are not sorted.
            for (int n = 0; n < vroomList.Count; n++)
            {
                if (vroomList[n].bSortIn == true)
                    tempOutList[nOutCount++] = vroomList[n];
            }

            if (nOutCount > 0)
            {
                // The smallest remaining room becomes the current one
                if (nOutCount > 1)
                    tempOutList.Sort(0, nOutCount, Comparer<virtualroomData>.Create((a, b) => (a.fLength.CompareTo(b.fLength))));

                // Leaving B while in A (10) and B (4): A is the one left, so it becomes current
                // and the source resets to A's display, center and flag.
                sCheckID = tempOutList[0].sID;
                int nIndex = vroomList.FindIndex(CheckIDDelegate);
                tmpHOVR = vroomList[nIndex];
                tmpHOVR.bCurrent = true;
                vroomList[nIndex] = tmpHOVR;
                SetVirtualRoomInUse(tmpHOVR.sID);
                ResetSoundSource(tmpHOVR.roomDisplay, tmpHOVR.vCenter, tmpHOVR.bResetFlag);
            }
            else
            {
                // Out of every room, go back to the default room
                for (int n = 0; n < vroomList.Count; n++)
                {
                    tmpHOVR = vroomList[n];
                    tmpHOVR.bCurrent = false;
                    tmpHOVR.bIn = false;
                    tmpHOVR.bSortIn = false;
                    vroomList[n] = tmpHOVR;
                }
                // Back to the default room, which resets to this object's shoebox at its own
                // position once the source is started.
                SetVirtualRoomInUse("Default_VirtualRoom");
                SetVirtualRoomDefaultSettings();
            }
        }

        /// <summary>
        /// Marks a room as a candidate for HandleInVirtualRoom: a known ID has its state reset, a
        /// new one takes an entry from the pool. bSortIn true is what puts it in the sort.
        /// </summary>
        internal void InitVirtualRoomEntry(string sVirtualRoomID, string sName, float fRoomLength)
        {
            sCheckID = sVirtualRoomID;
            // The pool is filled in SetupAndRunAudioSource, so this runs after setup.
            if (vroomList.Count > 0 && vroomList.Exists(CheckIDDelegate) == true)
            {
                // Known room, reset its state
                int nIndex = vroomList.FindIndex(CheckIDDelegate);
                tmpHIVR = vroomList[nIndex];
                tmpHIVR.sID = sVirtualRoomID;
                tmpHIVR.sName = sName;
                tmpHIVR.bSortIn = true;
                tmpHIVR.bIn = false;
                tmpHIVR.bCurrent = false;
                tmpHIVR.fLength = fRoomLength;
                tmpHIVR.roomDisplay = null;
                tmpHIVR.bResetFlag = false;
                tmpHIVR.fInOut_VirtualRoomTime = 0.0f;
                tmpHIVR.bSoundSourceInVirtualRoom = false;
                tmpHIVR.theTriggerState = eTRIGGERSTATE.eNONE;
                vroomList[nIndex] = tmpHIVR;
            }
            else
            {
                // New room, take an entry from the pool
                virtualroomData newRoom = vroomPool.Dequeue();
                // The pooled entry is filled in full, so nothing from an earlier use survives.
                newRoom.sID = sVirtualRoomID;
                newRoom.sName = sName;
                newRoom.bSortIn = true;
                newRoom.bIn = false;
                newRoom.bCurrent = false;
                newRoom.fLength = fRoomLength;
                newRoom.roomDisplay = null;
                newRoom.bResetFlag = false;
                newRoom.fInOut_VirtualRoomTime = 0.0f;
                newRoom.bSoundSourceInVirtualRoom = false;
                newRoom.theTriggerState = eTRIGGERSTATE.eNONE;
                vroomList.Add(newRoom);
            }

            // Refilled as soon as the pool is drained, so the next new room finds an entry.
            if (vroomPool.Count == 0)
                FillVroomPool();
        }

        /// <summary>
        /// Per-room countdown read by room code: InOutTime_Reset sets it and InOutTime_Update
        /// subtracts. Reset to 0.5 followed by three updates of 0.02 leaves 0.44. Unknown IDs give
        /// 0 here and are ignored by the other two.
        /// </summary>
        internal float InOutTime_GetTime(string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return 0.0f;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return 0.0f;
            return vroomList[nIndex].fInOut_VirtualRoomTime;
        }

        internal void InOutTime_Reset(float fTime, string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return;
            virtualroomData theRoom = vroomList[nIndex];
            theRoom.fInOut_VirtualRoomTime = fTime;
            vroomList[nIndex] = theRoom;
        }

        internal void InOutTime_Update(float fDeltaTime, string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return;
            virtualroomData theRoom = vroomList[nIndex];
            theRoom.fInOut_VirtualRoomTime -= fDeltaTime;
            vroomList[nIndex] = theRoom;
        }

        /// <summary>
        /// Needs a parent; with none, transform.parent is null and the call throws.
        /// </summary>
        internal bool IsParentEnabled()
        {
            return this.transform.parent.gameObject.activeSelf;
        }

        /// <summary>
        /// The ID has to be in vroomList already, through InitVirtualRoomEntry; the display, center
        /// and flag are stored on that entry and then applied.
        /// </summary>
        internal void ResetSoundSource(string sVirtualRoomID, GameObject _virtualRoomDisplay, Vector3 _theRoomCenter, bool bResetFlag)
        {
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            virtualroomData theRoom = vroomList[nIndex];
            theRoom.roomDisplay = _virtualRoomDisplay;
            theRoom.vCenter = _theRoomCenter;
            theRoom.bResetFlag = bResetFlag;
            vroomList[nIndex] = theRoom;
            ResetSoundSource(vroomList[nIndex].roomDisplay, vroomList[nIndex].vCenter, vroomList[nIndex].bResetFlag);
        }

        /// <summary>
        /// Points the shoebox at the room display, or at this object with the default size, moves
        /// the room center, and, when no occluder center or update work is running, recomputes the
        /// occluder center, resets an object source natively and resends occluders.
        /// </summary>
        internal void ResetSoundSource(GameObject _virtualRoomDisplay, Vector3 _theRoomCenter, bool bResetFlag)
        {
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " ResetSoundSource called");

            // Use the room's display as shoebox if we have one, otherwise our own default sized box
            if (_virtualRoomDisplay)
            {
                this._theVirtualShoebox = _virtualRoomDisplay;
                SetVirtualShoeboxSize(true);
            }
            else
            {
                this._theVirtualShoebox = transform.gameObject;
                SetVirtualShoeboxSize(false);
            }
            // The center is stored even when the rest is skipped, so the gizmo and later occluder
            // work use it.
            this.theRoomCenter = _theRoomCenter;

            if (this.rs3dSoundProcessor[0] == null)
                return;

            // Skipped as a whole while the occluder center or the occluder update is still
            // running.
            if (GetOccluderCenter_TaskComplete() == true && GetUpdateOccluders_TaskComplete() == true)
            {
                this.SetOccluderCenter();

                // Ambisonic and 3D combo sources keep their native state; only the occluders are
                // refreshed for them.
                if (this.rs3dSoundProcessor[0] == null || this.theSoundOptions[0].bPlayAmbisonics == true)
                {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " Ambisonics Skipping ResetSoundSource");
                }
                else if (this.theSoundOptions[0].bPlay3DSound == true && this.theSoundOptions[0].bCombineAmbisonics == true)
                {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " 3D Combo Skipping ResetSoundSource");
                }
                else
                {
                    this.rs3dSoundProcessor[0].ResetSoundSource(this.theSoundOptions[0].bDopplerDamper, this.bFastSpatialization, this.rs3dSoundProcessor[0].spAudio.isPlaying, this.theSoundOptions[0].lfDirectArrival, this.theSoundOptions[0].lfEarlyReflections, this.theSoundOptions[0].lfLateTail);
                }

                this.UpdateOccluders();
                // With bResetFlag true, FixedUpdate stops pulling theRoomCenter back to the source
                // position.
                this.SetSoundSourceSetByVirtualRoom(bResetFlag);
            }

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " ResetSoundSource completed");
        }

        /// <summary>
        /// Marks each tracked occluder as not active for this source's tag.
        /// </summary>
        internal void SetOccluderNotActive()
        {
            for (int n = 0; n < this.theOccludersList.Count; n++)
                this.theOccludersList[n].SetActive(this._sSoundSourceTag, 0);
        }

        /// <summary>
        /// Unknown IDs and an empty list are ignored.
        /// </summary>
        internal void SetSoundSourceInVirtualRoom(bool bFlag, string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return;
            virtualroomData theRoom = vroomList[nIndex];
            theRoom.bSoundSourceInVirtualRoom = bFlag;
            vroomList[nIndex] = theRoom;
        }

        internal void SetSoundSourceStartedByListener(bool bFlag)
        {
            if (this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            this.bStartedByListener = bFlag;
        }

        internal void SetSoundSourceSetByVirtualRoom(bool bFlag)
        {
            this.bSoundSourceSetByVirtualRoom = bFlag;
        }

        internal void SetTriggerState(eTRIGGERSTATE eSTATE, string sVirtualRoomID)
        {
            if (vroomList.Count == 0)
                return;
            sCheckID = sVirtualRoomID;
            int nIndex = vroomList.FindIndex(CheckIDDelegate);
            if (nIndex < 0)
                return;
            virtualroomData theRoom = vroomList[nIndex];
            theRoom.theTriggerState = eSTATE;
            vroomList[nIndex] = theRoom;
        }

        internal void SetVirtualRoomDetected()
        {
            this.bVirtualRoomDetected = true;
        }

        /// <summary>
        /// Does nothing before the source is started, as on the first call from
        /// SetupAndRunAudioSource; after that it resets to this object's shoebox at its own
        /// position and lets FixedUpdate track the position again.
        /// </summary>
        internal void SetVirtualRoomDefaultSettings()
        {
            if (GetSoundSourceStarted() == false)
                return;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " SetVirtualRoomDefaultSettings called");
            ResetSoundSource(null, this.transform.position, false);
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " SetVirtualRoomDefaultSettings completed.");
        }

        /// <summary>
        /// The room name is stored even when no processor exists yet; the processor gets it when
        /// one does.
        /// </summary>
        internal void SetVirtualRoomInUse(string sVirtualRoomID)
        {
            this.sVirtualRoomInUse = sVirtualRoomID;
            if (this.rs3dSoundProcessor[0] == null)
                return;
            this.rs3dSoundProcessor[0].SetVirtualRoomID(sVirtualRoomID);
        }

        /// <summary>
        /// Occluders whose tag is not yet tracked are added and created in the native engine; all
        /// tracked occluders are then sent again, but only when at least one was new.
        /// </summary>
        internal void SetOccludersListFromVirtualRoom(List<RealSpace3D_Occluder> vroomOccluders)
        {
            bool bAddedOccluder = false;
            for (int n = 0; n < vroomOccluders.Count; n++)
            {
                sCheckTag = vroomOccluders[n].GetTag();
                int nIndex = this.theOccludersList.FindIndex(CheckTagDelegate);
                if (nIndex < 0)
                {
                    bAddedOccluder = true;
                    this.theOccludersList.Add(vroomOccluders[n]);
                    this._theSwitcher.CreateOccluder(sCheckTag);
                }
            }

            // Only set everything up again if the room brought new occluders
            if (bAddedOccluder == true)
            {
                for (int n = 0; n < this.theOccludersList.Count; n++)
                    this.SetupOccluder(this.theOccludersList[n]);
            }
        }

        /// <summary>
        /// Casts from the position five steps back along the movement, up to 5 units, against the
        /// RS3D_Occluders layer; the occluder in slot 0 is turned off and given the room center.
        /// </summary>
        internal void TurnOffOccluderOnEntry(Vector3 theRoomCenter)
        {
            this.theDirection = this.transform.position - this.previousPos[0];
            if (Physics.RaycastNonAlloc(this.previousPos[0], this.theDirection, this._hitInfo, 5.0f, LayerMask.GetMask("RS3D_Occluders")) > 0)
            {
                this.bCrossingOccluder = true;
                TurnOffOccluder(this._hitInfo[0], theRoomCenter);
            }
        }

        /// <summary>
        /// Casts backwards from the current position, up to 5 units, against the RS3D_Occluders
        /// layer; the occluder in slot 0 is turned off with the center of the shortest room the
        /// source is still in, or its own position.
        /// </summary>
        internal void TurnOffOccluderOnExit(string sVirtualRoomID)
        {
            this.theDirection = this.transform.position - this.previousPos[0];
            Vector3 theEnteringCenter = GetRoomEntering(sVirtualRoomID);
            if (Physics.RaycastNonAlloc(this.transform.position, -this.theDirection, this._hitInfo, 5.0f, LayerMask.GetMask("RS3D_Occluders")) > 0)
                TurnOffOccluder(this._hitInfo[0], theEnteringCenter);
        }

        /// <summary>
        /// Rebuilds element 0 from unityAS, which returns every mode and FX setting to its default.
        /// </summary>
        internal void UpdateSoundOptions()
        {
            if (Application.isPlaying == true && this.isActiveAndEnabled == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " is not active or enabled.");
                return;
            }
            SetupSoundOptions(out this.theSoundOptions[0], this.unityAS);
        }

		/// <summary>
		/// Looks up the entry for sSearchID, writes the entered room's data into it, marks it in
		/// and current, and resets the source to it. sSearchID has to exist in vroomList.
		/// </summary>
		private void DoInVirtualRoomWork(string sSearchID, string sID, string sName, float fLength, Vector3 vCenter, GameObject roomDisplay, bool bResetFlag)
		{
			// Set and reset sound source for new room type shoebox LRFB
			sCheckID = sSearchID;
			var nIndex = vroomList.FindIndex(CheckIDDelegate);

            tmpHIVR = vroomList[nIndex];

            tmpHIVR.sID = sID;
			tmpHIVR.sName = sName;
			tmpHIVR.fLength = fLength;
			tmpHIVR.vCenter = vCenter;
			tmpHIVR.roomDisplay = roomDisplay;
			tmpHIVR.bResetFlag = bResetFlag;
			tmpHIVR.bIn = true;
			tmpHIVR.bCurrent = true;
            SetVirtualRoomInUse(tmpHIVR.sID);
            vroomList[nIndex] = tmpHIVR;
            // Entering a room ends the crossing, so UpdateOccluders may mark occluders active
            // again.
            bCrossingOccluder = false;
            this.ResetSoundSource (tmpHIVR.roomDisplay, tmpHIVR.vCenter, tmpHIVR.bResetFlag);
        }

		/// <summary>
		/// First call: each scratch list gets 10 padding entries and the pool 10 entries. Each
		/// later call appends a scratch list to itself and adds 10, so the lists grow from 10 to 30
		/// and then to 70 while rooms grow by 10, keeping more slots than rooms.
		/// </summary>
		private void FillVroomPool()
		{
            if (tempInList == null)   // First time in, so create the list for instances
                tempInList = new List<virtualroomData>(10);
            else                      // Just expand the already allocated list
                tempInList.AddRange(tempInList);

            if (tempOutList == null)   // First time in, so create the list for instances
                tempOutList = new List<virtualroomData>(10);
            else                      // Just expand the already allocated list
                tempOutList.AddRange(tempOutList);

            for (int n = 0; n < 10; n++)
			{
				virtualroomData element = new virtualroomData();
				element.vCenter = new Vector3(0.0f, 0.0f, 0.0f);
				vroomPool.Enqueue(element);
				virtualroomData elementIn = new virtualroomData();
				elementIn.fLength = 10000.0f;
				tempInList.Add(elementIn);
				virtualroomData elementOut = new virtualroomData();
				elementOut.fLength = 10000.0f;
				tempOutList.Add(elementOut);
			}
		}

	    /// <summary>
	    /// Only the current clip's name matches, giving 0; any other name gives -1.
	    /// </summary>
	    private int FindClipIndex(string sFilename)
	    {
            if (sFilename == this.rsAudioClip.name)
                return 0;

		    return -1;
	    }

		/// <summary>
		/// An object with that one name gets a fixed tag; any other call draws a new tag.
		/// </summary>
		private string GenerateTagName()
		{
            if (this.gameObject.name == "Butterfly Direction")
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Generated Butterfly kludge tag");
                return "butterfly3";
            }
			// Guid.ToString() gives the dashed 36-character form, so the first eight characters
			// are the first group of hex digits.
			return (System.Guid.NewGuid().ToString().Substring(0,8));
		}

		/// <summary>
		/// Read-only views of the task flags, used by the occluder handlers and ResetSoundSource.
		/// </summary>
		private bool GetCreateOccluders_TaskComplete()
		{
			return this.bCreateOccluders_TaskComplete;
		}

        private bool GetOccluderCenter_TaskComplete()
        {
            return this.bSetOccluderCenter_TaskComplete;
	    }


        /// <summary>
        /// Called from OnEnable. Keeps the tracked occluders that also appear in the pool, matched
        /// by tag, then adds pool occluders not already present.
        /// </summary>
        private void GetOccludersCreatedWhenWasDisabled()
        {
            this.theMiscDrone.GetOccluderPoolList(out this._pOccluderPoolList);

            // Is occluderList empty or null?
            if (this.theOccludersList.Count() > 0)
            {
                // We need to merge with what is in theOccluderList so we don't toss them and
                // we won't be able to turn them off either..
                var _matchedList = theOccludersList.Join(_pOccluderPoolList, firstItem => firstItem.GetTag(), secondItem => secondItem.GetTag(), (firstItem, SecondItem) => firstItem);
                // Join keeps own entries whose tag is in the pool; Union then adds the pool's
                // entries and drops repeats by Unity object equality. Own [A, B] with pool [B, C]
                // gives [B] and then [B, C]; an empty own list becomes the pool's distinct
                // entries.
                this.theOccludersList = _matchedList.ToList(); // will have correct occluders to check
            }

            // union theOccluderList with _pOccluderPoolList
            this.theOccludersList = this.theOccludersList.Union(_pOccluderPoolList).ToList();
        }

        /// <summary>
        /// False when slot 0 is null; otherwise the processor's running flag.
        /// </summary>
        private bool GetRealSpace3DRunning()
        {
                if (this.rs3dSoundProcessor[0] == null)
                    return false;
                return this.rs3dSoundProcessor[0].GetRealSpace3DRunning();
        }

        private bool GetSetupOccluders_TaskComplete()
        {
            return this.bSetupOccluders_TaskComplete;
        }

        // Rooms we are in, other than the one we leave, are sorted and the center of the smallest one is returned
        private Vector3 GetRoomEntering(string sVirtualRoomID)
        {
            // In A (10) and B (4) and leaving B: A is the one left, so A's center is returned;
            // leaving the only room gives this object's position.
            int nOutCount = 0;

            for (int n = 0; n < vroomList.Count; n++)  // Find the in rooms we are not leaving
            {
                if (vroomList[n].bIn == true && vroomList[n].sID != sVirtualRoomID)
                    tempOutList[nOutCount++] = vroomList[n];
            }

            if (nOutCount > 0)
			{
                if (nOutCount > 1)
                    tempOutList.Sort(0, nOutCount, Comparer<virtualroomData>.Create((a, b) => (a.fLength.CompareTo(b.fLength)))); // this Sorts right and smallest is index 0

                sCheckID = tempOutList[0].sID;
				var nIndex = vroomList.FindIndex(CheckIDDelegate);
				tmpHOVR = vroomList[nIndex];
				return tmpHOVR.vCenter;  // We're entering so set it from below above default
			}
			else
            {
                return this.transform.position;
            }
    	}

		private bool GetUpdateOccluders_TaskComplete()
		{
			return this.bUpdateOccluders_TaskComplete;
		}

        private bool HandleIsPlaying( int nIndex)
        {
            return this.rs3dSoundProcessor[0].spAudio.isPlaying;
        }

        /// <summary>
        /// Runs the FX reverb state for this step: RESET sets the plugin's bypass, PLAYORIGINALCLIP
        /// waits for the original clip to end, PLAYFXCLIP counts fFXReverbLength. A 2 s clip with a
        /// length of 1.5 switches after about 2 s, then after 1.5 s more stops and goes to RESET,
        /// or returns to PLAYORIGINALCLIP when looping.
        /// </summary>
        private void HandleFXReverb(int nIndex)
        {
            if( this.theSoundOptions[0].bFXReverb == true )
            {
                switch ( this.theSoundOptions[0].eFXReverbState )
                {
                    case FXReverbState.RESET:
                        this.HandleResetFXReverb(0);
                        break;
                    case FXReverbState.PLAYORIGINALCLIP:
                        this.HandleOriginalClipFXReverb(0);
                        break;
                    case FXReverbState.PLAYFXCLIP:
                        this.HandleNullClipFXReverb(0);
                        break;
                    default:
                        break;
                }
            }
        }

	    /// <summary>
	    /// Called from FixedUpdate while the jukebox plays. With bPlayRest it steps to the next
	    /// clip when the current one ends, wrapping to 0 when looping; without it, it stops after
	    /// the current clip.
	    /// </summary>
	    private void HandleJukeBox()
	    {
            if (this.bJukeBox_PlayRest == true)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Handling JukeBox: ", nCurJBClip, " current time: ", this.rs3d_GetTime(nCurJBClip), " clip length: ", this.rs3d_GetClipLength(nCurJBClip));
                // Catch up the time with the length here
                this.fCurJBLastTime_Temp = this.rs3d_GetTime(nCurJBClip) + Time.deltaTime;
                if (this.fCurJBLastTime_Temp > 0) // Hold any frame where this lockup might happen.
                    this.fCurJBLastTime = this.fCurJBLastTime_Temp;
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Last time = ", this.fCurJBLastTime);

                // The end test is clip time plus one step against rs3d_GetClipLength, the unpadded
                // clip's length.
                if (this.fCurJBLastTime >= this.rs3d_GetClipLength(this.nCurJBClip) )
                {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Current jukebox clip playing: ", this.nCurJBClip);

                    // Set this lower instantaneously to keep from calling this too often - get rid of stutter...
                    this.fCurJBLastTime = 0.1f;


                    // With three clips, the end of clip 2 gives 3, which is not below the count,
                    // so the jukebox restarts at 0 when looping or stops otherwise.
                    int nNextClip = this.nCurJBClip + 1;

                    if (nNextClip >= this.rs3d_GetClipsCount())
                    {
                        if (bLoggingOn && theLogHandler != null)
                            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "We've come to the end!");
                        if (this.bJukeBox_Loop == true)
                        {
                            if (bLoggingOn && theLogHandler != null)
                                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_WARNING, true, "Jukebox loop is on!");
                            this.nCurJBClip = 0;
                            this.rs3d_PlaySound(this.nCurJBClip);
                        }
                        else
                            this.bJukeBox_Playing = false; // done playing make if false so we don't come back in
                    }
                    else
                    {
                        this.nCurJBClip++; // only increment if we're not done with the list.
                        this.rs3d_PlaySound(this.nCurJBClip);
                    }
                }
            }
            else // Just play to end
            {
                // Same end test without moving on; the flag clears and FixedUpdate stops calling.
                this.fCurJBLastTime_Temp = this.rs3d_GetTime(nCurJBClip) + Time.deltaTime;
                if (this.fCurJBLastTime_Temp > 0)
                    this.fCurJBLastTime = this.fCurJBLastTime_Temp;
                if (this.fCurJBLastTime >= this.rs3d_GetClipLength(this.nCurJBClip))
                    this.bJukeBox_Playing = false; // done playing make if false so we don't come back in
            }
            }

        /// <summary>
        /// Adds one step per FixedUpdate, where Time.deltaTime is the fixed step: at 0.02 s, a
        /// length of 1.5 takes 75 steps.
        /// </summary>
        private void HandleNullClipFXReverb(int nIndex)
        {
            this.fElapsedLastTime_Temp = this.fElapsedLastTime_Temp + Time.deltaTime;
            if (this.fElapsedLastTime_Temp > 0) // Hold any frame where this lockup might happen.
                this.fElapsedTime = this.fElapsedLastTime_Temp;

            // Looping returns to the original clip; otherwise playback stops and RESET sets the
            // bypass on each following step.
            if (this.fElapsedLastTime_Temp >= this.theSoundOptions[0].fFXReverbLength)
            {
                if (this.theSoundOptions[0].bLoopSound == false)
                {
                    this.fElapsedTime = 0.1f;
                    this.fElapsedLastTime_Temp = 0.0f;
                    this.rs3d_StopSound(0);
                    this.SetFXReverbState(0, FXReverbState.RESET);
                }
                else
                {
                    this.fElapsedTime = 0.0f;
                    this.fElapsedLastTime_Temp = 0.0f;
                    this.SetFXReverbState(0, FXReverbState.PLAYORIGINALCLIP);
                }
            }
        }

        /// <summary>
        /// Compares playback time plus a step with the unpadded clip length and, once reached,
        /// switches to counting the silent part.
        /// </summary>
        private void HandleOriginalClipFXReverb(int nIndex)
        {
            this.fElapsedLastTime_Temp = this.rs3d_GetTime(0) + Time.deltaTime;
            if (this.fElapsedLastTime_Temp > 0) // Hold any frame where this lockup might happen.
                this.fElapsedTime = this.fElapsedLastTime_Temp;

            if (this.fElapsedLastTime_Temp >= this.rs3d_GetClipLength(0))
            {
                this.fElapsedTime = 0.1f;
                this.fElapsedLastTime_Temp = 0.0f;
                this.SetFXReverbState(0, FXReverbState.PLAYFXCLIP);
            }
        }

        private void HandleResetFXReverb(int nIndex)
        {
            // Sets the spatializer plugin's Bypass parameter, by its index in
            // RealSpaceProcessParams, to 1.
            this.rs3dSoundProcessor[0].spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 1);
        }


	    /// <summary>
	    /// Accepts indexes 0 up to but not including nNodeCount. Failures go to the Unity console
	    /// whether or not logging is on.
	    /// </summary>
	    private bool IsIndexGood(int nIndex, string sMessage)
	    {
            // With nNodeCount 1, only index 0 passes; with 0, every call is refused and logs this
            // error.
            if (nIndex < 0 || nIndex >= this.nNodeCount)
            {
                UnityEngine.Debug.LogError("Error: invalid index or string on RealSpace3D_AudioSource method: " + sMessage + " RS3D AudioSource: " + this.sSourceName );
                return false;
            }
            return true;
	    }

	    /// <summary>
	    /// Reads the stored flag for element 0 after the index check.
	    /// </summary>
	    private bool IsVirtualRoomChange_MuteSound(int nIndex=0)
	    {
			if( IsIndexGood(nIndex, "IsVirtualRoomChange_MuteSound"))
				{
				return this.theSoundOptions[0].bVirtualRoomChange_MuteSound;
				}
		    return false;
	    }

        //
        void ListenerIsAlive(RealSpace3D_AudioListener _listener)
        {
            // Event handler: a listener came alive during play, so an unstarted source attaches to
            // it.
            if (this.bSoundSourceStarted == false && Application.isPlaying == true)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams::ListenerIsAlive - Calling SetupAndRunAudioSource.");
                SetupAndRunAudioSource(_listener);
            }
        }

        /// <summary>
        /// Event handler: the listener was disabled, so a source that was playing pauses, keeping
        /// bWasPlaying true for ListenerIsEnabled.
        /// </summary>
        void ListenerIsDisabled()
        {
            if (this.bSoundSourceStarted == false)
                return;

            if (this.theSoundOptions[0].bWasPlaying == true)
                rs3d_PauseSound(0);
        }

        /// <summary>
        /// Event handler: an unstarted source attaches to the listener; a started one that was
        /// playing resumes.
        /// </summary>
        void ListenerIsEnabled(RealSpace3D_AudioListener _listener)
        {
            if (this.bSoundSourceStarted == false)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams::ListenerIsEnabled - Calling SetupAndRunAudioSource.");
                SetupAndRunAudioSource(_listener);
            }
            else
            {
                if (this.theSoundOptions[0].bWasPlaying == true)
                    rs3d_ResumeSound(0);
            }

        }

		/// <summary>
		/// Static event subscriptions, matched one for one by UnregisterForMessages; the occluder
		/// events are added when bSetupOccluders is set.
		/// </summary>
		private void RegisterForMessages()
		{

            if (bSetupOccluders == true)
            {
                RealSpace3D_Occluder.OnOccluderAlive += OccluderIsAlive;
                RealSpace3D_Occluder.OnOccluderDead += OccluderIsDead;
                RealSpace3D_Occluder.OnOccluderDisable += OccluderIsDisabled;
                RealSpace3D_Occluder.OnOccluderEnable += OccluderIsEnabled;
                RealSpace3D_Occluder.OnOccluderMoving += OccluderIsMoving;
                RealSpace3D_Occluder.OnOccluderTransStrength += OccluderStrengthChanged;
            }
            RealSpace3D_AudioListener.OnListenerAlive += ListenerIsAlive;
            RealSpace3D_AudioListener.OnListenerDisabled += ListenerIsDisabled;
            RealSpace3D_AudioListener.OnListenerEnabled += ListenerIsEnabled;
        }

		/// <summary>
		/// Returns the same array when the size is unchanged; otherwise a new array of the same
		/// element type with the first min(old, new) elements copied. 5 to 3 copies three; 3 to 5
		/// copies three and leaves two default values.
		/// </summary>
		private static System.Array ResizeArray (System.Array oldArray, int nNewSize, out int nOldSize)
		{
			nOldSize = oldArray.Length;
			if (nOldSize == nNewSize)
				return oldArray;
			Type elementType = oldArray.GetType ().GetElementType ();
			Array newArray = Array.CreateInstance (elementType, nNewSize);
			int nCopyLength = Math.Min (nOldSize, nNewSize);
			if (nCopyLength > 0)
				Array.Copy (oldArray, newArray, nCopyLength);
			return newArray;
		}

		/// <summary>
		/// Writers for the occluder task flags, used in pairs around the work they guard.
		/// </summary>
		private void SetCreateOccluders_TaskComplete(bool bFlag)
		{
			this.bCreateOccluders_TaskComplete = bFlag;
		}

		private void SetOccluderCenter_TaskComplete(bool bFlag)
		{
			this.bSetOccluderCenter_TaskComplete = bFlag;
		}

        /// <summary>
        /// Builds a clip twice as long as the source's, with its channels and rate. The original
        /// data goes at the start and zeros follow. The original clip is saved so DoDestroy can
        /// restore it.
        /// </summary>
        private void SetFXReverbAudioClip(int nIndex)
        {
            AudioClip AC = null;
            float[] data1 = null;

            // Uses the processor's current clip, so it has to run before another swap;
            // rs3d_StartSoundSource calls it before the native start.
            int frequency = this.rs3dSoundProcessor[0].spAudio.clip.frequency;
            float[] data = new float[this.rs3dSoundProcessor[0].spAudio.clip.samples * this.rs3dSoundProcessor[0].spAudio.clip.channels];
            this.rs3dSoundProcessor[0].spAudio.clip.GetData(data, 0);
            data1 = new float[this.rs3dSoundProcessor[0].spAudio.clip.samples * this.rs3dSoundProcessor[0].spAudio.clip.channels];

            // null clip
            for (int n = 0; n < data1.Length; n++)
                data1[n] = 0.0f;
            // A stereo clip of 44100 samples: data holds 88200 interleaved floats, the new clip
            // has 88200 samples per channel, the original goes at sample 0 and the zeros at sample
            // 44100, since SetData offsets count samples per channel.
            AC = AudioClip.Create("fxaudioclip", this.rs3dSoundProcessor[0].spAudio.clip.samples * 2, this.rs3dSoundProcessor[0].spAudio.clip.channels, frequency, false);
            AC.SetData(data, 0);                                // original clip at the start
            AC.SetData(data1, this.rs3dSoundProcessor[0].spAudio.clip.samples); // silence after it

            this._tempAudioClip = this.rs3dSoundProcessor[0].spAudio.clip;
            this.rs3dSoundProcessor[0].spAudio.clip = AC;
        }

        private void SetFXReverbState(int nIndex, FXReverbState eState)
        {
            this.theSoundOptions[0].eFXReverbState = eState;
        }

        private void SetSetupOccluders_TaskComplete(bool bFlag)
        {
            this.bSetupOccluders_TaskComplete = bFlag;
        }

        /// <summary>
        /// Attaches this source to a listener and starts it natively. Update calls it while no
        /// listener is stored, and the listener events while the source is not started. In play
        /// mode it stores the listener, counts the source, checks the license, prepares physics,
        /// room tracking and the plane buffer; then it starts the native source and records clip
        /// names.
        /// </summary>
        private void SetupAndRunAudioSource(RealSpace3D_AudioListener _listener)
        {
            if (Application.isPlaying == true) // only change playtime scripts
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource: SetupAndRunAudioSource ", this.sSourceName, " called...", " : ", Time.realtimeSinceStartup);

                // Assign listener to RS3D_Source for later use.
                this.theAudioListener = _listener;

                // Counted before the licence check. A source that fails the check has still added
                // one. A later call, with theMiscDrone already set, is not counted again.
                if (this.theMiscDrone == null)
                    this.theLogHandler.IncRS3DAudioSourceCounter();                                // Used to determine if this is the last RS3D source left to destroy when all sources are destroyed...
                // theMiscDrone is set from here on; OnDestroy counts this source down only when it
                // is set.
                this.theMiscDrone = RealSpace3DMiscDrone.RealSpace3D_MiscDrone.Instance;
                // A source being set up clears an earlier shutdown mark, so the last OnDestroy
                // cleans up rather than shuts down unless a new quit marks it again.
                this.theLogHandler.SetShuttingDown(false);

                this.theRoomCenter = transform.position; // Initial center of virtualshoebox until one is defined or entered...
                // Arms the play-on-start step of the next FixedUpdate.
                this.bDoOnce = true;

                // Check License, turn off sound if expired
                if (this.theAudioListener.GetLicenseActivated() == false)
                {

                    string sErrorMsg = "Error: RealSpace3D has signaled an error due to license key activation. Please stop the editor or build and activate your RS3D license so that you can experience 3D audio.";
                    Debug.LogError(sErrorMsg);
                    // The source stays unstarted, so FixedUpdate returns early and OnEnable and
                    // OnDisable do nothing; a listener event may call this method again.
                    this.bAudioListenerPresent = false;
                    return;
                }
                //
                //-----------------------
                // Check for Ambisonics to ensure we're not using virtualrooms with Boxcollider setup
                //
                bool bRegularSourcePresent = false;
                // Room tracking needs a Rigidbody and a trigger collider, and those are added only
                // for plain object sources, not ambisonic or combo ones.
                if (this.theSoundOptions[0].bPlayAmbisonics == false && this.theSoundOptions[0].bCombineAmbisonics == false) // We don't need these unless using room tracking
                {
                    bRegularSourcePresent = true;
                }
                //
                //---------------
                if (bRegularSourcePresent == true)
                { 
					// Check for rigid body
					this.theRigidBody = gameObject.GetComponent<Rigidbody>();
					if (this.theRigidBody == null)
					{
						if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_INTERNAL, true, "AudioSource: ", this.sSourceName, " has no rigidbody. Adding one.");
                    // Kinematic and without gravity, so physics does not move the source while
                    // triggers still fire.
                    this.bOurRigidBody = true;
						 this.theRigidBody = gameObject.AddComponent<Rigidbody>();
						 this.theRigidBody.useGravity = false;
						 this.theRigidBody.isKinematic = true;
						 this.theRigidBody.hideFlags = HideFlags.None;
					}

					Collider boxCollider = gameObject.GetComponent<Collider>();
					if (boxCollider == null)
					{
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_INTERNAL, true, "AudioSource: ", this.sSourceName, " has no collider. Adding one.");
                    this.bOurBoxCollider = true;
						// A trigger box of theColliderSize, 0.1 on each side, hidden in the
						// inspector.
						this.theBoxCollider = gameObject.AddComponent<BoxCollider>(); // This should only need, isTrigger set and size set
						this.theBoxCollider.isTrigger = true; // We need these settings to index off for entering, in or out of rooms.
						this.theBoxCollider.size = theColliderSize;
						this.theBoxCollider.hideFlags = HideFlags.HideInInspector;
					}    // end of adding box collider information
					else // We've got a collider, but we may not have the proper settings, so force the isTrigger here.
						boxCollider.isTrigger = true; // We need these settings to index off for entering, in or out of rooms.
				}
				//------------------------------------------------------------------------------
             
		    	this._theVirtualShoebox = transform.gameObject; // This set up the "default" virtual shoebox for the 3D audio panner
                // Default shoebox: this object with the 3.5 x 4.75 x 2.5 room size.
                SetVirtualShoeboxSize(false);  // Set up initial shoebox size to default room size
                //----------------------------------------------------------------------------
                // Set all the room defaults for the RS3D VR engine now...  
                this.SetVirtualRoomDefaultSettings();
                //
                //-------------------
                this.vroomList = new List<virtualroomData>();
                // The room lists and pool are created after SetVirtualRoomDefaultSettings above,
                // which on first setup returns at once because the source is not yet started.
                this.vroomPool = new Queue<virtualroomData>();
                this.FillVroomPool(); // Fill the Pool up...

                // For virtualroom search
                this.tmpHIVR = new virtualroomData();
                this.tmpHOVR = new virtualroomData();       

                // The following memory allocation only occurs once per instance, so don't keep it in a frequently called method

                this.planeData = new float[ 12 ];
                // 4 bytes per float times 12 floats, 48 bytes. The buffer is allocated when the
                // pointer is still zero, so a second setup keeps the first buffer.
                int dataLength = Marshal.SizeOf( this.planeData[ 0 ] ) * this.planeData.Length;
                if (this._pDataBuffer == IntPtr.Zero)
                    this._pDataBuffer = Marshal.AllocHGlobal( dataLength );
            }

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams Starting SoundSource: ", this.sSourceName);

            if (this._xmlDrone != null)
            {
                // A value of 1 for this player pref stops setup here, before the native start.
                if (this._xmlDrone.GetPlayerPrefInt("RS3D_Abort") == 1) // There is an occurence where we don't get called from the Drone, make sure we get cleaned up
                    return;
            }

			if (bLoggingOn && theLogHandler != null) 
				theLogHandler.rs3d_Log (RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams::SetupAndRunAudioSource Sound Processors associated with: ", this.sSourceName, " are: ");
            this.GetSoundProcessorNames();
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams Start completed on: ", this.sSourceName, " : ", Time.realtimeSinceStartup);

			// rs3d_StartSoundSource calls everything now and if it's null plays null sound...
            this.rs3d_StartSoundSource();

            // Recorded for the "Null" name comparison in Update and rs3d_StartSoundSource.
            this.sRSAudioClipName = this.rsAudioClip.name;
            this.sUnityClipName = this.unityAS.clip.name;

			// From now on OnEnable and OnDisable act on this source.
			this.bAudioListenerPresent = true;
            if (bLoggingOn && theLogHandler != null)
            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: Awake on AudioSource completed: ", this.sSourceName, Time.realtimeSinceStartup);

        }

        private void SetUpdateOccluders_TaskComplete(bool bFlag)
        {
            this.bUpdateOccluders_TaskComplete = bFlag;
        }

        /// <summary>
        /// Each of these wrappers forwards to the processor once the source is started and does
        /// nothing before.
        /// </summary>
        private void SetRealSpaceAmbisonicsRunning(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning(bFlag);
        }

        private void SetRealSpaceAmbisonicsComboRunning(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboRunning(bFlag);
        }

        private void SetRealSpaceAmbisonicsComboType(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboType(bFlag);
        }

        /// <summary>
        /// This one always goes to processor 0, whatever the index.
        /// </summary>
        private void SetRealSpace3DRunning(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[0].SetRealSpace3DRunning(bFlag);
        }

        /// <summary>
        /// Hands the processor its own ID and pointer back; ValidateStartSoundSource calls it after
        /// the ID is set.
        /// </summary>
        private unsafe void SetSoundSourcePtr(int nIndex)
        {
            this.rs3dSoundProcessor[nIndex].SetSoundSourcePtr(this.rs3dSoundProcessor[nIndex].GetSoundSourceID(), this.rs3dSoundProcessor[nIndex].GetSoundSourcePtr());
        }

        private void SetRealSpace3DComboRunning(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[nIndex].SetRealSpace3DComboRunning(bFlag);
        }

        private void SetRealSpace3DComboType(bool bFlag, int nIndex)
        {
            if (this.bSoundSourceStarted == true)
                this.rs3dSoundProcessor[nIndex].SetRealSpace3DComboType(bFlag);
        }

        /// <summary>
        /// Copies volume, pitch, doppler, loop, mute and play-on-awake from the Unity source and
        /// sets every other field to its default, with object spatialization on.
        /// </summary>
        private void SetupSoundOptions(out RealSpace3D_AudioSource_SpatialParameters.SoundOptions ssOpt, AudioSource uAS)
        {
            ssOpt.fVolume = uAS.volume;
            ssOpt.fOriginalVolume = uAS.volume;
            ssOpt.fPitch = uAS.pitch;
            ssOpt.fDopplerLevel = uAS.dopplerLevel;
            ssOpt.bLoopSound = uAS.loop;
            ssOpt.bMuteSound = uAS.mute;
            ssOpt.bPlayOnStart = uAS.playOnAwake;
            ssOpt.bPlay3DSound = true;						// default all to be spatialized sounds, this is exclusive to ambisonics...
            ssOpt.bPlayAmbisonics = false;
            ssOpt.bCombineAmbisonics = false;
            ssOpt.bCombineAmbisonicsType_Input = false;
            ssOpt.bUseMicrophone = false;
            ssOpt.bShowSoundOptions = true;
            ssOpt.bWasPlaying = false;
            ssOpt.bOptimizePauseOn = false;
            ssOpt.bOptimizeResumeOn = false;
            ssOpt.bFXReverb = false;
            ssOpt.fFXReverbLength = 0.0f;
			ssOpt.eFXReverbState = FXReverbState.PLAYORIGINALCLIP;
			ssOpt.bDopplerDamper = false;
            ssOpt.bUseHRTFInterpolation = false;
            ssOpt.theAudioMixerGroup = null;

            // Audio HE stuff
            ssOpt.bVirtualRoomChange_MuteSound = false;
            ssOpt.lfDirectArrival = 0.0;
            ssOpt.lfEarlyReflections = 0.0;
            ssOpt.lfLateTail = 0.0;
        }


        private void SetSoundSourcesDestroyed(bool bFlag)
        {
            this.bSourcesDestroyed = bFlag;
        }

        private void SetSoundSourceTag(string sTag)
        {
            this._sSoundSourceTag = sTag;
        }

        /// <summary>
        /// Draws only after a shoebox object has been chosen; the previous gizmo matrix is restored
        /// afterward.
        /// </summary>
        void ShowSphere()
        {
            if (_theVirtualShoebox != null)
            {

                Matrix4x4 colorMatrix = Gizmos.matrix;
                Gizmos.color = Color.cyan; // This is the room visualizer color
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.DrawWireSphere(Vector3.zero, 1.0f);
                Gizmos.matrix = colorMatrix;
            }

        }
        void ShowVirtualShoebox()
	    {
		    // Visual Shoebox display for debugging
		    if (_theVirtualShoebox != null)
		    {

				Matrix4x4 colorMatrix = Gizmos.matrix;
				Gizmos.color = Color.green; // This is the room visualizer color
				// The cube takes the shoebox transform: with a room display the size is one, so
				// the display's own scale shapes the box; without one, the default room size is
				// scaled by this object's transform.
				Gizmos.matrix = _theVirtualShoebox.transform.localToWorldMatrix;
				Gizmos.DrawWireCube(Vector3.zero, virtualShoeboxSize);

	    		Gizmos.DrawIcon(theRoomCenter, "RealSpace3D_AudioSource icon.png", true);
				Gizmos.matrix = colorMatrix;
            }
	    }

		/// <summary>
		/// In a room: Vector3.one, in the room display's local units. Outside: one scaled by
		/// theDefaultRoomSize, which is 3.5 x 4.75 x 2.5.
		/// </summary>
		private void SetVirtualShoeboxSize(bool bInVirtualRoom)
		{
            if (bInVirtualRoom)
                this.virtualShoeboxSize = Vector3.one;                                                      // Each unit corresponds to the extent or radius of the collider
            else
                this.virtualShoeboxSize = Vector3.Scale(Vector3.one, this.theDefaultRoomSize);
         }

		/// <summary>
		/// The hit object's occluder tag is looked up in this source's list; a tracked occluder
		/// gets the room center, is marked not active for this source, and is sent again.
		/// </summary>
		private void TurnOffOccluder(RaycastHit hitInfo, Vector3 theRoomCenter)
		{
            // Disable occluder here - also call back to vroomSource to state not in occluded area
            sCheckTag = hitInfo.transform.gameObject.GetComponent<RealSpace3D_Occluder>().GetTag();

            var nIndex = this.theOccludersList.FindIndex(CheckTagDelegate);

            if (nIndex >= 0)                           // Should find an occluder but not if it is the same sound source, it could have just exited this and went through another...
            {
                // Set first because SetupOccluder sends theOccluderCenter.
                this.theOccluderCenter = theRoomCenter;
                this.theOccludersList[nIndex].SetActive(this._sSoundSourceTag, 0);
                this.SetupOccluder(this.theOccludersList[nIndex]);
            }
		}

	    /// <summary>
	    /// Doppler and stereo pan are zeroed on both branches. On gives plain non-spatial Unity
	    /// audio; off gives spread 180 and sends the source through the spatializer plugin. Spatial
	    /// blend is 0 either way.
	    /// </summary>
	    private void UnitySoundOn(bool bOn, int nIndex)
	    {
            if (this.rs3dSoundProcessor[0] == null)
                return;

            this.rs3dSoundProcessor[0].spAudio.dopplerLevel = 0.0f;
            this.rs3dSoundProcessor[0].spAudio.panStereo = 0.0f;
            if (bOn == true)
            {
            	this.rs3dSoundProcessor[0].spAudio.spread = 0.0f;
            	this.rs3dSoundProcessor[0].spAudio.spatialBlend = 0.0f;  // For force Unity Sound ON set this to 0
                this.rs3dSoundProcessor[0].spAudio.spatialize = false;
            }
            else
            {
                this.rs3dSoundProcessor[0].spAudio.spread = 180.0f;        // Max out the spatial extent
                this.rs3dSoundProcessor[0].spAudio.spatialBlend = 0.0f;  // This is for far field sources only completely off for near-field sources
                this.rs3dSoundProcessor[0].spAudio.spatialize = true;
            }
	    }


        /// <summary>
        /// Removes what RegisterForMessages added, using the same bSetupOccluders test.
        /// </summary>
        private void UnregisterForMessages()
        {
            if (this.bSetupOccluders == true)
            {
                RealSpace3D_Occluder.OnOccluderAlive -= OccluderIsAlive;
                RealSpace3D_Occluder.OnOccluderDead -= OccluderIsDead;
                RealSpace3D_Occluder.OnOccluderDisable -= OccluderIsDisabled;
                RealSpace3D_Occluder.OnOccluderEnable -= OccluderIsEnabled;
                RealSpace3D_Occluder.OnOccluderMoving -= OccluderIsMoving;
                RealSpace3D_Occluder.OnOccluderTransStrength -= OccluderStrengthChanged;
            }
            RealSpace3D_AudioListener.OnListenerAlive -= ListenerIsAlive;
            RealSpace3D_AudioListener.OnListenerDisabled -= ListenerIsDisabled;
            RealSpace3D_AudioListener.OnListenerEnabled -= ListenerIsEnabled;
        }

        /// <summary>
        /// Stores the flag on element 0 after the index check; returns quietly while inactive.
        /// </summary>
        void VirtualRoomChange_MuteSound(bool _bFlag, int nIndex=0)
	    {
            if (this.isActiveAndEnabled == false)
                return;

			if( IsIndexGood(nIndex, "VirtualRoomChange_MuteSound"))
				{
                this.theSoundOptions[0].bVirtualRoomChange_MuteSound = _bFlag;
				}

	    }

        //
        //-----------------------------------------------------
        private void AssignOccluder(string sOccluderTag, ref Vector3 v3TopLeft, ref Vector3 v3TopRight, ref Vector3 v3BottomRight, ref Vector3 v3BottomLeft, ref Vector3 theOccluderCenter)
        {
            // Returns once teardown has run. Packs the four corners in the order top left, top
            // right, bottom right, bottom left, copies them to the unmanaged buffer, and passes
            // them with the center to the native occluder of this source's tag.
            if (this.GetSoundSourcesDestroyed() == true)
                return;

            // Pack the four corners of the occluder plane for the native engine
            this.planeData[0] = v3TopLeft.x;
            this.planeData[1] = v3TopLeft.y;
            this.planeData[2] = v3TopLeft.z;
            this.planeData[3] = v3TopRight.x;
            this.planeData[4] = v3TopRight.y;
            this.planeData[5] = v3TopRight.z;
            this.planeData[6] = v3BottomRight.x;
            this.planeData[7] = v3BottomRight.y;
            this.planeData[8] = v3BottomRight.z;
            this.planeData[9] = v3BottomLeft.x;
            this.planeData[10] = v3BottomLeft.y;
            this.planeData[11] = v3BottomLeft.z;
            // Copies all 12 floats into the 48-byte buffer allocated in SetupAndRunAudioSource.
            Marshal.Copy(this.planeData, 0, this._pDataBuffer, this.planeData.Length);

            if (bLoggingOn)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " AssignOccluder calling rs3d_vsEngine to SetOccluder.");
            // Sent only for 3D sources; the 4 is the corner count.
            if (this.theSoundOptions[0].bPlay3DSound == true)
                this._theSwitcher.SetOccluder(this.rs3dSoundProcessor[0].GetSoundSourceTag(), sOccluderTag, this._pDataBuffer, 4, theOccluderCenter.x, theOccluderCenter.y, theOccluderCenter.z);
            if (bLoggingOn)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " AssignOccluder calling rs3d_vsEngine to SetOccluder completed.");
        }

        /// <summary>
        /// Sends an occluder's strength for 3D sources; other sources only log that they skip it.
        /// </summary>
        private void AssignOccluderStrength(string sOccluderTag, double lfStrength)
        {
            if (this.GetSoundSourcesDestroyed() == true)
                return;

            if (this.theSoundOptions[0].bPlay3DSound == true)
                this._theSwitcher.SetOccluderStrength(this.rs3dSoundProcessor[0].GetSoundSourceTag(), sOccluderTag, lfStrength);
            else if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " Audio Clip is Ambisonic and skipping.");
        }

        /// <summary>
        /// Removes this source's occluders from its list; teardown calls it before DoDestroy.
        /// </summary>
        private void DisposeAllOccluders()
        {
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "AudioSource: ", sSourceName, " Disposing occluders.");

            if (this.theOccludersList == null || this.theOccludersList.Count == 0)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " No occluders.");
                return;
            }

            // Enumerable.Reverse buffers the whole list before yielding, so removing from
            // theOccludersList inside the loop does not break the enumeration; Clear then drops
            // whatever remains, including null or inactive entries.
            foreach (RealSpace3D_Occluder theOccluder in this.theOccludersList.AsEnumerable().Reverse())
            {
                if (theOccluder != null && theOccluder.isActiveAndEnabled == true)
                    this.theOccludersList.Remove(theOccluder);
            }
            this.theOccludersList.Clear();

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " Disposing occluders completed.");
        }

        /// <summary>
        /// The center of the current room, or the source position when no room is current; the task
        /// flag is cleared while this runs. Needs vroomList, created in SetupAndRunAudioSource.
        /// </summary>
        private void SetOccluderCenter()
        {
            if (this.GetSoundSourcesDestroyed() == true)
                return;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " SetOccluderCenter called.");
            this.SetOccluderCenter_TaskComplete(false);

            // If we're not in a VR change the occlusion to it's own source
            bCheckCurrent = true;
            var nIndex = vroomList.FindIndex(CheckCurrentDelegate);
            if (nIndex >= 0)
            {
                theOccluderCenter = this.vroomList[nIndex].vCenter; // this center gets used to set theOccluderCenter used below by SetupOccluder after this routine.
            }
            else
            {       // Use the sound source position and not a VR center
                this.theOccluderCenter = transform.position;
            }
            this.SetOccluderCenter_TaskComplete(true);
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " SetOccluderCenter completed.");

        }

        /// <summary>
        /// Creates a one-element array and fills it from unityAS; Awake calls it when no options
        /// were loaded.
        /// </summary>
        void SetupSoundOptions()
        {
            try
            {
                this.theSoundOptions = new RealSpace3D_AudioSource_SpatialParameters.SoundOptions[1];
            }
            catch (Exception err)
            {
                UnityEngine.Debug.LogError("RealSpace3D Errored creating SoundOptions: " + err);
            }
            SetupSoundOptions(out this.theSoundOptions[0], this.unityAS);

        }

        //
        //-------------------------------------------------------------------
        private void HandleOccluderMoved(RealSpace3D_Occluder theOccluder)
		{
            // Skipped after teardown or while this component is inactive.
            if (
                (this.GetSoundSourcesDestroyed() == true) || this.isActiveAndEnabled == false )
                return;

            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " HandleOccluderMoved called.");
            this.SetOccluderCenter_TaskComplete(false);

            // An occluder that moves near this source joins the tracked list.
            if (!theOccludersList.Contains(theOccluder))
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " HandleOccluderMoved adding: ", theOccluder.name, " to theOccludersList.");
                theOccludersList.Add(theOccluder); // this adds to the occlusion propagated list.
            }

            // Update the strength set by the user
            if (this.IsOccluderInSourceRange(theOccluder.transform.position, transform.position) == true)
            {
                // Within range and active: strength and geometry are both sent.
                if (theOccluder.isActiveAndEnabled == true)
                {
                    if (bLoggingOn && theLogHandler != null)
                        theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " Assigning occluder strength and setup: ", theOccluder, " (", theOccluder.GetTag(), ")");
                    this.AssignOccluderStrength(theOccluder.GetTag(), theOccluder.GetStrength());
                    this.SetupOccluder(theOccluder);
                }
            }
            this.SetOccluderCenter_TaskComplete(true);
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ",sSourceName, " HandleOccluderMoved completed.");
        }

        /// <summary>
        /// Outside any room and not torn down, a change of position moves the occluder center to
        /// the source and resends occluders, unless an occluder update is already running.
        /// </summary>
        private void HandleSoundSourceMoved()
        {
            // Update occluders and playback again with new spatialization if this SoundSource has moved
            if (this.GetSoundSourcesDestroyed() == true || this.sVirtualRoomInUse != "Default_VirtualRoom" || this.isActiveAndEnabled == false)
                return;

            v3CurrPos = this.transform.position;
            // Exact Vector3 comparison: any change at all counts as a move.
            if (v3CurrPos != v3LastPos)
            {
                if (this.GetUpdateOccluders_TaskComplete() == true)
                {
                    this.theOccluderCenter = transform.position;
                    this.UpdateOccluders();
                }
            }
            v3LastPos = v3CurrPos;
            return;
        }

        /// <summary>
        /// Inclusive range test: with an outer range of 15 and a last room length of 4, an occluder
        /// 19 units away counts.
        /// </summary>
        private bool IsOccluderInSourceRange(Vector3 theOccluder, Vector3 theSourcePosition)
		{
			// We are adding part of the room size here for distance checks
			if (Vector3.Distance (theOccluder, theSourcePosition) <= fSoundRange_MaxDist + this.fVirtualRoomLength)
				return true;
			return false;
		}

        /// <summary>
        /// Sends one occluder's corners with theOccluderCenter; does nothing outside play mode, for
        /// a disabled occluder, or before the source is started.
        /// </summary>
        private void SetupOccluder(RealSpace3D_Occluder theOccluder)
		{
            if (Application.isPlaying == false)
                return;

            if (theOccluder.isActiveAndEnabled == false)
            {
                return;
            }
            if (this.bSoundSourceStarted == false)
            {
                    return;
            }
	        
			if (bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " setting occluder: ", theOccluder.name, " (", theOccluder.GetTag(), ")");
			SetSetupOccluders_TaskComplete(false);
			Vector3 v3TopLeft, v3TopRight, v3BottomRight, v3BottomLeft;
			theOccluder.GetVertices(out v3TopLeft, out v3TopRight, out v3BottomRight, out v3BottomLeft);
					this.AssignOccluder(theOccluder.GetTag(), ref v3TopLeft, ref v3TopRight, ref v3BottomRight, ref v3BottomLeft, ref theOccluderCenter);
			SetSetupOccluders_TaskComplete(true);
			if (bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " completed setting occluder: ", theOccluder.name, " (", theOccluder.GetTag(), ")");
	    }

		/// <summary>
		/// Walks the tracked occluders: those disabled or already marked active (GetActive 1) are
		/// sent again and skipped; the rest within range get their strength, and unless the source
		/// is crossing an occluder, are marked active for this source and sent.
		/// </summary>
		private void UpdateOccluders()
		{
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " UpdateOccluders called.");

            SetUpdateOccluders_TaskComplete(false);

            // Find all occluders near this source and occlude, that are active
            for (int n = 0; n < theOccludersList.Count; n++)
            {
                if (theOccludersList[n] == null)
                    continue;

                // First update of an occluder in range: GetActive is not 1, so it passes to the
                // range test, is marked active and sent. Later updates see 1 and take this branch,
                // resending geometry without strength.
                if (theOccludersList[n].isActiveAndEnabled == false || theOccludersList[n].GetActive() == 1)
                {
                    // Search active occluders as well, sometimes this gets into a disjoint state
                    // where source is active but occluder is not, turn off by default if not active and not disabled.
                    this.SetupOccluder(theOccludersList[n]);
                    if (this.isActiveAndEnabled == true)
                        continue;
                }
                // Reached by occluders not yet marked active, or by every occluder when this
                // component is inactive.
                if (IsOccluderInSourceRange(theOccludersList[n].transform.position, this.transform.position) == true)
                {
                    AssignOccluderStrength(theOccludersList[n].GetTag(), theOccludersList[n].GetStrength());
                    // While crossing into a room, in-range occluders only get their strength.
                    if (this.bCrossingOccluder == false)
                    {
                        if (theOccludersList[n].isActiveAndEnabled == true)
                        {
                            theOccludersList[n].SetActive(this._sSoundSourceTag, 1);
                            this.SetupOccluder(theOccludersList[n]);
                        }
                    }
                } // Is it in range
            } // End of for loop through Occlusion Group's map list

            SetUpdateOccluders_TaskComplete(true);
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " UpdateOccluders completed.");
        }

		/// <summary>
		/// Turns a native start result into the source's state. The license limit and any other
		/// failure log an error, turn the native running flag off and return the code; success sets
		/// the source ID and pointer, the loop, and the mode flags, then marks the source started.
		/// </summary>
		private int ValidateStartSoundSource(RealSpace3D_StatusCodes.vsSTATUS kResult, int nIndex, AUDIO_PLAYBACK ePlaybackType)
		{
        if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " ValidateStartSoundSource called.");
            // This check comes before the general failure test so the license limit gets its own
            // message.
            if (kResult == RealSpace3D_StatusCodes.vsSTATUS.kERROR_INDIE_LICENSE_LIMIT)
			{
				var sErrorMsg = "Error: Your RealSpace3D license allows only 4 sound sources. Please remove one or more sound source(s) in order for RealSpace3D to run properly.";
				Debug.LogError(sErrorMsg);
				this.SetRealSpace3DRunning (false, nIndex);
				return (int) kResult;
			}

			if( kResult != RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS )
			{
				var sErrorMsg = "Error: RealSpace3D failed to set Sound Source for: " + this.sSourceName + " for playback type: " + ePlaybackType + " Error code: " + kResult + " - " + theErrorMsg.GetErrorMsg( kResult );
				Debug.LogError(sErrorMsg); 
				this.SetRealSpace3DRunning (false, nIndex);
				return (int) kResult;
			}
			else
			{
				// Set the Sound Source ID Here...
                                if (this.theSoundOptions[nIndex].bPlayAmbisonics == true)
				    this.rs3dSoundProcessor[nIndex].SetSoundSourceID_Ambisonic();
                else
                    this.rs3dSoundProcessor[nIndex].SetSoundSourceID_Spatializer();

            if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " Spatializer Plugin ID: ", rs3dSoundProcessor[nIndex].GetSoundSourceID());

                // Set the Sound Source Ptr Here...
                this.SetSoundSourcePtr(nIndex);

                if (kResult == RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS)
                {
                    if (this.theSoundOptions[nIndex].bLoopSound == true)
                        this.rs3d_LoopSound(true, nIndex);

                    //-------------------------------
                    // Handle Spatialized Ambisonics and Ambisonic Spatialized booleans states from defaults:
                    //     Default:    object spatialization ( bPlay3DSound == true )
                    //     Ambisonics playback option ( bPlayAmbisonics  == true bCombineAmbisonics == false && bPlay3DSound == false )
                    //     Combo playback option ( bCombineAmbisonics == true && bPlay3DSound == true  && bPlayAmbisonics == true )
                    //     Combo Type playback option ( bCombineAmbisonicsType_Input == false (Input) || == true (Output) )

                    // Spatializer (3D object localization)
                    if (this.theSoundOptions[nIndex].bPlay3DSound == true && this.theSoundOptions[nIndex].bCombineAmbisonics == false)
                    {
                        // bSoundSourceStarted is still false here on a first start or after
                        // DoDestroy, so this applies the Unity-side 3D settings and skips the
                        // processor call.
                        this.rs3d_SetPlay3DSound(this.theSoundOptions[nIndex].bPlay3DSound, nIndex);
                    }
                    else if (this.theSoundOptions[nIndex].bPlay3DSound == true && this.theSoundOptions[nIndex].bCombineAmbisonics == true)
                    {
                        // Combo type first, then the combo running flag.
                        this.rs3dSoundProcessor[nIndex].SetRealSpace3DComboType(this.theSoundOptions[nIndex].bCombineAmbisonicsType_Input);
                        this.rs3dSoundProcessor[nIndex].SetRealSpace3DComboRunning(true);
                    }
                    else // Ambisonics
                    {

                        // Ambisonic source: combo or regular running flag on.
                        if (this.theSoundOptions[nIndex].bCombineAmbisonics == true)
                        {
                            // This is ambisonics combo playback setting booleans states
                            this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboRunning(true);
                            this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboType(this.theSoundOptions[nIndex].bCombineAmbisonicsType_Input);
                        }
                        else   // Just regular playback setting booleans states
                        {
                        this.rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning(true);
                    }
                    }
				// -------------------------------
                    this.bSoundSourceStarted = true;
                }

			    // Success is returned after the started flag is set.
			    return (int) RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS;
			}
		}

        //
        //---------------------------------------------------------------------
        //
        private void OccluderIsAlive(RealSpace3D_Occluder theOccluder)
        {
            // The only problem here is that the source and occluder don't have the same
            // position and thus get out of sync for disabling and enabling.
            this.theOccludersList.Add(theOccluder);
            // Event handler for a new occluder: it is tracked, created in the engine by tag,
            // marked active for this source, and its geometry and strength are sent; geometry is
            // skipped by SetupOccluder until the source is started.
            this._theSwitcher.CreateOccluder(theOccluder.GetTag());
            theOccluder.SetActive(this._sSoundSourceTag, 1);
            this.SetupOccluder(theOccluder);
            this.AssignOccluderStrength(theOccluder.GetTag(), theOccluder.GetStrength());
        }

        /// <summary>
        /// Drops a tracked occluder from the list; nothing happens after teardown or for an
        /// untracked one.
        /// </summary>
        private void OccluderIsDead(RealSpace3D_Occluder theOccluder)
        {
            if (this.GetSoundSourcesDestroyed() == true || !this.theOccludersList.Contains(theOccluder))
                return;

            this.theOccludersList.Remove(theOccluder);
        }

        /// <summary>
        /// A tracked occluder being disabled is marked not active for this source, and the occluder
        /// center is worked out again.
        /// </summary>
        void OccluderIsDisabled(RealSpace3D_Occluder theOccluder)
        {

            if (!this.theOccludersList.Contains(theOccluder))
                return;

            if (bLoggingOn && theLogHandler != null)
            theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG,true,"RS3D_AudioSource_SpatialParams: ", sSourceName, " disabling occluder: ", theOccluder.name, " (", theOccluder.GetTag(), ")");
            theOccluder.SetActive(this._sSoundSourceTag, 0); // Take this souce out of tracking...
            this.SetOccluderCenter();
            this.SetupOccluder(theOccluder);
            
        }

        /// <summary>
        /// Acts only when neither the occluder center nor an occluder setup is running at the
        /// moment.
        /// </summary>
        void OccluderIsEnabled(RealSpace3D_Occluder theOccluder)
        {
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " enabling occluder: ", theOccluder.name, " (", theOccluder.GetTag(), ")");
            if (GetOccluderCenter_TaskComplete() == true && this.GetSetupOccluders_TaskComplete() == true)
            {
                theOccluder.SetActive(this._sSoundSourceTag, 1);   // Do this first or SetOccluderCenter fails!
                this.SetOccluderCenter();
                this.SetupOccluder(theOccluder);
            }
        }

        /// <summary>
        /// For an enabled occluder moving near this source, HandleOccluderMoved adds it if needed
        /// and sends strength and geometry; SetupOccluder then sends the geometry again when no
        /// setup is running, in range or not.
        /// </summary>
        void OccluderIsMoving(RealSpace3D_Occluder theOccluder)
        {
            if (this.isActiveAndEnabled == false || theOccluder.isActiveAndEnabled == false)
                return;
            if (bLoggingOn && theLogHandler != null)
                theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " OccluderIsMoving called.");
            if (this.IsOccluderInSourceRange(theOccluder.transform.position, transform.position) == true)
            {
                if (bLoggingOn && theLogHandler != null)
                    theLogHandler.rs3d_Log(RealSpace3DLoggerHandler.vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_AudioSource_SpatialParams: ", sSourceName, " OccluderIsMoving calling HandleOccluderMoved.");
                // Skipped while the occluder center is being worked out.
                if( GetOccluderCenter_TaskComplete() == true )  // Not a problem if this is called mulitple times in the future, but if it is currently running fails
                    this.HandleOccluderMoved(theOccluder); // Did occluder move so that we're still or not active in range or active state.
            }
            if (this.GetSetupOccluders_TaskComplete() == true)
                this.SetupOccluder(theOccluder);
        }
        /// <summary>
        /// In play mode, sends the new strength of a tracked, enabled occluder; edit-mode changes
        /// are ignored.
        /// </summary>
        void OccluderStrengthChanged(string sOccluderTag)
        {
            if (this.isActiveAndEnabled == false)
                return;
            if (Application.isPlaying == true)
            {
                if (this.theOccludersList == null || this.theOccludersList.Count == 0)
                    return;

                // Contains makes this a substring match: a tag of "ab" selects the first tracked
                // occluder whose tag is, for example, "abc".
                var theOccluder = this.theOccludersList.Find(occluder => occluder.GetTag().Contains(sOccluderTag));
                if (theOccluder == null || theOccluder.isActiveAndEnabled == false)
                    return; // We don't do stuff with not enabled occluders
                this.AssignOccluderStrength(sOccluderTag, theOccluder.GetStrength());
            }
            return; // we don't care if play isn't pressed...
        }
    }
}
