/*
 * Drives one or more sound nodes through the RealSpace3D engine from a Unity GameObject. Each node
 * has a hidden child that carries a RealSpace3D_SoundProcessor and its AudioSource, spAudio; node
 * i pairs rsAudioClips[i], theSoundOptions[i] and rs3dSoundProcessor[i]. Awake builds the options
 * and processors and subscribes to the static listener and occluder events. SetupAndRunAudioSource
 * then runs once a listener is alive, enabled or found by Update: it counts the source, allocates
 * the room pool and the unmanaged plane buffer, and starts every node through
 * rs3d_StartSoundSource. After that, FixedUpdate matches each node's engine flags to playback, and
 * drives play-on-start, range pausing, FX reverb, the jukebox and occluder updates; virtual-room
 * entries in vroomList decide the centre sent with each occluder plane. Teardown runs through
 * OnApplicationQuit and OnDestroy, and the last counted source shuts down or cleans up the engine;
 * the static search keys are shared by every instance.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.Audio;

using RealSpace3DMiscDrone;
using RealSpace3D_StatusCodes;
using RealSpace3DXMLDrone;
using RealSpace3DLoggerHandler;
using RealSpace3DPlatformSwitcher;


namespace RealSpace3D
{
  [Serializable]
  [ExecuteInEditMode]
  [AddComponentMenu("RealSpace3D/AudioSource")]
  public partial class RealSpace3D_AudioSource : MonoBehaviour
  {
    //------Variables
    //Serialized Variables
    [HideInInspector]
    public BUILD_TARGETS theBuildTarget;

    /// <summary>
    /// Set from the transform's name in Awake. It prefixes each processor's GameObject name and
    /// becomes the engine source name, with "_" and the node index appended when nNodeCount is not
    /// zero.
    /// </summary>
    [HideInInspector]
    public string sSourceName;

    [HideInInspector]
    public string[] sAudioClipPath;

    [HideInInspector]
    public string[] sAudioClipLength;

    [HideInInspector]
    public List<AudioClip> tempAudioClips;

    /// <summary>
    /// Backing field of the ambisonicsType property; serialized so the inspector value survives
    /// reloads.
    /// </summary>
    [SerializeField]
    AMBISONICS_TYPE eAMBISONICS_Type = AMBISONICS_TYPE.Regular;

    /// <summary>
    /// Backing field of attenuationType. CreateSoundProcessors casts it straight to Unity's
    /// AudioRolloffMode, so the enum's numeric order must match Unity's Logarithmic, Linear,
    /// Custom.
    /// </summary>
    [SerializeField]
    ATTENUATION_Type eATTENUATION_Type = ATTENUATION_Type.Logarithmic;

    /// <summary>
    /// Added only by SetupAndRunAudioSource when the GameObject has no collider; bOurBoxCollider
    /// records that, so OnDestroy in a player removes only a collider this script created.
    /// </summary>
    BoxCollider theBoxCollider;

    //Script Managers
    RealSpace3D_LoggerHandler theLogHandler;
    /// <summary>
    /// Singleton handles fetched in Awake, except theMiscDrone, which stays null until
    /// SetupAndRunAudioSource; OnDestroy uses that null to tell whether this source was ever
    /// counted.
    /// </summary>
    RealSpace3D_PlatformSwitcher _theSwitcher;
    RealSpace3D_XMLDrone _xmlDrone;
    RealSpace3D_MiscDrone theMiscDrone;

    //Rigidbody component on this GameObject
    Rigidbody theRigidBody;

    //Constants
    private const int nPREV_POSITION = 5;
    /// <summary>
    /// Length of _hitInfo, allocated in Start. The occluder raycasts write up to this many hits,
    /// and only the first is read.
    /// </summary>
    private const int nNUM_RAYCAST_HIT_POINTS = 6;
    /// <summary>
    /// Number of room records FillVroomPool enqueues, and of scratch entries it appends to
    /// tempInList and tempOutList, on each call.
    /// </summary>
    private const int nVIRTUAL_ROOM_POOL = 10;
    /// <summary>
    /// Maximum distance, in world units, of the rays TurnOffOccluderOnEntry and
    /// TurnOffOccluderOnExit cast against the "RS3D_Occluders" layer.
    /// </summary>
    private const float nRAYCAST_LENGTH = 5.0f;

    //Search keys used by the predicates
    static bool bCheckCurrent;
    /// <summary>
    /// These keys are static, so every instance shares them. Each caller writes the key and then
    /// calls Find, FindIndex or Exists at once, so a search reads the key just written as long as
    /// nothing runs between those two steps.
    /// </summary>
    static string sCheckID;
    static string sCheckTag;

    //LocalVariables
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
    /// <summary>
    /// When set, both gizmo methods draw a green wire sphere of radius fSoundRange_MinDist around
    /// the source; bShowMaxRange below draws a red one of radius fSoundRange_MaxDist.
    /// </summary>
    [HideInInspector]
    public bool bShowMinRange = false;
    [HideInInspector]
    public bool bShowMaxRange = false;


    /// <summary>
    /// Per-node fast-spatialization flags, one array per platform. AllocateFastSpatArray creates
    /// them and UpdateFastSpatializationPlatformSettings resizes them; new Android and iOS entries
    /// start true, desktop entries false.
    /// </summary>
    [HideInInspector]
    public bool[] bFastSpatState_Android = null;
    [HideInInspector]
    public bool[] bFastSpatState_Desktop = null;
    [HideInInspector]
    public bool[] bFastSpatState_iOS = null;

    /// <summary>
    /// Filled in Awake from the platform switcher's IsUnityNAPVersion.
    /// </summary>
    [HideInInspector]
    public bool bUnityVersion_NAP = false;

    [HideInInspector]
    public float fAdvanceUnitScaleFactor = 1.0f;

    /// <summary>
    /// Maximum audible distance. It is copied to each AudioSource's maxDistance, passed to the
    /// engine when a node starts, and used in range checks: plus 0.5 for the listener, plus
    /// fVirtualRoomLength for occluders.
    /// </summary>
    [HideInInspector]
    public float fSoundRange_MaxDist = 15.0f;

    /// <summary>
    /// Minimum distance, copied to each AudioSource's minDistance and passed to the engine at
    /// start; DoUnitScaleFactorChangeWork rescales both ranges.
    /// </summary>
    [HideInInspector]
    public float fSoundRange_MinDist = 0.5f;

    /// <summary>
    /// Clips in node order. Name-based public methods turn a name into an index with FindClipIndex,
    /// which returns the first clip whose name matches.
    /// </summary>
    public List<UnityEngine.AudioClip> rsAudioClips = new List<UnityEngine.AudioClip>();

    /// <summary>
    /// One processor per node, added in order by CreateSoundProcessors, so the list index is the
    /// node index. DoDestroy nulls entries but keeps the list length, so indexes stay aligned until
    /// rs3d_LoadAudioClips clears it.
    /// </summary>
    private List<RealSpace3D_SoundProcessor> rs3dSoundProcessor = new List<RealSpace3D_SoundProcessor>();

    /// <summary>
    /// Occluders this source sends to the engine. It is fed by occluder events, by virtual rooms
    /// and by the MiscDrone pool when the component is re-enabled.
    /// </summary>
    private List<RealSpace3D_Occluder> theOccludersList = new List<RealSpace3D_Occluder>(20);

    /// <summary>
    /// Filled from theMiscDrone.GetOccluderPoolList when the component is re-enabled, then merged
    /// into theOccludersList.
    /// </summary>
    private List<RealSpace3D_Occluder> _pOccluderPoolList = new List<RealSpace3D_Occluder>();

    /// <summary>
    /// Clip that SetFXReverbAudioClip replaced with the padded reverb clip; DoDestroy puts it back
    /// on a reverb node before destroying the processor.
    /// </summary>
    private AudioClip _tempAudioClip = null;

    /// <summary>
    /// Per-node settings, one entry per node. Awake creates them only when nothing was serialized,
    /// CreateSoundOptions rebuilds them, and UpdateSoundOptions resizes them.
    /// </summary>
    [HideInInspector]
    public SoundOptions[] theSoundOptions = null;

    /// <summary>
    /// Set true as the last step of a successful SetupAndRunAudioSource and false when the license
    /// check fails. OnEnable and OnDisable act only while it is true.
    /// </summary>
    private bool bAudioListenerPresent = false;
    /// <summary>
    /// Becomes true once FixedUpdate finds an active, enabled listener. From then on FixedUpdate
    /// stops calling FindObjectOfType, and per-node work can run.
    /// </summary>
    private bool bAudioListenerFound = false;
    /// <summary>
    /// Jukebox state. FixedUpdate calls HandleJukeBox while bJukeBox_Playing is true;
    /// rs3d_PlayJukeBox sets all three.
    /// </summary>
    private bool bJukeBox_Playing = false;
    private bool bJukeBox_Loop = false;
    private bool bJukeBox_PlayRest = false;
    /// <summary>
    /// Set when TurnOffOccluderOnEntry's ray hits an occluder and cleared by DoInVirtualRoomWork.
    /// While it is set, UpdateOccluders does not reactivate occluders that are in range.
    /// </summary>
    private bool bCrossingOccluder = false;
    private bool bDeepLogging = false;
    /// <summary>
    /// Set by SetupAndRunAudioSource. The next FixedUpdate plays every node with bPlayOnStart and
    /// then clears it, so play-on-start fires once per setup.
    /// </summary>
    private bool bDoOnce = false;
    /// <summary>
    /// Reset only in Awake, so FixedUpdate's missing-listener warning appears at most once per
    /// Awake.
    /// </summary>
    private bool bWarnOnce = true;
    private bool bLoggingOn = false;
    /// <summary>
    /// Mark components this script added, so OnDestroy removes only those and leaves user-made ones
    /// alone.
    /// </summary>
    private bool bOurBoxCollider = false;
    private bool bOurRigidBody = false;
    /// <summary>
    /// True when any node plays 3D sound at Awake. It decides whether the six occluder events are
    /// subscribed, and UnregisterForMessages reads it again to remove the same set.
    /// </summary>
    private bool bSetupOccluders = false;
    /// <summary>
    /// Set by ValidateStartSoundSource when a node starts in the engine and cleared by DoDestroy or
    /// a failed CreateSoundProcessors. FixedUpdate, SetupOccluder and the engine-flag setters do
    /// nothing while it is false.
    /// </summary>
    private bool bSoundSourceStarted = false;
    /// <summary>
    /// When true, FixedUpdate stops moving theRoomCenter to the source position; ResetSoundSource
    /// sets it from the room's reset flag.
    /// </summary>
    private bool bSoundSourceSetByVirtualRoom = false;
    /// <summary>
    /// Set true at the end of rs3d_ApplicationQuit. The occluder methods then return at once, and
    /// OnDestroy skips a second teardown.
    /// </summary>
    private bool bSourcesDestroyed = false;
    private bool bStartedByListener = false;
    /// <summary>
    /// Set in OnDisable when stopping nodes, so OnEnable replays only nodes that a disable had
    /// stopped.
    /// </summary>
    private bool bWasDisabled = false;

    /// <summary>
    /// Each flag is false while its task runs and true otherwise. Event handlers and
    /// ResetSoundSource check them to avoid starting work while that task is unfinished.
    /// </summary>
    private bool bCreateOccluders_TaskComplete = true;

    private bool bSetOccluderCenter_TaskComplete = true;

    private bool bSetupOccluders_TaskComplete = true;

    private bool bUpdateOccluders_TaskComplete = true;

    private bool bVirtualRoomDetected = false;

    [HideInInspector]
    public int nNodeCount = 1;

    [HideInInspector]
    public int nShownClips = 0; //dont allow -1

    [HideInInspector]
    public int nPlayFromHours = 0;

    [HideInInspector]
    public int nPlayFromMins = 0;

    [HideInInspector]
    public int nPlayFromSecs = 0;

    [HideInInspector]
    public float fPlayFromLength = 0.0f;

    /// <summary>
    /// Singleton that turns engine status codes into text for the start-failure message.
    /// </summary>
    private RealSpace3D_StatusCodes.ErrorMsg theErrorMsg = RealSpace3D_StatusCodes.ErrorMsg.Instance;

    private eTRIGGERSTATE theTriggerState = eTRIGGERSTATE.eNONE;

    /// <summary>
    /// Last estimated jukebox playback time. HandleJukeBox compares it with the clip length to
    /// decide when the current clip has ended.
    /// </summary>
    private float fCurJBLastTime = 0.0f;
    private float fCurJBLastTime_Temp = 0.0f;

    private float fInOut_VirtualRoom_Time = 0.0f;

    /// <summary>
    /// Length of the room last passed to HandleInVirtualRoom. IsOccluderInSourceRange adds it to
    /// the max distance: max 15 and length 8 count occluders within 23 units.
    /// </summary>
    private float fVirtualRoomLength = 0.0f;

    private int nCurJBClip = 0;
    /// <summary>
    /// Set by rs3d_PlaySound only on the plain 3D path, and returned by rs3d_GetCurrentClipPlaying.
    /// </summary>
    private int nCurrentClipPlaying = 0;

    /// <summary>
    /// Listener this source was started with; null until SetupAndRunAudioSource, and Update keeps
    /// searching for one while it stays null.
    /// </summary>
    private RealSpace3D_AudioListener theAudioListener = null;

    /// <summary>
    /// FixedUpdate's search result, used only to decide bAudioListenerFound.
    /// </summary>
    private RealSpace3D_AudioListener thePresentAudioListener = null;

    /// <summary>
    /// Tag of the processor created last; with several nodes it is the highest node's tag. It keys
    /// occluder activation and the reset-complete query.
    /// </summary>
    private string _sSoundSourceTag = null;
    /// <summary>
    /// "Default_VirtualRoom" means the source is in no room. HandleSoundSourceMoved updates
    /// occluders only while it holds that value.
    /// </summary>
    private string sVirtualRoomInUse = "Default_VirtualRoom";
    /// <summary>
    /// Clip names taken at the end of SetupAndRunAudioSource; Update in the editor compares them
    /// with "Null" to swap in a clip loaded later.
    /// </summary>
    private string sSoundProcessorClipName = null;
    private string sRSAudioClipName = null;

    /// <summary>
    /// Toggled in Update by the ';' key (on) and the apostrophe key (off); the gizmo methods then
    /// draw the shoebox instead of the icon.
    /// </summary>
    private bool bShowVirtualShoebox = false;

    private float fLeftWall = 0.0f;
    private float fRightWall = 0.0f;
    private float fFrontWall = 0.0f;
    private float fBackWall = 0.0f;
    private float fCeiling = 0.0f;
    private float fFloor = 0.0f;
    /// <summary>
    /// FX reverb timers shared by every node. The HandleOriginalClipFXReverb and
    /// HandleNullClipFXReverb states read them and reset them.
    /// </summary>
    private float fElapsedTime = 0.0f;
    private float fElapsedLastTime_Temp = 0.0f;
    private float fReverbLength = 1.0f;

    /// <summary>
    /// Object whose transform places the shoebox gizmo: this GameObject outside rooms, or the
    /// room's display object inside one.
    /// </summary>
    private GameObject _theVirtualShoebox = null;

    /// <summary>
    /// Shoebox gizmo size outside rooms, in this transform's local units; inside a room the gizmo
    /// is a unit cube in the display object's space.
    /// </summary>
    private Vector3 theDefaultRoomSize = new Vector3(3.5f, 4.75f, 2.5f);
    /// <summary>
    /// Movement from the oldest stored position to the current one; it gives the direction of the
    /// occluder crossing rays.
    /// </summary>
    private Vector3 theDirection = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Drawn as an icon with the shoebox. It follows the source position each step unless a virtual
    /// room has set the source.
    /// </summary>
    private Vector3 theRoomCenter = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Point sent with every occluder plane: the current room's centre when there is one, otherwise
    /// the source position.
    /// </summary>
    private Vector3 theOccluderCenter = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 virtualShoeboxSize = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Size of the trigger box added when the GameObject has no collider.
    /// </summary>
    private Vector3 theColliderSize = new Vector3(0.1f, 0.1f, 0.1f);

    /// <summary>
    /// Current and previous positions; HandleSoundSourceMoved compares them to detect movement.
    /// </summary>
    private Vector3 v3CurrPos = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 v3LastPos = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Scratch lists for sorting rooms by length. FillVroomPool sizes them, and callers write into
    /// them by index, so they never shrink.
    /// </summary>
    private List<virtualroomData> tempInList = null;
    private List<virtualroomData> tempOutList = null;

    /// <summary>
    /// Built once per instance over the static predicates, so searches do not create a new delegate
    /// each time.
    /// </summary>
    Predicate<virtualroomData> CheckIDDelegate = new Predicate<virtualroomData>(CheckID);
    Predicate<virtualroomData> CheckCurrentDelegate = new Predicate<virtualroomData>(CheckCurrent);
    Predicate<RealSpace3D_Occluder> CheckTagDelegate = new Predicate<RealSpace3D_Occluder>(CheckTag);


    /// <summary>
    /// Starts as six zero vectors. Each FixedUpdate appends one position and, since the count then
    /// exceeds five, removes one, so it stays at six: [5] is the newest, and [0] is the position
    /// five steps earlier, or zero before six steps have run.
    /// </summary>
    private List<Vector3> previousPos =
      new List<Vector3>(new Vector3[RealSpace3D_AudioSource.nPREV_POSITION + 1]);

    /// <summary>
    /// Allocated in Start; RaycastNonAlloc fills it without allocating.
    /// </summary>
    private RaycastHit[] _hitInfo = null;

    private double lfRT60 = 0.0f;

    /// <summary>
    /// Four occluder corners as x, y, z in the order top-left, top-right, bottom-right,
    /// bottom-left, that is 12 floats. _pDataBuffer receives the same 48 bytes (12 times 4) in
    /// unmanaged memory, allocated once in SetupAndRunAudioSource.
    /// </summary>
    private float[] planeData;
    private IntPtr _pDataBuffer;



    /// <summary>
    /// Scratch records: a room read from vroomList is changed here and then written back to its
    /// slot.
    /// </summary>
    virtualroomData tmpHIVR;      //I N temporary holding
    virtualroomData tmpHOVR;      //O U T temporary holding

    string sRT60;



    //------Methods

    #region "RealSpace3D AudioSource - Unity Specific Methods"
    void Awake()
    {
      //Create handle to XML Drone
      _xmlDrone = RealSpace3D_XMLDrone.Instance;

      //Check to see if we are in editor or not and let XML Drone know.
      if ( Application.isEditor )
        _xmlDrone.SetEditorRun(true);
      else
        _xmlDrone.SetEditorRun(false);

      //Get handles to managers
      theLogHandler = RealSpace3D_LoggerHandler.Instance;
      // Singleton handles; theLogHandler must exist before any logging or counting below.
      _theSwitcher = RealSpace3D_PlatformSwitcher.Instance;

      //Get logging status
      bLoggingOn = theLogHandler.GetLoggingOn();

      //Setup plugin specific stuff
      bDoOnce = false;
      // FixedUpdate warns about a missing listener once after each Awake.
      bWarnOnce = true;

      bAudioListenerFound = false;

      //Detect unity version
      bUnityVersion_NAP = GetUnityNAPVersion();

      //Set our source name
      sSourceName = this.transform.name;

      //Default room
      sVirtualRoomInUse = "Default_VirtualRoom";

      // Puts this GameObject on the "RS3D_Audio" layer, found by name.
      this.gameObject.layer = LayerMask.NameToLayer("RS3D_Audio");


      // Serialized options are kept; defaults are built only when none were saved.
      if ( theSoundOptions == null )
      {
        try
        {
          // One entry per node. If the allocation throws, the error is logged and the array stays
          // null.
          theSoundOptions = new SoundOptions[nNodeCount];
        }
        catch ( Exception ex )
        {
          Debug.LogError("RealSpace3D Errored creating SoundOptions: " + ex);
        }

        // SetupSoundOptions gives each entry the default settings.
        for ( int i = 0; i < nNodeCount; i++ )
          SetupSoundOptions(out theSoundOptions[i]);
      }

      // Processors exist only in play mode, so in edit mode rs3dSoundProcessor stays empty, and
      // the `Count > 0` checks elsewhere skip the per-node work.
      if ( Application.isPlaying )
      {
        // One processor per node: three nodes with clips give processors 0, 1 and 2, matched by
        // index to the clips.
        if ( rsAudioClips.Count > 0 )
        {
          for ( int j = 0; j < nNodeCount; j++ )
            CreateSoundProcessors(j);
        }

        // With no clips, one processor is still created for node 0; CreateSoundProcessors gives it
        // the null clip.
        if ( rsAudioClips.Count == 0 )
          CreateSoundProcessors(0);
      }

      bAudioListenerPresent = false;

      bSetupOccluders = false;
      // Must be settled before RegisterForMessages, which subscribes the occluder events only when
      // it is true.
      for ( int i = 0; i < nNodeCount; i++ )
      {
        if ( theSoundOptions[i].bPlay3DSound )
        {
          bSetupOccluders = true;
          break;
        }
      }

      // Runs in edit mode too, so OnDestroy always unsubscribes.
      RegisterForMessages();
    }

    // Use this for initialization
    void Start()
    {
      // One hit is enough for the crossing tests; the array is reused by every raycast.
      _hitInfo = new RaycastHit[RealSpace3D_AudioSource.nNUM_RAYCAST_HIT_POINTS];
    }

    void OnApplicationQuit()
    {
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource OnApplicationQuit called on: ", sSourceName);

      // Marking shutdown before teardown makes each later OnDestroy see it; the last counted
      // source then shuts the engine down rather than only cleaning it up.
      theLogHandler.SetShuttingDown(true);

      // Stops and destroys the nodes here, so OnDestroy finds GetSoundSourcesDestroyed true and
      // skips a second pass.
      rs3d_ApplicationQuit();

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource OnApplicationQuit completed on: ", sSourceName);


    }

    void OnDestroy()
    {
      // theLogHandler is set in Awake; if Awake never ran, nothing was subscribed or allocated.
      if (theLogHandler == null)
        return;

      // Awake subscribed in edit mode too, so the static events let go of this source whatever
      // the mode.
      UnregisterForMessages();

      // In edit mode without a shutdown, only the unsubscribe above runs.
      if ( Application.isPlaying || theLogHandler.GetShuttingDown() )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " OnDestroy called");

        // Drops the listener reference and the cached listener array, so nothing is held after
        // destruction.
        theAudioListener = null;

        _listeners = null;

        // The buffer is freed also when rs3d_ApplicationQuit already ran on quit.
        Marshal.FreeHGlobal(_pDataBuffer);

        //If Application Quit did not destroy us - no chaser
        if ( !GetSoundSourcesDestroyed() )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " OnDestroy calling rs3d_ApplicationQuit - Straight no chaser!");

          // Teardown for a source destroyed during play without a quit.
          rs3d_ApplicationQuit();

          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " OnDestroy calling rs3d_ApplicationQuit completed.");
        }

        // Only in a player, and only for components this script added.
        if ( !Application.isEditor && bOurRigidBody )
        {
          UnityEngine.Object.Destroy(theRigidBody);

          theRigidBody = null;
        }

        if ( !Application.isEditor && bOurBoxCollider )
        {
          UnityEngine.Object.Destroy(theBoxCollider);

          theBoxCollider = null;
        }

        //Decrement the count since we are destroying this Audio source
        if ( theLogHandler != null )
        {

          if ( bLoggingOn )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " OnDestroy completed");

          // The shared counter tracks sources set up once (SetupAndRunAudioSource alone sets
          // theMiscDrone); a source never set up was not counted. The one that drops it to zero
          // either shuts down the engine, when quitting, or cleans it up.
          if ( theMiscDrone == null )
            return;

          // Decrements only for a source that incremented in SetupAndRunAudioSource.
          theLogHandler.DecRS3DAudioSourceCounter();

          //We are the last AudioSource standing: shutdown the whole show
          if ( (theLogHandler.GetRS3DAudioSourceCounter() == 0) &&
          (theLogHandler.GetShuttingDown()) )
          {
            //Shutdown RealSpace3D 3D Sound Engine
            if ( _theSwitcher.Is3DSoundEngineRunning() == RealSpace3D_StatusCodes.vsSTATUS.kSTATUS_VSREALSPACE3D_IS_RUNNING )
            {
              // Shutdown is requested only when the engine reports it is running.
              _theSwitcher.Shutdown3DSoundEngine();
            }

            if ( bLoggingOn )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource: ***** RealSpace3D Audio is completely shutdown! ****");

          }
          else if ( theLogHandler.GetRS3DAudioSourceCounter() == 0 )
          {
            // The counter reached zero without a quit, for example the last source destroyed
            // mid-play: the engine is cleaned up but not shut down.
            _theSwitcher.Cleanup3DSoundEngine();
          }
        }
      }
    }

    void OnDisable()
    {
      // Acts only in play mode after setup finished; in edit mode there are no processors to stop.
      if ( Application.isPlaying && bAudioListenerPresent )
        if ( rs3dSoundProcessor.Count > 0 )
        {
          if ( rsAudioClips.Count > 0 )
          {
            // Set before stopping, so OnEnable knows these nodes were stopped by a disable.
            bWasDisabled = true;
            for ( int i = 0; i < nNodeCount; i++ )
            {
              // Muted nodes are left alone; the processor test uses Unity's bool conversion, which
              // is false for a destroyed component.
              if ( rs3dSoundProcessor[i] && !theSoundOptions[i].bMuteSound )
                rs3d_StopSound(i);
            }
          }

          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource::OnDisabled called current virtualroomID is: ", GetVirtualRoomInUse());
        }
    }

    void OnDrawGizmos()
    {
      // Both gizmo methods draw the range spheres; the selected version adds the unit sphere.
      if ( bShowMaxRange )
      {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, fSoundRange_MaxDist);
      }

      if ( bShowMinRange )
      {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position, fSoundRange_MinDist);
      }

      // Shoebox or icon: the shoebox draws its own icon at theRoomCenter.
      if ( bShowVirtualShoebox )
        ShowVirtualShoebox();
      else
        Gizmos.DrawIcon(this.transform.position, "RealSpace3D_AudioSource icon.png", true);
    }

    void OnDrawGizmosSelected()
    {
      if ( bShowMaxRange )
      {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, fSoundRange_MaxDist);
      }

      if ( bShowMinRange )
      {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position, fSoundRange_MinDist);
      }

      if ( bShowVirtualShoebox )
        ShowVirtualShoebox();
      else
        Gizmos.DrawIcon(this.transform.position, "RealSpace3D_AudioSource icon.png", true);

      // Unit wire sphere in this transform's local space, so its size follows the object's scale.
      ShowSphere();
    }

    void OnEnable()
    {
      // Mirrors OnDisable: nothing happens before setup or in edit mode.
      if ( Application.isPlaying && bAudioListenerPresent )
        if ( rs3dSoundProcessor.Count > 0 )
        {
          if ( rsAudioClips.Count > 0 )
          {
            for ( int i = 0; i < nNodeCount; i++ )
            {
              // Replays a node only if OnDisable stopped it and it is not muted; the flag is
              // cleared after the loop, so later enables do not replay.
              if ( rs3dSoundProcessor[i] && !theSoundOptions[i].bMuteSound && bWasDisabled )
                rs3d_PlaySound(i);
            }
            bWasDisabled = false;

            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource::OnEnabled called current virtualroomID is: ", GetVirtualRoomInUse());
          }

          // Picks up occluders created while this component was disabled and so missed by the
          // event handlers.
          GetOccludersCreatedWhenWasDisabled();
        }
    }

    void FixedUpdate()
    {
      // Scans the scene each physics step until an active, enabled listener exists; after that the
      // scan stops.
      if ( !bAudioListenerFound )
      {
        thePresentAudioListener = FindObjectOfType<RealSpace3D_AudioListener>();

        if ( thePresentAudioListener != null )
        {
          if ( thePresentAudioListener.isActiveAndEnabled )
            bAudioListenerFound = true;
        }
      }


      if ( Application.isPlaying && bAudioListenerFound )
      {
        // Nothing below runs until ValidateStartSoundSource has started a node.
        if ( !bSoundSourceStarted )
          return;

        if ( this.transform == null )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
              "RS3D_AudioSource: ", sSourceName, " does not have a transform. No sound will be heard.");

          return;
        }

        // Each node's engine flag follows its AudioSource: playing and unmuted switches processing
        // on, muted or stopped switches it off. 3D nodes use the RealSpace3D setters and others
        // the ambisonics setters; combined nodes set their type before the running flag.
        for ( int i = 0; i < nNodeCount; i++ )
        {
          if ( theSoundOptions[i].bPlay3DSound )
          {
            if ( (rs3dSoundProcessor[i].spAudio.isPlaying) &&
              (rs3dSoundProcessor[i].spAudio.mute) )
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpace3DComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpace3DComboRunning(false, i);
              }
              else
                SetRealSpace3DRunning(false, i);
            }
            else if ( rs3dSoundProcessor[i].spAudio.isPlaying )
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpace3DComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpace3DComboRunning(true, i);
              }
              else
                SetRealSpace3DRunning(true, i);
            }
            else
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpace3DComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpace3DComboRunning(false, i);
              }
              else
                SetRealSpace3DRunning(false, i);
            }
          }
          else
          {
            if ( (rs3dSoundProcessor[i].spAudio.isPlaying) &&
              (rs3dSoundProcessor[i].spAudio.mute) )
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpaceAmbisonicsComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpaceAmbisonicsComboRunning(false, i);
              }
              else
                SetRealSpaceAmbisonicsRunning(false, i);
            }
            else if ( rs3dSoundProcessor[i].spAudio.isPlaying )
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpaceAmbisonicsComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpaceAmbisonicsComboRunning(true, i);
              }
              else
                SetRealSpaceAmbisonicsRunning(true, i);
            }
            else
            {
              if ( theSoundOptions[i].bCombineAmbisonics )
              {
                SetRealSpaceAmbisonicsComboType(theSoundOptions[i].bCombineAmbisonicsType, i);
                SetRealSpaceAmbisonicsComboRunning(false, i);
              }
              else
                SetRealSpaceAmbisonicsRunning(false, i);
            }
          }

          // First step after setup: nodes marked play-on-start begin here.
          if ( bDoOnce )
          {
            if ( theSoundOptions[i].bPlayOnStart )
              rs3d_PlaySound(i);
            //Handl resume if sound source was moved out of range
          }
          else
          {
            // Range optimization for nodes started by rs3d_PlaySound. Out of range they pause once
            // and in range they resume once; the pause and resume flags stop each from repeating
            // every step. With max 15, a listener beyond 15.5 units pauses the node.
            if ( bOptimize && !GetListenerInSourceRange() && theSoundOptions[i].bWasPlaying )
            {
              if ( !theSoundOptions[i].bOptimizePauseOn )
              {
                rs3d_PauseSound(i);
                theSoundOptions[i].bOptimizePauseOn = true;
                theSoundOptions[i].bOptimizeResumeOn = false;
              }
            }
            else if ( bOptimize && GetListenerInSourceRange() && theSoundOptions[i].bWasPlaying )
            {
              if ( !theSoundOptions[i].bOptimizeResumeOn )
              {
                rs3d_ResumeSound(i);
                theSoundOptions[i].bOptimizePauseOn = false;
                theSoundOptions[i].bOptimizeResumeOn = true;
              }
            }
          }

          // GetFXReverb also checks the index and that this component is active.
          if ( GetFXReverb(i) )
            HandleFXReverb(i);

          // Unless a virtual room has placed it, the room centre tracks the source.
          if ( !GetSoundSourceSetByVirtualRoom() )
            theRoomCenter = this.transform.position;

        }

        // Cleared after the loop, so every node's play-on-start got its chance on the same step.
        bDoOnce = false;

        if ( bJukeBox_Playing )
          HandleJukeBox();

        // Runs once per step, after the node loop, so occluder work sees this step's room centre.
        HandleSoundSourceMoved();
      }
      else
      {
        // Reached whenever no listener has been found yet.
        if ( bWarnOnce )
        {
          Debug.LogWarning("Warning: RS3D Audio will not be heard. The audio listener is not active. Please stop the editor and activate the RS3D AudioListener component.");
          bWarnOnce = false;
        }
      }

      // Recorded on every step, listener or not, so the crossing rays always have history.
      previousPos.Add(this.transform.position);

      if ( previousPos.Count > RealSpace3D_AudioSource.nPREV_POSITION )
        previousPos.RemoveAt(0);

    }

    /// <summary>
    /// Used through CheckCurrentDelegate: matches rooms whose bCurrent equals the static
    /// bCheckCurrent.
    /// </summary>
    static bool CheckCurrent(virtualroomData p)
    {
      if ( p.bCurrent == bCheckCurrent )
        return true;
      else
        return false;
    }

    /// <summary>
    /// Used through CheckIDDelegate: matches rooms whose sID equals the static sCheckID exactly.
    /// </summary>
    static bool CheckID(virtualroomData p)
    {
      if ( p.sID == sCheckID )
        return true;
      else
        return false;
    }

    /// <summary>
    /// Used through CheckTagDelegate: matches occluders whose tag equals the static sCheckTag.
    /// </summary>
    static bool CheckTag(RealSpace3D_Occluder p)
    {
      if ( p.GetTag() == sCheckTag )
        return true;
      else
        return false;
    }


    /// <summary>
    /// Accepts 0 to 5 inclusive. Outside that it logs when logging is on and returns false, and
    /// rs3d_AdjustDopplerLevel then changes nothing.
    /// </summary>
    bool CheckDopplerLevel(float fDopplerLevel)
    {
      if ( (fDopplerLevel < 0.0f) || (fDopplerLevel > 5.0f) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "Warning: RS3D Audio - The doppler level you are requesting is out of range 0.0f - 5.0f");

        return false;
      }

      return true;
    }

    /// <summary>
    /// Clamps rather than rejects: -4 becomes -3 and 7 becomes 3, and values inside -3 to 3 pass
    /// unchanged.
    /// </summary>
    void CheckPitch(ref float fPitch)
    {
      if ( (fPitch < -3.0f) || (fPitch > 3.0f) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "Warning: RS3D Audio - The pitch you are requesting is out of range -3.0f - 3.0f it has been truncated.");

        if ( fPitch < 0.0f )
          fPitch = -3.0f;
        else
          fPitch = 3.0f;
      }
    }

    /// <summary>
    /// Accepts 0 to 10 inclusive; a rejected value leaves the volume unchanged.
    /// </summary>
    bool CheckVolume(float fVolume)
    {
      if ( (fVolume < 0.0f) || (fVolume > 10.0f) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "Warning: RS3D Audio - The volume you are requesting is out of range 0.0f - 10.0f");

        return false;
      }

      return true;
    }

    //Cleanup any existing SoundProcessors - one pre instance of RealSpace3DAudioSource
    void CleanupAnyLeftOverSoundProcessors()
    {
      // Stops and destroys every processor still alive. The engine source is removed only when a
      // listener was attached. Slots are nulled but not removed, so node indexes keep their
      // meaning.
      if ( rs3dSoundProcessor == null )
        return;

      //Destroy ids not detroyed by Application Quit etc
      for ( int i = 0; i < rs3dSoundProcessor.Count; i++ )
      {
        if ( rs3dSoundProcessor[i] != null )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource Destroying left over SoundProcessor: ",
              rs3dSoundProcessor[i].GetSoundProcessorName());

          SetRealSpace3DRunning(false, i);

          rs3dSoundProcessor[i].spAudio.Stop();

          if ( theAudioListener )
          {
            _theSwitcher.DestroySource(
              rs3dSoundProcessor[i].GetSoundSourceTag());
          }

          //Destroy Interface Library created GameObjects (Audio Sources)
          if ( Application.isEditor )
            DestroyImmediate(rs3dSoundProcessor[i]);
          else
            Destroy(rs3dSoundProcessor[i]);

          rs3dSoundProcessor[i] = null;
        }
      }
    }

    void CreateSoundOptions(int nNumAudioClips)
    {
      // Acts only when options already exist; a null array stays null. Every entry is rebuilt with
      // defaults, so earlier per-node settings are lost.
      if ( theSoundOptions != null )
      {
        Array.Clear(theSoundOptions, 0, theSoundOptions.Length);

        theSoundOptions = null;
        theSoundOptions = new SoundOptions[nNumAudioClips];

        for ( int i = 0; i < nNumAudioClips; i++ )
        {
          SetupSoundOptions(out theSoundOptions[i]);
        }
      }
    }

    bool CreateSoundProcessors(int nIndex)
    {
      // Appends to rs3dSoundProcessor, so index nIndex lines up only when calls come in order 0,
      // 1, 2… on a list already holding nIndex entries.
      GameObject theAudioSourceGO = new GameObject();

      //Set the SoundProcessor as our child
      if ( theAudioSourceGO != null )
      {
        //GameObject will be invisible
        theAudioSourceGO.hideFlags = HideFlags.HideAndDontSave;

        // As a child, the processor's AudioSource moves and turns with this source.
        theAudioSourceGO.transform.parent = this.transform;

        theAudioSourceGO.transform.position = this.transform.position;
        theAudioSourceGO.transform.rotation = this.transform.rotation;

        rs3dSoundProcessor.Add(theAudioSourceGO.
          AddComponent<RealSpace3D_SoundProcessor>());
      }
      else
      {
        string sErrMsg =
          "Error: RealSpace3D Internal error creating GameObject in CreateSoundProcessors.";

        Debug.LogError(sErrMsg);

        bSoundSourceStarted = false;

        return false;
      }

      // No clips at all: the "RealSpace3D_Sounds/null" resource becomes clip 0, so the node has
      // something to play.
      if ( rsAudioClips.Count == 0 )
      {

        if ( !theSoundOptions[nIndex].bUseMicrophone )
        {
          //if the user did not load an Audio Clip assign null, so will not hear warning message
          rsAudioClips.Insert(0, Resources.Load("RealSpace3D_Sounds/null") as AudioClip);
          rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[0];
        }
      }
      else
      {
        //must check to see if user assigned pitch only to set listener volume
        if ( rsAudioClips[nIndex] == null )
        {
          if ( !theSoundOptions[nIndex].bUseMicrophone )
          {
            // Inserting shifts later clips one place up, so the null clip sits at the node's
            // index.
            rsAudioClips.Insert(nIndex, Resources.Load("RealSpace3D_Sounds/null") as AudioClip);
            rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[nIndex];
          }
        }
        else
        {
          // Microphone.Start with a null device uses the default device and records into a looping
          // 10-second clip at 44100 Hz.
          if ( theSoundOptions[nIndex].bUseMicrophone )
            rs3dSoundProcessor[nIndex].spAudio.clip =
              Microphone.Start(null, true, 10, 44100);
          else
            rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[nIndex];
        }
      }

      //Set custom sound properties
      rs3dSoundProcessor[nIndex].spAudio.outputAudioMixerGroup =
        theSoundOptions[nIndex].theAudioMixerGroup;

      // Settings are copied from this node's options, so options must exist for nIndex before this
      // method runs.
      rs3dSoundProcessor[nIndex].spAudio.volume =
        theSoundOptions[nIndex].fVolume;

      rs3dSoundProcessor[nIndex].spAudio.pitch =
        theSoundOptions[nIndex].fPitch;

      rs3dSoundProcessor[nIndex].spAudio.maxDistance =
        fSoundRange_MaxDist;

      rs3dSoundProcessor[nIndex].spAudio.minDistance =
        fSoundRange_MinDist;

      rs3dSoundProcessor[nIndex].spAudio.loop =
        theSoundOptions[nIndex].bLoopSound;

      rs3dSoundProcessor[nIndex].spAudio.mute =
        theSoundOptions[nIndex].bMuteSound;

      // Works because ATTENUATION_Type's numbers match AudioRolloffMode's.
      rs3dSoundProcessor[nIndex].spAudio.rolloffMode =
        (AudioRolloffMode)attenuationType;

      rs3dSoundProcessor[nIndex].spAudio.dopplerLevel =
        theSoundOptions[nIndex].fDopplerLevel;

      //Output selected Audio Clip to the selected silent Unity Audio Source
      //added prefix to AudioClip, so it can be easily associated with
      //AudioSource manipulated by RealSpace3D Audio, easier to debug as well
      string theAudioClipName =
        rs3dSoundProcessor[nIndex].spAudio.name;

      // Renames the hidden child GameObject: a source named "Radio" gives "Radio (New Game
      // Object)".
      rs3dSoundProcessor[nIndex].spAudio.name =
        sSourceName + " (" + theAudioClipName + ")";

      //This is important because Source tag is used to look up source in library
      if ( nNodeCount == 0 )
        rs3dSoundProcessor[nIndex].SetSourceName(sSourceName);
      else
        rs3dSoundProcessor[nIndex].SetSourceName(sSourceName + "_" + nIndex);

      //Give yourself a tag, unique _sound_source_tag
      rs3dSoundProcessor[nIndex].SetSoundSourceTag(GenerateTagName());
      // The tag is stored on the processor and on this source, so after a loop _sSoundSourceTag
      // holds the last node's tag.
      SetSoundSourceTag(rs3dSoundProcessor[nIndex].GetSoundSourceTag());

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource Created AudioSource: ",
          sSourceName, " tag: ",
          rs3dSoundProcessor[nIndex].GetSoundSourceTag(),
          " completed...", " : ",
          Time.realtimeSinceStartup);

      return true;
    }

    void DoDestroy()
    {
      // With no clips, nothing is torn down here, but the started flag is still cleared at the
      // end.
      if ( rsAudioClips.Count > 0 )
      {
        //Stop any still running sounds
        for ( int i = 0; i < nNodeCount; i++ )
        {
          // Guards edit mode, where the processor list is empty.
          if ( rs3dSoundProcessor.Count > 0 )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource Destroying SoundProcessor: ",
                rs3dSoundProcessor[i].GetSoundProcessorName());

            rs3d_StopSound(i);
            // Puts the original clip back before the processor is destroyed.
            if ( theSoundOptions[i].bFXReverb )
              rs3dSoundProcessor[i].spAudio.clip = _tempAudioClip;

            // Removes the engine-side source by its ID before the Unity component goes.
            rs3dSoundProcessor[i].DestroySoundSourcePtr(
              rs3dSoundProcessor[i].GetSoundSourceID());

            if ( Application.isEditor )
            {
              if ( rs3dSoundProcessor[i] != null )
              {
                // DestroyImmediate is needed in the editor, since Destroy would wait; the true
                // flag also allows asset destruction.
                DestroyImmediate(rs3dSoundProcessor[i], true);

                if ( bLoggingOn && theLogHandler != null )
                  theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                    "RS3D_AudioSource DestroyedImmediate SoundProcessor in Editor");
              }
              else
              {
                if ( bLoggingOn && theLogHandler != null )
                  theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                    "RS3D_AudioSource SoundProcessor was null");
              }
            }
            else
            {
              Destroy(rs3dSoundProcessor[i]);

              if ( bLoggingOn && theLogHandler != null )
                theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                  "RS3D_AudioSource Destroyed SoundProcessor in Player");
            }

            // Slots stay in the list as null, keeping later indexes aligned.
            rs3dSoundProcessor[i] = null;
          }
        }
      }

      // Cleared in every case, so FixedUpdate and the engine-flag setters stop acting.
      bSoundSourceStarted = false;
    }

    void DoInVirtualRoomWork(string sSearchID, string sID, string sName,
      float fLength,
      Vector3 vCenter, GameObject roomDisplay, bool bResetFlag)
    {
      // Finds the record by sSearchID and overwrites it with the entered room's data, so the
      // record can take on sID; callers pass the same value for both unless another room's record
      // is reused.
      sCheckID = sSearchID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      tmpHIVR = vroomList[nIndex];

      tmpHIVR.sID = sID;
      tmpHIVR.sName = sName;
      tmpHIVR.fLength = fLength;
      tmpHIVR.vCenter = vCenter;
      tmpHIVR.roomDisplay = roomDisplay;
      tmpHIVR.bResetFlag = bResetFlag;
      tmpHIVR.bIn = true;
      tmpHIVR.bCurrent = true;

      // Pushes the room ID to every processor before the reset below uses it.
      SetVirtualRoomInUse(tmpHIVR.sID);

      vroomList[nIndex] = tmpHIVR;

      // Cleared on entering a room, so UpdateOccluders can reactivate occluders in range again.
      bCrossingOccluder = false;

      // Re-centres occluders and resets 3D nodes for the room just entered.
      ResetSoundSource(tmpHIVR.roomDisplay, tmpHIVR.vCenter, tmpHIVR.bResetFlag);
    }

    void FillVroomPool()
    {

      // An existing list is first extended by a copy of its own contents and then gains ten new
      // entries: the first call leaves 10 entries, the second 30.
      if ( tempInList == null )
        tempInList = new List<virtualroomData>(10);
      else
        tempInList.AddRange(tempInList);

      if ( tempOutList == null )
        tempOutList = new List<virtualroomData>(10);
      else
        tempOutList.AddRange(tempOutList);

      for ( int i = 0; i < nVIRTUAL_ROOM_POOL; ++i )
      {
        virtualroomData vroomitem;

        vroomitem = new virtualroomData();
        vroomitem.vCenter = new Vector3(0.0f, 0.0f, 0.0f);
        // Fresh records with zeroed centres that InitVirtualRoomEntry dequeues instead of
        // allocating.
        vroomList_POOL.Enqueue(vroomitem);

        virtualroomData tmpIN;

        tmpIN = new virtualroomData();
        // Scratch entries start with fLength 10000.
        tmpIN.fLength = 10000.0f;
        tempInList.Add(tmpIN);

        virtualroomData tmpOUT;

        tmpOUT = new virtualroomData();
        tmpOUT.fLength = 10000.0f;
        tempOutList.Add(tmpOUT);
      }
    }

    /// <summary>
    /// Returns the first clip with that name. An unknown name returns -1, which the name-based
    /// calls report as a bad index.
    /// </summary>
    int FindClipIndex(string sFilename)
    {
      bool bFound = false;
      int iControlIndex = 0;

      for ( iControlIndex = 0; iControlIndex < rsAudioClips.Count; iControlIndex++ )
      {
        if ( sFilename == rsAudioClips[iControlIndex].name )
        {
          bFound = true;

          break;
        }
      }

      if ( bFound )
      {
        return iControlIndex;
      }
      else
        return -1;
    }

    /// <summary>
    /// Returns the first eight hex digits of a new GUID; a GameObject named "Butterfly Direction"
    /// always gets the fixed tag "butterfly3" instead.
    /// </summary>
    string GenerateTagName()
    {
      String sRet = null;

      if ( this.gameObject.name == "Butterfly Direction" )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "Generated Butterfly kludge tag");

        sRet = "butterfly3";
      }
      else
        sRet = System.Guid.NewGuid().ToString().
          Substring(0, 8);

      return sRet;
    }

    bool GetCreateOccluders_TaskComplete()
    {
      return bCreateOccluders_TaskComplete;
    }

    bool GetOccluderCenter_TaskComplete()
    {
      return bSetOccluderCenter_TaskComplete;
    }

    void GetOccludersCreatedWhenWasDisabled()
    {
      // theMiscDrone is set by SetupAndRunAudioSource; OnEnable reaches this only after
      // bAudioListenerPresent became true there.
      theMiscDrone.GetOccluderPoolList(out _pOccluderPoolList);

      //Bugsmasher -- OnEnable gets called before Unity Occluder sets position...
      if ( theOccludersList.Count() > 0 )
      {
        // Keeps only occluders whose tag also appears in the pool: list {A, B} with pool {B, C}
        // keeps {B}.
        IEnumerable<RealSpace3D_Occluder> updateList =
          from firstItem in theOccludersList
          join secondItem in _pOccluderPoolList on firstItem.GetTag() equals secondItem.GetTag()
          select firstItem;

        theOccludersList = updateList.ToList<RealSpace3D_Occluder>();
      }

      //Big - Use union to avoid adding duplicates
      theOccludersList = theOccludersList.Union(_pOccluderPoolList).ToList();
    }
    bool GetRealSpace3DRunning(int nIndex = 0)
    {
      // A destroyed or never-made processor reads as not running instead of throwing.
      if ( rs3dSoundProcessor[nIndex] == null )
        return false;

      return rs3dSoundProcessor[nIndex].GetRealSpace3DRunning();
    }

    bool GetSetupOccluders_TaskComplete()
    {
      return bSetupOccluders_TaskComplete;
    }

    /// <summary>
    /// Picks the room the source moves into when leaving sVirtualRoomID: the smallest other room
    /// still marked in. Rooms A of length 20 and B of length 5 give B's centre; none gives the
    /// source position.
    /// </summary>
    Vector3 GetRoomEntering(string sVirtualRoomID)
    {
      int iIndex = 0;

      for ( int z = 0; z < vroomList.Count; z++ )
      {
        // Writes by index into tempOutList, which FillVroomPool has already filled.
        if ( vroomList[z].bIn && (vroomList[z].sID != sVirtualRoomID) )
          tempOutList[iIndex++] = vroomList[z];
      }

      if ( iIndex > 0 )
      {
        // Sorting the entries just written by fLength makes index 0 the smallest room. Those
        // past them are left from earlier calls.
        if ( iIndex > 1 )
          tempOutList.Sort(0, iIndex, Comparer<virtualroomData>.Create((a, b) => a.fLength.CompareTo(b.fLength)));

        sCheckID = tempOutList[0].sID;

        // Looks the winner up again in vroomList to read its current centre.
        int nIndex = vroomList.FindIndex(CheckIDDelegate);

        tmpHOVR = vroomList[nIndex];

        return tmpHOVR.vCenter;
      }
      else
      {
        return this.transform.position;
      }

    }

    bool GetUpdateOccluders_TaskComplete()
    {
      return bUpdateOccluders_TaskComplete;
    }

    bool HandleIsPlaying(int nIndex)
    {
      return rs3dSoundProcessor[nIndex].spAudio.isPlaying;
    }

    void HandleFXReverb(int nIndex)
    {
      if ( theSoundOptions[nIndex].bFXReverb )
      {
        // FX reverb cycle: PLAYORIGINALCLIP runs until the original length is reached, then
        // PLAYFXCLIP counts fFXReverbLength of silence. After that a looping node goes back to the
        // original, and a non-looping one stops and enters RESET, which bypasses the spatializer.
        switch ( theSoundOptions[nIndex].eFXReverbState )
        {
          case FXReverbState.RESET:
            HandleResetFXReverb(nIndex);

            break;

          case FXReverbState.PLAYORIGINALCLIP:
            HandleOriginalClipFXReverb(nIndex);

            break;

          case FXReverbState.PLAYFXCLIP:
            HandleNullClipFXReverb(nIndex);

            break;
        }
      }

    }

    void HandleJukeBox()
    {
      // Play-rest mode moves on through the following clips; otherwise only the current clip is
      // tracked until it ends.
      if ( bJukeBox_PlayRest )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource Handling JukeBox: ", nCurJBClip, " current time: ",
            rs3d_GetTime(nCurJBClip), " clip length: ", rs3d_GetClipLength(nCurJBClip));

        // Estimates the time at the end of this step; a non-positive estimate leaves the previous
        // value in place.
        fCurJBLastTime_Temp = rs3d_GetTime(nCurJBClip) + Time.deltaTime;

        if ( fCurJBLastTime_Temp > 0.0f )
          fCurJBLastTime = fCurJBLastTime_Temp;

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource Last time = ", fCurJBLastTime);

        // A 3.0 s clip read at 2.99 s with deltaTime 0.02 gives 3.01, so the jukebox moves on.
        if ( fCurJBLastTime >= rs3d_GetClipLength(nCurJBClip) )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
              "RS3D_AudioSource Current jukebox clip playing: ", nCurJBClip);

          // Reset to a small positive value, so the next clip is not judged finished right away.
          fCurJBLastTime = 0.1f;

          int nNewIndex = nCurJBClip + 1;
          // Past the last node: with three clips, current index 2 gives 3, which is not below 3,
          // so the end is reached.
          if ( !(nNewIndex < rs3d_GetClipsCount()) )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
                "RS3D_AudioSource We've come to the end!");

            if ( bJukeBox_Loop )
            {
              if ( bLoggingOn && theLogHandler != null )
                theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
                  "RS3D_AudioSource Jukebox loop is on!");

              // Looping restarts at node 0; otherwise HandleJukeBox stops being called.
              nCurJBClip = 0;
              rs3d_PlaySound(nCurJBClip);
            }
            else
              bJukeBox_Playing = false;
          }
          else
          {
            nCurJBClip++;

            rs3d_PlaySound(nCurJBClip);
          }
        }
      }
      else
      {
        // Single-clip mode: the same end test, but it just stops the jukebox.
        fCurJBLastTime_Temp = rs3d_GetTime(nCurJBClip) + Time.deltaTime;

        if ( fCurJBLastTime_Temp > 0.0f )
          fCurJBLastTime = fCurJBLastTime_Temp;

        if ( fCurJBLastTime >= rs3d_GetClipLength(nCurJBClip) )
        {
          bJukeBox_Playing = false;
        }
      }

    }

    /// <summary>
    /// Times the silent half of the padded clip from deltaTime, since playback time would still be
    /// counting through it. With fFXReverbLength 2.0 and deltaTime 0.02, this takes about 100
    /// steps.
    /// </summary>
    void HandleNullClipFXReverb(int nIndex)
    {
      fElapsedLastTime_Temp += Time.deltaTime;

      if ( fElapsedLastTime_Temp > 0.0f )
        fElapsedTime = fElapsedLastTime_Temp;

      if ( fElapsedLastTime_Temp >= theSoundOptions[nIndex].fFXReverbLength )
      {
        // A non-looping node stops and goes to RESET; a looping one resets the timers and plays
        // its original part again.
        if ( !theSoundOptions[nIndex].bLoopSound )
        {
          fElapsedTime = 0.1f;
          fElapsedLastTime_Temp = 0.0f;

          rs3d_StopSound(nIndex);

          SetFXReverbState(nIndex, FXReverbState.RESET);
        }
        else
        {
          fElapsedTime = 0.0f;
          fElapsedLastTime_Temp = 0.0f;

          SetFXReverbState(nIndex, FXReverbState.PLAYORIGINALCLIP);
        }
      }
    }

    /// <summary>
    /// Uses playback time against rs3d_GetClipLength, which reads rsAudioClips and so returns the
    /// original length, not the doubled clip's: the switch falls where the silent half starts.
    /// </summary>
    void HandleOriginalClipFXReverb(int nIndex)
    {
      fElapsedLastTime_Temp =
        rs3d_GetTime(nIndex) + Time.deltaTime;

      if ( fElapsedLastTime_Temp > 0.0f )
        fElapsedTime = fElapsedLastTime_Temp;

      if ( fElapsedLastTime_Temp >= rs3d_GetClipLength(nIndex) )
      {
        fElapsedTime = 0.1f;

        fElapsedLastTime_Temp = 0.0f;

        SetFXReverbState(nIndex, FXReverbState.PLAYFXCLIP);
      }
    }

    void HandleResetFXReverb(int nIndex)
    {
      // Called every step while in RESET; it sets the spatializer's Bypass parameter to 1.
      rs3dSoundProcessor[nIndex].spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 1.0f);
    }

    bool IsIndexGood(int nIndex, string sMessage)
    {
      // Valid indexes are 0 to nNodeCount - 1; FindClipIndex's -1 for an unknown name fails here
      // and logs an error naming the calling method.
      if ( nIndex < 0 || nIndex >= nNodeCount )
      {
        Debug.LogError("Error: invalid index or string on RealSpace3D_AudioSource method: " + sMessage +
          " RS3D AudioSource: " + sSourceName);

        return false;
      }

      return true;
    }

    bool IsVirtualRoomChange_MuteSound(int nIndex = 0)
    {
      if ( IsIndexGood(nIndex, "IsVirtualRoomChange_MuteSound") )
      {
        return theSoundOptions[nIndex].bVirtualRoomChange_MuteSound;
      }
      return false;
    }

    void ListenerIsAlive(RealSpace3D_AudioListener _listener)
    {
      // Starts only once, and only in play mode; later alive events are ignored.
      if ( !bSoundSourceStarted && Application.isPlaying )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource::ListenerIsAlive - Calling SetupAndRunAudioSource.");

        SetupAndRunAudioSource(_listener);
      }
    }

    void ListenerIsDisabled()
    {
      // Pauses without clearing bWasPlaying, so ListenerIsEnabled can resume the same nodes.
      if ( !bSoundSourceStarted ) return;

      for ( int i = 0; i < nNodeCount; i++ )
      {
        if ( theSoundOptions[i].bWasPlaying )
          rs3d_PauseSound(i);
      }
    }

    void ListenerIsEnabled(RealSpace3D_AudioListener _listener)
    {
      // A listener enabled before this source started sets the source up; otherwise nodes that
      // were playing resume.
      if ( !bSoundSourceStarted )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource::ListenerIsEnabled - Calling SetupAndRunAudioSource.");

        SetupAndRunAudioSource(_listener);
      }
      else
      {
        for ( int i = 0; i < nNodeCount; i++ )
        {
          if ( theSoundOptions[i].bWasPlaying )
            rs3d_ResumeSound(i);
        }
      }
    }

    IEnumerator QuerySoundSourceResetComplete()
    {
      // Wraps WaitForResetCompleteReady, so DoSmoothSlidersUpdate can start it as one coroutine.
      yield return StartCoroutine(WaitForResetCompleteReady());
    }

    void RegisterForMessages()
    {
      // These are static events holding delegates to this instance. Every += here needs a matching
      // -= in UnregisterForMessages, which removes by target and method, so the new delegate built
      // there matches this one.
      if ( bSetupOccluders )
      {
        RealSpace3D_Occluder.OnOccluderAlive +=
          new RealSpace3D_Occluder.AliveAction(OccluderIsAlive);

        RealSpace3D_Occluder.OnOccluderDead +=
          new RealSpace3D_Occluder.DeadAction(OccluderIsDead);

        RealSpace3D_Occluder.OnOccluderDisable +=
          new RealSpace3D_Occluder.DisableAction(OccluderIsDisabled);

        RealSpace3D_Occluder.OnOccluderEnable +=
          new RealSpace3D_Occluder.EnableAction(OccluderIsEnabled);

        RealSpace3D_Occluder.OnOccluderMoving +=
          new RealSpace3D_Occluder.MovingAction(OccluderIsMoving);

        RealSpace3D_Occluder.OnOccluderTransStrength +=
          new RealSpace3D_Occluder.TransStrengthAction(OccluderStrengthChanged);

      }

      // Listener events are subscribed whatever the node types.
      RealSpace3D_AudioListener.OnListenerAlive +=
        new RealSpace3D_AudioListener.AliveAction(ListenerIsAlive);

      RealSpace3D_AudioListener.OnListenerDisabled +=
        new RealSpace3D_AudioListener.DisableAction(ListenerIsDisabled);

      RealSpace3D_AudioListener.OnListenerEnabled +=
        new RealSpace3D_AudioListener.EnableAction(ListenerIsEnabled);
    }

    static System.Array ResizeArray(System.Array oldArray,
      int nNewSize, out int nOldSize)
    {
      // A same-size request returns the same array. Otherwise a new array of the same element type
      // keeps min(old, new) elements and defaults the rest: 3 to 5 copies three, and 5 to 2 keeps
      // the first two.
      nOldSize = oldArray.Length;

      //if dimesion already size just return
      if ( nOldSize == nNewSize )
        return oldArray;

      Type tBaseType = oldArray.GetType().GetElementType();
      Array newArray = Array.CreateInstance(tBaseType, nNewSize);

      int preserveLength = System.Math.Min(nOldSize, nNewSize);
      if ( preserveLength > 0 )
        System.Array.Copy(oldArray, newArray, preserveLength);

      return newArray;
    }

    void SetCreateOccluders_TaskComplete(bool bFlag)
    {
      bCreateOccluders_TaskComplete = bFlag;
    }

    void SetOccluderCenter_TaskComplete(bool bFlag)
    {
      bSetOccluderCenter_TaskComplete = bFlag;
    }

    void SetFXReverbAudioClip(int nIndex)
    {
      AudioClip _clip = null;
      float[] _outData = null;
      // Reads the original clip's frequency, frame count and channel count, so the padded clip
      // matches its format.
      int _samplerate = rs3dSoundProcessor[nIndex].spAudio.clip.frequency;

      //Get current clip
      float[] _curData = new float[rs3dSoundProcessor[nIndex].spAudio.clip.
        samples * rs3dSoundProcessor[nIndex].spAudio.clip.channels];
      rs3dSoundProcessor[nIndex].spAudio.clip.GetData(_curData, 0);

      //Append null
      _outData = new float[rs3dSoundProcessor[nIndex].spAudio.clip.samples *
        rs3dSoundProcessor[nIndex].spAudio.clip.channels];

      // A silent block the same size as the original data, frames times channels floats.
      for ( int i = 0; i < _outData.Length; i++ )
        _outData[i] = 0.0f;

      // The new clip keeps the source's channels and rate and twice its frame count, so the
      // original data is followed by an equal stretch of silence for the reverb tail.
      _clip = AudioClip.Create("fxaudioclip",
        rs3dSoundProcessor[nIndex].spAudio.clip.samples * 2,
        rs3dSoundProcessor[nIndex].spAudio.clip.channels,
        _samplerate,
        false);

      //Append null
      _clip.SetData(_curData, 0);
      // The second write starts at the source's frame count, just after its last frame, and
      // fills the clip's second half.
      _clip.SetData(_outData, rs3dSoundProcessor[nIndex].spAudio.clip.samples);

      //Save temp clip and assign new clip
      _tempAudioClip = rs3dSoundProcessor[nIndex].
        spAudio.clip;

      // The node now plays the padded clip; _tempAudioClip keeps the original for DoDestroy.
      // Example: a 1 s stereo 44100 Hz clip gives 88200 floats, and the new clip holds 88200
      // frames, the last 44100 of them silent.
      rs3dSoundProcessor[nIndex].spAudio.clip = _clip;
    }

    void SetFXReverbState(int nIndex, FXReverbState eState)
    {
      // Writes into the node's array entry, so FixedUpdate's next HandleFXReverb sees the new
      // state.
      theSoundOptions[nIndex].eFXReverbState = eState;
    }

    void SetSetupOccluders_TaskComplete(bool bFlag)
    {
      bSetupOccluders_TaskComplete = bFlag;
    }

    void SetupAndRunAudioSource(RealSpace3D_AudioListener _listener)
    {
      //Only do this work one time when in player
      if ( Application.isPlaying )
      {

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: SetupAndRunAudioSource ", sSourceName,
            " called...", " : ", Time.realtimeSinceStartup);

        //attached active audio listener of parent; if this is null all else fall apart
        theAudioListener = _listener;

        //Increment counter so we can shutdown all RealSpace3d audio sources in the show
        //A later call, with theMiscDrone already set, does not count this source again
        if ( theMiscDrone == null )
          theLogHandler.IncRS3DAudioSourceCounter();

        // Set after the counting check above, so a second setup call does not count the source
        // twice.
        theMiscDrone = RealSpace3D_MiscDrone.Instance;

        // A source starting means play goes on, so a stale shutdown flag is cleared.
        theLogHandler.SetShuttingDown(false);

        theRoomCenter = this.transform.position;

        // FixedUpdate's next started step handles play-on-start.
        bDoOnce = true;

        bool bRegularSourcePresent;

        // Without an activated license, setup stops here and bAudioListenerPresent stays false, so
        // OnEnable and OnDisable do nothing.
        if ( !theAudioListener.GetLicenseActivated() )
        {
          string sError = "Error: RealSpace3D has signaled an error due to license key activation. Please stop the editor or build and activate your RS3D license so that you can experience 3D audio.";

          Debug.LogError(sError);

          bAudioListenerPresent = false;

          return;
        }

        //Do we have regular AudioSources in out array?
        //if we do we need to create occluders
        bRegularSourcePresent = false;
        // bRegularSourcePresent becomes true when any node is plain 3D, neither ambisonic nor
        // combined. Those nodes need the trigger setup below.
        for ( int i = 0; i < nNodeCount; i++ )
        {
          // One plain 3D node is enough to need the rigidbody and trigger below.
          if ( (theSoundOptions[i].bPlayAmbisonics == false) &&
            (theSoundOptions[i].bCombineAmbisonics == false) )
          {
            bRegularSourcePresent = true;
            break;
          }
        }

        //Add rigidbody -- ignore missing rigidbody messages
        //Create sound source trigger values
        if ( bRegularSourcePresent )
        {
          // A user rigidbody is kept as it is; only a missing one is added.
          theRigidBody = GetComponent<Rigidbody>();

          if ( theRigidBody == null )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_INTERNAL, true,
                "RS3D_AudioSource: ", sSourceName, " has no rigidbody. Adding one.");

            bOurRigidBody = true;

            theRigidBody = this.gameObject.AddComponent<Rigidbody>();

            // Kinematic with no gravity, so the added body neither falls nor gets pushed by
            // physics.
            theRigidBody.useGravity = false;
            theRigidBody.isKinematic = true;
            theRigidBody.hideFlags = HideFlags.None;
          }

          Collider _collider = GetComponent<Collider>();

          if ( _collider == null )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_INTERNAL, true,
                "RS3D_AudioSource: ", sSourceName, " has no collider. Adding one.");

            bOurBoxCollider = true;

            theBoxCollider = this.gameObject.AddComponent<BoxCollider>();

            // A small trigger box, 0.1 on each side, so the source reports trigger contacts
            // without blocking other colliders.
            theBoxCollider.isTrigger = true;
            theBoxCollider.size = theColliderSize;
            theBoxCollider.hideFlags = HideFlags.HideInInspector;
          }
        }

        //Create and sound virtual shoebox parent game object
        _theVirtualShoebox = this.transform.gameObject;

        // Outside any room at first, so the shoebox gizmo uses the default room size.
        SetVirtualShoeboxSize(false);

        //Set default room settings when player first starts
        SetVirtualRoomDefaultSettings();

        //Create list with default size of 20 elements
        vroomList = new List<virtualroomData>(20);

        //Create Virtual Room Pool
        vroomList_POOL = new Queue<virtualroomData>();

        //Fill up the pool
        FillVroomPool();

        //Allocate HIVR and HOVR temps
        tmpHIVR = new virtualroomData();
        // Scratch records used by the room methods for each lookup.
        tmpHOVR = new virtualroomData();


        //use for faster unmanaged occluder transfer
        planeData = new float[12];
        //Unmanaged memory allocation
        int sz = Marshal.SizeOf(planeData[0]) * planeData.Length;
        // The unmanaged buffer is owned by this component, allocated once and freed in OnDestroy.
        if ( _pDataBuffer == IntPtr.Zero )
          _pDataBuffer = Marshal.AllocHGlobal(sz);
      }

      // A player pref "RS3D_Abort" of 1 stops setup before any node starts, and
      // bAudioListenerPresent stays false.
      if ( _xmlDrone != null )
      {
        if ( _xmlDrone.GetPlayerPrefInt("RS3D_Abort") == 1 )
        {
          return;
        }
      }


      //This should only be executed once in player
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource::SetupAndRunAudioSource Sound Processors associated with: ", sSourceName, " are: ");

      // Logs each processor's name; it only logs.
      GetSoundProcessorNames();

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource::SetupAndRunAudioSource Starting SoundSource: ", sSourceName);

      //call start on sound source _sSoundSourceTag
      rs3d_StartSoundSource();

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource::SetupAndRunAudioSource Starting SoundSource completed on: ", sSourceName,
          " : ", Time.realtimeSinceStartup);

      //Used in editor
      //Handle clip switch in editor
      sSoundProcessorClipName = rs3dSoundProcessor[0].spAudio.clip.name;

      // Needs node 0 to have a processor with a clip and a clip in rsAudioClips; Awake guarantees
      // both in play mode unless a microphone node got no clip.
      sRSAudioClipName = rsAudioClips[0].name;

      //Must be done last
      bAudioListenerPresent = true;

      // bAudioListenerPresent is already true here, so OnEnable and OnDisable treat the source as
      // live.
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource::SetupAndRunAudioSource completed: ", sSourceName, " : ", Time.realtimeSinceStartup);
    }

    void SetUpdateOccluders_TaskComplete(bool bFlag)
    {
      bUpdateOccluders_TaskComplete = bFlag;
    }

    /// <summary>
    /// Each of these engine-flag setters forwards to the node's processor only after
    /// bSoundSourceStarted, so FixedUpdate's calls before start do nothing.
    /// </summary>
    void SetRealSpaceAmbisonicsRunning(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning(bFlag);
    }

    void SetRealSpaceAmbisonicsComboRunning(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboRunning(bFlag);
    }

    void SetRealSpaceAmbisonicsComboType(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboType(bFlag);
    }

    void SetRealSpace3DRunning(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpace3DRunning(bFlag);
    }

    unsafe void SetSoundSourcePtr(int nIndex)
    {
      // Hands the processor its own ID and pointer; ValidateStartSoundSource calls this right
      // after recording the ID.
      rs3dSoundProcessor[nIndex].SetSoundSourcePtr(rs3dSoundProcessor[nIndex].GetSoundSourceID(),
        rs3dSoundProcessor[nIndex].GetSoundSourcePtr());
    }

    void SetRealSpace3DComboRunning(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpace3DComboRunning(bFlag);
    }

    void SetRealSpace3DComboType(bool bFlag, int nIndex)
    {
      if ( bSoundSourceStarted )
        rs3dSoundProcessor[nIndex].SetRealSpace3DComboType(bFlag);
    }

    void SetupSoundOptions(out SoundOptions ssOpt)
    {
      // Defaults: volume, pitch and doppler 1; looping; play on start; plain 3D; reverb off with
      // state PLAYORIGINALCLIP; no mixer group; zero reflection levels. C# requires every field of
      // an out struct to be assigned before return, so a new SoundOptions field needs a line here.
      ssOpt.fVolume = 1.0f;
      ssOpt.fOriginalVolume = 1.0f;
      ssOpt.fPitch = 1.0f;
      ssOpt.fDopplerLevel = 1.0f;
      ssOpt.bFastSpatialization = false;
      ssOpt.bLoopSound = true;
      ssOpt.bMuteSound = false;
      ssOpt.bPlayOnStart = true;
      ssOpt.bPlay3DSound = true;
      ssOpt.bPlayAmbisonics = false;
      ssOpt.bCombineAmbisonics = false;
      ssOpt.bCombineAmbisonicsType = false; //Output
      ssOpt.bUseMicrophone = false;
      ssOpt.bShowSoundOptions = true;
      ssOpt.bWasPlaying = false;
      ssOpt.bOptimizePauseOn = false;
      ssOpt.bOptimizeResumeOn = false;
      ssOpt.bFXReverb = false;
      ssOpt.fFXReverbLength = 0.0f;
      //Can be changed later...
      ssOpt.eFXReverbState = FXReverbState.PLAYORIGINALCLIP;
      ssOpt.bDopplerDamper = false;
      ssOpt.bUseHRTFInterpolation = false;

      ssOpt.theAudioMixerGroup = null;

      ssOpt.bVirtualRoomChange_MuteSound = false;
      ssOpt.lfDirectArrival = 0.0f;
      ssOpt.lfEarlyReflections = 0.0f;
      ssOpt.lfLateTail = 0.0f;
    }

    void SetSoundSourcesDestroyed(bool bFlag)
    {
      // Read through GetSoundSourcesDestroyed by the occluder methods and OnDestroy.
      bSourcesDestroyed = bFlag;
    }

    void SetSoundSourceTag(string sTag)
    {
      _sSoundSourceTag = sTag;
    }

    void ShowSphere()
    {
      // Draws only once a shoebox object exists, that is after SetupAndRunAudioSource.
      if ( _theVirtualShoebox != null )
      {
        //remember gizmo matrix
        Matrix4x4 oldGizmosMatrix = Gizmos.matrix;

        //Draw valid source range
        Gizmos.color = Color.cyan;

        Gizmos.matrix = this.transform.localToWorldMatrix;

        Gizmos.DrawWireSphere(Vector3.zero, 1.0f);

        // Restores the gizmo matrix, so later gizmos are drawn in world space.
        Gizmos.matrix = oldGizmosMatrix;
      }
    }

    void ShowVirtualShoebox()
    {
      if ( _theVirtualShoebox != null )
      {
        //remember gizmo matrix
        Matrix4x4 oldGizmosMatrix = Gizmos.matrix;

        //Draw valid source range
        Gizmos.color = Color.green;

        // In a room the unit cube takes the display object's scale, so the box matches the room;
        // otherwise the default size is scaled by this transform.
        Gizmos.matrix = _theVirtualShoebox.transform.localToWorldMatrix;

        Gizmos.DrawWireCube(new Vector3(0, 0, 0), virtualShoeboxSize);
        Gizmos.DrawIcon(theRoomCenter, "RealSpace3D_AudioSource icon.png", true);

        Gizmos.matrix = oldGizmosMatrix;
      }
    }

    void SetVirtualShoeboxSize(bool bInVirtualRoom)
    {
      // Scaling by (1, 1, 1) leaves the default room size unchanged: 3.5 by 4.75 by 2.5.
      if ( bInVirtualRoom == true )
        virtualShoeboxSize = new Vector3(1.0f, 1.0f, 1.0f);
      else
        virtualShoeboxSize = Vector3.Scale(new Vector3(1.0f, 1.0f, 1.0f), theDefaultRoomSize);
    }

    void TurnOffOccluder(RaycastHit hitInfo, Vector3 theRoomCenter)
    {
      // The hit object must carry a RealSpace3D_Occluder; its tag finds the occluder in
      // theOccludersList.
      sCheckTag = hitInfo.transform.gameObject.
        GetComponent<RealSpace3D_Occluder>().GetTag();

      int nIndex = theOccludersList.FindIndex(CheckTagDelegate);

      if ( nIndex >= 0 )
      {
        //Big Change - because we have changed our occlusion logic
        //for portal hit we want to top the direct path, but 
        //our audio source to audio listener distance does this
        //for us
        theOccluderCenter = theRoomCenter;

        if ( theOccludersList[nIndex].isActiveAndEnabled )
        {
          // Turns the occluder off for this source's tag only, and only if it is enabled.
          theOccludersList[nIndex].SetActive(_sSoundSourceTag, 0);
        }

        // Re-sends the plane even when the occluder was already inactive.
        SetupOccluder(theOccludersList[nIndex]);
      }
    }

    void UnitySoundOn(bool bOn, int nIndex)
    {
      if ( rs3dSoundProcessor[nIndex] == null )
        return;

      // Unity's doppler and pan are zeroed in both modes, overriding the doppler level set in
      // CreateSoundProcessors.
      rs3dSoundProcessor[nIndex].spAudio.dopplerLevel = 0.0f;
      rs3dSoundProcessor[nIndex].spAudio.panStereo = 0.0f;

      // On is plain Unity playback with the spatializer off; off hands the AudioSource to the
      // spatializer plugin with spread 180.
      if ( bOn )
      {
        rs3dSoundProcessor[nIndex].spAudio.spread = 0.0f;
        rs3dSoundProcessor[nIndex].spAudio.spatialBlend = 0.0f;
        rs3dSoundProcessor[nIndex].spAudio.spatialize = false;
      }
      else
      {
        rs3dSoundProcessor[nIndex].spAudio.spread = 180.0f;
        rs3dSoundProcessor[nIndex].spAudio.spatialBlend = 0.0f;
        rs3dSoundProcessor[nIndex].spAudio.spatialize = true;
      }
    }

    void UnregisterForMessages()
    {
      // bSetupOccluders must still hold its Awake value, so the same set of events is removed as
      // was added.
      if ( bSetupOccluders )
      {
        RealSpace3D_Occluder.OnOccluderAlive -=
          new RealSpace3D_Occluder.AliveAction(OccluderIsAlive);

        RealSpace3D_Occluder.OnOccluderDead -=
          new RealSpace3D_Occluder.DeadAction(OccluderIsDead);

        RealSpace3D_Occluder.OnOccluderDisable -=
          new RealSpace3D_Occluder.DisableAction(OccluderIsDisabled);

        RealSpace3D_Occluder.OnOccluderEnable -=
          new RealSpace3D_Occluder.EnableAction(OccluderIsEnabled);

        RealSpace3D_Occluder.OnOccluderMoving -=
          new RealSpace3D_Occluder.MovingAction(OccluderIsMoving);

        RealSpace3D_Occluder.OnOccluderTransStrength -=
          new RealSpace3D_Occluder.TransStrengthAction(OccluderStrengthChanged);
      }

      RealSpace3D_AudioListener.OnListenerAlive -=
        new RealSpace3D_AudioListener.AliveAction(ListenerIsAlive);

      RealSpace3D_AudioListener.OnListenerDisabled -=
        new RealSpace3D_AudioListener.DisableAction(ListenerIsDisabled);

      RealSpace3D_AudioListener.OnListenerEnabled -=
        new RealSpace3D_AudioListener.EnableAction(ListenerIsEnabled);
    }

    void VirtualRoomChange_MuteSound(bool _bFlag, int nIndex = 0)
    {
      // Ignored while the component is inactive.
      if ( !isActiveAndEnabled )
        return;

      if ( IsIndexGood(nIndex, "VirtualRoomChange_MuteSound") )
      {
        theSoundOptions[nIndex].bVirtualRoomChange_MuteSound = _bFlag;
      }
    }

    IEnumerator WaitForResetCompleteReady()
    {
      bool bAllDone = false;

      while ( !bAllDone )
      {
        // The loop polls once a frame until the engine reports the reset done.
        if ( (bOptimize && GetListenerInSourceRange()) || !bOptimize )
        {
          // A reply of 1 ends the wait; there is no time limit.
          if ( _theSwitcher.QuerySoundSourceResetComplete(_sSoundSourceTag) == 1 )
            bAllDone = true;
        }
        else
          bAllDone = false;

        yield return null;
      }
    }

    #endregion


    // called once per frame, used if manual sound pitch, volume and doppler
    // mutation or user is loading sounds at run-time
    void Update()
    {
      //KLUDGE -- Used to turn virtual shoebox on an off in player.
      if ( Input.GetKey(";") )
        bShowVirtualShoebox = true;

      // Update runs in edit mode too because of ExecuteInEditMode.
      if ( Input.GetKey("'") )
        bShowVirtualShoebox = false;

      //used for inner editor monitoring
      if ( Application.isEditor )
      {
        // Editor only: if setup recorded a "Null" processor clip but the source's first clip is
        // not "Null", the real clip is swapped onto node 0 and played when playOnAwake is set.
        if ( rs3dSoundProcessor.Count > 0 )
        {
          //in order to see clip loads at edit time
          if ( sSoundProcessorClipName == "Null" && sRSAudioClipName != "Null" )
          {
            rs3dSoundProcessor[0].spAudio.clip = rsAudioClips[0];

            if ( rs3dSoundProcessor[0].spAudio.playOnAwake )
              rs3d_PlaySound(0);
          }
        }
      }

      if ( Application.isPlaying )
      {
        // Fallback start for a source that missed the listener events: it uses the first active,
        // enabled listener found.
        if ( theAudioListener == null )
        {
          // Found once and cached, so listeners added later reach this source only through the
          // events.
          if ( _listeners == null )
            _listeners = UnityEngine.Object.FindObjectsOfType<RealSpace3D_AudioListener>();

          if ( _listeners != null )
          {
            foreach ( RealSpace3D_AudioListener listener in _listeners )
            {
              if ( listener.isActiveAndEnabled )
              {
                //We rely on the fact that each audio listener recieved the events
                if ( bLoggingOn && theLogHandler != null )
                  theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                    "RS3D_AudioSource::Update - Calling SetupAndRunAudioSource.");

                // SetupAndRunAudioSource sets theAudioListener, which ends this search on later
                // frames.
                SetupAndRunAudioSource(listener);

                break;
              }
            }
          }
        }
      }
    }

    internal void AllocateFastSpatArray(BUILD_TARGETS theBuildTarget)
    {
      // Each platform array is created only if it is still null, sized nNodeCount; Android and iOS
      // default to fast spatialization on, desktop to off.
      if ( theBuildTarget == BUILD_TARGETS._ANDROID )
      {
        if ( bFastSpatState_Android == null )
        {
          try
          {
            bFastSpatState_Android = new bool[nNodeCount];
          }
          catch ( Exception ex )
          {
            Debug.LogError("RealSpace3D Errored creating FastSpatState_Android: " + ex);
          }


          for ( int i = 0; i < nNodeCount; i++ )
            bFastSpatState_Android[i] = true;
        }
      }
      else if ( theBuildTarget == BUILD_TARGETS._IOS )
      {
        if ( bFastSpatState_iOS == null )
        {
          try
          {
            bFastSpatState_iOS = new bool[nNodeCount];
          }
          catch ( Exception ex )
          {
            Debug.LogError("RealSpace3D Errored creating FastSpatState_Android: " + ex);
          }

          for ( int i = 0; i < nNodeCount; i++ )
            bFastSpatState_iOS[i] = true;
        }
      }
      else
      {
        if ( bFastSpatState_Desktop == null )
        {
          try
          {
            bFastSpatState_Desktop = new bool[nNodeCount];
          }
          catch ( Exception ex )
          {
            Debug.LogError("RealSpace3D Errored creating FastSpatState_Android: " + ex);
          }

          for ( int i = 0; i < nNodeCount; i++ )
            bFastSpatState_Desktop[i] = false; //Default on all desktops should be off
        }
      }
    }

    void AssignOccluder(string sOccluderTag, ref Vector3 v3TopLeft, ref Vector3 v3TopRight,
      ref Vector3 v3BottomRight, ref Vector3 v3BottomLeft, ref Vector3 theOccluderCenter)
    {
      // No engine calls after teardown.
      if ( GetSoundSourcesDestroyed() )
        return;

      // The corner order written here is the order the engine reads from the buffer.
      planeData[0] = v3TopLeft.x;
      planeData[1] = v3TopLeft.y;
      planeData[2] = v3TopLeft.z;

      planeData[3] = v3TopRight.x;
      planeData[4] = v3TopRight.y;
      planeData[5] = v3TopRight.z;

      planeData[6] = v3BottomRight.x;
      planeData[7] = v3BottomRight.y;
      planeData[8] = v3BottomRight.z;

      planeData[9] = v3BottomLeft.x;
      planeData[10] = v3BottomLeft.y;
      planeData[11] = v3BottomLeft.z;

      // Copy the array to unmanaged memory.
      Marshal.Copy(planeData, 0, _pDataBuffer, planeData.Length);

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " AssignOccluder calling rs3d_vsEngine to SetOccluder.");

      for ( int i = 0; i < nNodeCount; i++ )
      {
        if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " AssignOccluder setting!");

        // Sent once per 3D node under that node's tag, with four vertices and the occluder centre;
        // ambisonic nodes get no occluder.
        if ( theSoundOptions[i].bPlay3DSound )
          _theSwitcher.SetOccluder(rs3dSoundProcessor[i].GetSoundSourceTag(),
            sOccluderTag, _pDataBuffer, 4, theOccluderCenter.x,
            theOccluderCenter.y, theOccluderCenter.z);
        else
        {
          if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " Audio Clip is Ambisonic and skipping.");
        }

      }

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " AssignOccluder calling rs3d_vsEngine to SetOccluder completed.");
    }

    void AssignOccluderStrength(string sOccluderTag, double lfStrength)
    {
      // Same per-node sending as AssignOccluder, but only the strength value.
      if ( GetSoundSourcesDestroyed() )
        return;

      for ( int i = 0; i < nNodeCount; i++ )
      {
        if ( theSoundOptions[i].bPlay3DSound )
          _theSwitcher.SetOccluderStrength(rs3dSoundProcessor[i].GetSoundSourceTag(),
            sOccluderTag, lfStrength);
        else
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " Audio Clip is Ambisonic and skipping.");

        }
      }

    }

    void DisposeAllOccluders()
    {
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " Disposing occluders.");

      // An empty list returns early; otherwise the list ends up empty whichever entries the loop
      // removed.
      if ( theOccludersList.Count == 0 )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " No occluders.");

        return;
      }

      // Iterates a reversed copy, so removing from theOccludersList does not disturb the loop.
      List<RealSpace3D_Occluder> reverseList =
        theOccludersList.AsEnumerable().Reverse().ToList();

      foreach ( RealSpace3D_Occluder o in reverseList )
      {
        if ( o == null || !o.isActiveAndEnabled )
          continue; //Could occurr on application quit when we set null theOccludersList

        theOccludersList.Remove(o);
      }

      // Also drops the null or disabled entries the loop skipped. Only the local list is emptied;
      // no engine call is made.
      theOccludersList.Clear();

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " Disposing occluders completed.");
    }

    void SetOccluderCenter()
    {
      if ( GetSoundSourcesDestroyed() )
        return;

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " SetOccluderCenter called.");

      SetOccluderCenter_TaskComplete(false);

      // The first room flagged current supplies the centre; with none, the source position does.
      bCheckCurrent = true;
      //See if we are in a virtual room
      int nIndex = vroomList.FindIndex(CheckCurrentDelegate);

      if ( nIndex >= 0 )
      {
        theOccluderCenter = vroomList[nIndex].vCenter;
      }
      else
      {
        theOccluderCenter = this.transform.position;
      }

      SetOccluderCenter_TaskComplete(true);

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " SetOccluderCenter completed.");
    }

    private void HandleOccluderMoved(RealSpace3D_Occluder theOccluder)
    {
      // Ignored after teardown or while this component is inactive.
      if ( GetSoundSourcesDestroyed() || !isActiveAndEnabled )
        return;

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " HandleOccluderMoved called.");

      SetOccluderCenter_TaskComplete(false);

      // An occluder moving before it was registered is added to the list here.
      if ( !theOccludersList.Contains(theOccluder) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " HandleOccluderMoved adding: ", theOccluder.name,
            " to theOccludersList.");

        theOccludersList.Add(theOccluder);
      }

      //Occluder MUST be in source range
      if ( IsOccluderInSourceRange(theOccluder.transform.position,
        this.transform.position) )
      {
        if ( theOccluder.isActiveAndEnabled )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " Assigning occluder strength and setup: ", theOccluder,
              " (", theOccluder.GetTag(), ")");

          AssignOccluderStrength(theOccluder.GetTag(), theOccluder.GetStrength());
          SetupOccluder(theOccluder);
        }
      }

      SetOccluderCenter_TaskComplete(true);

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " HandleOccluderMoved completed.");
    }

    //Handle position of sound source move
    private void HandleSoundSourceMoved()
    {
      // Occluders follow source movement only outside virtual rooms; inside one, the room centre
      // is the reference.
      if ( (GetSoundSourcesDestroyed() == true) ||
        (sVirtualRoomInUse != "Default_VirtualRoom") || !isActiveAndEnabled )
        return;

      //See if the position of the sound source changed
      v3CurrPos = this.transform.position;

      if ( v3CurrPos != v3LastPos )
      {
        // Skipped while an UpdateOccluders is in progress, but v3LastPos is still updated below,
        // so the move is not retried.
        if ( GetUpdateOccluders_TaskComplete() )
        {
          theOccluderCenter = this.transform.position;

          UpdateOccluders();
        }
      }

      v3LastPos = v3CurrPos;
    }

    bool IsOccluderInSourceRange(Vector3 theOccluder, Vector3 theSourcePosition)
    {
      // Inclusive: with max 15 and room length 0, an occluder exactly 15 units away counts.
      if ( Vector3.Distance(theOccluder, theSourcePosition) <=
        (fSoundRange_MaxDist + fVirtualRoomLength) )
        return true;
      else
        return false;
    }

    void SetupOccluder(RealSpace3D_Occluder theOccluder)
    {
      // Returns without sending in edit mode, before any node started, or for a disabled occluder.
      if ( !Application.isPlaying )
        return;

      if ( !theOccluder.isActiveAndEnabled )
        return;

      if ( !bSoundSourceStarted )
        return;


      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " SetupOccluder called.");

      SetSetupOccluders_TaskComplete(false);

      Vector3 v3TopLeft;
      Vector3 v3TopRight;
      Vector3 v3BottomRight;
      Vector3 v3BottomLeft;

      // Sends with the current theOccluderCenter, so callers set the centre first.
      theOccluder.GetVertices(out v3TopLeft, out v3TopRight, out v3BottomRight, out v3BottomLeft);

      //Send plane to engine
      AssignOccluder(theOccluder.GetTag(), ref v3TopLeft, ref v3TopRight, ref v3BottomRight, ref v3BottomLeft,
        ref theOccluderCenter);

      SetSetupOccluders_TaskComplete(true);

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " SetupOccluder completed.");

    }


    void UpdateOccluders()
    {
      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " UpdateOccluders called.");

      SetUpdateOccluders_TaskComplete(false);

      for ( int i = 0; i < theOccludersList.Count; i++ )
      {
        // Null entries, such as destroyed occluders, are skipped.
        if ( theOccludersList[i] == null )
          continue;

        // A disabled or already active occluder only gets its plane re-sent; while this component
        // is active, the rest of the loop is skipped for it.
        if ( (theOccludersList[i].isActiveAndEnabled == false) ||
          (theOccludersList[i].GetActive() == 1) )
        {
          SetupOccluder(theOccludersList[i]);

          if ( isActiveAndEnabled )
            continue;
        }

        //This is critical to restore strength when going from in a virutal room to outside
        if ( IsOccluderInSourceRange(theOccludersList[i].transform.position,
          this.transform.position) )
        {
          AssignOccluderStrength(theOccludersList[i].GetTag(),
            theOccludersList[i].GetStrength());


          // Inactive but enabled occluders in range are switched on for this source and re-sent,
          // unless a crossing is in progress.
          if ( !bCrossingOccluder )
          {
            if ( theOccludersList[i].isActiveAndEnabled )
            {
              theOccludersList[i].SetActive(_sSoundSourceTag, 1);

              SetupOccluder(theOccludersList[i]);
            }
          }
        }

      }

      SetUpdateOccluders_TaskComplete(true);

      if ( bLoggingOn && theLogHandler != null && GetDeepLogging() )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " UpdateOccluders completed.");
    }

    //Handle start error message
    int ValidateStartSoundSource(RealSpace3D_StatusCodes.vsSTATUS kResult, int nIndex,
      AUDIO_PLAYBACK ePlaybackType)
    {
      // The license-limit code gets its own message. Any other failure logs the engine's text for
      // the code; both stop the node and return the code unchanged.
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " ValidateStartSoundSource called.");

      if ( kResult == RealSpace3D_StatusCodes.vsSTATUS.kERROR_INDIE_LICENSE_LIMIT )
      {
        string sError =
          "Error: Your RealSpace3D license allows only 4 sound sources. Please remove one or more sound source(s) in order for RealSpace3D to run properly.";

        Debug.LogError(sError);

        SetRealSpace3DRunning(false, nIndex);

        return (int)kResult;
      }
      else if ( kResult != RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS )
      {
        string sError =
          "Error: RealSpace3D failed to set Sound Source for: " + sSourceName +
          " for playback type: " + ePlaybackType +
          " Error code: " + kResult + " - " + theErrorMsg.GetErrorMsg(kResult);

        Debug.LogError(sError);

        SetRealSpace3DRunning(false, nIndex);

        return (int)kResult;
      }

      if ( kResult == RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS )
      {
        // Records the engine ID under the node's type before SetSoundSourcePtr reads it.
        if ( theSoundOptions[nIndex].bPlayAmbisonics )
          rs3dSoundProcessor[nIndex].SetSoundSourceID_Ambisonic();
        else
          rs3dSoundProcessor[nIndex].SetSoundSourceID_Spatializer();

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " Spatializer Plugin ID: ",
            rs3dSoundProcessor[nIndex].GetSoundSourceID());

        SetSoundSourcePtr(nIndex);

        //Set huge loop makes it easier for developers to loop audio
        //clip,but can override in AudioSource setting dialog
        if ( theSoundOptions[nIndex].bLoopSound )
          rs3d_LoopSound(true, nIndex);

        // Starts the processing path matching the node's type: 3D combined, plain 3D, combined
        // ambisonics or plain ambisonics.
        if ( theSoundOptions[nIndex].bPlay3DSound &&
            theSoundOptions[nIndex].bCombineAmbisonics )
        {
          rs3dSoundProcessor[nIndex].SetRealSpace3DComboType(
            theSoundOptions[nIndex].bCombineAmbisonicsType);

          rs3dSoundProcessor[nIndex].SetRealSpace3DComboRunning(true);
        }
        else if ( theSoundOptions[nIndex].bPlay3DSound )
        {
          rs3d_SetPlay3DSound(theSoundOptions[nIndex].bPlay3DSound, nIndex);
        }
        else
        {
          if ( theSoundOptions[nIndex].bCombineAmbisonics )
          {
            rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboRunning(true);
            rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsComboType(
              theSoundOptions[nIndex].bCombineAmbisonicsType);
          }
          else
            rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning(true);
        }

        //Give signal handler so we might able to do things after
        //the audio source is opened
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " ValidateStartSoundSource - SoundSource started.");

        // One started node is enough to mark the whole source started.
        bSoundSourceStarted = true;
      }

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " ValidateStartSoundSource completed.");

      return (int) RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS;
    }

    //Handle occluders
    private void OccluderIsAlive(RealSpace3D_Occluder theOccluder)
    {
      // Every live occluder is registered with the engine and marked active for this source's tag
      // before its plane and strength are sent.
      theOccludersList.Add(theOccluder);

      // Registers the occluder's tag with the engine before the plane is sent.
      _theSwitcher.CreateOccluder(theOccluder.GetTag());

      theOccluder.SetActive(_sSoundSourceTag, 1);

      SetupOccluder(theOccluder);

      // SetupOccluder also returns early outside play mode; strength is sent only while playing.
      if ( UnityEngine.Application.isPlaying )
        AssignOccluderStrength(theOccluder.GetTag(), theOccluder.GetStrength());
    }

    private void OccluderIsDead(RealSpace3D_Occluder theOccluder)
    {
      // After teardown, dead occluders are ignored.
      if ( GetSoundSourcesDestroyed() )
        return;

      if ( theOccludersList.Contains(theOccluder) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " removing occluder: ", theOccluder.name,
            " (", theOccluder.GetTag(), ")");

        theOccludersList.Remove(theOccluder);
      }
    }

    /// <summary>
    /// Disabling turns the occluder off for this source, recomputes the centre and re-sends the
    /// plane.
    /// </summary>
    private void OccluderIsDisabled(RealSpace3D_Occluder theOccluder)
    {
      if ( !theOccludersList.Contains(theOccluder) )
        return;

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " disabling occluder: ", theOccluder.name,
          " (", theOccluder.GetTag(), ")");

      theOccluder.SetActive(_sSoundSourceTag, 0);

      SetOccluderCenter();

      SetupOccluder(theOccluder);
    }

    private void OccluderIsEnabled(RealSpace3D_Occluder theOccluder)
    {
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " OccluderIsEnabled calling SetOccluderCenter.");

      // Dropped if a centre or setup task is in progress; the occluder is then handled by a later
      // update.
      if ( GetOccluderCenter_TaskComplete() && GetSetupOccluders_TaskComplete() )
      {
        theOccluder.SetActive(_sSoundSourceTag, 1);

        SetOccluderCenter();

        SetupOccluder(theOccluder);
      }
    }

    private void OccluderIsMoving(RealSpace3D_Occluder theOccluder)
    {
      // Ignored while this component or the occluder is inactive.
      if ( !isActiveAndEnabled || !theOccluder.isActiveAndEnabled )
        return;

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " OccluderIsMoving called.");

      //We only go to calculations if occluder is in source range
      if ( IsOccluderInSourceRange(theOccluder.transform.position, this.transform.position) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " OccluderIsMoving calling HandleOccluderMoved.");

        // In range, HandleOccluderMoved can send the plane and the call below can send it again.
        if ( GetOccluderCenter_TaskComplete() )
          HandleOccluderMoved(theOccluder);
      }

      // The plane is re-sent even for occluders out of range, unless a setup is in progress.
      if ( GetSetupOccluders_TaskComplete() )
        SetupOccluder(theOccluder);
    }

    //Each occluder 
    private void OccluderStrengthChanged(string sOccluderTag)
    {
      // Matches the first occluder whose tag contains sOccluderTag as a substring.
      if ( !isActiveAndEnabled )
        return;

      if ( UnityEngine.Application.isPlaying )
      {
        RealSpace3D_Occluder _occluder =
          theOccludersList.Find(x => x.GetTag().Contains(sOccluderTag));

        if ( _occluder == null || !_occluder.isActiveAndEnabled )
          return;

        AssignOccluderStrength(sOccluderTag, _occluder.GetStrength());
      }
    }
    //------Interface Methods

    #region "RealSpace3D AudioSource - Internal Interface Methods"
    //Get and Set Methods

    //Set playback type to sound source
    internal AMBISONICS_TYPE ambisonicsType
    {
      // Backing store eAMBISONICS_Type; the setter changes only the stored value.
      get
      {
        return eAMBISONICS_Type;
      }

      set
      {
        eAMBISONICS_Type = value;
      }
    }

    //Set attenuation type to sound source
    internal ATTENUATION_Type attenuationType
    {
      // Read by CreateSoundProcessors when each AudioSource is built.
      get
      {
        return eATTENUATION_Type;
      }

      set
      {
        eATTENUATION_Type = value;
      }
    }

    internal void DoSmoothSlidersUpdate()
    {
      // Returns at once; the coroutine waits until the engine reports the reset done.
      StartCoroutine(QuerySoundSourceResetComplete());
    }

    //Rescale the sound range by the unit scale factor
    internal void DoUnitScaleFactorChangeWork(float fScaleFactor)
    {
      // Skipped only in play mode while inactive; in edit mode the ranges are rescaled.
      if ( Application.isPlaying && !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Divides both ranges: a factor of 2 turns 0.5 and 15 into 0.25 and 7.5. Existing
      // AudioSources keep their distances until rebuilt.
      fSoundRange_MinDist /= fScaleFactor;
      fSoundRange_MaxDist /= fScaleFactor;
    }

    //Get Methods
    internal bool GetAudioListenerPresent()
    {
      return bAudioListenerPresent;
    }

    internal bool GetDeepLogging()
    {
      return bDeepLogging;
    }

    internal bool GetFXReverb(int nIndex)
    {
      // False while inactive or for an invalid index.
      if ( !isActiveAndEnabled )
        return false;

      if ( IsIndexGood(nIndex, "rs3d_SetFXReverb") )
      {
        return theSoundOptions[nIndex].bFXReverb;
      }

      return false;
    }

    internal bool GetListenerInSourceRange()
    {
      // Needs theAudioListener set, so it is reached only after setup.
      if ( (theAudioListener.transform == null) || (this.transform == null) )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " the RS3D AudioListener does not have a transfrorm.");

        return false;
      }

      Vector3 v3ListenerPos = theAudioListener.transform.position;

      Vector3 v3SourcePos = this.transform.position;

      //Max distance plus some extra so when listener comes back into range 
      //sound will not click
      if ( (v3ListenerPos - v3SourcePos).magnitude <
        (fSoundRange_MaxDist + 0.5f) )
        return true;

      return false;
    }

    //Logging utility -- dont delete
    internal void GetSoundProcessorNames()
    {
      // Logs each live processor's name; it changes nothing.
      if ( rs3dSoundProcessor == null )
        return;

      for ( int i = 0; i < rs3dSoundProcessor.Count; i++ )
      {
        if ( rs3dSoundProcessor[i] != null )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              rs3dSoundProcessor[i].GetSoundProcessorName());
        }
      }
    }

    internal bool GetSoundSourcesDestroyed()
    {
      return bSourcesDestroyed;
    }

    internal bool GetSoundSourceInVirtualRoom(string sVirtualRoomID)
    {
      // An empty list or an unknown ID returns false.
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
      return bSoundSourceStarted;
    }

    internal bool GetSoundSourceStartedByListener()
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // Flag set by SetSoundSourceStartedByListener.
      return bStartedByListener;
    }

    public bool GetSoundSourceSetByVirtualRoom()
    {
      return bSoundSourceSetByVirtualRoom;
    }

    internal string GetSoundSourceTag()
    {
      return _sSoundSourceTag;
    }

    internal eTRIGGERSTATE GetTriggerState(string sVirtualRoomID)
    {
      // An empty list or an unknown ID returns eNONE.
      if ( vroomList.Count == 0 )
        return eTRIGGERSTATE.eNONE;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return eTRIGGERSTATE.eNONE;

      return vroomList[nIndex].theTriggerState;
    }

    internal bool GetUnityNAPVersion()
    {
      // Asks the platform switcher; Awake stores the answer in bUnityVersion_NAP.
      return _theSwitcher.IsUnityNAPVersion();
    }

    internal bool GetVirtualRoomDetected()
    {
      return bVirtualRoomDetected;
    }

    internal string GetVirtualRoomInUse()
    {
      return sVirtualRoomInUse;
    }

    internal void HandleInVirtualRoom(string sID, string sName, float fLength, Vector3 vCenter,
      GameObject roomDisplay, bool bResetFlag)
    {
      // Counts the rooms flagged bSortIn. When more than one is flagged, the smallest flagged room
      // wins: with A of length 10 and B of length 4, entering B makes B current, and entering A
      // changes nothing.
      int iSortIn = 0;

      // Stored whatever the outcome below, so occluder range checks use the entered room's length.
      fVirtualRoomLength = fLength;

      for ( int z = 0; z < vroomList.Count; z++ )
      {
        if ( vroomList[z].bSortIn )
          iSortIn++;
      }

      if ( iSortIn > 1 )
      {
        iSortIn = 0;

        for ( int i = 0; i < vroomList.Count; i++ )
        {
          // Clears current on every room before picking the winner.
          tmpHIVR = vroomList[i];

          tmpHIVR.bCurrent = false;

          vroomList[i] = tmpHIVR;

          // The rooms sorted in fill the front of tempInList, which FillVroomPool grows in steps
          // of the pool size. Entries past them are left from earlier calls.
          if ( vroomList[i].bSortIn )
            tempInList[iSortIn++] = vroomList[i];
        }

        if ( iSortIn >= 2 )
        {
          // Only the entries just written are sorted, so a room left earlier cannot come first.
          tempInList.Sort(0, iSortIn, Comparer<virtualroomData>.Create((a, b) => a.fLength.CompareTo(b.fLength)));

          if ( tempInList[0].sID == sID )
            DoInVirtualRoomWork(tempInList[0].sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
        }
        else
          DoInVirtualRoomWork(tempInList[0].sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
      }
      else
      {
        // With at most one flagged room, the old current room loses its flag and the entered room
        // is taken at once.
        bCheckCurrent = true;
        int nIndex = vroomList.FindIndex(CheckCurrentDelegate);

        if ( nIndex >= 0 )
        {
          tmpHIVR = vroomList[nIndex];

          tmpHIVR.bCurrent = false;

          vroomList[nIndex] = tmpHIVR;
        }

        DoInVirtualRoomWork(sID, sID, sName, fLength, vCenter, roomDisplay, bResetFlag);
      }
    }

    internal void HandleOutVirtualRoom(string sID)
    {
      sCheckID = sID;

      // The room is marked out below and the smallest remaining room is picked; with none left,
      // every room is cleared and defaults return.
      virtualroomData _virtRoom =
        vroomList.Find(CheckIDDelegate);

      // Find returns null when no ID matches: the room is unknown and nothing changes.
      if ( _virtRoom == null || _virtRoom.sID == null )
        return;

      _virtRoom.bCurrent = false;
      _virtRoom.bIn = false;
      _virtRoom.bSortIn = false;

      sCheckID = sID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      vroomList[nIndex] = _virtRoom;

      int iIndex = 0;

      // Candidates are the rooms still flagged bSortIn after the one just left was unflagged.
      for ( int z = 0; z < vroomList.Count; z++ )
      {
        if ( vroomList[z].bSortIn )
          tempOutList[iIndex++] = vroomList[z];
      }

      if ( iIndex > 0 )
      {
        // Only the entries just written are sorted: those past them are left from earlier exits.
        if ( iIndex > 1 )
          tempOutList.Sort(0, iIndex, Comparer<virtualroomData>.Create((a, b) => a.fLength.CompareTo(b.fLength)));

        sCheckID = tempOutList[0].sID;

        nIndex = vroomList.FindIndex(CheckIDDelegate);

        tmpHOVR = vroomList[nIndex];

        // The winner becomes current and the source is reset to its display, centre and flag.
        tmpHOVR.bCurrent = true;

        vroomList[nIndex] = tmpHOVR;

        SetVirtualRoomInUse(tmpHOVR.sID);

        ResetSoundSource(tmpHOVR.roomDisplay, tmpHOVR.vCenter, tmpHOVR.bResetFlag);
      }
      else
      {
        // No room left: every record is cleared, including rooms never entered.
        for ( int z = 0; z < vroomList.Count; z++ )
        {
          tmpHOVR = vroomList[z];

          tmpHOVR.bCurrent = false;
          tmpHOVR.bIn = false;
          tmpHOVR.bSortIn = false;

          vroomList[z] = tmpHOVR;
        }

        SetVirtualRoomInUse("Default_VirtualRoom");

        // Resets the source to its own position, once it has started.
        SetVirtualRoomDefaultSettings();
      }
    }

    internal void InitVirtualRoomEntry(string sVirtualRoomID, string sName,
       float fRoomLength)
    {
      if ( vroomList.Count > 0 )
      {
        // A new ID takes a record from the pool; a known ID has its record reset to not entered.
        sCheckID = sVirtualRoomID;
        bool bFlag = vroomList.Exists(CheckIDDelegate);

        if ( bFlag == false )
        {
          // Dequeue needs a non-empty pool; the refill at the end keeps it non-empty.
          virtualroomData newRoomData = vroomList_POOL.Dequeue();

          newRoomData.sID = sVirtualRoomID;
          newRoomData.sName = sName;
          newRoomData.bSortIn = true;
          newRoomData.bIn = false;
          newRoomData.bCurrent = false;
          newRoomData.fLength = fRoomLength;
          newRoomData.roomDisplay = null;
          newRoomData.bResetFlag = false;
          newRoomData.fInOut_VirtualRoomTime = 0.0f;
          newRoomData.bSoundSourceInVirtualRoom = false;
          newRoomData.theTriggerState = eTRIGGERSTATE.eNONE;

          //use pool but list is dynamic

          vroomList.Add(newRoomData);
        }
        else
        {
          sCheckID = sVirtualRoomID;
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
      }
      else
      {
        // First room: the same as a new ID, without the lookup.
        virtualroomData newRoomData = vroomList_POOL.Dequeue();

        newRoomData.sID = sVirtualRoomID;
        newRoomData.sName = sName;
        newRoomData.bSortIn = true;
        newRoomData.bIn = false;
        newRoomData.bCurrent = false;
        newRoomData.fLength = fRoomLength;
        newRoomData.roomDisplay = null;
        newRoomData.bResetFlag = false;
        newRoomData.fInOut_VirtualRoomTime = 0.0f;
        newRoomData.bSoundSourceInVirtualRoom = false;
        newRoomData.theTriggerState = eTRIGGERSTATE.eNONE;

        //use pool but list is dynamic
        vroomList.Add(newRoomData);
      }

      // Refills once the tenth pooled record is used, so the next Dequeue has records.
      if ( vroomList_POOL.Count == 0 )
        FillVroomPool();
    }

    internal float InOutTime_GetTime(string sVirtualRoomID)
    {
      // An empty list or an unknown ID gives 0.
      if ( vroomList.Count == 0 )
        return 0.0f;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return 0.0f;

      return vroomList[nIndex].fInOut_VirtualRoomTime;
    }

    internal void InOutTime_Reset(float fTime, string sVirtualRoomID)
    {
      if ( vroomList.Count == 0 )
        return;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return;

      // Stores fTime as the room's countdown start.
      tmpHIVR = vroomList[nIndex];

      tmpHIVR.fInOut_VirtualRoomTime = fTime;

      vroomList[nIndex] = tmpHIVR;
    }

    internal void InOutTime_Update(float fDeltaTime, string sVirtualRoomID)
    {
      if ( vroomList.Count == 0 )
        return;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return;

      tmpHIVR = vroomList[nIndex];

      // Counts down: reset to 2.0 and updated with 0.02 each step, it reaches 0 after 100 steps.
      tmpHIVR.fInOut_VirtualRoomTime -= fDeltaTime;

      vroomList[nIndex] = tmpHIVR;
    }

    internal bool IsParentEnabled()
    {
      // activeSelf reads the parent's own flag, not whether its hierarchy is active; a parent is
      // required.
      return this.transform.parent.gameObject.activeSelf;
    }

    //Handle virtual rooms find occluders
    internal void ResetSoundSource(string sVirtualRoomID, GameObject _virtualRoomDisplay,
      Vector3 _theRoomCenter, bool bResetFlag)
    {
      // Stores the room's display, centre and flag, then resets from the stored record.
      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);
      tmpHIVR = vroomList[nIndex];
      tmpHIVR.roomDisplay = _virtualRoomDisplay;
      tmpHIVR.vCenter = _theRoomCenter;
      tmpHIVR.bResetFlag = bResetFlag;
      vroomList[nIndex] = tmpHIVR;

      ResetSoundSource(vroomList[nIndex].roomDisplay, vroomList[nIndex].vCenter, vroomList[nIndex].bResetFlag);
    }

    internal void ResetSoundSource(GameObject _virtualRoomDisplay, Vector3 _theRoomCenter,
      bool bResetFlag)
    {
      // The shoebox and centre always change; node resets and occluder updates follow only when no
      // centre or update task is in progress.
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " ResetSoundSource called");

      // Unity's bool conversion: a missing or destroyed display falls back to this GameObject and
      // the default size.
      if ( _virtualRoomDisplay )
      {
        _theVirtualShoebox = _virtualRoomDisplay;

        SetVirtualShoeboxSize(true);
      }
      else
      {
        _theVirtualShoebox = this.transform.gameObject;

        SetVirtualShoeboxSize(false);
      }

      theRoomCenter = _theRoomCenter;

      if ( GetOccluderCenter_TaskComplete() &&
        GetUpdateOccluders_TaskComplete() )
      {
        // The centre comes from the current room, or the source position outside rooms.
        SetOccluderCenter();

        for ( int i = 0; i < nNodeCount; i++ )
        {
          // Ambisonic and combined 3D nodes are not reset; only plain 3D nodes are.
          if ( (rs3dSoundProcessor[i] == null) ||
            (theSoundOptions[i].bPlayAmbisonics == true) )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource: ", sSourceName, " Ambisonics Skipping ResetSoundSource");

            continue;
          }

          if ( (theSoundOptions[i].bPlay3DSound == true) &&
            (theSoundOptions[i].bCombineAmbisonics == true) )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource: ", sSourceName, " 3D Combo Skipping ResetSoundSource");

            continue;
          }

          // Re-applies the node's doppler, fast spatialization, playing state and reflection
          // levels.
          rs3dSoundProcessor[i].ResetSoundSource(
            theSoundOptions[i].bDopplerDamper,
            theSoundOptions[i].bFastSpatialization,
            rs3dSoundProcessor[i].spAudio.isPlaying,
            theSoundOptions[i].lfDirectArrival,
            theSoundOptions[i].lfEarlyReflections,
            theSoundOptions[i].lfLateTail);
        }

        // Runs after the new centre is set, so planes are sent relative to it.
        UpdateOccluders();

        // From now on FixedUpdate leaves theRoomCenter where this reset put it if the flag is
        // true.
        SetSoundSourceSetByVirtualRoom(bResetFlag);
      }

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " ResetSoundSource completed");
    }

    internal void SetDeepLogging(bool bFlag)
    {
      bDeepLogging = bFlag;
    }

    internal void SetSoundSourceInVirtualRoom(bool bFlag, string sVirtualRoomID)
    {
      // An empty list or an unknown ID changes nothing.
      if ( vroomList.Count == 0 )
        return;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return;

      tmpHIVR = vroomList[nIndex];

      tmpHIVR.bSoundSourceInVirtualRoom = bFlag;

      vroomList[nIndex] = tmpHIVR;
    }

    internal void SetSoundSourceStartedByListener(bool bFlag)
    {
      // Ignored while inactive.
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      bStartedByListener = bFlag;
    }

    internal void SetSoundSourceSetByVirtualRoom(bool bFlag)
    {
      bSoundSourceSetByVirtualRoom = bFlag;
    }

    internal void SetTriggerState(eTRIGGERSTATE eSTATE, string sVirtualRoomID)
    {
      // An empty list or an unknown ID changes nothing.
      if ( vroomList.Count == 0 )
        return;

      sCheckID = sVirtualRoomID;
      int nIndex = vroomList.FindIndex(CheckIDDelegate);

      if ( nIndex < 0 )
        return;

      tmpHIVR = vroomList[nIndex];

      tmpHIVR.theTriggerState = eSTATE;

      vroomList[nIndex] = tmpHIVR;
    }

    internal void SetVirtualRoomDefaultSettings()
    {
      // Does nothing before a node has started.
      if ( GetSoundSourceStarted() )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " SetVirtualRoomDefaultSettings calling ResetSoundSource");

        ResetSoundSource(null, this.transform.position, false);

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " SetVirtualRoomDefaultSettings completed.");
      }
    }

    internal void SetVirtualRoomDetected()
    {
      bVirtualRoomDetected = true;
    }

    internal void SetVirtualRoomInUse(string sVirtualRoomID)
    {
      sVirtualRoomInUse = sVirtualRoomID;

      int nIndex = 0;

      // Pushes the ID to every live processor, bounded by nNodeCount.
      while ( nIndex < nNodeCount )
      {
        if ( rs3dSoundProcessor[nIndex] != null )
          rs3dSoundProcessor[nIndex].SetVirtualRoomID(sVirtualRoomID);

        nIndex++;
      }
    }

    internal void SetOccludersListFromVirtualRoom(List<RealSpace3D_Occluder> vroomOccluders)
    {
      bool bFlag = false;
      int nIndex = 0;

      // Adds occluders whose tag is not yet known and registers each with the engine.
      for ( int i = 0; i < vroomOccluders.Count; i++ )
      {
        sCheckTag = vroomOccluders[i].GetTag();
        nIndex = theOccludersList.FindIndex(CheckTagDelegate);

        if ( nIndex < 0 )
        {
          bFlag = true;
          theOccludersList.Add(vroomOccluders[i]);

          _theSwitcher.CreateOccluder(sCheckTag);
        }
      }

      // If any were added, every known occluder's plane is re-sent; SetupOccluder skips disabled
      // ones.
      if ( bFlag )
      {
        for ( int i = 0; i < theOccludersList.Count; i++ )
          SetupOccluder(theOccludersList[i]);
      }
    }

    internal void TurnOffOccluderOnEntry(Vector3 theRoomCenter)
    {
      // Direction from the position five steps earlier to now, so the ray spans recent movement.
      theDirection = (this.transform.position - previousPos[0]);

      if ( Physics.RaycastNonAlloc(previousPos[0], theDirection,
          _hitInfo, nRAYCAST_LENGTH,
          LayerMask.GetMask("RS3D_Occluders")) > 0 )
      {
        // The flag stops UpdateOccluders from switching this occluder back on until a room is
        // entered.
        bCrossingOccluder = true;

        TurnOffOccluder(_hitInfo[0], theRoomCenter);
      }
    }

    internal void TurnOffOccluderOnExit(string sVirtualRoomID)
    {
      // Same direction as on entry, but the ray is cast backwards from the current position.
      theDirection = (this.transform.position - previousPos[0]);

      //Determine the entering room
      Vector3 v3EnterRoomCenter = GetRoomEntering(sVirtualRoomID);

      if ( Physics.RaycastNonAlloc(this.transform.position, -theDirection,
          _hitInfo, nRAYCAST_LENGTH,
          LayerMask.GetMask("RS3D_Occluders")) > 0 )
      {
        TurnOffOccluder(_hitInfo[0], v3EnterRoomCenter);
      }
    }

    internal void UpdateFastSpatializationPlatformSettings(int nNewSize,
      BUILD_TARGETS theBuildTarget)
    {
      // Skipped only in play mode while inactive.
      if ( Application.isPlaying && !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      //Get rid of ids and increment counters for ids
      int nOldSize = 0;

      if ( theBuildTarget == BUILD_TARGETS._ANDROID )
        bFastSpatState_Android = (bool[])ResizeArray(bFastSpatState_Android, nNewSize, out nOldSize);
      else if ( theBuildTarget == BUILD_TARGETS._IOS )
        bFastSpatState_iOS = (bool[])ResizeArray(bFastSpatState_iOS, nNewSize, out nOldSize);
      else
        bFastSpatState_Desktop = (bool[])ResizeArray(bFastSpatState_Desktop, nNewSize, out nOldSize);

      // Only growth needs defaults: 2 to 4 fills indexes 2 and 3, true on Android and iOS, false
      // on desktop.
      int iDiff = nNewSize - nOldSize;

      //Process additions
      if ( iDiff > 0 )
      {
        for ( int i = nOldSize; i < nNewSize; i++ )
        {
          if ( theBuildTarget == BUILD_TARGETS._ANDROID )
            bFastSpatState_Android[i] = true;
          else if ( theBuildTarget == BUILD_TARGETS._IOS )
            bFastSpatState_iOS[i] = true;
          else
            bFastSpatState_Desktop[i] = false;
        }
      }
    }

    internal void UpdateSoundOptions(int nNewSize,
      BUILD_TARGETS theBuildTarget)
    {
      // Skipped only in play mode while inactive.
      if ( Application.isPlaying && !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }


      //Get rid of ids and increment counters for ids
      int nOldSize = 0;

      // Shrinking keeps the first nNewSize entries; growing defaults the new ones.
      theSoundOptions = (RealSpace3D_AudioSource.SoundOptions[])ResizeArray(theSoundOptions, nNewSize, out nOldSize);

      int iDiff = nNewSize - nOldSize;

      //Process additions
      if ( iDiff > 0 )
      {
        for ( int i = nOldSize; i < nNewSize; i++ )
        {
          SetupSoundOptions(out theSoundOptions[i]);

          //To avoid having 4 audio sources playing at the same time...

          if ( i > 0 )
          {
            theSoundOptions[i].bLoopSound = false;
            theSoundOptions[i].bPlayOnStart = false;
          }
        }
      }

      //Play with allocation of fast spat state as needed
      UpdateFastSpatializationPlatformSettings(nNewSize, theBuildTarget);
    }
    #endregion

    #region "RealSpace_3DAudioSource - External Interface Methods"
    //Adjust doppler level
    public void rs3d_AdjustDopplerLevel(float _fDopplerLevel, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // An out-of-range level leaves the stored and AudioSource values unchanged.
      if ( !CheckDopplerLevel(_fDopplerLevel) )
        return;

      // Stores the level in the options and the AudioSource together.
      rs3dSoundProcessor[nIndex].spAudio.dopplerLevel =
        theSoundOptions[nIndex].fDopplerLevel = _fDopplerLevel;
    }

    //Adjust pitch for all sounds
    public void rs3d_AdjustPitch(float _fPitch, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Clamped before the index check, so an out-of-range pitch is applied as -3 or 3.
      CheckPitch(ref _fPitch);

      if ( IsIndexGood(nIndex, "rs3d_AdjustPitch") )
      {
        rs3dSoundProcessor[nIndex].spAudio.pitch =
          theSoundOptions[nIndex].fPitch = _fPitch;
      }
    }

    //Adjust pitch for all sounds
    public void rs3d_AdjustPitch(float _fPitch, string sClipName)
    {
      rs3d_AdjustPitch(_fPitch, FindClipIndex(sClipName));
    }

    //Adjust volume
    public void rs3d_AdjustVolume(float _fVolume, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // A volume outside 0 to 10 is rejected without change.
      if ( !CheckVolume(_fVolume) )
        return;

      if ( IsIndexGood(nIndex, "rs3d_AdjustVolume") )
      {
        //Must do work on our local sound engine
        rs3dSoundProcessor[nIndex].spAudio.volume =
          theSoundOptions[nIndex].fVolume = _fVolume;

        //RealSpace3D is designed to be volume independent
        _theSwitcher.SetVolume(rs3dSoundProcessor[nIndex].GetSoundSourceTag(),
          theSoundOptions[nIndex].fVolume * 10.0f);
      }
    }

    //Adjust volume
    public void rs3d_AdjustVolume(float _fVolume, string sClipName)
    {
      rs3d_AdjustVolume(_fVolume, FindClipIndex(sClipName));
    }

    //Application quit
    public void rs3d_ApplicationQuit()
    {
      // Cleared first, so the teardown below runs without the after-destroy guards, then set true
      // at the end.
      SetSoundSourcesDestroyed(false);

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " rs3d_ApplicationQuit called");

      //Must have occluder IDs for insturment to work
      DisposeAllOccluders();

      //Must do
      DoDestroy();

      SetSoundSourcesDestroyed(true);

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, " rs3d_ApplicationQuit completed.");
    }

    //Get Audio Source from Audio Clip index
    public AudioSource rs3d_GetAudioSource(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return null;
      }

      // Null when inactive or for an invalid index.
      if ( IsIndexGood(nIndex, "rs3d_GetAudioSource") )
        return rs3dSoundProcessor[nIndex].GetAudioSource();
      else
        return null;
    }

    //Get Audio Source from Audio Clip name
    public AudioSource rs3d_GetAudioSource(string sClipName)
    {
      return rs3d_GetAudioSource(FindClipIndex(sClipName));
    }

    //Get number of AudioClips
    public int rs3d_GetClipsCount()
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0;
      }

      // Returns nNodeCount, not the clip list's length.
      return nNodeCount;
    }

    //Get clip length
    public float rs3d_GetClipLength(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0.0f;
      }

      // Reads rsAudioClips, so an FX reverb node reports its original length.
      if ( IsIndexGood(nIndex, "rs3d_GetClipLength") )
        return rsAudioClips[nIndex].length;

      return 0.0f;
    }

    //Get clip length from name of AudioClip (rarely used)
    public float rs3d_GetClipLength(string sClipName)
    {
      return rs3d_GetClipLength(FindClipIndex(sClipName));
    }

    //Get clip name
    public string rs3d_GetClipName(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return String.Empty;
      }

      // Reads the AudioSource's clip, so an FX reverb node reports "fxaudioclip".
      if ( IsIndexGood(nIndex, "rs3d_GetClipName") )
        return rs3dSoundProcessor[nIndex].spAudio.clip.name;

      return String.Empty;
    }

    //Get Ambisonic combo status
    public bool rs3d_GetAmbiComboSet()
    {
      // Checks every node, with no active check.
      for ( int i = 0; i < nNodeCount; i++ )
      {
        if ( theSoundOptions[i].bCombineAmbisonics == true )
          return true;
      }

      return false;
    }

    //Get the current clip playing
    public int rs3d_GetCurrentClipPlaying()
    {
      // Last plain 3D node started by rs3d_PlaySound.
      return nCurrentClipPlaying;
    }

    //Get Doppler Damper setting
    public bool rs3d_GetDopplerDamper(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      //initial array is nNodeCount
      if ( IsIndexGood(nIndex, "rs3d_GetDopplerDamper") )
      {
        return theSoundOptions[nIndex].bDopplerDamper;
      }
      else
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " could not find Smooth Doppler for requested index.");
      }

      return false;
    }

    //Get Ambisonic Regular state
    public bool rs3d_GetRegularAmbisonics(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      //initial array is nNodeCount
      if ( IsIndexGood(nIndex, "rs3d_GetRegularAmbisonics") )
      {
        return theSoundOptions[nIndex].bPlayAmbisonics;
      }
      else
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " could not find GetRegularAmbisonics for requested index.");
      }

      return false;
    }

    //Get object ambisonic combo state
    public bool rs3d_GetObjectCombo(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // True only when the node is both 3D and combined; any other case also logs the warning.
      if ( IsIndexGood(nIndex, "rs3d_GetObjectCombo") )
      {
        if ( theSoundOptions[nIndex].bPlay3DSound )
          if ( theSoundOptions[nIndex].bCombineAmbisonics )
            return true;
      }

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
          "RS3D_AudioSource: ", sSourceName, " could not find GetObjectCombo for requested index.");

      return false;
    }

    //Is fast spatialization on?
    public bool rs3d_GetFastSpatialization(int nIndex = 0)
    {
      // Reads the stored option, not engine state.
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      //initial array is nNodeCount
      if ( IsIndexGood(nIndex, "rs3d_GetFastSpatialization") )
      {
        return theSoundOptions[nIndex].bFastSpatialization;
      }
      else
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " could not find GetFastSpatialization for requested index.");
      }

      return false;
    }

    //Get current optimization behavior
    public bool rs3d_GetOptimization()
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // FixedUpdate reads the same flag for range pausing.
      return bOptimize;
    }

    //Get current jukebox clip index playing in jukebox
    public int rs3d_GetPlayingJukeBoxClip()
    {

      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0;
      }

      // Node the jukebox is playing or last played.
      return nCurJBClip;
    }

    //Get Play3D sound
    public bool rs3d_GetPlay3DSound(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // Reads the stored option.
      if ( IsIndexGood(nIndex, "rs3d_GetPlay3DSound") )
      {
        return theSoundOptions[nIndex].bPlay3DSound;
      }
      else
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " cannot find specified index for rs3d_GetPlay3DSound.");
      }

      return false;
    }

    //Get sound 3d state
    public bool rs3d_GetPlay3DSound(string sClipName)
    {
      return rs3d_GetPlay3DSound(FindClipIndex(sClipName));
    }

    //Get RealSpace3D AudioSource name
    public string rs3d_GetSourceName()
    {
      // No active check, unlike most getters.
      return sSourceName;
    }

    //Get time of audio clip
    public float rs3d_GetTime(int nIndex = 0)
    {
      // Returns 0 quietly when inactive, since the jukebox and FX reverb poll it every step.
      if ( !isActiveAndEnabled )
        return 0.0f;

      if ( IsIndexGood(nIndex, "rs3d_GetTime") )
      {
        // No processors, as in edit mode, also gives 0.
        if ( (rs3dSoundProcessor.Count == 0) || (rs3dSoundProcessor[nIndex].spAudio == null) )
          return 0.0f;

        return rs3dSoundProcessor[nIndex].spAudio.time;
      }

      return 0.0f;
    }

    //Get time of audio clip
    public float rs3d_GetTime(string sClipName)
    {
      return rs3d_GetTime(FindClipIndex(sClipName));
    }

    //Get time length of audio clip
    public float rs3d_GetTimeLength(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0.0f;
      }

      // Reads the AudioSource's clip, so an FX reverb node reports double: a 2 s clip reads 4 s.
      if ( IsIndexGood(nIndex, "rs3d_GetTimeLength") )
        return rs3dSoundProcessor[nIndex].spAudio.clip.length;

      return 0.0f;
    }

    //Get time length of audio clip
    public float rs3d_GetTimeLength(string sClipName)
    {
      return rs3d_GetTimeLength(FindClipIndex(sClipName));
    }

    //Get time samples of audioClip
    public int rs3d_GetTimeSamples(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0;
      }

      // Playback position in samples from the AudioSource.
      if ( IsIndexGood(nIndex, "rs3d_GetTimeSamples") )
        return rs3dSoundProcessor[nIndex].spAudio.timeSamples;

      return 0;
    }

    //Get time samples of audio clip
    public int rs3d_GetTimeSamples(string sClipName)
    {
      return rs3d_GetTimeSamples(FindClipIndex(sClipName));
    }

    //Get volume of audioClip
    public float rs3d_GetVolume(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return 0.0f;
      }

      // Returns the stored option, which rs3d_PlaySound applies after starting.
      if ( IsIndexGood(nIndex, "rs3d_GetVolume") )
        return theSoundOptions[nIndex].fVolume;

      return 0.0f;
    }

    //Get volume of audio clip
    public float rs3d_GetVolume(string sClipName)
    {
      return rs3d_GetVolume(FindClipIndex(sClipName));
    }

    //Get current state of mute
    public bool rs3d_IsMuted(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // Reads the AudioSource's mute, which rs3d_MuteSound keeps equal to the option.
      if ( IsIndexGood(nIndex, "rs3d_IsMuted") )
        return rs3dSoundProcessor[
          nIndex].spAudio.mute;

      return false;
    }

    //Get current state of mute
    public bool rs3d_IsMuted(string sClipName)
    {
      return rs3d_IsMuted(FindClipIndex(sClipName));
    }

    //Get sound playing state - note do not check rs3dReady,
    //this can only return true if we passed all parameter checks 
    //when rs3d_playsound was called.  Theeretically it can return an
    //audio that is not playing if Unity fails min max sphere or phonon check in Unity with
    //microphone input, but other combos are pinned down
    public bool rs3d_IsPlaying(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // Reads the AudioSource's isPlaying through HandleIsPlaying.
      if ( IsIndexGood(nIndex, "rs3d_IsClipPlaying") )
        return HandleIsPlaying(nIndex);

      return false;
    }

    //Get clip playing state
    public bool rs3d_IsPlaying(string sClipName)
    {
      return rs3d_IsPlaying(FindClipIndex(sClipName));
    }

    public bool rs3d_IsRS3DRunning(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      // False for a missing processor; no index check.
      return GetRealSpace3DRunning(nIndex);
    }

    //Get RealSpace3D 
    public bool rs3d_IsSoundSourceRunning(int nIndex = 0)
    {
      // Logs a warning on every call and forwards to rs3d_IsRS3DRunning.
      Debug.LogWarning("RS3D Audio: This method has been deprecated. Please use rs3d_IsRS3DRunning.");

      return rs3d_IsRS3DRunning(nIndex);
    }

    //Load Audio clip
    public void rs3d_LoadAudioClip(AudioClip theAudioClip, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Logged only when logging is on; either way the current clip stays.
      if ( theAudioClip == null )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          StringBuilder sError = new StringBuilder();

          sError.Append("Warning: rs3d_LoadAudioClip failed. ");
          sError.Append("The audio clip ");
          sError.Append(theAudioClip);
          sError.Append(" could not be found. Please be sure to have ");
          sError.Append("your AudioClips in a folder labeled ");
          sError.Append("/Resources. ");
          sError.Append("See manual API guide for assistance or contact ");
          sError.Append("support@audio-vendor.example ");
          sError.Append("The current audio clip will continue to play.");

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            sError.ToString());

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false,
            sError.ToString());
        }

        return;
      }

      // The node is stopped and its clip replaced in place but not restarted.
      if ( !IsIndexGood(nIndex, "rs3d_LoadAudioClip") )
        return;

      //Stop sound
      rs3d_StopSound(nIndex);

      //Remove existing clip
      rsAudioClips.RemoveAt(nIndex);

      //Add new clip
      rsAudioClips.Insert(nIndex, theAudioClip);

      //Create link to clip
      rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[nIndex];
    }

    //Load Audio clip
    public void rs3d_LoadAudioClip(ref string sTheAudioClip, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Path is relative to a Resources folder, without an extension; a failed load leaves the
      // clip as it was.
      AudioClip theAudioClip = Resources.Load(sTheAudioClip) as AudioClip;

      if ( theAudioClip == null )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          StringBuilder sError = new StringBuilder();

          sError.Append("Warning: rs3d_LoadAudioClip failed. ");
          sError.Append("The audio clip ");
          sError.Append(sTheAudioClip);
          sError.Append(" could not be found. Please be sure to have ");
          sError.Append("your AudioClips in a folder labeled ");
          sError.Append("/Resources. ");
          sError.Append("See manual API guide for assistance or contact ");
          sError.Append("support@audio-vendor.example ");
          sError.Append("The current audio clip will continue to play.");

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            sError.ToString());

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false,
            sError.ToString());
        }

        return;
      }

      if ( !IsIndexGood(nIndex, "rs3d_LoadAudioClip") )
        return;

      //Stop sound
      rs3d_StopSound(nIndex);

      //Remove existing clip
      rsAudioClips.RemoveAt(nIndex);

      //Add new clip
      rsAudioClips.Insert(nIndex, Resources.Load(sTheAudioClip) as AudioClip);

      //Create link to clip
      rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[nIndex];
    }

    //Load Audio clip
    public void rs3d_LoadAudioClip(ref AudioClip theAudioClip, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Same replace-in-place as the other overloads.
      if ( theAudioClip == null )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          string sError = "Warning: rs3d_LoadAudioClip failed. " +
            "The audio clip could not be found. Please be sure to have " +
            "your AudioClips in a folder labeled " +
            "/Resources. " +
            "See manual API guide for assistance or contact " +
            "support@audio-vendor.example " +
            "The current audio clip will continue to play.";

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, sError);

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sError);
        }

        return;
      }

      if ( !IsIndexGood(nIndex, "rs3d_LoadAudioClip") )
        return;

      //Stop sound
      rs3d_StopSound(nIndex);

      //Remove existing clip
      rsAudioClips.RemoveAt(nIndex);

      //Add new clip
      rsAudioClips.Insert(nIndex, theAudioClip);

      //Create link to clip
      rs3dSoundProcessor[nIndex].spAudio.clip = rsAudioClips[nIndex];
    }

    //Load Audio clip
    public void rs3d_LoadAudioClips(ref string[] sTheAudioClips)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Missing clips become the "RealSpace3D_Sounds/Null" resource, so every name keeps its node
      // index.
      AudioClip[] theAudioClips = new AudioClip[sTheAudioClips.Length];

      for ( int i = 0; i < sTheAudioClips.Length; i++ )
      {
        theAudioClips[i] = Resources.Load(sTheAudioClips[i]) as AudioClip;

        if ( theAudioClips[i] == null )
        {
          theAudioClips[i] =
            Resources.Load("RealSpace3D_Sounds/Null") as AudioClip;

          if ( bLoggingOn && theLogHandler != null )
          {
            StringBuilder sError = new StringBuilder();
            sError.Append("Warning: rs3d_LoadAudioClips failed. ");
            sError.Append("The audio clip ");
            sError.Append(sTheAudioClips[i]);
            sError.Append(" could not be found. Please be sure to have ");
            sError.Append("your AudioClips in a folder labeled ");
            sError.Append("/Resources. ");
            sError.Append("See manual API guide for assistance or contact ");
            sError.Append("support@audio-vendor.example ");
            sError.Append("The invalid clip will not play.");

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
              sError.ToString());

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false,
              sError.ToString());
          }
        }
      }

      //Stop sound stuff
      DoDestroy();

      //Remove existing clips
      rs3dSoundProcessor.Clear();
      // The sequence: stop and destroy the old nodes, clear both lists, rebuild options, then
      // create processors in order, since CreateSoundProcessors reads theSoundOptions[i].
      rsAudioClips.Clear();

      // Rebuilds options only if some existed; each new node gets defaults.
      CreateSoundOptions(sTheAudioClips.Length);

      //Add new clips
      for ( int i = 0; i < sTheAudioClips.Length; i++ )
      {
        rsAudioClips.Add(theAudioClips[i]);

        // A failure stops the loop, leaving nNodeCount and the engine unchanged.
        if ( !CreateSoundProcessors(i) )
          return;
      }

      // Set only now, so CreateSoundProcessors above still saw the old count when naming.
      nNodeCount = rsAudioClips.Count;

      // Starts every new node in the engine.
      rs3d_StartSoundSource();
    }

    //Load Audio clip
    public void rs3d_LoadAudioClips(ref List<AudioClip> theAudioClips)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      for ( int i = 0; i < theAudioClips.Count; i++ )
      {
        // Missing entries are replaced in the caller's own list.
        if ( theAudioClips[i] == null )
        {
          theAudioClips[i] =
            Resources.Load("RealSpace3D_Sounds/Null") as AudioClip;

          if ( bLoggingOn && theLogHandler != null )
          {
            string sError = "Warning: rs3d_LoadAudioClips failed. " +
              "The audio clip " +
              " could not be found. Please be sure to have " +
              "your AudioClips in a folder labeled " +
              "/Resources. " +
              "See manual API guide for assistance or contact " +
              "support@audio-vendor.example " +
              "The invalid clip will not play.";

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, sError);

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sError);
          }
        }
      }

      //Stop sound stuff
      DoDestroy();

      //Remove existing clips
      rs3dSoundProcessor.Clear();
      rsAudioClips.Clear();

      CreateSoundOptions(theAudioClips.Count);

      //Add new clips
      for ( int i = 0; i < theAudioClips.Count; i++ )
      {
        rsAudioClips.Add(theAudioClips[i]);

        if ( !CreateSoundProcessors(i) )
          return;
      }

      // Same order and ending as the string overload.
      nNodeCount = rsAudioClips.Count;

      rs3d_StartSoundSource();
    }

    //Load Audio clip
    public void rs3d_LoadAudioClips(ref AudioClip[] theAudioClips)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      for ( int i = 0; i < theAudioClips.Length; i++ )
      {
        // Missing entries are replaced in the caller's own array.
        if ( theAudioClips[i] == null )
        {
          theAudioClips[i] =
            Resources.Load("RealSpace3D_Sounds/Null") as AudioClip;

          if ( bLoggingOn && theLogHandler != null )
          {
            string sError = "Warning: rs3d_LoadAudioClips failed. " +
              "The audio clip " +
              " could not be found. Please be sure to have " +
              "your AudioClips in a folder labeled " +
              "/Resources. " +
              "See manual API guide for assistance or contact " +
              "support@audio-vendor.example " +
              "The invalid clip will not play.";

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, sError);

            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING, false, sError);
          }
        }
      }

      //Stop sound stuff
      DoDestroy();

      //Remove existing clips
      rs3dSoundProcessor.Clear();
      rsAudioClips.Clear();

      CreateSoundOptions(theAudioClips.Length);

      //Add new clips
      for ( int i = 0; i < theAudioClips.Length; i++ )
      {
        rsAudioClips.Add(theAudioClips[i]);

        if ( !CreateSoundProcessors(i) )
          return;
      }

      // Same order and ending as the string overload.
      nNodeCount = rsAudioClips.Count;

      rs3d_StartSoundSource();
    }

    //Load and apply audio mixer controller to this audio clip - experimental
    public void rs3d_LoadAudioMixerGroup(string sAudioMixer, string sAudioMixerGroup,
      int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      if ( !IsIndexGood(nIndex, "rs3d_LoadAudioMixerGroup") )
        return;

      // Loaded from a Resources path; a failed load only logs.
      AudioMixer theAudioMixer = Resources.Load(sAudioMixer) as AudioMixer;

      if ( theAudioMixer == null )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: Warning - Could not load the audio mixer: ",
            sAudioMixer);

        return;
      }

      // Uses the first group matching sAudioMixerGroup and stores it in the options, so rebuilt
      // AudioSources keep it.
      rs3dSoundProcessor[nIndex].spAudio.outputAudioMixerGroup =
        theSoundOptions[nIndex].theAudioMixerGroup =
          theAudioMixer.FindMatchingGroups(sAudioMixerGroup)[0];
    }

    //Load and apply audio mixer controller to this audio clip - experimental
    public void rs3d_LoadAudioMixerGroup(AudioMixerGroup theAMG, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // A null group is logged when logging is on, and nothing changes.
      if ( theAMG == null )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          StringBuilder sError = new StringBuilder();

          sError.Append("Warning: rs3d_LoadAudioMixerGroup failed. ");
          sError.Append("The audio mixer group ");
          sError.Append(theAMG);
          sError.Append(" could not be found. Please be sure to have ");
          sError.Append("your AudioMixer in a folder labeled ");
          sError.Append("/Resources. ");
          sError.Append("See manual API guide for assistance or contact ");
          sError.Append("support@audio-vendor.example ");
          sError.Append("The current audio clip will continue to play without mixing.");

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            sError.ToString());
        }

        return;
      }

      if ( !IsIndexGood(nIndex, "rs3d_LoadAudioMixerGroup") )
        return;

      // Stored in the options and set on the AudioSource together.
      rs3dSoundProcessor[nIndex].spAudio.outputAudioMixerGroup =
        theSoundOptions[nIndex].theAudioMixerGroup = theAMG;
    }

    //Loop sound in Unity AudioSource
    public void rs3d_LoopSound(bool bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
        return;

      // Silent when inactive; the option and the AudioSource's loop flag change together.
      if ( IsIndexGood(nIndex, "rs3d_LoopSound") )
      {
        theSoundOptions[nIndex].bLoopSound = bFlag;

        if ( bFlag == true )
          rs3dSoundProcessor[nIndex].spAudio.loop = true;
        else
          rs3dSoundProcessor[nIndex].spAudio.loop = false;
      }
    }

    //Loop sound in Unity AudioSource
    public void rs3d_LoopSound(bool bFlag, string sClipName)
    {
      rs3d_LoopSound(bFlag, FindClipIndex(sClipName));
    }

    //Mute set status of all sound
    public void rs3d_MuteSound(bool _bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Muting switches engine processing off and unmuting back on; FixedUpdate's flag matching
      // agrees on later steps.
      if ( IsIndexGood(nIndex, "rs3d_MuteSound") )
      {
        //via mouse vieo stop engine
        if ( _bFlag )
        {
          SetRealSpace3DRunning(false, nIndex);
        }
        else
        {
          SetRealSpace3DRunning(true, nIndex);
        }

        rs3dSoundProcessor[nIndex].spAudio.mute =
          theSoundOptions[nIndex].bMuteSound = _bFlag;
      }
    }

    //Mute set status sound for clip name
    public void rs3d_MuteSound(bool _bFlag, string sClipName)
    {
      rs3d_MuteSound(_bFlag, FindClipIndex(sClipName));
    }

    //Query engine for RT60 value
    public double rs3d_QuerySoundSourceRT60Value(int nIndex = 0)
    {
      // Distinct negative returns separate failures: -98 inactive, -97 not in play mode, -96
      // invalid index.
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return -98.0d;
      }

      if ( !Application.isPlaying )
      {
        String sMsg = "RS3D_AudioSource::rs3d_QuerySoundSourceRT60Value - " +
                      sSourceName + " can only return value if RS3D Audio is running.";

        if ( bLoggingOn && theLogHandler != null )
        {
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, sMsg);
        }
        else
          Debug.LogWarning(sMsg);

        return -97.0d;
      }

      if ( IsIndexGood(nIndex, "rs3d_QuerySoundSourceRT60Value") )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " rs3d_QuerySoundSourceRT60Value called.");

        return rs3dSoundProcessor[nIndex].QuerySoundSourceRT60Value();
      }

      return -96.0d;
    }

    //Query engine for RT60 value per clip
    public double rs3d_QuerySoundSourceRT60Value(string sClipName)
    {
      return rs3d_QuerySoundSourceRT60Value(FindClipIndex(sClipName));
    }

    //Pause sound
    public void rs3d_PauseSound(int nIndex = 0)
    {
      // No active check. The engine is switched off before the AudioSource pauses, and bWasPlaying
      // stays set so resume paths still apply.
      if ( IsIndexGood(nIndex, "rs3d_PauseSound") )
      {
        SetRealSpace3DRunning(false, nIndex);

        rs3dSoundProcessor[nIndex].spAudio.Pause();
      }
    }

    //Pause sound per clip
    public void rs3d_PauseSound(string sClipName)
    {
      rs3d_PauseSound(FindClipIndex(sClipName));
    }

    //Play JukeBox  -- might be deprecated
    public bool rs3d_PlayJukeBox(int nIndex, bool bPlayRest, bool bLoop)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return false;
      }

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
          "RS3D_AudioSource: Num audio clips: ", rs3d_GetClipsCount());

      // Indexes from 0 to the node count minus 1; anything else returns false without changes.
      if ( (nIndex < 0) || (nIndex >= rs3d_GetClipsCount()) )
      {
        return false;
      }
      else
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: Starting JukeBox!");

        // Settings stored before playback starts, so FixedUpdate's next HandleJukeBox uses them.
        bJukeBox_Loop = bLoop;
        bJukeBox_PlayRest = bPlayRest;

        //Stop current playing jukebox
        bJukeBox_Playing = true;

        nCurJBClip = nIndex;

        //Reconfigure engine
        for ( int i = 0; i < rsAudioClips.Count; i++ )
        {
          rs3d_StopSound(i);
          rs3d_LoopSound(bLoop, i);
        }

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: Playing Sound: ", nIndex);

        rs3d_PlaySound(nIndex);
      }

      return true;
    }

    //Play sound on start
    public void rs3d_PlayOnStart(bool bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Only stored; it takes effect at the next play-on-start step after setup.
      if ( IsIndexGood(nIndex, "rs3d_PlayOnStart") )
      {
        theSoundOptions[nIndex].bPlayOnStart = bFlag;
      }
    }

    //Play sound on start
    public void rs3d_PlayOnStart(bool bFlag, string sClipName)
    {
      rs3d_PlayOnStart(bFlag, FindClipIndex(sClipName));
    }

    //Play sound
    public void rs3d_PlaySound(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      if ( IsIndexGood(nIndex, "rs3d_PlaySound") )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " rs3d_PlaySound called.");

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " Audio clip: ",
            rs3dSoundProcessor[nIndex].spAudio.clip.name);
        }

        // Ambisonic nodes bypass Unity's spatializer and use full spread.
        if ( theSoundOptions[nIndex].bPlayAmbisonics == true )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource: ", sSourceName, " is Ambisonic.");

          //Set Spatializer characteristics
          rs3dSoundProcessor[nIndex].spAudio.panStereo = 0.0f;
          rs3dSoundProcessor[nIndex].spAudio.spread = 180.0f;
          rs3dSoundProcessor[nIndex].spAudio.spatialBlend = 0.0f;
          rs3dSoundProcessor[nIndex].spAudio.spatialize = false;
        }
        else
        {
          // Combined 3D nodes hand the AudioSource to the spatializer plugin.
          if ( theSoundOptions[nIndex].bPlay3DSound &&
            theSoundOptions[nIndex].bCombineAmbisonics )
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource: ", sSourceName, " is 3D object spatialization & combine ambisonics.");

            UnitySoundOn(false, nIndex);
          }
          else
          {
            if ( bLoggingOn && theLogHandler != null )
              theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
                "RS3D_AudioSource: ", sSourceName, " is 3D object spatialization.");

            // Plain 3D nodes are the only ones marked bWasPlaying, so range pausing and listener
            // pausing affect only them.
            nCurrentClipPlaying = nIndex;

            SetFXReverbState(nIndex, FXReverbState.PLAYORIGINALCLIP);

            theSoundOptions[nIndex].bWasPlaying = true;

            rs3d_SetPlay3DSound(rs3d_GetPlay3DSound(nIndex), nIndex);
          }
        }

        //Note: in new audio engine turn the volume down
        //before turn on the spatializer
        rs3dSoundProcessor[nIndex].spAudio.volume = 0.0f;
        _theSwitcher.SetVolume(rs3dSoundProcessor[nIndex].GetSoundSourceTag(), 0.0f);

        //Handle playback
        rs3dSoundProcessor[nIndex].spAudio.Play();
        // Volumes come back after Play: fVolume 0.7 gives the AudioSource 0.7 and the engine 7.0.
        rs3dSoundProcessor[nIndex].spAudio.volume = theSoundOptions[nIndex].fVolume;

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " volume: ", rs3dSoundProcessor[nIndex].spAudio.volume);

        _theSwitcher.SetVolume(rs3dSoundProcessor[nIndex].GetSoundSourceTag(),
          theSoundOptions[nIndex].fVolume * 10.0f);

      }
    }

    //Play sound from filename
    public void rs3d_PlaySound(string sFilename)
    {
      rs3d_PlaySound(FindClipIndex(sFilename));
    }

    //Resume sound from pause
    public void rs3d_ResumeSound(int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // The engine is switched on before the AudioSource unpauses.
      if ( IsIndexGood(nIndex, "rs3d_ResumeSound") )
      {
        SetRealSpace3DRunning(true, nIndex);

        rs3dSoundProcessor[nIndex].spAudio.UnPause();
      }
    }

    //Resume sound from pause per clip
    public void rs3d_ResumeSound(string sClipName)
    {
      rs3d_ResumeSound(FindClipIndex(sClipName));
    }

    //Place Ambisonics mix in Output
    public void rs3d_SetCombineAmbisonicsType_ToOutput()
    {
      // Node 0 only, with no checks; FixedUpdate passes the new type to the processor on its next
      // step.
      theSoundOptions[0].bCombineAmbisonics = true;
      theSoundOptions[0].bCombineAmbisonicsType = false;
    }

    //Set sound playback with Ambisonics
    public void rs3d_SetPlayAmbisonics(bool bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
        return;

      // Also hands the AudioSource to the spatializer, and forwards the flag to the processor only
      // once started.
      if ( IsIndexGood(nIndex, "rs3d_SetPlayAmbisonics") )
      {
        theSoundOptions[nIndex].bPlayAmbisonics = bFlag;

        //Even though we are doing this, we will not hear anything
        //if we are using microphone input
        UnitySoundOn(false, nIndex);


        //This works in both editor and player because we rely on meta data
        //to get midput in ambisonics format
        if ( bSoundSourceStarted )
          rs3dSoundProcessor[nIndex].SetRealSpaceAmbisonicsRunning(bFlag);
      }
    }

    //Set sound playback with Ambisonics per clip
    public void rs3d_SetPlayAmbisonics(bool bFlag, string sClipName)
    {
      rs3d_SetPlayAmbisonics(bFlag, FindClipIndex(sClipName));
    }

    //Set Direct Arrival Level
    public void rs3d_SetDirectArrival(int nIndex, double lfLevel)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Always stored. In play mode only plain 3D nodes are reset with the new level; ambisonic
      // and combined nodes keep it for later.
      if ( IsIndexGood(nIndex, "rs3d_SetDirectArrival") )
      {
        theSoundOptions[nIndex].lfDirectArrival = lfLevel;

        if ( Application.isPlaying )
        {
          if ( (rs3dSoundProcessor[nIndex] == null) ||
            (theSoundOptions[nIndex].bPlayAmbisonics == true) )
            return;

          if ( (theSoundOptions[nIndex].bPlay3DSound == true) &&
            (theSoundOptions[nIndex].bCombineAmbisonics == true) )
            return;

          rs3dSoundProcessor[nIndex].ResetSoundSource(
            theSoundOptions[nIndex].bDopplerDamper,
            theSoundOptions[nIndex].bFastSpatialization,
            rs3dSoundProcessor[nIndex].spAudio.isPlaying,
            lfLevel,
            theSoundOptions[nIndex].lfEarlyReflections,
            theSoundOptions[nIndex].lfLateTail);
        }
      }
    }

    //Set Direct Arrival Level
    public void rs3d_SetDirectArrival(double lfLevel, string sClipName)
    {
      // Argument order differs from the index overload: level first, then clip name.
      rs3d_SetDirectArrival(FindClipIndex(sClipName), lfLevel);
    }

    //Set Early Reflections Level
    public void rs3d_SetEarlyReflections(int nIndex, double lfLevel)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Same storing and reset rules as rs3d_SetDirectArrival.
      if ( IsIndexGood(nIndex, "rs3d_SetEarlyReflections") )
      {
        theSoundOptions[nIndex].lfEarlyReflections = lfLevel;

        if ( Application.isPlaying )
        {
          if ( (rs3dSoundProcessor[nIndex] == null) ||
            (theSoundOptions[nIndex].bPlayAmbisonics == true) )
            return;

          if ( (theSoundOptions[nIndex].bPlay3DSound == true) &&
            (theSoundOptions[nIndex].bCombineAmbisonics == true) )
            return;

          rs3dSoundProcessor[nIndex].ResetSoundSource(
            theSoundOptions[nIndex].bDopplerDamper,
            theSoundOptions[nIndex].bFastSpatialization,
            rs3dSoundProcessor[nIndex].spAudio.isPlaying,
            theSoundOptions[nIndex].lfDirectArrival,
            lfLevel,
            theSoundOptions[nIndex].lfLateTail);
        }
      }
    }

    //Set Early Reflections Level
    public void rs3d_SetEarlyReflections(double lfLevel, string sClipName)
    {
      rs3d_SetEarlyReflections(FindClipIndex(sClipName), lfLevel);
    }

    //Set Late Tail Level
    public void rs3d_SetLateTail(int nIndex, double lfLevel)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Same storing and reset rules as rs3d_SetDirectArrival.
      if ( IsIndexGood(nIndex, "rs3d_SetLateTail") )
      {
        theSoundOptions[nIndex].lfLateTail = lfLevel;

        if ( Application.isPlaying )
        {
          if ( (rs3dSoundProcessor[nIndex] == null) ||
            (theSoundOptions[nIndex].bPlayAmbisonics == true) )
            return;

          if ( (theSoundOptions[nIndex].bPlay3DSound == true) &&
            (theSoundOptions[nIndex].bCombineAmbisonics == true) )
            return;

          rs3dSoundProcessor[nIndex].ResetSoundSource(
            theSoundOptions[nIndex].bDopplerDamper,
            theSoundOptions[nIndex].bFastSpatialization,
            rs3dSoundProcessor[nIndex].spAudio.isPlaying,
            theSoundOptions[nIndex].lfDirectArrival,
            theSoundOptions[nIndex].lfEarlyReflections,
            lfLevel);
        }
      }
    }

    //Set Late Tail Level
    public void rs3d_SetLatTail(double lfLevel, string sClipName)
    {
      // Forwards by name to rs3d_SetLateTail.
      rs3d_SetLateTail(FindClipIndex(sClipName), lfLevel);
    }

    //Set Doppler state
    public void rs3d_SetDopplerDamper(bool bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Recomputes the centre before resetting, then refreshes occluders, so both use the new
      // damper setting.
      if ( IsIndexGood(nIndex, "rs3d_SetDopplerDamper") )
      {
        theSoundOptions[nIndex].bDopplerDamper = bFlag;

        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
            "RS3D_AudioSource: ", sSourceName, " rs3d_SetDopplerDamper calling SetOccluderCenter.");

        //If there are occluders present we must call this value here
        SetOccluderCenter();

        if ( Application.isPlaying )
        {
          if ( (rs3dSoundProcessor[nIndex] != null) &&
            (theSoundOptions[nIndex].bPlayAmbisonics == false) &&
            !((theSoundOptions[nIndex].bPlay3DSound == true) &&
              (theSoundOptions[nIndex].bCombineAmbisonics == true)) )
          {
            rs3dSoundProcessor[nIndex].ResetSoundSource(
              theSoundOptions[nIndex].bDopplerDamper,
              theSoundOptions[nIndex].bFastSpatialization,
              rs3dSoundProcessor[nIndex].spAudio.isPlaying,
              theSoundOptions[nIndex].lfDirectArrival,
              theSoundOptions[nIndex].lfEarlyReflections,
              theSoundOptions[nIndex].lfLateTail);
          }
        }

        UpdateOccluders();
      }
    }

    //Set Doppler value per clip
    public void rs3d_SetDopplerDamper(bool bFlag, string sClipName)
    {
      rs3d_SetDopplerDamper(bFlag, FindClipIndex(sClipName));
    }

    //Set fast spatialization - light CPU version of 3D
    public void rs3d_SetFastSpatialization(bool bFlag, int nIndex = 0)
    {
      // No index check; after storing, every plain 3D node is reset, not only nIndex.
      if ( !isActiveAndEnabled )
        return;

      theSoundOptions[nIndex].bFastSpatialization = bFlag;

      if ( Application.isPlaying )
      {
        for ( int i = 0; i < nNodeCount; i++ )
        {
          if ( (rs3dSoundProcessor[i] == null) ||
            (theSoundOptions[i].bPlayAmbisonics == true) )
            continue;

          if ( (theSoundOptions[i].bPlay3DSound == true) &&
            (theSoundOptions[i].bCombineAmbisonics == true) )
            continue;

          rs3dSoundProcessor[i].ResetSoundSource(
            theSoundOptions[i].bDopplerDamper,
            theSoundOptions[i].bFastSpatialization,
            rs3dSoundProcessor[i].spAudio.isPlaying,
            theSoundOptions[i].lfDirectArrival,
            theSoundOptions[i].lfEarlyReflections,
            theSoundOptions[i].lfLateTail);
        }
      }
    }

    //Set play reverb 
    public void rs3d_SetFXReverb(bool bFlag, float fFXReverbLength, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Only stores the flag and length. The clip is padded at the next rs3d_StartSoundSource, and
      // FixedUpdate reads the flag every step.
      if ( IsIndexGood(nIndex, "rs3d_SetFXReverb") )
      {
        theSoundOptions[nIndex].bFXReverb = bFlag;
        theSoundOptions[nIndex].fFXReverbLength = fFXReverbLength;
      }
    }

    //Set play reverb per clip
    public void rs3d_SetFXReverb(bool bFlag, float fFXReverbLength, string sClipName)
    {
      rs3d_SetFXReverb(bFlag, fFXReverbLength, FindClipIndex(sClipName));
    }

    //Set HRTF Methodology
    public void rs3d_SetHRTFInterpolation(bool bFlag, int nIndex = 0)
    {
      // Stored only; StartSoundSource passes it to the engine when a node starts.
      if ( IsIndexGood(nIndex, "rs3d_SetHRTFInterpolation") )
      {
        theSoundOptions[nIndex].bUseHRTFInterpolation = bFlag;
      }
    }

    //Optimize rs3d audio by coarsly enabling DSP spatializer when its in source range
    public void rs3d_SetOptimization(bool bFlag)
    {
      if ( Application.isPlaying && !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // FixedUpdate and WaitForResetCompleteReady read this flag.
      bOptimize = bFlag;
    }

    //Sound comes out of 3d space
    public void rs3d_SetPlay3DSound(bool bFlag, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
        return;

      // True hands the node to the spatializer and false returns it to plain Unity playback; the
      // processor is told only once started.
      if ( IsIndexGood(nIndex, "rs3d_SetPlay3DSound") )
      {
        theSoundOptions[nIndex].bPlay3DSound = bFlag;

        if ( bFlag )
          UnitySoundOn(false, nIndex);
        else
          UnitySoundOn(true, nIndex);

        //This works in both editor and player because we rely on meta data
        //to get midput in ambisonics format
        if ( bSoundSourceStarted )
          rs3dSoundProcessor[nIndex].SetPlay3DSound(bFlag);
      }
    }

    //Sound comes out of 3d space
    public void rs3d_SetPlay3DSound(bool bFlag, string sClipName)
    {
      rs3d_SetPlay3DSound(bFlag, FindClipIndex(sClipName));
    }

    //Set attenution mode for all sound sources
    public void rs3d_SetRolloffMode(ATTENUATION_Type attenuationType)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }


      // The parameter shadows the property of the same name, so the value goes straight to each
      // AudioSource.
      for ( int i = 0; i < nNodeCount; i++ )
        rs3dSoundProcessor[i].spAudio.rolloffMode = (AudioRolloffMode)attenuationType;

    }

    //Set sound options vis SoundOptions struct
    public void rs3d_SetSoundOptions(SoundOptions sOpts, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Applies a subset through the public setters, each with its own checks; other fields of
      // sOpts are ignored.
      if ( IsIndexGood(nIndex, "rs3d_SetSoundOptions") )
      {
        rs3d_AdjustVolume(sOpts.fVolume, nIndex);
        rs3d_AdjustPitch(sOpts.fPitch, nIndex);
        rs3d_AdjustDopplerLevel(sOpts.fDopplerLevel, nIndex);
        rs3d_LoopSound(sOpts.bLoopSound, nIndex);
        rs3d_MuteSound(sOpts.bMuteSound, nIndex);
        rs3d_PlayOnStart(sOpts.bPlayOnStart, nIndex);
        rs3d_SetPlay3DSound(sOpts.bPlay3DSound, nIndex);
        rs3d_SetFXReverb(sOpts.bFXReverb, sOpts.fFXReverbLength, nIndex);
      }
    }

    //Set sound options vis SoundOptions struct per clip
    public void rs3d_SetSoundOptions(SoundOptions sOpts, string sClipName)
    {
      rs3d_SetSoundOptions(sOpts, FindClipIndex(sClipName));
    }

    //Set time of audio clip
    public void rs3d_SetTime(float fTime, int nIndex = 0)
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // The clip range is checked before the index; 0 to the length inclusive, so a 3 s clip takes
      // 3.0 but not 3.1.
      float fCurrentLength = rs3d_GetTimeLength(nIndex);
      if ( (fTime < 0.0f) || (fTime > fCurrentLength) )
      {
        if ( bLoggingOn && theLogHandler != null )
        {
          StringBuilder sMsg = new StringBuilder();

          sMsg.Append("Warning: RS3D Audio - The time requested is not in the range of the audio clip: ");
          sMsg.Append(rs3dSoundProcessor[nIndex].spAudio.name);

          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            sMsg.ToString());
        }

        return;
      }

      // Sets playback position on the AudioSource.
      if ( IsIndexGood(nIndex, "rs3d_SetTime") )
        rs3dSoundProcessor[nIndex].spAudio.time = fTime;
    }

    //Set time of audio clip
    public void rs3d_SetTime(float fTime, string sClipName)
    {
      rs3d_SetTime(fTime, FindClipIndex(sClipName));
    }

    //Start RealSpace3DAudioSource iwrapper
    //Hide engine fromust users
    internal int rs3d_StartSoundSource()
    {
      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: ", sSourceName, ": StartSoundSource Called");


      // Once a node's clip is named "Footstep01", the flag stays true for it and every later node
      // in this call.
      bool bKludgeOut = false;
      vsSTATUS SS = vsSTATUS.kSUCCESS;

      for ( int i = 0; i < nNodeCount; i++ )
      {
        // Pads the clip before the engine sees it, so reverb nodes start with the doubled clip.
        if ( theSoundOptions[i].bFXReverb )
          SetFXReverbAudioClip(i);

        if ( rs3dSoundProcessor[i].spAudio.clip.name == "Footstep01" )
          bKludgeOut = true;

        //Note ambisonics do not need sound sources...
        //but we do need to place them in source library
        //Note: if there are problems with source initialization, they will
        //propogate in this function
        if ( (theSoundOptions[i].bPlay3DSound == true) &&
          (theSoundOptions[i].bCombineAmbisonics == false) )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource::rs3d_StartSoundSource (3D Object Regular): ", sSourceName, " called...", " : ",
              Time.realtimeSinceStartup);

          // Plain 3D nodes pass range, spatialization, damper, HRTF and the room in use.
          SS = rs3dSoundProcessor[i].StartSoundSource(
            fSoundRange_MinDist,
            fSoundRange_MaxDist,
            theSoundOptions[i].bFastSpatialization,
            theSoundOptions[i].bDopplerDamper,
            theSoundOptions[i].bUseHRTFInterpolation,
            sVirtualRoomInUse,
            bKludgeOut);

          SS = (vsSTATUS)ValidateStartSoundSource(SS, i,
            AUDIO_PLAYBACK.OBJECT_SPATIALIZATION);
        }
        else if ( (theSoundOptions[i].bPlay3DSound == true) &&
          (theSoundOptions[i].bCombineAmbisonics == true) )
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource::rs3d_StartSoundSource (3D Object with Ambisonics combined): ", sSourceName, " called...", " : ",
              Time.realtimeSinceStartup);

          // Combined 3D nodes start with mode 1 and the range only.
          SS = rs3dSoundProcessor[i].StartSoundSource(
            1,
            fSoundRange_MinDist,
            fSoundRange_MaxDist);

          SS = (vsSTATUS)ValidateStartSoundSource(SS, i,
            AUDIO_PLAYBACK.OBJECT_SPATIALIZATION_COMBO);
        }
        else
        {
          if ( bLoggingOn && theLogHandler != null )
            theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
              "RS3D_AudioSource::rs3d_StartSoundSource (Ambisonics): ", sSourceName, " called...", " : ",
              Time.realtimeSinceStartup);

          // Ambisonic nodes start with mode 0 and the range only.
          SS = rs3dSoundProcessor[i].StartSoundSource(
            0,
            fSoundRange_MinDist,
            fSoundRange_MaxDist);

          SS = (vsSTATUS)ValidateStartSoundSource(
            SS, i, AUDIO_PLAYBACK.AMBISONICS);
        }
      }

      if ( bLoggingOn && theLogHandler != null )
        theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true,
          "RS3D_AudioSource: Start on AudioSource: ", sSourceName, " completed...", " : ",
          Time.realtimeSinceStartup);

      // Only the last node's validated status is returned.
      return (int)SS;
    }

    //Announce stop all audio sources
    public void rs3d_StopAllSounds()
    {
      if ( !isActiveAndEnabled )
      {
        if ( bLoggingOn && theLogHandler != null )
          theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true,
            "RS3D_AudioSource: ", sSourceName, " is not active or enabled.");

        return;
      }

      // Stops every node, clearing bWasPlaying on each.
      for ( int i = 0; i < nNodeCount; i++ )
        rs3d_StopSound(i);
    }

    //Stop sound
    public void rs3d_StopSound(int nIndex = 0)
    {
      // Clearing bWasPlaying keeps range and listener logic from resuming a stopped node.
      if ( IsIndexGood(nIndex, "rs3d_StopSound") )
      {
        theSoundOptions[nIndex].bWasPlaying = false;

        SetRealSpace3DRunning(false, nIndex);

        rs3dSoundProcessor[nIndex].spAudio.Stop();
      }
    }

    //Stop sound per clip
    public void rs3d_StopSound(string sClipName)
    {
      rs3d_StopSound(FindClipIndex(sClipName));
    }

    #endregion

    #region "RealSpac3D AudioSource - Virtual Shoebox API"

    public bool isRS3DReady()
    {
      // Reports node 0 only.
      if ( (rs3dSoundProcessor.Count > 0) && (rs3dSoundProcessor[0].spAudio != null) )
        return rs3dSoundProcessor[0].GetRealSpace3DRunning();

      return false;
    }

    #endregion

    /// <summary>
    /// Regular is 0 and Combo 1.
    /// </summary>
    [Serializable]
    public enum AMBISONICS_TYPE : Int32
    {
      Regular = 0,
      Combo
    }

    /// <summary>
    /// Numbered to match AudioRolloffMode, so a direct cast picks the same mode.
    /// </summary>
    [Serializable]
    public enum ATTENUATION_Type : Int32
    {
      Logarithmic = 0,
      Linear,
      Custom
    }

    /// <summary>
    /// One entry per node: serialized by Unity, with sequential layout packed on 1-byte boundaries.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SoundOptions
    {
      public float fVolume;
      public float fOriginalVolume;
      public float fPitch;
      public float fDopplerLevel;

      public Boolean bFastSpatialization;
      public Boolean bLoopSound;
      public Boolean bMuteSound;
      public Boolean bPlayOnStart;
      public Boolean bPlay3DSound;
      public Boolean bPlayAmbisonics;
      public Boolean bCombineAmbisonics;
      public bool bCombineAmbisonicsType;
      public Boolean bUseMicrophone;
      public bool bShowSoundOptions;

      public bool bWasPlaying;
      public bool bOptimizePauseOn;
      public bool bOptimizeResumeOn;

      public Boolean bFXReverb;
      public float fFXReverbLength;
      public FXReverbState eFXReverbState;

      public bool bVirtualRoomChange_MuteSound;

      public bool bDopplerDamper;

      public bool bUseHRTFInterpolation;

      public UnityEngine.Audio.AudioMixerGroup theAudioMixerGroup;

      public double lfDirectArrival;

      public double lfEarlyReflections;

      public double lfLateTail;


      /// <summary>
      /// C# requires every field assigned. fOriginalVolume starts equal to fVolume, and
      /// bVirtualRoomChange_MuteSound always starts false.
      /// </summary>
      public SoundOptions(float fVolume, float fPitch, float fDopplerLevel,
        Boolean bFastSpatialization, Boolean bLoopSound, Boolean bMuteSound, Boolean bPlayOnStart,
        Boolean bPlay3DSound, Boolean bPlayAmbisonics, Boolean bCombineAmbisonics, Boolean bCombineAmbisonicsType,
        Boolean bUseMicrophone, Boolean bShowSoundOptions,
        Boolean bWasPlaying, Boolean bOptimizePauseOn, Boolean bOptimizeResumeOn,
        Boolean bFXReverb, float fFXReverbLength, FXReverbState eFXReverbState,
        Boolean bDopplerDamper, Boolean bUseHRTFInterpolation,
        UnityEngine.Audio.AudioMixerGroup theAudioMixerGroup, double lfDirectArrival, double lfEarlyReflections,
        double lfLateTail)
      {
        this.fVolume = fVolume;
        this.fOriginalVolume = fVolume;
        this.fPitch = fPitch;
        this.fDopplerLevel = fDopplerLevel;
        this.bFastSpatialization = bFastSpatialization;
        this.bLoopSound = bLoopSound;
        this.bMuteSound = bMuteSound;
        this.bPlayOnStart = bPlayOnStart;
        this.bPlay3DSound = bPlay3DSound;
        this.bPlayAmbisonics = bPlayAmbisonics;
        this.bCombineAmbisonics = bCombineAmbisonics;
        this.bCombineAmbisonicsType = bCombineAmbisonicsType;
        this.bUseMicrophone = bUseMicrophone; //for recording voice triggers
        this.bShowSoundOptions = bShowSoundOptions;
        this.bWasPlaying = bWasPlaying;
        this.bOptimizePauseOn = bOptimizePauseOn;
        this.bOptimizeResumeOn = bOptimizeResumeOn;
        this.bFXReverb = bFXReverb;
        this.fFXReverbLength = fFXReverbLength;
        this.eFXReverbState = eFXReverbState;
        this.bDopplerDamper = bDopplerDamper;
        //for interpolation experiment
        this.bUseHRTFInterpolation = bUseHRTFInterpolation;
        this.theAudioMixerGroup = theAudioMixerGroup;
        this.bVirtualRoomChange_MuteSound = false;
        this.lfDirectArrival = lfDirectArrival;
        this.lfEarlyReflections = lfEarlyReflections;
        this.lfLateTail = lfLateTail;
      }
    }


    //Virtual room data used for occluders and virtual room designers
    List<virtualroomData> vroomList;

    //Use this to avoid memory allocation overheads time when creating room data
    Queue<virtualroomData> vroomList_POOL;

    /// <summary>
    /// Cached by Update's fallback listener search and cleared in OnDestroy.
    /// </summary>
    RealSpace3D_AudioListener[] _listeners = null;
  }
}
