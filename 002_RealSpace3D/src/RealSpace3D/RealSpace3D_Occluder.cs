/*
 * Marks a mesh as a sound occluder, keeps the four world-space corners of its mesh bounds, and
 * reports its lifecycle to listeners through static events. Awake prepares a mesh collider, an
 * editor-only mesh copy for vertex coloring, the corners and a random tag; in play mode it also
 * makes the collider a convex trigger and adds a kinematic rigidbody to moveable occluders. Start,
 * OnEnable, OnDisable and OnDestroy raise the alive, enable, disable and dead events, and each
 * play-mode Update checks for movement and rotation. AdjustTransmissionStrength maps the integer
 * transmission strength onto an occlusion strength and a gizmo color scale, and it is re-run by
 * ColorOccluder and SendTransmissionStrength.
 */
using System;
using UnityEngine;

using RealSpace3DLoggerHandler;
using RealSpace3DPlatformSwitcher;
using RealSpace3DXMLDrone;

namespace RealSpace3D
{
	[ExecuteInEditMode]
	[AddComponentMenu("")]
	[Serializable]
	public class RealSpace3D_Occluder : MonoBehaviour
	{
		
		/// <summary>
		/// Values run 0 to 3, and AdjustTransmissionStrength reaches them from a 25-step scale
		/// through nTransmissionStrength / 25 - 1.
		/// </summary>
		public enum eTRANSMISSIONSTRENGTH {
			eALMOST_PARTIAL,
			ePARTIAL,
			eALMOST_FULL,
			eFULL
		};
		
		
		// VVVV This is for get/set color of occluder...
		enum eRS3DCOLOR
		{
			/// <summary>
			/// nOccluderColor stores the integer of this enum, so the order fixes the stored
			/// values: eBLACK is 0 and the default eRED is 7.
			/// </summary>
			eBLACK = 0,
			eBLUE,
			eCLEAR,
			eCYAN,
			eGRAY,
			eGREEN,
			eMAGENTA,
			eRED,
			eWHITE,
			eYELLOW
		};
		
		[HideInInspector]
		public bool bShowOccluder = true;
		[HideInInspector]
		[SerializeField]
		public bool bMoveable = false;
		/// <summary>
		/// Set only in play mode from the logger, and checked before every log call.
		/// </summary>
		private bool bLoggingOn = false;
		[HideInInspector]
		public int  nOccluderColor = (int)eRS3DCOLOR.eRED;
		private bool bOurCollider = false;
		/// <summary>
		/// True only when Awake added the rigidbody itself; OnDestroy removes the rigidbody only in
		/// that case.
		/// </summary>
		private bool	bOurRigidBody = false;
		private bool bQuitting = false;
		[SerializeField]
		private bool bToggleActive = true;
		/// <summary>
		/// The default is the enum value eFULL (3), and AdjustTransmissionStrength maps it to 3 /
		/// 25 - 1 = -1, which takes the default branch and gives the same result as full.
		/// </summary>
		[HideInInspector]
		public int	nTransmissionStrength = (int)eTRANSMISSIONSTRENGTH.eFULL;
		/// <summary>
		/// bWarnOnce and nWarnCount together throttle the warning about moving an unmoveable
		/// occluder.
		/// </summary>
		private bool bWarnOnce = true;
		private bool bWasDisabled = false;
		private double fOccluderStrength = 0.0;
		private float fColorScale = 0.0f;
		private int	nActive = 1;
		[SerializeField]
		private eWALL_ID	nWall_ID = eWALL_ID.eREGULAR;
		private int nWarnCount = 0;
		[SerializeField]
		private Mesh		theMesh = null;
		/// <summary>
		/// Serialized so that a later Awake reuses the editor copy instead of instantiating a new
		/// one.
		/// </summary>
		[SerializeField]
		private Mesh		meshCopy = null;
		/// <summary>
		/// Source of the local bounds that ResetVertices turns into world corners.
		/// </summary>
		private Mesh		theSharedMesh = null;
		private MeshCollider theMeshCollider = null;
		private Renderer	theRenderer = null;
		private Rigidbody	theRigidBody = null;
		/// <summary>
		/// The corners are world-space points from the last ResetVertices call, and GetVertices
		/// hands them out.
		/// </summary>
		[SerializeField]
		Vector3	v3TopLeft = new Vector3(0.0f, 0.0f, 0.0f);
		[SerializeField]
		Vector3	v3TopRight = new Vector3(0.0f, 0.0f, 0.0f);
		[SerializeField]
		Vector3	v3BottomRight = new Vector3(0.0f, 0.0f, 0.0f);
		[SerializeField]
		Vector3	v3BottomLeft = new Vector3(0.0f, 0.0f, 0.0f);
		Bounds theBounds;
		
		private Vector3	v3CurrPos = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3	v3LastPos = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3	v3PrevScale = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3	v3PrevPos = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3 v3CurrRot = new Vector3(0f, 0f, 0f);
		private Vector3 v3PrevRot = new Vector3(0f, 0f, 0f);
		/// <summary>
		/// ColorOccluder uses only the length of this array.
		/// </summary>
		private Vector3[]	_co_vertices = new Vector3[4];
		
		private RealSpace3D_LoggerHandler	theLogHandler = null;
		
		private RealSpace3D_PlatformSwitcher	_theSwitcher = null;
		private RealSpace3D_XMLDrone	_xmlDrone = null;
		
		private string	sOccluderName = "";
		/// <summary>
		/// Eight characters of a fresh GUID from each Awake; it identifies this occluder to the
		/// platform switcher and in the transmission-strength event.
		/// </summary>
		private string	sOccluderTag = "";
		
		private Color[] _co_colors;
		
		// New Event-based occluder management...
		public static event MovingAction	OnOccluderMoving;
		/// <summary>
		/// The events are static, so one subscription hears every occluder, and each handler gets
		/// the instance that raised it.
		/// </summary>
		public static event AliveAction	OnOccluderAlive;
		public static event DeadAction		OnOccluderDead;
		public static event DisableAction	OnOccluderDisable;
		public static event EnableAction	OnOccluderEnable;
		public static event TransStrengthAction	OnOccluderTransStrength;
		public static event VirtualRoomAction OnOccluderVirtualRoom;

		public delegate void MovingAction(RealSpace3D_Occluder theOccluder);
		public delegate void AliveAction(RealSpace3D_Occluder theOccluder);
		public delegate void DeadAction(RealSpace3D_Occluder theOccluder);
		public delegate void DisableAction(RealSpace3D_Occluder theOccluder);
		public delegate void EnableAction(RealSpace3D_Occluder theOccluder);
		/// <summary>
		/// Only the tag is passed; listeners must map it back to an occluder.
		/// </summary>
		public delegate void TransStrengthAction(string sTag);
		public delegate void VirtualRoomAction(RealSpace3D_Occluder theOccluder, string sVirtualRoomTag);
	
		void Awake ()
		{
			// Runs first so the strength matches the serialized nTransmissionStrength before
			// anything else reads it.
			AdjustTransmissionStrength();
			
			// Get the mesh collider...
			theMeshCollider = gameObject.GetComponent<MeshCollider>();
			if(theMeshCollider == null)
				theMeshCollider = gameObject.AddComponent<MeshCollider>();

			// The collider starts non-convex and solid; in play mode it becomes a convex trigger,
			// since Unity mesh colliders can be triggers only when convex.
			theMeshCollider.convex = false;
			theMeshCollider.isTrigger = false;

			// Get the renderer if necessary...
			if(theRenderer == null)
				theRenderer = GetComponent<MeshRenderer>();

			// Instantiate makes a copy, so vertex colors written later go to this copy and leave
			// the shared mesh asset unchanged.
			if(Application.isEditor)
			{
				MeshFilter	theMeshFilter = GetComponent<MeshFilter>();
				if(meshCopy == null)
					meshCopy = Instantiate(theMeshFilter.sharedMesh) as Mesh;
				theMesh = theMeshFilter.mesh = meshCopy;
			}
			// _co_colors has one entry per vertex of the mesh that is coloured: the editor's copy,
			// which a player restores from the scene.
			if(theMesh != null)
				_co_colors = new Color[theMesh.vertices.Length];
			
			// GetComponentInChildren also checks this object, and ResetVertices needs the mesh it
			// returns, so the call must come before ResetVertices.
			theSharedMesh = GetComponentInChildren<MeshFilter>().sharedMesh;
			
			ResetVertices();
			gameObject.layer = LayerMask.NameToLayer("RS3D_Occluders");
			sOccluderName = transform.name;
			sOccluderTag = Guid.NewGuid().ToString().Substring(0, 8);
			
			_theSwitcher = RealSpace3D_PlatformSwitcher.Instance;
			
			// Don't care about oclcuder "movement" in the editor...
			if(Application.isPlaying)
			{
				theLogHandler = RealSpace3D_LoggerHandler.Instance;
				if(theLogHandler != null)
				{
					bLoggingOn = theLogHandler.GetLoggingOn();
				}
				else
				{
					bLoggingOn = false;
				}
				
				if(bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " Awake called."});
				
				// Move... whether moveable or not...
				bOurCollider = false;
				bOurRigidBody = false;
				nWarnCount = 0;
				bWarnOnce = false;
				// Sets the baseline so the first Update does not count the start position as
				// movement.
				v3LastPos = transform.position;
				theMeshCollider.convex = true;
				theMeshCollider.isTrigger = true;
				if(bMoveable) 
				{
					theRigidBody = gameObject.GetComponent<Rigidbody>();
					if(theRigidBody == null)
					{
						if(bLoggingOn && theLogHandler != null)
							theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_INTERNAL, true, new object[]{"RS3D_Occluder: ", sOccluderName, " has no rigidbody. Adding one."});
						
						bOurRigidBody = true;
						theRigidBody = gameObject.AddComponent<Rigidbody>();
						theRigidBody.useGravity = false;
						theRigidBody.isKinematic = true;
					}
				}
				else		// Cleanup rigidbody if it was our creation...
				{
					if(!Application.isEditor && bOurRigidBody)
					{
						Destroy(theRigidBody); 
						theRigidBody = null;
					}
					else if(Application.isEditor && bOurRigidBody)
					{
						DestroyImmediate(theRigidBody);
						theRigidBody = null;
					}
				}
			}
			
			// The XML drone is told whether this run is in the editor.
			_xmlDrone = RealSpace3D_XMLDrone.Instance;
			
			if(Application.isEditor)
				_xmlDrone.SetEditorRun(true);
			else
				_xmlDrone.SetEditorRun(false);
		}

		private void Start()
		{
			if(OnOccluderAlive != null)
			{
				// The previous transform values are captured only when an alive listener exists.
				v3PrevScale = transform.localScale;
				v3PrevPos = transform.position;
				v3PrevRot = transform.eulerAngles;
				OnOccluderAlive(this);
			}
		}
		
		void OnApplicationQuit()	
		{ 
			if(bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " OnApplicationQuit called..."});
			// While quitting, OnDisable raises no event and OnDestroy skips its user-request log.
			bQuitting = true;
			if(bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " OnApplicationQuit completed..."});
		}
		
		void OnDestroy ()
		{
			if(bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " OnDestroy Called..."});
			
			if(!Application.isEditor)
			{
				Destroy(theRenderer);
				theRenderer = null;
			}
			
			if(!Application.isEditor && bOurRigidBody)
			{
				Destroy(theRigidBody); 
				theRigidBody = null;
			}
			
			if(!Application.isEditor && bOurCollider)
			{
				Destroy(theMeshCollider);
				theMeshCollider = null;
			}
			
			// In a player the meshes are destroyed at frame end; in the editor they are destroyed
			// at once.
			if(!Application.isEditor)
			{
				Destroy (theMesh);
				Destroy(meshCopy);
			}
			else
			{
				DestroyImmediate(theMesh);
				DestroyImmediate(meshCopy);
			}
			
			theMesh = null;
			meshCopy = null;
			
			// The dead event is raised only in play mode, after the meshes are released.
			if(Application.isPlaying)
			{
				if(OnOccluderDead != null)
				{
					// Notify that we are being destroyed...
					OnOccluderDead(this);
				}
			}
			
			if(!bQuitting)
			{
				if(bLoggingOn && theLogHandler != null)
					theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " Destroying by user request completed."});
			}
			if(!Application.isEditor)
				Destroy(gameObject);
			
			if(bLoggingOn && theLogHandler != null)
				theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_LOG, true, new object[]{"RealSpace3D_Occluder: ", sOccluderName, " OnDestroy completed."});
		}
		
		void OnDisable ()
		{
			// bWasDisabled stops a second disable event until OnEnable has run, and bQuitting
			// suppresses the event while the application closes.
			if(Application.isPlaying && !bWasDisabled && !bQuitting)
			{
				// Scale and position are kept for OnEnable even when nobody listens now.
				v3PrevScale = transform.localScale;
				v3PrevPos = transform.position;
				if(OnOccluderDisable != null)
				{
					OnOccluderDisable(this);
				}
				bWasDisabled = true;
			}
			// bToggleActive follows the enabled state in the editor as well as in play.
			bToggleActive = false;
		}
		
		void OnEnable ()
		{
			if(Application.isPlaying && bWasDisabled)
			{
				// The saved scale and position are put back only when an enable listener exists,
				// and listeners then also get a moving event.
				if(OnOccluderEnable != null)
				{
					transform.localScale = v3PrevScale;
					transform.position = v3PrevPos;
					OnOccluderEnable(this);
					if(OnOccluderMoving != null)
						OnOccluderMoving(this);
				}
				bWasDisabled = false;
			}
			bToggleActive = true;
		}

		
		// I'm obsessed with movement of occluders...call to retrieve the vertices to pass to the m& mangaer...
		void Update ()
		{
			if(Application.isPlaying)
				HandleOccluderMoved();
		}

		private void AdjustTransmissionStrength()
		{
			// Integer division makes each band 25 wide: for example, 50 gives 50 / 25 - 1 = 1,
			// which is ePARTIAL with strength 0.5, and 60 also gives 1. Any value under 25 gives
			// -1 and falls to the default branch, which matches full.
			switch((eTRANSMISSIONSTRENGTH)((nTransmissionStrength/25) - 1))
			{
				case eTRANSMISSIONSTRENGTH.eALMOST_PARTIAL:
					fOccluderStrength = 0.80f;
					fColorScale = 0.25f;
					break;
				case eTRANSMISSIONSTRENGTH.ePARTIAL:
					fOccluderStrength = 0.50;
					fColorScale = 0.5f;
					break;
				case eTRANSMISSIONSTRENGTH.eALMOST_FULL:
					fOccluderStrength = 0.20f;
					fColorScale = 0.65f;
					break;
				case eTRANSMISSIONSTRENGTH.eFULL:
					fOccluderStrength = 0.0;
					fColorScale = 1.0f;
					break;
				default:
					fOccluderStrength = 0.0;
					fColorScale = 1.0f;
					break;
			}
		}
		
		void OnDrawGizmos()
		{
			ColorOccluder();
		}

		internal void ColorOccluder()
		{
			AdjustTransmissionStrength();
			// A stored value outside the enum keeps red.
			Color theOccluderColor = Color.red;
			switch((eRS3DCOLOR)nOccluderColor)
			{
				case eRS3DCOLOR.eBLACK:
					theOccluderColor = Color.black;
					break;
				case eRS3DCOLOR.eBLUE:
					theOccluderColor = Color.blue;
					break;
				case eRS3DCOLOR.eCLEAR:
					theOccluderColor = Color.clear;
					break;
				case eRS3DCOLOR.eCYAN:
					theOccluderColor = Color.cyan;
					break;
				case eRS3DCOLOR.eGRAY:
					theOccluderColor = Color.gray;
					break;
				case eRS3DCOLOR.eGREEN:
					theOccluderColor = Color.green;
					break;
				case eRS3DCOLOR.eMAGENTA:
					theOccluderColor = Color.magenta;
					break;
				case eRS3DCOLOR.eRED:
					theOccluderColor = Color.red;
					break;
				case eRS3DCOLOR.eWHITE:
					theOccluderColor = Color.white;
					break;
				case eRS3DCOLOR.eYELLOW:
					theOccluderColor = Color.yellow;
					break;
			}
			// Without a mesh (none assigned in the editor nor restored in a player) coloring does
			// nothing.
			if(theMesh == null)
				return;
			
				_co_vertices = theMesh.vertices;
			// Every vertex gets the same color, moved from grey toward the chosen color by
			// fColorScale; for example, 0.25 goes a quarter of the way.
			for(int ii = 0; ii < _co_vertices.Length; ii++)
				_co_colors[ii] = Color.Lerp(Color.grey, theOccluderColor, fColorScale);
			theMesh.colors = _co_colors;
		}

		void DrawMeshBounds()
		{
		   // Draws lines indicating the mesh bounds
		   Debug.DrawLine(v3TopLeft, v3TopRight, Color.red);
		   Debug.DrawLine(v3TopRight, v3BottomRight, Color.red);
		   Debug.DrawLine(v3BottomRight, v3BottomLeft, Color.red);
		   Debug.DrawLine(v3BottomLeft, v3TopLeft, Color.red);
		}
		
		internal int GetActive() { return (nActive); }
		
		internal double GetStrength() { return (fOccluderStrength); }
		
		internal string GetTag() { return (sOccluderTag); }
		
		internal void GetVertices(out Vector3 TopLeft, out Vector3 TopRight, out Vector3 BottomRight, out Vector3 BottomLeft)
		{
			TopLeft = v3TopLeft;
			TopRight = v3TopRight;
			BottomRight = v3BottomRight;
			BottomLeft = v3BottomLeft;
		}
		
		private void HandleOccluderMoved()
		{
			// Inactive or disabled occluders skip the check, so a move made while disabled is only
			// seen on the first active frame.
			if(!isActiveAndEnabled)
				return;
			
			v3CurrPos = transform.position;
			if(v3CurrPos != v3LastPos)
			{
				if(OnOccluderMoving != null)
				{
					if(!bMoveable)
					{
						// bWarnOnce starts false in play mode. nWarnCount++ compares the old
						// value, so the 12th moved frame (old value 11) resets the counter, the
						// warning first appears on the 13th moved frame, and then again every 12
						// moved frames after that.
						if(bWarnOnce && nWarnCount == 0)
						{
							Debug.LogWarning("Warning RealSpace3D_Occluder: " + sOccluderName + " is marked unmoveable. Be warned that its original position will be where occlusion takes place. If you wish for occluder to move please check the Moveable toggle.");
							if(bLoggingOn && theLogHandler != null)
								theLogHandler.rs3d_Log(vsLOGTYPE.kLOGTYPE_WARNING, true, new object[]{"Warning RealSpace3D_Occluder: ", sOccluderName, " is marked unmoveable. Be warned that its original position will be where occlusion takes place. If you wish for occluder to move please check the Moveable toggle."});
						}
						bWarnOnce = false;
						if(nWarnCount++ > 10) { nWarnCount = 0; bWarnOnce = true; }
					}
					else
					{
						// Only moveable occluders rebuild their corners on a move. An unmoveable
						// occluder keeps the corners it had before the move.
						ResetVertices();
						OnOccluderMoving(this);
					}
				}
			}
			// Updated on every frame, so each change of position counts as one move event.
			v3LastPos = v3CurrPos;
			
			v3CurrRot = transform.eulerAngles;
			// A rotation rebuilds the corners for any occluder, moveable or not, but raises no
			// event.
			if(v3CurrRot != v3PrevRot)
				ResetVertices();
			v3PrevRot = v3CurrRot;
		}
		
		internal void SendTransmissionStrength()
		{
			// A disabled occluder recomputes its strength but notifies no listeners.
			AdjustTransmissionStrength();
			if(!enabled) return;
			if(OnOccluderTransStrength != null)
				OnOccluderTransStrength(sOccluderTag);
		}

		internal void SetActive(string sSoundSourceTag, int nFlag)
		{
			// The flag is stored for GetActive and sent to the switcher with the sound source's
			// tag and this occluder's tag.
			nActive = nFlag;
			// Tell Platform Switcher...
			if(_theSwitcher != null) _theSwitcher.SetOccluderActiveState(sSoundSourceTag, GetTag(), nFlag);
		}
		
		internal void SetOccluderColor(int nColor) { nOccluderColor = nColor; ColorOccluder(); }
		
		internal void SetOccluderMoveable(bool bFlag) { bMoveable = bFlag; }
		
		internal void ShowOccluder(bool bFlag) { theRenderer.enabled = bFlag; }

		internal void ResetVertices()
		{
			// Local bounds go to world space through TransformPoint, so the transform's position,
			// rotation and scale all apply.
			theBounds = theSharedMesh.bounds;
			Vector3 v3Center = theBounds.center;
			Vector3 v3Ext = theBounds.extents;
			
			// Handle wall facing off x-axis. Good for now... is there a reason to do y and z?
			if(v3Ext.x == 0.0f)
			{
				v3TopLeft.Set(v3Center.x+v3Ext.x, v3Center.y+v3Ext.y, v3Center.z+v3Ext.z);
				v3TopRight.Set(v3Center.x+v3Ext.x, v3Center.y+v3Ext.y, v3Center.z-v3Ext.z);
				v3BottomRight.Set(v3Center.x+v3Ext.x, v3Center.y-v3Ext.y, v3Center.z-v3Ext.z);
				v3BottomLeft.Set(v3Center.x+v3Ext.x, v3Center.y-v3Ext.y, v3Center.z+v3Ext.z);

				v3TopLeft = transform.TransformPoint(v3TopLeft);			
				v3TopRight = transform.TransformPoint(v3TopRight);			
				v3BottomRight = transform.TransformPoint(v3BottomRight);			
				v3BottomLeft = transform.TransformPoint(v3BottomLeft);
			}
			else
			{
				// Here the corners spread along x, with z flipped between top and bottom. For
				// example, a quad with center 0 and extents (0.5, 0.5, 0) gives a top-left corner
				// at (-0.5, 0.5, 0) and a bottom-right corner at (0.5, -0.5, 0) before the
				// transform is applied.
				v3TopLeft.Set(v3Center.x-v3Ext.x, v3Center.y+v3Ext.y, v3Center.z-v3Ext.z);
				v3TopRight.Set(v3Center.x+v3Ext.x, v3Center.y+v3Ext.y, v3Center.z-v3Ext.z);
				v3BottomRight.Set(v3Center.x+v3Ext.x, v3Center.y-v3Ext.y, v3Center.z+v3Ext.z);
				v3BottomLeft.Set(v3Center.x-v3Ext.x, v3Center.y-v3Ext.y, v3Center.z+v3Ext.z);
				
				v3TopLeft = transform.TransformPoint(v3TopLeft);			
				v3TopRight = transform.TransformPoint(v3TopRight);			
				v3BottomRight = transform.TransformPoint(v3BottomRight);			
				v3BottomLeft = transform.TransformPoint(v3BottomLeft);
			}
		}

		public void rs3d_SetOccluderActive(bool bFlag)
		{
			// Setting enabled triggers OnEnable or OnDisable, and with them the enable or disable
			// events.
			enabled = bFlag;
		}
	
		public void rs3d_SetOccluderStrength(double lfStrength)
		{
			// SendTransmissionStrength rebuilds fOccluderStrength from the table, which replaces
			// this value. For example, 75.0 becomes nTransmissionStrength 75, band 2
			// (eALMOST_FULL), and a strength of 0.2.
			fOccluderStrength = lfStrength;
			nTransmissionStrength = (int)lfStrength;
			SendTransmissionStrength();
		}
		
		/// <summary>
		/// Gives internal code read and write access to the serialized wall id.
		/// </summary>
		internal eWALL_ID _wallID { get { return (nWall_ID); } set { nWall_ID = value; } }
	
		/// <summary>
		/// Gives internal code access to the flag that OnEnable and OnDisable keep in step with the
		/// enabled state.
		/// </summary>
		internal bool _bToggleActive { get { return(bToggleActive); } set { bToggleActive = value; } }
	}
}
