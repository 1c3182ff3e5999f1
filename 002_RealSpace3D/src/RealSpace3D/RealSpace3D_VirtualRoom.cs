/*
 * Models a box-shaped acoustic room as a Unity component: it holds six wall reflection
 * coefficients and a preset, registers the room with the platform switcher under a random tag, and
 * tracks audio sources that cross its trigger collider. Trigger callbacks put sources into pending
 * check lists. FixedUpdate then confirms each one with IsPointInRoom and a per-source timer before
 * moving it into the active lists, and parameter changes reset the sources in those active lists.
 * Setters recompute the Sabine-based reverb length and late reflection order through
 * AdjustAdvanceElements, then push the whole room to the switcher. Awake must run first because it
 * creates the collider, meshes and lists. Start subscribes to the static occluder events and
 * creates the engine-side room; in the editor, gizmo callbacks draw a wire cube and translucent
 * walls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RealSpace3DXMLDrone;
using RealSpace3DPlatformSwitcher;
using RealSpace3DLoggerHandler;

namespace RealSpace3D
{
	/// <summary>
	/// ExecuteInEditMode makes Awake, Start, Update and OnDestroy run while editing as well as in
	/// play mode, which is why several methods branch on Application.isEditor and
	/// Application.isPlaying. Each instance owns a trigger collider, six wall meshes used only for
	/// gizmos, a room tag, two pairs of source lists and a list of occluders.
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("")]
	[Serializable]
	public class RealSpace3D_VirtualRoom : MonoBehaviour
	{
		#region Variables

			// Public
			[HideInInspector]
			public string sRoomName;
			[HideInInspector]
			public List<bool> bAWallRCChanged = new List<bool>();
			[HideInInspector]
			public bool bLock = false;
			[HideInInspector]
			public bool bShowAdvance = false;
			[HideInInspector]
			public bool bShowOccluders = true;
			/// <summary>
			/// Each of these six flags decides whether DrawVirtualRoom draws one translucent wall.
			/// They affect only the editor gizmos and are never sent to the switcher.
			/// </summary>
			public bool bShowCeiling = true;
			public bool bShowFloor = true;
			public bool bShowFront = true;
			public bool bShowBack = true;
			public bool bShowRight = true;
			public bool bShowLeft = true;
			[HideInInspector]
			public bool bShowOccludersOptions = true;
			[HideInInspector]
			public bool bShowRoomReflections = false;
			/// <summary>
			/// bShowVirtualRoom gates both gizmo callbacks. bShowVirtualRoomGuides gates only the
			/// translucent walls inside ShowVirtualRoom, so the wire cube still draws when it is
			/// false.
			/// </summary>
			public bool bShowVirtualRoom = true;
			public bool bShowVirtualRoomGuides = true;
			/// <summary>
			/// This trigger raises OnTriggerEnter, OnTriggerExit and OnTriggerStay, and its center
			/// and size define the box that IsPointInRoom and GetBoxColliderVertices measure
			/// against. Awake adds one if none is assigned.
			/// </summary>
			public BoxCollider theBoxCollider = null;
			/// <summary>
			/// The transform of this object supplies the room center (its position) and the room
			/// size (its localScale). Awake fills it with this object only in the editor and
			/// outside level loading, so in a player it must already be serialized. It must also
			/// carry a MeshFilter and a MeshRenderer, because Awake reads both without a null
			/// check.
			/// </summary>
			public GameObject _theVirtualRoom = null;
			/// <summary>
			/// The Sabine formulas divide each room dimension by this value before use. Their
			/// constants 0.16 and 343 are in meter units, so the scaled dimensions are read as
			/// meters.
			/// </summary>
			[HideInInspector]
			public float fAdvanceUnitScaleFactor = 1.0f;
			/// <summary>
			/// The six wall values are reflection coefficients. The Sabine code reads each one as 1
			/// minus that wall's absorption, the switcher receives them, and DrawVirtualRoom uses
			/// each as its wall's alpha. At the defaults, the back wall (0.8) draws most opaque and
			/// the ceiling (0.55) most transparent. Choosing a preset overwrites all six through
			/// SetReflectionCoefficients.
			/// </summary>
			public float fBackWall = 0.8f;
			public float fCeiling = 0.55f;
			public float fFloor = 0.65f;
			public float fFrontWall = 0.65f;
			public float fLeftWall = 0.75f;
			public float fRightWall = 0.75f;
			/// <summary>
			/// AdjustAdvanceElements recomputes fReverbLength and nLateReflectionOrder from the
			/// room size and coefficients, and clamps nEarlyReflectionOrder. Start sends the
			/// serialized values as they are, without recomputing them first.
			/// </summary>
			[HideInInspector]
			[SerializeField]
			public float fReverbLength = 0.25f;
			/// <summary>
			/// Holds an eRS3DCOLOR as an int. ShowVirtualRoom casts it back, and any value no case
			/// matches leaves the wire cube red.
			/// </summary>
			[HideInInspector]
			public int nVirtualRoomColor = (int) eRS3DCOLOR.eRED;
			[HideInInspector]
			public int nRS3DCustomPresets = 0;
			[HideInInspector]
			public int nRS3DCustomMaterials = 0;
			[HideInInspector]
			public int nNumUserPresets = 0;
			/// <summary>
			/// The six _Selected fields are indices into the coefficient array that the XML drone
			/// returns. SetReflectionCoefficients indexes that array with them directly, so each
			/// must lie within its bounds.
			/// </summary>
			[HideInInspector]
			public int nBackWall_Selected = 0;
			[HideInInspector]
			public int nCeiling_Selected = 0;
			[HideInInspector]
			public int nFloor_Selected = 0;
			[HideInInspector]
			public int nFrontWall_Selected = 0;
			[HideInInspector]
			public int nLeftWall_Selected = 0;
			[HideInInspector]
			public int nRightWall_Selected = 0;
			/// <summary>
			/// Index of the current preset. Awake lowers it to at most the RS3D preset count plus
			/// the user preset count minus one; negative values are not raised by that clamp.
			/// </summary>
			[HideInInspector]
			public int nRoomType = 0;

			/// <summary>
			/// The six transmission strengths copy per-wall occluder values. Only
			/// OccluderStrengthChanged writes them, when an occluder in this room's list broadcasts
			/// its tag.
			/// </summary>
			[HideInInspector]
			public int nLeftTransmissionStrength = 0;

			[HideInInspector]
			public int nRightTransmissionStrength = 0;

			[HideInInspector]
			public int nFrontTransmissionStrength = 0;

			[HideInInspector]
			public int nBackTransmissionStrength = 0;

			[HideInInspector]
			public int nFloorTransmissionStrength = 0;

			[HideInInspector]
			public int nCeilingTransmissionStrength = 0;

			[HideInInspector]
			[SerializeField]
			public int nEarlyReflectionOrder = 4;
			[HideInInspector]
			[SerializeField]
			public int nLateReflectionOrder = 32;

			/// <summary>
			/// Holds the preset's name, not the GameObject's name. CanSet compares it with the
			/// built-in names, so it has to match what GetVirtualRoom_Name returns exactly.
			/// </summary>
			[HideInInspector]
			public string sRoomType = "Enter New Room Name";

			/// <summary>
			/// Awake replaces this default with the room's world position. The position is read
			/// again from the transform before each push to the switcher.
			/// </summary>
			[HideInInspector]
			public Vector3 theRoomCenter = new Vector3(2.0f, 2.0f, 2.0f);
			/// <summary>
			/// Mirrors localScale of _theVirtualRoom: ShowVirtualRoom copies the scale in on every
			/// gizmo pass, and rs3d_SetRoomSize and DoUnitScaleFactorChangeWork write both. The
			/// Sabine code, the switcher and InitVirtualRoomEntry (as a magnitude) all read it.
			/// </summary>
			public Vector3 theRoomSize = new Vector3(10.0f, 5.0f, 10.0f);

			// Private
			private bool bAutoGenCreated = false;
			/// <summary>
			/// Cached once in Awake, so every later logging decision in this component uses that
			/// value.
			/// </summary>
			private bool bLoggingOn = false;
			private bool bVRoomMoving = false;
			private float NO_SIZE = 0.0f;
			/// <summary>
			/// Seconds handed to every InOutTime_Reset call. An entry or exit commits only after a
			/// source's timer, reset to this value, reports zero or less while FixedUpdate keeps
			/// finding the source on the same side of the box.
			/// </summary>
			private float RESET_TIME = 0.25f;
			[SerializeField]
			private int[] nMaterialIndexs = new int[6];
			[SerializeField]
			private int nPrevRoomType = 0;
			/// <summary>
			/// The check lists hold every source that has triggered this room and hasn't been
			/// cleared, and FixedUpdate watches them for pending transitions. The other two lists
			/// hold only sources whose entry has committed; these are the ones reset on parameter
			/// changes and polled by WaitForResetCompleteReady. Awake creates all four, so any
			/// method using them needs Awake to have run.
			/// </summary>
			private List<RealSpace3D_AudioSource> theAudioSourcesCheckList = null;
			private List<RealSpace3D_AudioSource_SpatialParameters> theAudioSources_SpatialParameters_CheckList = null;
			private List<RealSpace3D_AudioSource> theAudioSources = null;
			private List<RealSpace3D_AudioSource_SpatialParameters> theAudioSources_SpatialParameters = null;
			[SerializeField]
			private List<RealSpace3D_Occluder> theOccludersList = new List<RealSpace3D_Occluder>(12);
			private string sDefaultVirtualRoom = "Default_VirtualRoom";
			/// <summary>
			/// Key for this room in the switcher and in every source's per-room state. The field
			/// isn't serialized and Awake generates a new value each time.
			/// </summary>
			private string sVirtualRoomTag = string.Empty;
			private Vector3 vRoomPos = Vector3.zero;
			private string sLayerMaskName = string.Empty;

			// For color shading of virtual room during Editor
			private Mesh leftWallMesh;
			private Mesh rightWallMesh;
			private Mesh frontWallMesh;
			private Mesh backWallMesh;
			private Mesh ceilingMesh;
			private Mesh floorMesh;

			// Working
			private Vector3[] _gbc_theVertices = new Vector3[8];
			private Vector3 _gbc_ext = new Vector3(0.0f, 0.0f, 0.0f);
			private Vector3 _gbc_vertPositionLocal = new Vector3(0.0f, 0.0f, 0.0f);
			private Vector3 _gbc_Scalar = new Vector3(0.0f, 0.0f, 0.0f);
			private Vector3[] _dvr_vertices = new Vector3[4];
			private int[] _dvr_faces = new int[12];
			/// <summary>
			/// Base color for every translucent wall; each wall replaces only the alpha before
			/// drawing.
			/// </summary>
			private Color cRS3DGrey = new Color(0.279f, 0.279f, 0.279f);
			/// <summary>
			/// Double copies of the six coefficients in the order left, right, front, back,
			/// ceiling, floor. The area pairing in ComputeSabineRT60 depends on that order.
			/// AdjustAdvanceElements fills the array.
			/// </summary>
			private double[] _theWallReflections;
			private double[] _rf = new double[6];
			private Predicate<RealSpace3D_Occluder> CheckOccluderDelegate = new Predicate<RealSpace3D_Occluder>(CheckID);
			private RealSpace3D_LoggerHandler theLogHandler = null;
			private RealSpace3D_XMLDrone theXMLDrone = null;
			private RealSpace3D_PlatformSwitcher _theSwitcher = null;
			/// <summary>
			/// Static, so every room shares it. CheckID compares tags against whatever value was
			/// assigned last, by any instance.
			/// </summary>
			private static string sCheckID;

		#endregion



		#region MonoBehaviour Functions

			// Functions that this class uses. These functions are calls by MonoBehaviour.
			void Awake()
			{
				// The XML drone singleton supplies preset names, wall material presets and the
				// coefficient table, and is told here whether it is running inside the editor.
				theXMLDrone = RealSpace3D_XMLDrone.Instance;

				if (Application.isEditor)
					theXMLDrone.SetEditorRun(true);
				else
					theXMLDrone.SetEditorRun(false);
				// Allocated here because AdjustAdvanceElements writes into it on every setter
				// call.
				_theWallReflections = new double[6];

				// Set room name
				sRoomName = transform.name;

				theLogHandler = RealSpace3D_LoggerHandler.Instance;
				bLoggingOn = theLogHandler.GetLoggingOn();

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " Awake called.");

				// The tag is the first eight characters of a new GUID, so it differs every time
				// Awake runs, including on each entry into play mode.
				sVirtualRoomTag = System.Guid.NewGuid().ToString().Substring(0, 8);
				// The room lives on the RS3D_VirtualRoom layer, while the trigger callbacks look
				// for sources on the RS3D_Audio layer, so the project must define both layers.
				gameObject.layer = LayerMask.NameToLayer("RS3D_VirtualRoom");

				if (Application.isEditor && !Application.isLoadingLevel && _theVirtualRoom == null)
					_theVirtualRoom = transform.gameObject;

				// Unity's overloaded equality makes an unassigned or destroyed collider count as
				// missing.
				if (theBoxCollider == null)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " Adding box collider.");

					theBoxCollider = gameObject.AddComponent<BoxCollider>();
				}
				else
					theBoxCollider = _theVirtualRoom.GetComponent<BoxCollider>();

				theBoxCollider.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
				// Hiding the collider keeps it out of the hierarchy and inspector. Making it a
				// trigger means audio sources pass through it and raise trigger callbacks instead
				// of colliding.
				theBoxCollider.isTrigger = true;

				// These GetComponent results are dereferenced at once, so _theVirtualRoom must
				// have both a MeshFilter and a MeshRenderer.
				_theVirtualRoom.GetComponent<MeshFilter>().hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
				_theVirtualRoom.GetComponent<MeshRenderer>().hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;

				// For color shading of virtual room during Editor
				leftWallMesh = new Mesh();
				rightWallMesh = new Mesh();
				backWallMesh = new Mesh();
				frontWallMesh = new Mesh();
				ceilingMesh = new Mesh();
				floorMesh = new Mesh();

				// Lists
				theAudioSources = new List<RealSpace3D_AudioSource>(30);
				theAudioSources_SpatialParameters = new List<RealSpace3D_AudioSource_SpatialParameters>(30);
				theAudioSourcesCheckList = new List<RealSpace3D_AudioSource>(30);
				theAudioSources_SpatialParameters_CheckList = new List<RealSpace3D_AudioSource_SpatialParameters>(30);

				// Clearing hasChanged keeps the first FixedUpdate from treating setup as a move
				// and calling VirtualRoomMoved.
				theRoomCenter = _theVirtualRoom.transform.position;
				transform.hasChanged = false;

				// Example: with 5 RS3D presets and 2 user presets the last valid index is 6, so a
				// stored 9 becomes 6.
				if (nRoomType > theXMLDrone.GetNumRS3DPresets() + theXMLDrone.GetNumUserPresets() - 1)
					nRoomType = theXMLDrone.GetNumRS3DPresets() + theXMLDrone.GetNumUserPresets() - 1;
			}

			void Start()
			{
				// The handlers attach to static occluder events here and detach in OnDestroy.
				// Without that removal, the static events would keep calling a destroyed room.
				RegisterMessages();

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " ID = ", sVirtualRoomTag);

				// Looking the name up and syncing nPrevRoomType together keeps Update from
				// repeating this lookup on the next frame.
				sRoomType = theXMLDrone.GetVirtualRoom_Name(nRoomType);
				nPrevRoomType = nRoomType;

				_theSwitcher = RealSpace3D_PlatformSwitcher.Instance;
				// Creates the engine-side room under this tag with the current center, size,
				// coefficients and serialized reverb values. Because of ExecuteInEditMode this
				// also happens while editing.
				_theSwitcher.SetupVirtualRoom(sVirtualRoomTag, theRoomCenter.x, theRoomCenter.y, theRoomCenter.z, theRoomSize.x, theRoomSize.y, theRoomSize.z, fLeftWall, fRightWall, fFrontWall, fBackWall, fCeiling, fFloor, fReverbLength, nEarlyReflectionOrder, nLateReflectionOrder);
			}

			void OnApplicationQuit()
			{
				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " OnApplicationQuit called...does nothing.");
			}

			void OnDestroy()
			{
				// Unity disallows Destroy in edit mode, so the editor branch uses
				// DestroyImmediate. Only the player branch destroys the collider as well.
				if (!Application.isEditor)	// his one is called during game run
				{
					Destroy(theBoxCollider);
					Destroy(leftWallMesh);
					Destroy(rightWallMesh);
					Destroy(frontWallMesh);
					Destroy(backWallMesh);
					Destroy(ceilingMesh);
					Destroy(floorMesh);
				}
				else
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " DestroyImmediate wall meshes.");

					DestroyImmediate(leftWallMesh);
					DestroyImmediate(rightWallMesh);
					DestroyImmediate(frontWallMesh);
					DestroyImmediate(backWallMesh);
					DestroyImmediate(ceilingMesh);
					DestroyImmediate(floorMesh);
				}

				leftWallMesh = null;
				rightWallMesh = null;
				frontWallMesh = null;
				backWallMesh = null;
				ceilingMesh = null;
				floorMesh = null;

				// Detaching the events comes before the early return so that an edit-mode teardown
				// also detaches.
				UnregisterMessages();

				// Outside play mode the method stops here, so the switcher's room is not destroyed
				// and tracked sources are not evicted.
				if (!Application.isPlaying && Application.isEditor)
					return;

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " destroying virtual room");

				_theSwitcher.DestroyVirtualRoom(sVirtualRoomTag);
				DeactivateVirtualRoom();

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "***** RealSpace3D Unity Virtual Room Destruction completed ****");
			}

			void OnDisable()
			{
				// In play mode, every tracked source is evicted and the collider disabled, so no
				// trigger callbacks arrive while the component is off.
				if (Application.isPlaying)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " Disabled");

					DeactivateVirtualRoom();
                    theBoxCollider.enabled = false;
				}
			}

			void OnEnable()
			{
				if (Application.isPlaying)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " Enabled");

					// DeactivateVirtualRoom cleared the check lists when the component was
					// disabled, so sources rejoin only through new trigger callbacks after this.
					theBoxCollider.enabled = true;
				}
			}

			void OnDrawGizmos()
			{
				// Runs on each scene view repaint whether or not the room is selected. The
				// selected variant adds the icon, which Gizmos.DrawIcon looks up by file name.
				if (bShowVirtualRoom)
					ShowVirtualRoom();
			}

			void OnDrawGizmosSelected()
			{
				if (bShowVirtualRoom)
				{
					ShowVirtualRoom();

					Gizmos.DrawIcon(transform.position, "RealSpace3D_VirtualRoom icon.png", true);
				}
			}

			/// <summary>
			/// Objects on the RS3D_Audio layer that carry a source with an audio listener present
			/// are registered as pending entries. FixedUpdate, not this callback, commits the
			/// entry.
			/// </summary>
			void OnTriggerEnter(Collider other)
			{
				if (other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource theSource = other.GetComponent<RealSpace3D_AudioSource>();

					if (theSource)
					{
						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has entered the Virtual Room: ", sRoomName, " Virtual Room Tag: ", sVirtualRoomTag);

						// The Contains check keeps each source in the check list once, however
						// many times it re-enters.
						if (!(theAudioSourcesCheckList.Contains(theSource)))
							theAudioSourcesCheckList.Add(theSource);

						// Entry steps in order: initialize the source for this tag, drop destroyed
						// occluders, hand the source the room's occluder list, then let it turn
						// off occluders relative to the room center.
						theSource.InitVirtualRoomEntry(sVirtualRoomTag, sRoomName, theRoomSize.magnitude);
						RemoveNullOccluders(theOccludersList);
						theSource.SetOccludersListFromVirtualRoom(theOccludersList);
						theSource.TurnOffOccluderOnEntry(theRoomCenter);

						// The timer reset, flag and detected mark apply only when the source's
						// flag for this tag is false. FixedUpdate sets that flag to false after
						// committing an entry and to true after committing an exit.
						if (!theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
							theSource.SetVirtualRoomDetected();
						}

						// FixedUpdate acts on eENTER by counting this source's timer while it
						// stays inside the box.
						theSource.SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);

						return;
					}
				}

				// This block runs when the object has no RealSpace3D_AudioSource. It repeats the
				// same steps for the spatial-parameters component, against the second pair of
				// lists. If the first component exists but has no listener present, the method has
				// already returned.
				if (other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource_SpatialParameters theSource = other.GetComponent<RealSpace3D_AudioSource_SpatialParameters>();

					if(theSource)
					{
						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has entered the Virtual Room: ", sRoomName, " Virtual Room Tag: ", sVirtualRoomTag);

						if (!(theAudioSources_SpatialParameters_CheckList.Contains(theSource)))
							theAudioSources_SpatialParameters_CheckList.Add(theSource);

						theSource.InitVirtualRoomEntry(sVirtualRoomTag, sRoomName, theRoomSize.magnitude);
						RemoveNullOccluders(theOccludersList);
						theSource.SetOccludersListFromVirtualRoom(theOccludersList);
						theSource.TurnOffOccluderOnEntry(theRoomCenter);

						if (!theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
							theSource.SetVirtualRoomDetected();
						}

						theSource.SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);

						return;
					}
				}
			}

			/// <summary>
			/// Exit steps: turn off the source's occluders for this tag, reset its timer and clear
			/// its flag when the flag is true, then mark eEXIT. FixedUpdate commits the exit once
			/// the source's position is outside the box.
			/// </summary>
			void OnTriggerExit(Collider other)
			{
				if (other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource theSource = other.GetComponent<RealSpace3D_AudioSource>();

					if (theSource)
					{
						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has exited the Virtual Room: ", sRoomName);

						theSource.TurnOffOccluderOnExit(sVirtualRoomTag);

						if (theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(false, sVirtualRoomTag);
						}

						theSource.SetTriggerState(eTRIGGERSTATE.eEXIT, sVirtualRoomTag);

						return;
					}
				}

				if (other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource_SpatialParameters theSource = other.GetComponent<RealSpace3D_AudioSource_SpatialParameters>();

					if (theSource)
					{
						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has exited the Virtual Room: ", sRoomName);

						theSource.TurnOffOccluderOnExit(sVirtualRoomTag);

						if (theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(false, sVirtualRoomTag);
						}

						theSource.SetTriggerState(eTRIGGERSTATE.eEXIT, sVirtualRoomTag);
					}
				}
			}

			/// <summary>
			/// Repeats the entry steps on every physics step for a source that hasn't yet been
			/// marked as detected. Once SetVirtualRoomDetected has run for it, the early return
			/// skips all further work.
			/// </summary>
			void OnTriggerStay(Collider other)
			{
				if (other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource theSource = other.GetComponent<RealSpace3D_AudioSource>();

					if (theSource)
					{
						if (theSource.GetVirtualRoomDetected())
							return;

						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has entered the Virtual Room: ", sRoomName, " Virtual Room Tag: ", sVirtualRoomTag);

						if (!(theAudioSourcesCheckList.Contains(theSource)))
							theAudioSourcesCheckList.Add(theSource);

						theSource.InitVirtualRoomEntry(sVirtualRoomTag, sRoomName, theRoomSize.magnitude);
						RemoveNullOccluders(theOccludersList);
						theSource.SetOccludersListFromVirtualRoom(theOccludersList);
						theSource.TurnOffOccluderOnEntry(theRoomCenter);

						if (!theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
							theSource.SetVirtualRoomDetected();
						}

						theSource.SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);

						return;
					}
				}

				if(other.gameObject.layer == LayerMask.NameToLayer("RS3D_Audio"))
				{
					RealSpace3D_AudioSource_SpatialParameters theSource = other.GetComponent<RealSpace3D_AudioSource_SpatialParameters>();

					if (theSource)
					{
						if (theSource.GetVirtualRoomDetected())
							return;

						if (!theSource.GetAudioListenerPresent())
							return;

						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theSource.rs3d_GetSourceName(), " has entered the Virtual Room: ", sRoomName, " Virtual Room Tag: ", sVirtualRoomTag);

						if (!(theAudioSources_SpatialParameters_CheckList.Contains(theSource)))
							theAudioSources_SpatialParameters_CheckList.Add(theSource);

						theSource.InitVirtualRoomEntry(sVirtualRoomTag, sRoomName, theRoomSize.magnitude);
						RemoveNullOccluders(theOccludersList);
						theSource.SetOccludersListFromVirtualRoom(theOccludersList);
						theSource.TurnOffOccluderOnEntry(theRoomCenter);

						if (!theSource.GetSoundSourceInVirtualRoom(sVirtualRoomTag))
						{
							theSource.InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
							theSource.SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
							theSource.SetVirtualRoomDetected();
						}

						theSource.SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);
					}
				}
			}

			/// <summary>
			/// Walking backward lets RemoveAt delete entries without skipping the next one.
			/// Destroyed occluders and occluders moved out from under this room are dropped;
			/// Unity's null check covers the destroyed ones.
			/// </summary>
			void OnTransformChildrenChanged()
			{
				for (int nIndex = theOccludersList.Count - 1; nIndex >= 0; nIndex--)
				{
					if (theOccludersList[nIndex] == null)
						theOccludersList.RemoveAt(nIndex);
					else
						if (!theOccludersList[nIndex].transform.IsChildOf(transform))
							theOccludersList.RemoveAt(nIndex);
				}

				RealSpace3D_Occluder[] theOccluders = transform.GetComponentsInChildren<RealSpace3D_Occluder>();

				foreach (RealSpace3D_Occluder theOccluder in theOccluders)
				{
					// Only occluders whose wall ID cast to int is zero or more are added, and
					// Contains prevents duplicates.
					if ((int)theOccluder._wallID > -1)
						if (!theOccludersList.Contains(theOccluder))
							theOccludersList.Add(theOccluder);
				}
			}

			/// <summary>
			/// VirtualRoomMoved runs at once when the coroutine starts. The wait that follows only
			/// delays the coroutine's own end.
			/// </summary>
			IEnumerator HandleRoomSizeChange(float fWaitTime)
			{
				VirtualRoomMoved();

				yield return new WaitForSeconds(fWaitTime);
			}

			void FixedUpdate()
			{
				// Unity sets hasChanged on any change of position, rotation or scale. Clearing it
				// here means a batch of changes within one step causes a single push to the
				// switcher.
				if (transform.hasChanged)
				{
					StartCoroutine(HandleRoomSizeChange(0.25f));
					transform.hasChanged = false;
				}

				// Destroyed sources fail Unity's bool conversion and are skipped, but they stay in
				// the list.
				for (int nIndex = 0; nIndex < theAudioSourcesCheckList.Count; nIndex++)
				{
					if (theAudioSourcesCheckList[nIndex])
					{
						switch (theAudioSourcesCheckList[nIndex].GetTriggerState(sVirtualRoomTag))
						{
						case eTRIGGERSTATE.eENTER:
							// The timer advances only on steps where the source's position is
							// inside the box. A source that leaves before its timer runs out stops
							// counting until it is back inside.
							if (IsPointInRoom(theAudioSourcesCheckList[nIndex].transform.position))
							{
								theAudioSourcesCheckList[nIndex].InOutTime_Update(Time.deltaTime, sVirtualRoomTag);

								if (theAudioSourcesCheckList[nIndex].InOutTime_GetTime(sVirtualRoomTag) <= 0.0f)
								{
									// Committing the entry adds the source to the active list,
									// applies the room to it, sets its trigger state to eNONE so
									// later steps ignore it, resets its timer and sets its flag to
									// false.
									theAudioSources.Add(theAudioSourcesCheckList[nIndex]);
									theAudioSourcesCheckList[nIndex].HandleInVirtualRoom(sVirtualRoomTag, sRoomName, theRoomSize.magnitude, theRoomCenter, _theVirtualRoom, true);
									theAudioSourcesCheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
									theAudioSourcesCheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
									theAudioSourcesCheckList[nIndex].SetSoundSourceInVirtualRoom(false, sVirtualRoomTag);
								}
							}
							break;

						// Mirror of the entry case: the timer advances only while the source is
						// outside the box, and on commit the source leaves the active list and its
						// flag is set to true.
						case eTRIGGERSTATE.eEXIT:
							if (!IsPointInRoom(theAudioSourcesCheckList[nIndex].transform.position))
							{
								theAudioSourcesCheckList[nIndex].InOutTime_Update(Time.deltaTime, sVirtualRoomTag);

								if (theAudioSourcesCheckList[nIndex].InOutTime_GetTime(sVirtualRoomTag) <= 0.0f)
								{
									theAudioSources.Remove(theAudioSourcesCheckList[nIndex]);
									theAudioSourcesCheckList[nIndex].HandleOutVirtualRoom(sVirtualRoomTag);
									theAudioSourcesCheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
									theAudioSourcesCheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
									theAudioSourcesCheckList[nIndex].SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
								}
							}
							break;
						}
					}
				}

				// Same state machine for spatial-parameters sources, over the second pair of
				// lists.
				for (int nIndex = 0; nIndex < theAudioSources_SpatialParameters_CheckList.Count; nIndex++)
				{
					if (theAudioSources_SpatialParameters_CheckList[nIndex])
					{
						switch (theAudioSources_SpatialParameters_CheckList[nIndex].GetTriggerState(sVirtualRoomTag))
						{
						case eTRIGGERSTATE.eENTER:
							if (IsPointInRoom(theAudioSources_SpatialParameters_CheckList[nIndex].transform.position))
							{
								theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_Update(Time.deltaTime, sVirtualRoomTag);

								if (theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_GetTime(sVirtualRoomTag) <= 0.0f)
								{
									theAudioSources_SpatialParameters.Add(theAudioSources_SpatialParameters_CheckList[nIndex]);
									theAudioSources_SpatialParameters_CheckList[nIndex].HandleInVirtualRoom(sVirtualRoomTag, sRoomName, theRoomSize.magnitude, theRoomCenter, _theVirtualRoom, true);
									theAudioSources_SpatialParameters_CheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
									theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
									theAudioSources_SpatialParameters_CheckList[nIndex].SetSoundSourceInVirtualRoom(false, sVirtualRoomTag);
								}
							}
							break;

						case eTRIGGERSTATE.eEXIT:
							if (!IsPointInRoom(theAudioSources_SpatialParameters_CheckList[nIndex].transform.position))
							{
								theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_Update(Time.deltaTime, sVirtualRoomTag);

								if (theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_GetTime(sVirtualRoomTag) <= 0.0f)
								{
									theAudioSources_SpatialParameters.Remove(theAudioSources_SpatialParameters_CheckList[nIndex]);
									theAudioSources_SpatialParameters_CheckList[nIndex].HandleOutVirtualRoom(sVirtualRoomTag);
									theAudioSources_SpatialParameters_CheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
									theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
									theAudioSources_SpatialParameters_CheckList[nIndex].SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
								}
							}
							break;
						}
					}
				}
			}

			void Update()
			{
				// Handles nRoomType being changed from outside the setters, such as in the
				// inspector. Only the name is refreshed; coefficients and the switcher aren't
				// touched here.
				if (nRoomType != nPrevRoomType)
				{
					if (theXMLDrone == null)
						theXMLDrone = RealSpace3D_XMLDrone.Instance;

					sRoomType = theXMLDrone.GetVirtualRoom_Name(nRoomType);
					nPrevRoomType = nRoomType;
				}
			}
		#endregion



		#region Internal Functions

			// Functions that this class uses.
			void OccluderIsAlive(RealSpace3D_Occluder theOccluder)
			{
				// The static event fires for occluders anywhere in the scene, so every room
				// receives it. The IsChildOf filter keeps only this room's own descendants, and
				// IsChildOf is also true for the room's own transform.
				if (theOccludersList.Contains(theOccluder))
					return;

				if (theOccluder.transform.IsChildOf(transform))
					theOccludersList.Add(theOccluder);
			}

			void OccluderIsDead(RealSpace3D_Occluder theOccluder)
			{
				// Removes the occluder only when it is listed and still sits under this room.
				if (!(theOccludersList.Contains(theOccluder)))
					return;

				if (theOccluder.transform.IsChildOf(transform))
					theOccludersList.Remove(theOccluder);
			}

			void OccluderStrengthChanged(string sOccluderTag)
			{
				// An empty tag is ignored. Otherwise the first listed occluder with a matching tag
				// copies its strength into the field for its wall, and the loop stops at that
				// match.
				if (sOccluderTag == "")
					return;

				foreach (RealSpace3D_Occluder theOccluder in theOccludersList)
				{
					if(theOccluder.GetTag() == sOccluderTag)
					{
						switch (theOccluder._wallID)
						{
						case eWALL_ID.eLEFT:
							nLeftTransmissionStrength = theOccluder.nTransmissionStrength;
							break;

						case eWALL_ID.eRIGHT:
							nRightTransmissionStrength = theOccluder.nTransmissionStrength;
							break;

						case eWALL_ID.eFRONT:
							nFrontTransmissionStrength = theOccluder.nTransmissionStrength;
							break;

						case eWALL_ID.eBACK:
							nBackTransmissionStrength = theOccluder.nTransmissionStrength;
							break;

						case eWALL_ID.eCEILING:
							nCeilingTransmissionStrength = theOccluder.nTransmissionStrength;
							break;

						case eWALL_ID.eFLOOR:
							nFloorTransmissionStrength = theOccluder.nTransmissionStrength;
							break;
						}

						break;
					}
				}
			}

			bool CanSet()
			{
				// The comparison is exact and case-sensitive: a preset named "Office" blocks the
				// coefficient setters, while "office" would not.
				if (sRoomType == "Custom" || sRoomType == "Default" || sRoomType == "Cathedral" || sRoomType == "Office" || sRoomType == "Outside" )
				{
					if(bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", "Warning: You cannot change the reflection coefficient of a RS3D Audio Preset.");

					return false;
				}
				else
					return true;
			}

			// Matches an occluder whose tag equals the check ID.
			private static bool CheckID(RealSpace3D_Occluder p)
			{
				// Compares with the shared static sCheckID, so the result depends on the value
				// last assigned by any room.
				if (p.GetTag() == sCheckID)
					return true;
				else
					return false;
			}

			void DeactivateVirtualRoom()
			{
				// Every live source in the check list gets the exit treatment (removed from the
				// active list, room removed, timer reset, flag set to true) and is then left in
				// trigger state eENTER for this tag.
				for (int nIndex = 0; nIndex < theAudioSourcesCheckList.Count; nIndex++)
				{
					if (theAudioSourcesCheckList[nIndex])
					{
						theAudioSources.Remove(theAudioSourcesCheckList[nIndex]);
						theAudioSourcesCheckList[nIndex].HandleOutVirtualRoom(sVirtualRoomTag);
						theAudioSourcesCheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
						theAudioSourcesCheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
						theAudioSourcesCheckList[nIndex].SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theAudioSourcesCheckList[nIndex].rs3d_GetSourceName(), " returned from SetVirtualRoomDefaultSettings the Virtaul Room: ", sRoomName);

						theAudioSourcesCheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);
					}
				}

				for (int nIndex = 0; nIndex < theAudioSources_SpatialParameters_CheckList.Count; nIndex++)
				{
					if (theAudioSources_SpatialParameters_CheckList[nIndex])
					{
						theAudioSources_SpatialParameters.Remove(theAudioSources_SpatialParameters_CheckList[nIndex]);
						theAudioSources_SpatialParameters_CheckList[nIndex].HandleOutVirtualRoom(sVirtualRoomTag);
						theAudioSources_SpatialParameters_CheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eNONE, sVirtualRoomTag);
						theAudioSources_SpatialParameters_CheckList[nIndex].InOutTime_Reset(RESET_TIME, sVirtualRoomTag);
						theAudioSources_SpatialParameters_CheckList[nIndex].SetSoundSourceInVirtualRoom(true, sVirtualRoomTag);
						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theAudioSources_SpatialParameters_CheckList[nIndex].rs3d_GetSourceName(), " returned from SetVirtualRoomDefaultSettings the Virtaul Room: ", sRoomName);

						theAudioSources_SpatialParameters_CheckList[nIndex].SetTriggerState(eTRIGGERSTATE.eENTER, sVirtualRoomTag);
					}
				}

				// Clearing both check lists stops FixedUpdate from processing these sources again
				// until new trigger callbacks add them back.
				theAudioSourcesCheckList.Clear();
				theAudioSources_SpatialParameters_CheckList.Clear();
			}

			void DrawVirtualRoom()
			{
				// Corners come from the collider at 0.85 scale, so the walls are drawn inset from
				// the wire cube's edges. The corners are p0 (+x,+y,+z), p1 (-x,+y,+z), p2
				// (+x,-y,+z), p3 (-x,-y,+z), p4 to p7 the same with -z. Each corner is in world
				// space.
				Vector3[] vertices = GetBoxColliderVertices(_theVirtualRoom, true);
				Vector3 p0 = vertices[0],
						p1 = vertices[1],
						p2 = vertices[2],
						p3 = vertices[3],
						p4 = vertices[4],
						p5 = vertices[5],
						p6 = vertices[6],
						p7 = vertices[7];

				if (bShowBack)
				{
					// Each wall's alpha is its reflection coefficient, so more reflective walls
					// draw more opaque.
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fBackWall;
					Gizmos.color = thePlaneColor;

					//// mesh back

					backWallMesh.Clear();

					// Back wall: the -z corners, in order around the face.
					_dvr_vertices[0] = p5;
					_dvr_vertices[1] = p4;
					_dvr_vertices[2] = p6;
					_dvr_vertices[3] = p7;

					// The twelve indices are two triangles followed by the same two with reversed
					// winding, so the quad is visible from inside and outside the room.
					_dvr_faces[0] = 0;
					_dvr_faces[1] = 2;
					_dvr_faces[2] = 1;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 3;
					_dvr_faces[5] = 2;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 1;
					_dvr_faces[8] = 2;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 2;
					_dvr_faces[11] = 3;

					backWallMesh.vertices = _dvr_vertices;
					backWallMesh.triangles = _dvr_faces;
					backWallMesh.RecalculateNormals();

					Gizmos.DrawMesh(backWallMesh);
				}

				if (bShowFront)
				{
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fFrontWall;
					Gizmos.color = thePlaneColor;

					//// mesh front

					frontWallMesh.Clear();
					// Front wall: the +z corners p0, p1, p3, p2, which run around the face so that
					// 0-1-2 and 0-2-3 split it along one diagonal.
					_dvr_vertices[0] = p0;
					_dvr_vertices[1] = p1;
					_dvr_vertices[2] = p3;
					_dvr_vertices[3] = p2;

					_dvr_faces[0] = 0;
					_dvr_faces[1] = 1;
					_dvr_faces[2] = 2;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 2;
					_dvr_faces[5] = 3;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 2;
					_dvr_faces[8] = 1;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 3;
					_dvr_faces[11] = 2;

					frontWallMesh.vertices = _dvr_vertices;
					frontWallMesh.triangles = _dvr_faces;
					frontWallMesh.RecalculateNormals();

					Gizmos.DrawMesh(frontWallMesh);
				}

				if (bShowLeft)
				{
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fLeftWall;
					Gizmos.color = thePlaneColor;

					//// mesh left

					leftWallMesh.Clear();
					// Left wall: the -x corners p1, p5, p7, p3.
					_dvr_vertices[0] = p1;
					_dvr_vertices[1] = p5;
					_dvr_vertices[2] = p7;
					_dvr_vertices[3] = p3;

					_dvr_faces[0] = 0;
					_dvr_faces[1] = 1;
					_dvr_faces[2] = 2;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 2;
					_dvr_faces[5] = 3;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 2;
					_dvr_faces[8] = 1;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 3;
					_dvr_faces[11] = 2;

					leftWallMesh.vertices = _dvr_vertices;
					leftWallMesh.triangles = _dvr_faces;
					leftWallMesh.RecalculateNormals();

					Gizmos.DrawMesh(leftWallMesh);
				}

				if (bShowRight)
				{
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fRightWall;
					Gizmos.color = thePlaneColor;
					
					//// mesh right

					rightWallMesh.Clear();
					// Right wall: the +x corners p0, p4, p6, p2.
					_dvr_vertices[0] = p0;
					_dvr_vertices[1] = p4;
					_dvr_vertices[2] = p6;
					_dvr_vertices[3] = p2;

					_dvr_faces[0] = 0;
					_dvr_faces[1] = 2;
					_dvr_faces[2] = 1;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 3;
					_dvr_faces[5] = 2;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 1;
					_dvr_faces[8] = 2;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 2;
					_dvr_faces[11] = 3;

					rightWallMesh.vertices = _dvr_vertices;
					rightWallMesh.triangles = _dvr_faces;
					rightWallMesh.RecalculateNormals();

					Gizmos.DrawMesh(rightWallMesh);
				}

				if (bShowCeiling)
				{
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fCeiling;
					Gizmos.color = thePlaneColor;

					//// mesh ceiling

					ceilingMesh.Clear();
					// Ceiling: the +y corners p1, p0, p4, p5.
					_dvr_vertices[0] = p1;
					_dvr_vertices[1] = p0;
					_dvr_vertices[2] = p4;
					_dvr_vertices[3] = p5;

					_dvr_faces[0] = 0;
					_dvr_faces[1] = 1;
					_dvr_faces[2] = 2;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 2;
					_dvr_faces[5] = 3;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 2;
					_dvr_faces[8] = 1;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 3;
					_dvr_faces[11] = 2;

					ceilingMesh.vertices = _dvr_vertices;
					ceilingMesh.triangles = _dvr_faces;
					ceilingMesh.RecalculateNormals();

					Gizmos.DrawMesh(ceilingMesh);
				}

				if (bShowFloor)
				{
					Color thePlaneColor = cRS3DGrey;
					thePlaneColor.a = fFloor;
					Gizmos.color = thePlaneColor;

					//// mesh floor

					floorMesh.Clear();
					// Floor: the -y corners p2, p3, p7, p6.
					_dvr_vertices[0] = p2;
					_dvr_vertices[1] = p3;
					_dvr_vertices[2] = p7;
					_dvr_vertices[3] = p6;

					_dvr_faces[0] = 0;
					_dvr_faces[1] = 2;
					_dvr_faces[2] = 1;

					_dvr_faces[3] = 0;
					_dvr_faces[4] = 3;
					_dvr_faces[5] = 2;

					_dvr_faces[6] = 0;
					_dvr_faces[7] = 1;
					_dvr_faces[8] = 2;

					_dvr_faces[9] = 0;
					_dvr_faces[10] = 2;
					_dvr_faces[11] = 3;

					floorMesh.vertices = _dvr_vertices;
					floorMesh.triangles = _dvr_faces;
					floorMesh.RecalculateNormals();

					Gizmos.DrawMesh(floorMesh);
				}
			}

			/// <summary>
			/// Waits until all sound sources in the room have completed their reset.
			/// </summary>
			internal void DoSmoothSlidersUpdate()
			{
				// Unity cannot start a coroutine on an inactive GameObject, so the method warns
				// and returns instead.
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					Debug.LogWarning("RS3D_VirtualRoom: " + sRoomName + " is not active or enabled.");
					return;
				}

				StartCoroutine(QuerySoundSourceResetComplete());
			}

			void RegisterMessages()
			{
				RealSpace3D_Occluder.OnOccluderAlive += OccluderIsAlive;
				RealSpace3D_Occluder.OnOccluderDead += OccluderIsDead;
				RealSpace3D_Occluder.OnOccluderTransStrength += OccluderStrengthChanged;
			}

			void UnregisterMessages()
			{
				RealSpace3D_Occluder.OnOccluderAlive -= OccluderIsAlive;
				RealSpace3D_Occluder.OnOccluderDead -= OccluderIsDead;
				RealSpace3D_Occluder.OnOccluderTransStrength -= OccluderStrengthChanged;
			}

			/// <summary>
			/// Wait For Sound Source Reset Ready
			/// </summary>
			/// <returns></returns>
			IEnumerator WaitForResetCompleteReady()
			{
				// Polls once a frame and counts the live active sources whose reset query returns
				// 0. The yield comes after the check, so at least one frame passes even when every
				// source is already done or the lists are empty.
				bool bAllDone = false;

				// The loop polls once a frame until every source reports complete.
				while(!bAllDone)
				{
					int nNotCompleteCount = 0;

					for(int i=0; i<theAudioSources.Count; i++)
					{
						if (!theAudioSources[i])
							continue;

						if(_theSwitcher.QuerySoundSourceResetComplete(theAudioSources[i].GetSoundSourceTag()) == 0)
							nNotCompleteCount++;
					}
			
					for (int i = 0; i < theAudioSources_SpatialParameters.Count; i++)
					{
						if (!theAudioSources_SpatialParameters[i])
							continue;

						if (_theSwitcher.QuerySoundSourceResetComplete(theAudioSources_SpatialParameters[i].GetSoundSourceTag()) == 0)
							nNotCompleteCount++;
					}

					if (nNotCompleteCount == 0)
						bAllDone = true;

					yield return null;
				}
			}


			/// <summary>
			/// Query Sound Source Reset Complete
			/// </summary>
			/// <returns></returns>
			IEnumerator QuerySoundSourceResetComplete()
			{
				yield return StartCoroutine(WaitForResetCompleteReady());
			}

			/// <summary>
			/// Computes the eight world-space corners of theBoxCollider, taken from the collider
			/// field rather than the argument. Example: a collider of size 1 centered at zero gives
			/// half-extents of 0.5; with shading scale 0.85 the local corners are at ±0.425, and a
			/// room scaled (10,5,10) at the origin maps them to ±4.25, ±2.125, ±4.25.
			/// </summary>
			Vector3[] GetBoxColliderVertices(GameObject obj, bool bForShading)
			{
				BoxCollider col = theBoxCollider; // note could use this.GetComponent<>
				Vector3 pos = col.center;
				Vector3 ext = col.size * 0.5f;
				float fScale = 1.0f;

				if (bForShading)
					fScale = 0.85f;

				for (int i = 0; i < 8; ++i)
				{
					_gbc_ext = ext;
					// Bit 0 of the corner index flips x, bit 1 flips y and bit 2 flips z. So index
					// 5 (binary 101) is (-x,+y,-z).
					_gbc_Scalar.x = ((i & 1) == 0) ? fScale : -fScale;
					_gbc_Scalar.y = ((i & 2) == 0) ? fScale : -fScale;
					_gbc_Scalar.z = ((i & 4) == 0) ? fScale : -fScale;
					_gbc_ext.Scale(_gbc_Scalar);

					_gbc_vertPositionLocal = pos + _gbc_ext;

					// the points are relative to the collider itself, so transform
					// from local to world space
					_gbc_theVertices[i] = col.transform.TransformPoint(_gbc_vertPositionLocal);
				}

				// Returns the shared buffer, not a copy.
				return _gbc_theVertices;
			}

			/// <summary>
			/// The order matters: wall indices must be set before SetReflectionCoefficients reads
			/// them, and the coefficients must be set before UpdateVirtualRoomParamChanges pushes
			/// them and resets the sources.
			/// </summary>
			void HandleSetPresetRoomType(int nRoomType)
			{
				sRoomType = theXMLDrone.GetVirtualRoom_Name(nRoomType);
				theXMLDrone.GetVirtualRoom_WallPresets(out nMaterialIndexs, nRoomType);
				nLeftWall_Selected = nMaterialIndexs[0];
				nRightWall_Selected = nMaterialIndexs[1];
				nFrontWall_Selected = nMaterialIndexs[2];
				nBackWall_Selected = nMaterialIndexs[3];
				nCeiling_Selected = nMaterialIndexs[4];
				nFloor_Selected = nMaterialIndexs[5];

				SetReflectionCoefficients();

				UpdateVirtualRoomParamChanges();
			}

			bool IsBitSet(int b, int pos)
			{
				// Example: b = 5 (binary 101) with pos = 2 tests the mask 4 and returns true.
				return (b & (1 << pos)) != 0;
			}

			/// <summary>
			/// Checks if a point is within the virtual room.
			/// </summary>
			/// <param name="thePoint">Position in world space.</param>
			/// <returns>Returns whether the point is within the virtual room.</returns>
			bool IsPointInRoom(Vector3 thePoint)
			{
				// The point is moved into the collider's local space and centered, then compared
				// with strict inequalities. Example: with a unit collider on a room scaled 10 at
				// the origin, world x 4.9 maps to 0.49, which is inside, while x 5 maps to 0.5,
				// which is outside, because points on a face count as outside.
				thePoint = theBoxCollider.transform.InverseTransformPoint(thePoint) - theBoxCollider.center;

				float hx = theBoxCollider.size.x * 0.5f;
				float hy = theBoxCollider.size.y * 0.5f;
				float hz = theBoxCollider.size.z * 0.5f;

				if(thePoint.x < hx && thePoint.x > -hx &&
					thePoint.y < hy && thePoint.y > -hy &&
					thePoint.z < hz && thePoint.z > -hz)
					return true;
				else
					return false;
			}

			void RemoveNullOccluders(List<RealSpace3D_Occluder> _theOccluders)
			{
				// Unity's overloaded == treats destroyed occluders as null, so this also removes
				// references to destroyed objects.
				_theOccluders.RemoveAll(item => item == null);
			}

			void SetReflectionCoefficients()
			{
				float[] _reflectCoef;
				// Each _Selected index picks one entry of the drone's coefficient table. An index
				// outside the table makes C# throw IndexOutOfRangeException.
				theXMLDrone.GetReflectionCoefficientsArray(out _reflectCoef);

				fLeftWall = _reflectCoef[nLeftWall_Selected];
				fRightWall = _reflectCoef[nRightWall_Selected];
				fFrontWall = _reflectCoef[nFrontWall_Selected];
				fBackWall = _reflectCoef[nBackWall_Selected];
				fCeiling = _reflectCoef[nCeiling_Selected];
				fFloor = _reflectCoef[nFloor_Selected];
			}

			internal void SetOccluderColor(int nColor)
			{
				// Null and inactive or disabled occluders are skipped, and only active ones are
				// recolored.
				if (theOccludersList.Count() == 0)
					return;

				foreach (RealSpace3D_Occluder theOccluder in theOccludersList)
				{
					if(theOccluder != null)
						if(theOccluder.isActiveAndEnabled)
							theOccluder.SetOccluderColor(nColor);
				}
			}

			internal void ShowOccluders(bool bFlag)
			{
				foreach (RealSpace3D_Occluder theOccluder in theOccludersList)
				{
					if (theOccluder != null)
						if (theOccluder.isActiveAndEnabled)
							theOccluder.ShowOccluder(bFlag);
				}
			}

			/// <summary>
			/// Show the Virtual Room
			/// </summary>
			void ShowVirtualRoom()
			{
				// Copies the scale into theRoomSize on every gizmo pass, which keeps the size in
				// step with edits made to the transform in the editor.
				theRoomSize = _theVirtualRoom.transform.localScale;

				Matrix4x4 temp = Gizmos.matrix;

				Color gColor = Color.red;

				switch ((eRS3DCOLOR)nVirtualRoomColor)
				{
				case eRS3DCOLOR.eBLACK:
					gColor = Color.black;
					break;

				case eRS3DCOLOR.eBLUE:
					gColor = Color.blue;
					break;

				case eRS3DCOLOR.eCLEAR:
					gColor = Color.clear;
					break;

				case eRS3DCOLOR.eCYAN:
					gColor = Color.cyan;
					break;

				case eRS3DCOLOR.eGRAY:
					gColor = Color.gray;
					break;

				case eRS3DCOLOR.eGREEN:
					gColor = Color.green;
					break;

				case eRS3DCOLOR.eMAGENTA:
					gColor = Color.magenta;
					break;

				case eRS3DCOLOR.eRED:
					gColor = Color.red;
					break;

				case eRS3DCOLOR.eWHITE:
					gColor = Color.white;
					break;

				case eRS3DCOLOR.eYELLOW:
					gColor = Color.yellow;
					break;
				}

				Gizmos.color = gColor;
				// The room's localToWorldMatrix turns the unit cube into the room's box. The
				// previous Gizmos.matrix is restored before DrawVirtualRoom runs, because its
				// corners are already in world space.
				Gizmos.matrix = _theVirtualRoom.transform.localToWorldMatrix;

				Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
				Gizmos.matrix = temp;

				if (bShowVirtualRoomGuides)
					DrawVirtualRoom();

				// Occluder colors are synced on each draw, which also picks up color changes made
				// through rs3d_SetRoomColorBVH.
				SetOccluderColor(nVirtualRoomColor);
			}

			void VirtualRoomMoved()
			{
				theRoomCenter = _theVirtualRoom.transform.position;

				if(bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom:VirtualRoomMoved ", sRoomName, " - ", sVirtualRoomTag + " Called : " + Time.realtimeSinceStartup);

				// Sends center, size and the six coefficients only; the reverb length and
				// reflection orders aren't part of this call.
				_theSwitcher.VirtualRoomMoved(sVirtualRoomTag, theRoomCenter.x, theRoomCenter.y, theRoomCenter.z, theRoomSize.x, theRoomSize.y, theRoomSize.z, fLeftWall, fRightWall, fFrontWall, fBackWall, fCeiling, fFloor);

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom:VirtualRoomMoved ", sRoomName, " - ", sVirtualRoomTag + " Completed : " + Time.realtimeSinceStartup);
			}

			internal void ToggleOccluder(eWALL_ID theWallID, bool bFlag)
			{
				// Unlike the Get and Set toggle methods, this acts on every occluder with the
				// given wall ID, switching both its GameObject and its component.
				foreach (RealSpace3D_Occluder theOccluder in theOccludersList)
				{
					if (theOccluder != null)
					{
						if (theOccluder._wallID == theWallID)
						{
							theOccluder.gameObject.SetActive(bFlag);
							theOccluder.gameObject.GetComponent<RealSpace3D_Occluder>().enabled = bFlag;
						}
					}
				}
			}

			internal void UpdateVirtualRoomParamChanges()
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					Debug.LogWarning("RS3D_VirtualRoom: " + sRoomName + " is not active or enabled.");
					return;
				}

				// Derived values are recomputed before the push, so the switcher receives the
				// current Sabine reverb length and late order.
				AdjustAdvanceElements();

				theRoomCenter = _theVirtualRoom.transform.position;
				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom:UpdateVirtualRoomParamChanges ", sRoomName, " - ", sVirtualRoomTag);

				_theSwitcher.UpdateVirtualRoom(sVirtualRoomTag, theRoomCenter.x, theRoomCenter.y, theRoomCenter.z, theRoomSize.x, theRoomSize.y, theRoomSize.z, fLeftWall, fRightWall, fFrontWall, fBackWall, fCeiling, fFloor, fReverbLength, nEarlyReflectionOrder, nLateReflectionOrder);

				// Only sources whose entry has committed are reset; sources still pending in the
				// check lists are not.
				for (int nIndex = 0; nIndex < theAudioSources.Count; nIndex++)
				{
					if (!theAudioSources[nIndex])
						continue;

					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theAudioSources[nIndex].rs3d_GetSourceName(), " in Virtual Room: ", sRoomName, " when params have changed");

					theAudioSources[nIndex].ResetSoundSource(sVirtualRoomTag, _theVirtualRoom, theRoomCenter, true);
				}

				for(int nIndex=0; nIndex < theAudioSources_SpatialParameters.Count; nIndex++)
				{
					if (!theAudioSources_SpatialParameters[nIndex])
						continue;

					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", theAudioSources_SpatialParameters[nIndex].rs3d_GetSourceName(), " in Virtual Room: ", sRoomName, " when params have changed");

					theAudioSources_SpatialParameters[nIndex].ResetSoundSource(sVirtualRoomTag, _theVirtualRoom, theRoomCenter, true);
				}
			}

			internal void DoUnitScaleFactorChangeWork(float fScaleFactor)
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return;
				}

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " DoUnitScaleFactorChangeWork Called");

				// A factor of zero or less, or exactly 1, is replaced by 100. Example: a factor of
				// 1 turns a 10×5×10 room into 0.1×0.05×0.1, and divides the transform's scale by
				// 100 as well.
				if (fScaleFactor <= 0.0f || fScaleFactor == 1.0f)
					fScaleFactor = 100.0f;

				theRoomSize.x = theRoomSize.x / fScaleFactor;
				theRoomSize.y = theRoomSize.y / fScaleFactor;
				theRoomSize.z = theRoomSize.z / fScaleFactor;

				// Changing localScale sets hasChanged, so the next FixedUpdate pushes the new size
				// through VirtualRoomMoved. This method itself only recomputes the derived values.
				_theVirtualRoom.transform.localScale = _theVirtualRoom.transform.localScale / fScaleFactor;

				AdjustAdvanceElements();

				if (bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, "RS3D_VirtualRoom: ", sRoomName, " DoUnitScaleFactorChangeWork Completed");
			}

			/// <summary>
			/// Get Auto Gen Created State
			/// </summary>
			/// <returns>True if created; false otherwise.</returns>
			internal bool GetAutoGen()
			{
				return bAutoGenCreated;
			}
			/// <summary>
			/// Locks the Sliders against GUI Changes
			/// </summary>
			/// <returns>True is Locked; false otherwise</returns>
			internal bool GetLock()
			{
				return bLock;
			}

			internal bool GetToggleActive(eWALL_ID theWallID)
			{
				// Returns the flag of the first live occluder with this wall ID, or false when
				// none matches.
				foreach (RealSpace3D_Occluder item in theOccludersList)
				{
					if (item != null)
						if (item._wallID == theWallID)
							return item._bToggleActive;
				}

				return false;
			}

			internal int GetVirtualRoomColor()
			{
				return nVirtualRoomColor;
			}

			/// <summary>
			/// Gets Virtual Room ID Tag
			/// </summary>
			/// <returns>Room Tag</returns>
			internal string GetVirtualRoomID()
			{
				return sVirtualRoomTag;
			}
			/// <summary>
			/// Set whether or not the Virtual Room has been autogen created
			/// </summary>
			/// <param name="bFlag">True if created; false otherwise.</param>
			internal void SetAutoGen(bool bFlag)
			{
				bAutoGenCreated = bFlag;
			}
			/// <summary>
			/// Locks the Sliders against GUI Changes
			/// </summary>
			/// <param name="bFlag">Set state.</param>
			internal void SetLock(bool bFlag)
			{
				bLock = bFlag;
			}

			internal void SetToggleActive(eWALL_ID theWallID, bool bFlag)
			{
				// Sets the flag on the first live match only.
				foreach (RealSpace3D_Occluder item in theOccludersList)
				{
					if (item != null)
						if (item._wallID == theWallID)
						{
							item._bToggleActive = bFlag;
							break;
						}
				}
			}

			/// <summary>
			/// Setup the Occluders
			/// </summary>
			internal void SetupOccluders()
			{
				// Every child occluder gets strength 100, is told to broadcast it, and becomes
				// moveable. The list is then replaced wholesale, including occluders with a
				// negative wall ID, which OnTransformChildrenChanged would drop.
				RealSpace3D_Occluder[] _occluders = transform.GetComponentsInChildren<RealSpace3D_Occluder>();

				foreach (RealSpace3D_Occluder _theOccluder in _occluders)
				{
					if (_theOccluder != null)
					{
						_theOccluder.nTransmissionStrength = 100;
						_theOccluder.SendTransmissionStrength();
						_theOccluder.bMoveable = true;
					}
				}

				theOccludersList = _occluders.ToList<RealSpace3D_Occluder>();
			}

			/// <summary>
			/// Sets the Room Preset by preset name.
			/// </summary>
			/// <param name="sPresetName"></param>

			internal void SetRoomPreset(string sPresetName)
			{
				// Unlike rs3d_SetRoomPreset, this version doesn't warn on an unknown name, push to
				// the switcher or reset sources. It changes the preset and the derived values
				// only.
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return;
				}

				nRoomType = theXMLDrone.GetVirtualRoom_Index(sPresetName);

				// An unknown name (index -1) falls back to index 1, the preset the public method's
				// warning calls Default.
				if (nRoomType == -1)
					nRoomType = 1;

				sRoomType = theXMLDrone.GetVirtualRoom_Name(nRoomType);
				theXMLDrone.GetVirtualRoom_WallPresets(out nMaterialIndexs, nRoomType);
				nLeftWall_Selected = nMaterialIndexs[0];
				nRightWall_Selected = nMaterialIndexs[1];
				nFrontWall_Selected = nMaterialIndexs[2];
				nBackWall_Selected = nMaterialIndexs[3];
				nCeiling_Selected = nMaterialIndexs[4];
				nFloor_Selected = nMaterialIndexs[5];

				SetReflectionCoefficients();

				AdjustAdvanceElements();
			}

			/// <summary>
			/// If changed, updates the transmission strength of the specified occluder in the virtual room.
			/// </summary>
			/// <param name="theWallID">The wall ID of the occluder.</param>
			/// <param name="nTransmissionStrength">The transmission strength value.</param>
			internal void UpdateOccluderTransmissionStrength(eWALL_ID theWallID, int nTransmissionStrength)
			{
				// Only the first live occluder for the wall receives the new strength.
				foreach (RealSpace3D_Occluder theOccluder in theOccludersList)
				{
					if (theOccluder != null)
					{
						if (theOccluder._wallID == theWallID)
						{
							theOccluder.rs3d_SetOccluderStrength(nTransmissionStrength);
							break;
						}
					}
				}
			}

		#endregion



		#region RealSpace3D Functions

			/// <summary>
			/// Get the back wall of the virtual room
			/// </summary>
			/// <returns>The reflection coefficient of the back wall of the virtual room.</returns>
			public float rs3d_GetBackWall()
			{
				return fBackWall;
			}

			public float rs3d_GetCeiling()
			{
				return fCeiling;
			}

			public float rs3d_GetFloor()
			{
				return fFloor;
			}

			public float rs3d_GetFrontWall()
			{
				return fFrontWall;
			}

			public float rs3d_GetLeftWall()
			{
				return fLeftWall;
			}

			public float rs3d_GetRightWall()
			{
				return fRightWall;
			}

			public string rs3d_GetPresetName()
			{
				if(!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					// These getters return null, or a zero vector for the size, when the component
					// is inactive or disabled.
					return null;
				}

				return sRoomType;
			}

			public string rs3d_GetRoomName()
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return null;
				}

				return sRoomName;
			}

			/// <summary>
			/// Get the size of the virtual room.
			/// </summary>
			/// <returns>Room size in Unity units.</returns>
			public Vector3 rs3d_GetRoomSize()
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return new Vector3(0.0f, 0.0f, 0.0f);
				}

				return theRoomSize;
			}

			public Vector3[] rs3d_GetVirtualRoomVertices()
			{
				// Full-size corners (scale 1) in the order GetBoxColliderVertices produces,
				// returned in its shared buffer.
				return GetBoxColliderVertices(_theVirtualRoom, false);
			}

			/// <summary>
			/// Sets the Room Preset by preset name.
			/// </summary>
			/// <param name="sPresetName"></param>
			public void rs3d_SetRoomPreset(string sPresetName)
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return;
				}

				nRoomType = theXMLDrone.GetVirtualRoom_Index(sPresetName);

				if (nRoomType == -1)
				{
					Debug.LogWarning("Warning - RS3D_VirtualRoom: " + sRoomName + "The room preset requested does not exist. Please check the spelling or make sure you have created the room preset. The Default room preset will be used.");
					nRoomType = 1;
				}

				HandleSetPresetRoomType(nRoomType);
			}

			/// <summary>
			/// Sets the Room Preset by preset index.
			/// </summary>
			/// <param name="nIndex"></param>
			public void rs3d_SetRoomPreset(int nIndex)
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return;
				}

				nRoomType = nIndex;

				// The index is stored first and replaced by 1 when it falls outside 0 to
				// NumPresets−1, so HandleSetPresetRoomType always receives an in-range index.
				if (nIndex < 0 || nIndex >= theXMLDrone.GetVirtualRoom_NumPresets())
				{
					Debug.LogWarning("Warning - RS3D_VirtualRoom: " + sRoomName + "The room preset requested does not exist. Please check the spelling or make sure you have created the room preset. The Default room preset will be used.");
					nRoomType = 1;
				}

				HandleSetPresetRoomType(nRoomType);
			}

			/// <summary>
			/// Sets the room color.
			/// </summary>
			/// <param name="eColor">The color of the white from the RS3DCOLOR enum built into the RealSpace3D_VirtualRoom class.</param>
			public void rs3d_SetRoomColor(eRS3DCOLOR eColor)
			{
				nVirtualRoomColor = (int)eColor;
				SetOccluderColor(nVirtualRoomColor);
			}

			/// <summary>
			/// Set the room color using the BVH color struct.
			/// </summary>
			/// <param name="theColor">The colort specified in the BVH color struct.</param>
			public void rs3d_SetRoomColorBVH(Color theColor)
			{
				// Each channel is rounded and alpha forced to 1 before matching. Example: (0.9,
				// 0.2, 0.1) rounds to (1, 0, 0, 1) and matches red. Colors that match no case keep
				// the yellow set just below.
				Color _theColor = (Color)(new Vector4(Mathf.Round(theColor.r), Mathf.Round(theColor.g), Mathf.Round(theColor.b), 1.0f));

				nVirtualRoomColor = (int)eRS3DCOLOR.eYELLOW;	//	Set to default yellow

				if (_theColor == Color.black)
					nVirtualRoomColor = (int)eRS3DCOLOR.eBLACK;
				else if (_theColor == Color.blue)
					nVirtualRoomColor = (int)eRS3DCOLOR.eBLUE;
				else if (_theColor == Color.clear)
					nVirtualRoomColor = (int)eRS3DCOLOR.eCLEAR;
				else if (_theColor == Color.cyan)
					nVirtualRoomColor = (int)eRS3DCOLOR.eCYAN;
				else if (_theColor == Color.gray)
					nVirtualRoomColor = (int)eRS3DCOLOR.eGRAY;
				else if (_theColor == Color.green)
					nVirtualRoomColor = (int)eRS3DCOLOR.eGREEN;
				else if (_theColor == Color.magenta)
					nVirtualRoomColor = (int)eRS3DCOLOR.eMAGENTA;
				else if (_theColor == Color.red)
					nVirtualRoomColor = (int)eRS3DCOLOR.eRED;
				else if (_theColor == Color.white)
					nVirtualRoomColor = (int)eRS3DCOLOR.eWHITE;
				else if (_theColor == Color.yellow)
					nVirtualRoomColor = (int)eRS3DCOLOR.eYELLOW;
			}

			/// <summary>
			/// Sets the size of the virtual room.
			/// </summary>
			/// <param name="vRoomSize">The size of the virtual room.</param>
			public void rs3d_SetRoomSize(Vector3 vRoomSize)
			{
				if (!isActiveAndEnabled)
				{
					if (bLoggingOn && theLogHandler != null)
						theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

					return;
				}

				// Setting localScale also marks the transform as changed, so the next FixedUpdate
				// sends VirtualRoomMoved after this method's own full update.
				_theVirtualRoom.transform.localScale = vRoomSize;

				theRoomSize.x = vRoomSize.x;
				theRoomSize.y = vRoomSize.y;
				theRoomSize.z = vRoomSize.z;

				UpdateVirtualRoomParamChanges();
			}

			/// <summary>
			/// Toggle the Show state of the whole virtual room and the occluders if there are any attached.
			/// </summary>
			/// <param name="bFlag">Show or hide the virtual room and the occluders with an 'on' or 'off' boolean flag.</param>
			public void rs3d_ShowRoom(bool bFlag)
			{
				// Outside the editor this method does nothing.
				if (Application.isEditor)
				{
					if (!isActiveAndEnabled)
					{
						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

						return;
					}
					else
						bShowVirtualRoom = bFlag;
				}
			}

			/// <summary>
			/// Toggle the Show state of just the virtual room but not the occluders.
			/// </summary>
			/// <param name="bFlag">Show or hide the virtual room with an 'on' or 'off' boolean flag.</param>
			public void rs3d_ShowRoomGuides(bool bFlag)
			{
				if (Application.isEditor)
				{
					if (!isActiveAndEnabled)
					{
						if (bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, "RS3D_VirtualRoom: ", sRoomName, " is not active or enabled.");

						return;
					}
					else
						bShowVirtualRoomGuides = bFlag;
				}
			}

			/// <summary>
			/// Sets the room name.
			/// </summary>
			/// <param name="sName">The name of the virtual room.</param>
			public void rs3d_SetRoomName(string sName)
			{
				// Renames the GameObject and the stored room name together.
				transform.name = sRoomName = sName;
			}

			/// <summary>
			/// Sets all the walls of the virtual room to be updated at the same time.
			/// </summary>
			/// <param name="fLeft_Wall">The reflection coefficient that controls the amount of sound the left wall reflects.</param>
			/// <param name="fRight_Wall">The reflection coefficient that controls the amount of sound the right wall reflects.</param>
			/// <param name="fFront_Wall">The reflection coefficient that controls the amount of sound the front wall reflects.</param>
			/// <param name="fBack_Wall">The reflection coefficient that controls the amount of sound the back wall reflects.</param>
			/// <param name="fCeiling_Wall">The reflection coefficient that controls the amount of sound the ceiling wall reflects.</param>
			/// <param name="fFloor_Wall">The reflection coefficient that controls the amount of sound the floor reflects.</param>
			public void rs3d_SetAllWalls(float fLeft_Wall, float fRight_Wall, float fFront_Wall, float fBack_Wall, float fCeiling_Wall, float fFloor_Wall)
			{
				// Blocked for the built-in presets listed in CanSet. The values aren't clamped
				// here, and each call pushes the whole room and resets every active source.
				if (CanSet())
				{
					fLeftWall = fLeft_Wall;
					fRightWall = fRight_Wall;
					fFrontWall = fFront_Wall;
					fBackWall = fBack_Wall;
					fCeiling = fCeiling_Wall;
					fFloor = fFloor_Wall;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the left wall reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetLeftWall(float fCoefficient)
			{
				if (CanSet())
				{
					fLeftWall = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the right wall reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetRightWall(float fCoefficient)
			{
				if (CanSet())
				{
					fRightWall = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the front wall reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetFrontWall(float fCoefficient)
			{
				if (CanSet())
				{
					fFrontWall = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the back wall reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetBackWall(float fCoefficient)
			{
				if (CanSet())
				{
					fBackWall = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the ceiling wall reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetCeiling(float fCoefficient)
			{
				if (CanSet())
				{
					fCeiling = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

			/// <summary>
			/// Sets the floor reflection coefficient.
			/// </summary>
			/// <param name="fCoefficient">The reflection coefficient to set.</param>
			public void rs3d_SetFloor(float fCoefficient)
			{
				if (CanSet())
				{
					fFloor = fCoefficient;

					UpdateVirtualRoomParamChanges();
				}
			}

		#endregion

		#region RS3D Variable Helpers

			private void AdjustAdvanceElements()
			{
				// The array is filled before the Sabine calls below read it, in the order their
				// area pairing expects.
				_theWallReflections[0] = fLeftWall;
				_theWallReflections[1] = fRightWall;
				_theWallReflections[2] = fFrontWall;
				_theWallReflections[3] = fBackWall;
				_theWallReflections[4] = fCeiling;
				_theWallReflections[5] = fFloor;

				UpdateReflectionOrders(nEarlyReflectionOrder, nLateReflectionOrder);
				UpdateReverbLengthSeconds(fReverbLength);
			}

			/// <summary>
			/// Stored as an int in nVirtualRoomColor, so reordering these members would change
			/// which color a serialized value means.
			/// </summary>
			public enum eRS3DCOLOR
			{
				eBLACK,
				eBLUE,
				eCLEAR,
				eCYAN,
				eGRAY,
				eGREEN,
				eMAGENTA,
				eRED,
				eWHITE,
				eYELLOW
			}

			/// <summary>
			/// Sabine estimate: 0.16 × volume ÷ total absorption. Example with the defaults
			/// (10×5×10, scale 1): left and right give 50×0.25 each, front 50×0.35, back 50×0.2,
			/// ceiling 100×0.45 and floor 100×0.35, totaling 132.5. The volume is 500, so RT60 =
			/// 0.16×500/132.5 ≈ 0.604 s.
			/// </summary>
			private double ComputeSabineRT60(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
			{
				// compute room volume
				double[] room_dims = { room_size.x/scale_fac, room_size.y/scale_fac, room_size.z/scale_fac };

				// compute Sabine's rt60 time
				double[] r = { room_wall_reflections_coefficients[0], room_wall_reflections_coefficients[1], room_wall_reflections_coefficients[2], room_wall_reflections_coefficients[3], room_wall_reflections_coefficients[4], room_wall_reflections_coefficients[5] };
				// The divisor is total absorption: each wall's area times (1 - reflection).
				// Left/right use y·z, front/back use x·y, and ceiling/floor use x·z, as the
				// room's corners place them, in the order _theWallReflections is filled in.
				double divisor = (room_dims[1] * room_dims[2] * (1 - r[0])) +
								 (room_dims[1] * room_dims[2] * (1 - r[1])) +
								 (room_dims[0] * room_dims[1] * (1 - r[2])) +
								 (room_dims[0] * room_dims[1] * (1 - r[3])) +
								 (room_dims[0] * room_dims[2] * (1 - r[4])) +
								 (room_dims[0] * room_dims[2] * (1 - r[5]));
				double numerator = room_dims[0] * room_dims[1] * room_dims[2];

				// All six coefficients at 1 give zero absorption. The code returns 1,000,000
				// instead of dividing, which the callers then clamp to 2 s and 32.
				if (divisor == 0.0)
					return 1000000.0;
				else
					return 0.16 * (numerator / divisor);
			}

			private double ComputeSabineReverbSeconds(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
			{
				double lfRT60_Seconds = ComputeSabineRT60(room_size, room_wall_reflections_coefficients, scale_fac);

				// Takes 80% of RT60 and clamps it to 0–2 seconds. Example: the default room's
				// 0.604 s gives about 0.483 s.
				double lfReverbSeconds = 0.8 * lfRT60_Seconds;

				return (lfReverbSeconds > 2.0 ? 2.0 : (lfReverbSeconds < 0.0 ? 0.0 : lfReverbSeconds));
			}

			private int ComputeSabineLateOrderReflections(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
			{
				double lfRT60_Seconds = ComputeSabineRT60(room_size, room_wall_reflections_coefficients, scale_fac);
				double[] room_dims = { room_size.x/scale_fac, room_size.y/scale_fac, room_size.z/scale_fac };

				// Distance sound travels in 80% of RT60 at 343, divided by the room diagonal,
				// truncated to int. Default example: 0.8×0.604×343 ≈ 165.7, and the diagonal is
				// √225 = 15, so the order is 11.
				int lateOrder = (int)((0.8 * lfRT60_Seconds * 343.0) / System.Math.Sqrt(room_dims[0] * room_dims[0] + room_dims[1] * room_dims[1] + room_dims[2] * room_dims[2]));

				return (lateOrder > 32 ? 32 : (lateOrder < 1 ? 1 : lateOrder));
			}

			/// <summary>
			/// Clamps the early order to 1–4. The stored late order is the Sabine estimate from
			/// theRoomSize and _theWallReflections, clamped to 1–32.
			/// </summary>
			private void UpdateReflectionOrders(int nEarlyReflections, int nLateReflections)
			{
				nEarlyReflectionOrder = (nEarlyReflections > 4 ? 4 : (nEarlyReflections < 1 ? 1 : nEarlyReflections));
				nLateReflectionOrder = (nLateReflections > 32 ? 32 : (nLateReflections < 0 ? 0 : nLateReflections));

				nLateReflectionOrder = ComputeSabineLateOrderReflections(theRoomSize, _theWallReflections, fAdvanceUnitScaleFactor);
			}

			/// <summary>
			/// The stored reverb length is ComputeSabineReverbSeconds' result, which is clamped to
			/// 0–2 seconds.
			/// </summary>
			private void UpdateReverbLengthSeconds(double lfReverbLengthSeconds)
			{
				fReverbLength = (float)(lfReverbLengthSeconds > 2.0 ? 2.0 : (lfReverbLengthSeconds < 0.0 ? 0.0 : lfReverbLengthSeconds));
				fReverbLength = (float)ComputeSabineReverbSeconds(theRoomSize, _theWallReflections, fAdvanceUnitScaleFactor);
			}

		#endregion
	}
}
