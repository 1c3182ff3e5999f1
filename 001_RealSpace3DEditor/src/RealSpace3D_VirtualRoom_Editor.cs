/*
 * Draws the Unity inspector for a virtual room component: display toggles, a room preset popup
 * with a name field, per-wall reflection material popups with coefficient sliders, reflection
 * order and reverb sliders, occluder settings and an auto-gen lock. Material names, coefficients,
 * room type names and each preset's wall materials come from the XML drone singleton, and
 * SetRCArrays turns them into popup contents. Every OnInspectorGUI pass first snapshots the
 * target's values into the prev fields, then lets controls write straight into the target, and on
 * GUI.changed compares against the snapshot to call the target's occluder, colour and
 * room-parameter methods. Creating or editing a preset is a small state machine in
 * eCurrentRCState: choosing Custom or pressing Edit switches the wall rows to the *_EditMode
 * fields until Add or Cancel returns to eDEFAULT. Changes to room size or wall coefficients
 * recompute the late reflection order and reverb length from a Sabine reverberation estimate.
 */
using UnityEngine;
using UnityEditor;

namespace RealSpace3DEditor
{
	/// <summary>
	/// With several objects selected, the editor works on `target` alone, which Unity sets to the
	/// first selected object.
	/// </summary>
	[CustomEditor(typeof(RealSpace3D.RealSpace3D_VirtualRoom))]
	[CanEditMultipleObjects]

	public class RealSpace3D_VirtualRoom_Editor : Editor
	{
		//- enums -----------------------------------------------------------------
		enum eADVANCE_ELEMENTS_MODE
		{
			/// <summary>
			/// eREGULAR makes AdjustAdvanceElements read the target's saved wall coefficients.
			/// eEDIT makes it read the *_EditMode values that the preset editor holds until Add.
			/// </summary>
			eREGULAR,
			eEDIT
		}

		/// <summary>
		/// Chooses both the dialog text and which "do not show again" flag HandleDeletionDialog
		/// clears.
		/// </summary>
		enum eDELETIONTYPES
		{
			ePRESETS,
			eRCS
		}

		/// <summary>
		/// Per-wall flag that is cast to int and stored with a preset. eDISABLED is set when a wall
		/// uses a material below nRS3DCustomMaterials, whose coefficient slider is then drawn
		/// locked.
		/// </summary>
		enum eRCSELECTION
		{
			eDISABLED,
			eENABLED
		}

		/// <summary>
		/// State of the coefficient panel. eCUSTOM means a new preset is being built after Custom
		/// was picked, eCUSTOM_ADDITIONAL_EDIT means the Edit button was pressed on a user preset,
		/// and eDEFAULT shows the regular rows.
		/// </summary>
		enum eRCSTATES
		{
			eCUSTOM,
			eCUSTOM_ADDITIONAL_EDIT,
			eDEFAULT,
			eDELETED
		}

		/// <summary>
		/// Cast to int and compared with nRoomType, so the code treats room-type index 0 as Custom
		/// and index 1 as Default.
		/// </summary>
		enum eROOMTYPES
		{
			eCUSTOM,
			eDEFAULT
		}
		//- members ---------------------------------------------------------------
		RealSpace3D.RealSpace3D_VirtualRoom _theTarget;
		//- private members -------------------------------------------------------
		Color defaultColor;
		/// <summary>
		/// Tints for the preset name field and each wall row in edit mode. Validation turns a
		/// failing one light red, and ResetCustomEdit sets all of them back to green.
		/// </summary>
		Color RoomTypeColor = Color.green;
		Color LeftWallColor = Color.green;
		Color RightWallColor = Color.green;
		Color FrontWallColor = Color.green;
		Color BackWallColor = Color.green;
		Color CeilingColor = Color.green;
		Color FloorColor = Color.green;
		/// <summary>
		/// A plain field of this inspector instance, so an unfinished create or edit does not
		/// survive a new inspector being built.
		/// </summary>
		eRCSTATES eCurrentRCState = eRCSTATES.eDEFAULT;
		/// <summary>
		/// Flags passed to AddCustomPreset and ReplaceCustomPreset alongside each wall's name and
		/// coefficient.
		/// </summary>
		eRCSELECTION eLeftWall = eRCSELECTION.eENABLED;
		eRCSELECTION eRightWall = eRCSELECTION.eENABLED;
		eRCSELECTION eFrontWall = eRCSELECTION.eENABLED;
		eRCSELECTION eBackWall = eRCSELECTION.eENABLED;
		eRCSELECTION eCeiling = eRCSELECTION.eENABLED;
		eRCSELECTION eFloor = eRCSELECTION.eENABLED;
		/// <summary>
		/// One-shot request to focus the preset name field on the next pass, set when Custom is
		/// chosen outside play mode.
		/// </summary>
		bool bFocusOnName;
		/// <summary>
		/// True for the rest of a pass in which the room type changed or Reset was pressed.
		/// HandleAWallRCChanged returns early while it is set, so loading a preset's walls is not
		/// flagged as a user edit.
		/// </summary>
		bool bInitialShowing;
		/// <summary>
		/// Cleared by the dialog's alt button. After that, deletions of that type go ahead without
		/// asking, for as long as this inspector lives.
		/// </summary>
		bool bShowPresetDeleteDialog = true;
		bool bShowRCDeleteDialog = true;
		/// <summary>
		/// Limits the yellow-button warning in HandleAWallRCChanged to one log per inspector
		/// instance.
		/// </summary>
		bool bShowOnce = true;
		/// <summary>
		/// Snapshots taken at the start of OnInspectorGUI. After GUI.changed, a difference from the
		/// target's current value triggers the matching call on the target.
		/// </summary>
		bool bPrevShowOccluders = true;
		bool bPrevShowOccludersOptions = true;
		bool bPrevCeilingOccluderEnabled = true;
		bool bPrevFloorOccluderEnabled = true;
		bool bPrevFrontOccluderEnabled = true;
		bool bPrevBackOccluderEnabled = true;
		bool bPrevLeftOccluderEnabled = true;
		bool bPrevRightOccluderEnabled = true;
		int nPrevRoomType;
		/// <summary>
		/// Index the deletion popup returned this pass. Index 0 is the header entry, so any other
		/// value means a material was picked.
		/// </summary>
		int nPopupRCDeletedSel;
		int nPrevPopupRCDeletedSel;
		/// <summary>
		/// Popup index of the material to delete. DeleteReflectionCoefficient maps it back to the
		/// full material list.
		/// </summary>
		int nRCToDelete;
		/// <summary>
		/// Counts read from the drone. Material and room-type indices below these are what
		/// IsMaterialRS3DCreated and IsRoomTypeRS3DCreated treat as RS3D-created.
		/// </summary>
		int nRS3DCustomMaterials;
		int nRS3DCustomPresets;
		int nPrevVirtualRoomColor = (int)RealSpace3D.RealSpace3D_VirtualRoom.eRS3DCOLOR.eRED;
		/// <summary>
		/// Six material indices in the order left, right, front, back, ceiling, floor, filled by
		/// GetVirtualRoom_WallPresets.
		/// </summary>
		int[] nMaterialIndexs = new int[6];
		/// <summary>
		/// Name of the preset being edited, refreshed by SetUsersEdit on each edit pass.
		/// ReplaceCustomPreset uses it to find the entry to overwrite.
		/// </summary>
		string sPrevRoomType;
		/// <summary>
		/// Placeholder shown in empty name fields. HandleRCPresetsAdditions treats a wall still
		/// showing it, with popup index 0, as having no material.
		/// </summary>
		string sResetText = "Select or Enter New Name";
		string sResetRoomType = "Enter New Room Name";
		string sLeftWall = "Select or Enter New Name";
		string sRightWall = "Select or Enter New Name";
		string sFrontWall = "Select or Enter New Name";
		string sBackWall = "Select or Enter New Name";
		string sCeiling = "Select or Enter New Name";
		string sFloor = "Select or Enter New Name";
		/// <summary>
		/// Wall name text as last seen in edit mode. A difference means the user typed a new
		/// material name rather than picking one.
		/// </summary>
		string prev_sLeftWall = "Select or Enter New Name";
		string prev_sRightWall = "Select or Enter New Name";
		string prev_sFrontWall = "Select or Enter New Name";
		string prev_sBackWall = "Select or Enter New Name";
		string prev_sCeiling = "Select or Enter New Name";
		string prev_sFloor = "Select or Enter New Name";
		/// <summary>
		/// Filled by SetRCRemoveParams from the current selection just before a preset is removed.
		/// sRoomType_Remove names the preset passed to RemoveCustomPreset.
		/// </summary>
		string sRoomType_Remove = "Enter New Room Name";
		string sLeftWall_Remove = "Select or Enter New Name";
		string sRightWall_Remove = "Select or Enter New Name";
		string sFrontWall_Remove = "Select or Enter New Name";
		string sBackWall_Remove = "Select or Enter New Name";
		string sCeiling_Remove = "Select or Enter New Name";
		string sFloor_Remove = "Select or Enter New Name";
		/// <summary>
		/// Parallel to fReflectionCoefficients: the same index names a material and gives its
		/// coefficient. The wall popups index into both.
		/// </summary>
		string [] sReflectionMaterials;
		string [] sVirtualRoomTypes;
		/// <summary>
		/// The popup index is stored in nVirtualRoomColor and cast to eRS3DCOLOR, so this list has
		/// to keep that enum's order.
		/// </summary>
		string [] sVirtualRoomColors = new string[]{"Black", "Blue", "Clear", "Cyan", "Gray", "Green", "Magenta", "Red", "White", "Yellow"};
		/// <summary>
		/// Rebuilt by SetRCArrays whenever the drone's lists change. Tooltips are written into
		/// individual entries during drawing.
		/// </summary>
		GUIContent [] gReflectionMaterials;
		GUIContent [] gVirtualRoomTypes;
		/// <summary>
		/// Built fresh on each HandleDeleteRC call: a header at index 0, followed by the materials
		/// from index nRS3DCustomMaterials onward.
		/// </summary>
		GUIContent [] gReflectionMaterialsToDelete;
		RealSpace3DXMLDrone.RealSpace3D_XMLDrone _xmlDrone;
		Texture2D vsLogo = null;
		/// <summary>
		/// Room size at the last recomputation, used to detect size changes made anywhere, not only
		/// in this inspector.
		/// </summary>
		Vector3 prevRoomSize;
		/// <summary>
		/// Six coefficients in wall order. AdjustAdvanceElements fills them, and the Sabine
		/// functions read them.
		/// </summary>
		double [] _theWallReflections;
		float [] fReflectionCoefficients;
		/// <summary>
		/// Wall coefficients at the start of the pass, used to spot slider edits and coefficient
		/// changes caused by popup changes.
		/// </summary>
		float fPrevLeftWall;
		float fPrevRightWall;
		float fPrevFrontWall;
		float fPrevBackWall;
		float fPrevCeiling;
		float fPrevFloor;
		/// <summary>
		/// Coefficients shown and edited in edit mode. They are saved only when Add succeeds, and
		/// ResetCustomEdit zeroes them.
		/// </summary>
		float fLeftWall_EditMode = 0.0f;
		float fRightWall_EditMode = 0.0f;
		float fFrontWall_EditMode = 0.0f;
		float fBackWall_EditMode = 0.0f;
		float fCeiling_EditMode = 0.0f;
		float fFloor_EditMode = 0.0f;
		/// <summary>
		/// Pass-start copies of the advanced values. In play mode, a difference pushes the room
		/// parameters to the running component.
		/// </summary>
		float prev_fReverbLength;
		int prev_nEarlyReflectionOrder;
		int prev_nLateReflectionOrder;
		/// <summary>
		/// Popup indices used in edit mode. Index 0 counts as "nothing picked" during validation,
		/// and -1 is coerced to 1 before drawing.
		/// </summary>
		int nLeftWall_Selected_EditMode = 0;
		int nRightWall_Selected_EditMode = 0;
		int nFrontWall_Selected_EditMode = 0;
		int nBackWall_Selected_EditMode = 0;
		int nCeiling_Selected_EditMode = 0;
		int nFloor_Selected_EditMode = 0;
		int prev_nLeftWall_Selected;
		int prev_nRightWall_Selected;
		int prev_nFrontWall_Selected;
		int prev_nBackWall_Selected;
		int prev_nCeiling_Selected;
		int prev_nFloor_Selected;
		/// <summary>
		/// Last popup index handled per wall in edit mode. A mismatch with the new popup value
		/// loads that material's name and coefficient.
		/// </summary>
		int prev_nLeftWall_Selected_EditMode;
		int prev_nRightWall_Selected_EditMode;
		int prev_nFrontWall_Selected_EditMode;
		int prev_nBackWall_Selected_EditMode;
		int prev_nCeiling_Selected_EditMode;
		int prev_nFloor_Selected_EditMode;
		/// <summary>
		/// Pass-start transmission strengths. A difference after GUI.changed calls
		/// UpdateOccluderTransmissionStrength for that wall.
		/// </summary>
		int prev_nLeftTransmissionStrength;
		int prev_nRightTransmissionStrength;
		int prev_nFrontTransmissionStrength;
		int prev_nBackTransmissionStrength;
		int prev_nCeilingTransmissionStrength;
		int prev_nFloorTransmissionStrength;
		//- event handlers --------------------------------------------------------
		void Awake()
		{
			// Unity calls Awake when the inspector object is created, before its first
			// OnInspectorGUI, so every cached field below is ready for drawing.
			_theTarget = (RealSpace3D.RealSpace3D_VirtualRoom)target;
			Undo.RecordObject (_theTarget, "RealSpace3D Inspector");
			_xmlDrone = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;
			// The logo path comes from the drone. A missing asset only logs a warning, and the
			// header label is then skipped.
			vsLogo = AssetDatabase.LoadAssetAtPath (_xmlDrone.GetLogoPath (), typeof(Texture2D)) as Texture2D;
			
			if (vsLogo == null) {
				Debug.LogWarning("Warning: RealSpace3D_VirtualRoom_Editor could not find internal asset.");
			}
			
			// Saved so the tinted name fields and buttons can restore the normal GUI colour after
			// drawing.
			defaultColor = GUI.color;
			
			// Arrays are loaded first because the popups index them. SetRCWallsMaterial then
			// replaces the target's six wall indices with the stored ones for its current room
			// type, while the saved coefficient floats stay as they are.
			SetRCArrays ();
			SetRCWallsMaterial ();
			
			nRS3DCustomMaterials = _xmlDrone.GetNumRS3DMaterials ();
			nRS3DCustomPresets = _xmlDrone.GetNumRS3DPresets ();
			
			// Allocated here because AdjustAdvanceElements writes all six slots without checking.
			_theWallReflections = new double[6];
			// Taken as the baseline so the first pass does not treat the saved size as a change.
			prevRoomSize = _theTarget.theRoomSize;
		}

		/// <summary>
		/// One pass snapshots the target, draws each section in order, and only then compares the
		/// snapshot with the target. That order lets every control's edit from this pass show up as
		/// a difference.
		/// </summary>
		public override void OnInspectorGUI()
		{
			// Recorded before any control changes the target, so undo restores this pass's start.
			Undo.RecordObject (_theTarget, "RealSpace3D Inspector");
			if (vsLogo != null) {
				GUILayout.Label(vsLogo); //should be first inspector item
			}

			// The room type and the six wall indices are snapshotted so the preset popup and
			// regular-mode wall popups can tell whether the user picked something new in this
			// pass.
			nPrevRoomType = _theTarget.nRoomType;
			prev_nLeftWall_Selected = _theTarget.nLeftWall_Selected;
			prev_nRightWall_Selected = _theTarget.nRightWall_Selected;
			prev_nFrontWall_Selected = _theTarget.nFrontWall_Selected;
			prev_nBackWall_Selected = _theTarget.nBackWall_Selected;
			prev_nCeiling_Selected = _theTarget.nCeiling_Selected;
			prev_nFloor_Selected = _theTarget.nFloor_Selected;
			prev_nEarlyReflectionOrder = _theTarget.nEarlyReflectionOrder;
			prev_nLateReflectionOrder = _theTarget.nLateReflectionOrder;
			prev_fReverbLength = _theTarget.fReverbLength;
			bPrevShowOccluders = _theTarget.bShowOccluders;
			nPrevVirtualRoomColor = _theTarget.nVirtualRoomColor;
			bPrevShowOccludersOptions = _theTarget.bShowOccludersOptions;
			// Occluder enable states live behind the target's GetToggleActive, so they are
			// snapshotted through it rather than read from fields.
			bPrevCeilingOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eCEILING);
			bPrevFloorOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFLOOR);
			bPrevFrontOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFRONT);
			bPrevBackOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eBACK);
			bPrevLeftOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eLEFT);
			bPrevRightOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eRIGHT);
			prev_nLeftTransmissionStrength = _theTarget.nLeftTransmissionStrength;
			prev_nRightTransmissionStrength = _theTarget.nRightTransmissionStrength;
			prev_nFrontTransmissionStrength = _theTarget.nFrontTransmissionStrength;
			prev_nBackTransmissionStrength = _theTarget.nBackTransmissionStrength;
			prev_nCeilingTransmissionStrength = _theTarget.nCeilingTransmissionStrength;
			prev_nFloorTransmissionStrength = _theTarget.nFloorTransmissionStrength;
			// Taken before the room popup and the coefficient controls, so a preset change and
			// slider or popup edits in this pass show up as differences.
			nPrevPopupRCDeletedSel = nPopupRCDeletedSel;
			fPrevLeftWall = _theTarget.fLeftWall;
			fPrevRightWall = _theTarget.fRightWall;
			fPrevFrontWall = _theTarget.fFrontWall;
			fPrevBackWall = _theTarget.fBackWall;
			fPrevCeiling = _theTarget.fCeiling;
			fPrevFloor = _theTarget.fFloor;
			
			// Cleared every pass; set again below only for the pass that loads a different preset.
			bInitialShowing = false;
			EditorGUILayout.BeginVertical ();
			
			EditorGUILayout.Space();
			// These controls write straight into the target. Their effects are applied later, in
			// the GUI.changed block.
			_theTarget.bShowVirtualRoom = EditorGUILayout.Toggle (new GUIContent("Reveal Virtual Room:", "Reveal the virtual room"), _theTarget.bShowVirtualRoom);
			_theTarget.bShowVirtualRoomGuides = EditorGUILayout.Toggle (new GUIContent("Reveal Reflection Shading:", "Reveal Reflection Shading"), _theTarget.bShowVirtualRoomGuides);
			_theTarget.nVirtualRoomColor = EditorGUILayout.Popup ("Virtual Room Color", _theTarget.nVirtualRoomColor, sVirtualRoomColors, GUILayout.Width(250));
			EditorGUILayout.Space ();
			
			// labelWidth stays in effect for later controls in the same pass, so each section sets
			// its own width before drawing.
			EditorGUIUtility.labelWidth = 120.0f;
			EditorGUILayout.Space();
			
			if (_xmlDrone != null) {
				// The flag is cleared after the reload, so only one inspector pass reacts to each
				// modification.
				if(_xmlDrone.GetCustomPresetModified ()) {
					SetRCArrays(); //update the arrays with the complete list; seperation of scene components required a full reset;
					_theTarget.nRoomType = sVirtualRoomTypes.Length-1; //since some items were added or removed auto select the last one
					_xmlDrone.SetCustomPresetModified(false);
					if(!Application.isPlaying)
						MarkDirty(); //done here to avoid adding every scene change to the undo stack
				}
			}
			else {
				// With no drone cached, the instance and counts are fetched again. The popup
				// arrays are left as they are until the next SetRCArrays call.
				_xmlDrone = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;
				nRS3DCustomMaterials = _xmlDrone.GetNumRS3DMaterials ();
				nRS3DCustomPresets = _xmlDrone.GetNumRS3DPresets ();
			}
			
			// While a preset is being created or edited, the room popup is drawn disabled, so the
			// selection cannot move away from unsaved edits. The name field next to it is
			// re-enabled.
			if (eCurrentRCState == eRCSTATES.eCUSTOM ||
			    eCurrentRCState == eRCSTATES.eCUSTOM_ADDITIONAL_EDIT) {
				EditorGUILayout.BeginHorizontal ();
				DisableEntry_WhenApplicationPlaying ();
				DisableEntry_WhenEditMode ();
				// The tooltip is written into the shared GUIContent entry, so nRoomType has to be
				// a valid index into gVirtualRoomTypes here.
				gVirtualRoomTypes [_theTarget.nRoomType].tooltip = "Choose a room preset or create a custom one";
				_theTarget.nRoomType = EditorGUILayout.Popup (new GUIContent("Virtual Room", "Choose a virtual room layout"), _theTarget.nRoomType, gVirtualRoomTypes, GUILayout.Width (250));
				EnableEntry_WhenEditMode ();
				// Naming the text field lets FocusTextInControl put the cursor in it on the pass
				// after Custom is chosen.
				GUI.SetNextControlName("RoomTypeEntry_Control");
				// Validation sets RoomTypeColor to light red when a name is rejected; the default
				// colour is restored right after the field.
				GUI.color = RoomTypeColor;
				_theTarget.sRoomType = EditorGUILayout.TextField (_theTarget.sRoomType);
				GUI.color = defaultColor;
				if (bFocusOnName) {
					EditorGUI.FocusTextInControl("RoomTypeEntry_Control");
					bFocusOnName = false;
				}
				EnableEntry_WhenApplicationPlaying ();
				EditorGUILayout.EndHorizontal ();
				MarkDirty();
			}
			else {
				gVirtualRoomTypes [_theTarget.nRoomType].tooltip = "Choose a room preset or enter a custom one";
				_theTarget.nRoomType = EditorGUILayout.Popup (new GUIContent("Virtual Room", "Choose a virtual room layout"), _theTarget.nRoomType, gVirtualRoomTypes, GUILayout.Width (250));
			}
			// On a room change, the wall indices are reloaded from the preset, the preset's
			// changed flag is cleared, and coefficients are taken from the table. bInitialShowing
			// then keeps regular mode from flagging the resulting index differences against the
			// earlier snapshot as user edits.
			if (nPrevRoomType != _theTarget.nRoomType) {
				SetRCWallsMaterial ();
				HandleAWallRCChanged (false);
				UpdateRCWallSelections();
				bInitialShowing = true;
				// Custom cannot be built while playing, so the selection falls back to Default and
				// reloads its walls. In edit mode it enters eCUSTOM and focuses the name field.
				if (_theTarget.nRoomType == (int)eROOMTYPES.eCUSTOM) {
					if(Application.isPlaying) {
						Debug.LogWarning("Warning: RS3D Audio - You cannot select Custom while editor is playing. Choosing Default.");
						_theTarget.nRoomType = (int)eROOMTYPES.eDEFAULT;
						SetRCWallsMaterial ();
						HandleAWallRCChanged (false);
						UpdateRCWallSelections();
					}
					else {
						eCurrentRCState = eRCSTATES.eCUSTOM;
						bFocusOnName = true;
					}
					MarkDirty();
				}
			}
			
			//show presets
			EditorGUILayout.Space();
			_theTarget.bShowRoomReflections = EditorGUILayout.Foldout (_theTarget.bShowRoomReflections, new GUIContent("Room Reflection Coefficients", "The foldout must be open for preset changes to take effect when edit play mode is running."));
			// Selection.activeObject must be non-null, so these sections are skipped when nothing
			// is selected.
			if (_theTarget.bShowRoomReflections && Selection.activeObject) {
				EditorGUIUtility.labelWidth = 70.0f;
				
				// eCUSTOM goes straight to the edit rows. eCUSTOM_ADDITIONAL_EDIT first copies the
				// target's wall indices into the edit-mode indices on each pass. Regular mode
				// shows Edit, Delete and Reset only for room types at or above nRS3DCustomPresets.
				if (eCurrentRCState == eRCSTATES.eCUSTOM) {
					HandleRCPresetsEditMode();
				}
				else if (eCurrentRCState == eRCSTATES.eCUSTOM_ADDITIONAL_EDIT) {
					SetUsersEdit();
					HandleRCPresetsEditMode();
				}
				else {
					HandleRCPresetsRegularMode();
					if(IsRoomTypeRS3DCreated() == false)
						HandleEditDeleteButtons();
				}
				
				EditorGUILayout.Space();
				// Only the deletion popup is drawn here; the deletion itself runs in the
				// GUI.changed block after the selection is compared with the pass-start value.
				HandleDeleteRC();
				MarkDirty();
			}
			//- -------------------------------------------------------------------------------
			//- advance settings
			EditorGUILayout.Space();
			_theTarget.bShowAdvance = EditorGUILayout.Foldout (_theTarget.bShowAdvance, new GUIContent("Advanced"));
			if(_theTarget.bShowAdvance && Selection.activeObject)
			{
				EditorGUIUtility.labelWidth = 140.0f;
				// Sliders return floats that the cast truncates, e.g. 2.9 becomes 2. A later
				// AdjustAdvanceElements call replaces the late order and reverb length with values
				// computed from the walls.
				_theTarget.nEarlyReflectionOrder = (int)EditorGUILayout.Slider (new GUIContent("Early Reflection Order", "[1 - 4]"), (float)_theTarget.nEarlyReflectionOrder, 1, 4);
				_theTarget.nLateReflectionOrder = (int)EditorGUILayout.Slider (new GUIContent("Late Reflection Order", "[1 - 32]"), (float)_theTarget.nLateReflectionOrder, 1, 32);
				_theTarget.fReverbLength = EditorGUILayout.Slider(new GUIContent("Reverb Length in s", "[0.0 - 2.0]"), _theTarget.fReverbLength, 0, 2.0f);
				MarkDirty();
			}
			//- BEGIN OCCLUSION --------------------------------------------------------------
			EditorGUILayout.Space();
			_theTarget.bShowOccludersOptions = EditorGUILayout.Foldout (_theTarget.bShowOccludersOptions, new GUIContent("Manage Occluders"));
			if (_theTarget.bShowOccludersOptions && Selection.activeObject) {

				// For an object that is not active in the hierarchy, the occluder controls are
				// greyed out. The Enable calls after the rows turn GUI back on in either case.
				if(!_theTarget.gameObject.activeInHierarchy)
				{
					DisableEntry_WhenApplicationPlaying ();
					DisableEntry_WhenEditMode ();
				}

				_theTarget.bShowOccluders = EditorGUILayout.Toggle (new GUIContent("Reveal All Occluders:", "Occluders are still active, just shows or hides."), _theTarget.bShowOccluders);
				EditorGUILayout.Space();
				
				// Left Occluder
				EditorGUILayout.BeginHorizontal ();
				// The toggle is fed the current state and its result is stored through
				// SetToggleActive. The occluder itself is switched later, when the result differs
				// from the snapshot.
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eLEFT, EditorGUILayout.Toggle (new GUIContent("Left Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eLEFT)));
				EditorGUILayout.Space();
				// Integer division snaps the slider down to a multiple of 25: 60 gives 25 × 2 =
				// 50, 99 gives 75, and only 100 stays 100. The stored value is therefore always
				// 25, 50, 75 or 100.
				_theTarget.nLeftTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nLeftTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();
				
				// Right Occluder
				EditorGUILayout.BeginHorizontal ();
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eRIGHT, EditorGUILayout.Toggle (new GUIContent("Right Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eRIGHT)));
				EditorGUILayout.Space();
				_theTarget.nRightTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nRightTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();
				
				// Front Occluder
				EditorGUILayout.BeginHorizontal ();
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eFRONT, EditorGUILayout.Toggle (new GUIContent("Front Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFRONT)));
				EditorGUILayout.Space();
				_theTarget.nFrontTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nFrontTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();
				
				// Back Occluder
				EditorGUILayout.BeginHorizontal ();
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eBACK, EditorGUILayout.Toggle (new GUIContent("Back Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eBACK)));
				EditorGUILayout.Space();
				_theTarget.nBackTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nBackTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();
				
				// Ceiling Occluder
				EditorGUILayout.BeginHorizontal ();
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eCEILING, EditorGUILayout.Toggle (new GUIContent("Ceiling Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eCEILING)));
				EditorGUILayout.Space();
				_theTarget.nCeilingTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nCeilingTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();
				
				// Floor Occluder
				EditorGUILayout.BeginHorizontal ();
				_theTarget.SetToggleActive(RealSpace3D.eWALL_ID.eFLOOR, EditorGUILayout.Toggle (new GUIContent("Floor Occluder Enabled", "Enable or Disable occluder."), _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFLOOR)));
				EditorGUILayout.Space();
				_theTarget.nFloorTransmissionStrength = 25 * (EditorGUILayout.IntSlider(new GUIContent("Percent Absorbed", "25 - 100"), _theTarget.nFloorTransmissionStrength, 25, 100) / 25);
				EditorGUILayout.EndHorizontal ();

				EnableEntry_WhenApplicationPlaying();
				EnableEntry_WhenEditMode();
				MarkDirty();
			}
			//- END OCCLUSION ----------------------------------------------------------------
			EditorGUILayout.Space();
			DisableEntry_WhenApplicationPlaying();
			if(!_theTarget.GetAutoGen ()) {
				DisableEntry_WhenEditMode();
			}
			_theTarget.bLock = EditorGUILayout.Toggle (new GUIContent("Lock Auto-Gen", "Do not delete virtual room."), _theTarget.bLock);
			if(!_theTarget.GetAutoGen()) {
				EnableEntry_WhenEditMode();
			}
			EnableEntry_WhenApplicationPlaying();
			EditorGUILayout.EndVertical();	
			
			// This runs outside the GUI.changed check, so a room size changed elsewhere (for
			// example from the scene) is picked up on the inspector's next pass.
			if (Application.isEditor) {
				if (prevRoomSize != _theTarget.theRoomSize) {
					AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eREGULAR);
					prevRoomSize = _theTarget.theRoomSize;
					MarkDirty ();
				}
			}

			if (GUI.changed)
			{
				MarkDirty ();
				if (Application.isEditor) {
					// If any wall coefficient moved in this pass, the late reflection order and
					// reverb length are recomputed from the saved target coefficients.
					if (fPrevLeftWall != _theTarget.fLeftWall ||
					    fPrevRightWall != _theTarget.fRightWall ||
					    fPrevBackWall != _theTarget.fBackWall ||
					    fPrevFrontWall != _theTarget.fFrontWall ||
					    fPrevCeiling != _theTarget.fCeiling ||
					    fPrevFloor != _theTarget.fFloor ||
					    prevRoomSize != _theTarget.theRoomSize)
					{
						AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eREGULAR);
						prevRoomSize = _theTarget.theRoomSize;
					}
				}
				if (Application.isPlaying) {
					// During play mode, the running room receives the new coefficients, orders and
					// reverb length, and then DoSmoothSlidersUpdate is called.
					if (fPrevLeftWall != _theTarget.fLeftWall ||
					    fPrevRightWall != _theTarget.fRightWall ||
					    fPrevBackWall != _theTarget.fBackWall ||
					    fPrevFrontWall != _theTarget.fFrontWall ||
					    fPrevCeiling != _theTarget.fCeiling ||
					    fPrevFloor != _theTarget.fFloor ||
					    prev_nEarlyReflectionOrder != _theTarget.nEarlyReflectionOrder ||
					    prev_nLateReflectionOrder != _theTarget.nLateReflectionOrder ||
					    prev_fReverbLength != _theTarget.fReverbLength)
					{
						_theTarget.UpdateVirtualRoomParamChanges();
						_theTarget.DoSmoothSlidersUpdate();
					}
				}
				// HandleDeleteRC draws the popup with index 0 every pass, so a non-zero value here
				// means an entry was picked in this pass only.
				if (nPrevPopupRCDeletedSel != nPopupRCDeletedSel) {
					bool bDeleteOK = true;
					if(bShowRCDeleteDialog) {
						if(HandleDeletionDialog(eDELETIONTYPES.eRCS) == false)
							bDeleteOK = false;
					}
					
					if(bDeleteOK)
						DeleteReflectionCoefficient();
				}

				// EditorSceneManager.MarkSceneDirty cannot be used during play mode, hence the
				// guard here and in each block below. The new state is then passed to the target,
				// and the snapshot is updated.
				if (bPrevShowOccluders != _theTarget.bShowOccluders) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ShowOccluders(_theTarget.bShowOccluders);
					bPrevShowOccluders = _theTarget.bShowOccluders;
				}
				
				// Each occluder is switched only when its enable state differs from the pass-start
				// value, so unchanged walls are left alone.
				if (bPrevLeftOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eLEFT)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eLEFT, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eLEFT));
					bPrevLeftOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eLEFT);
				}
				
				if (bPrevRightOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eRIGHT)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eRIGHT, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eRIGHT));
					bPrevRightOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eRIGHT);
				}
				
				if (bPrevFrontOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFRONT)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eFRONT, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFRONT));
					bPrevFrontOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFRONT);
				}
				
				if (bPrevBackOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eBACK)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eBACK, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eBACK));
					bPrevBackOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eBACK);
				}
				
				if (bPrevCeilingOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eCEILING)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eCEILING, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eCEILING));
					bPrevCeilingOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eCEILING);
				}
				
				if (bPrevFloorOccluderEnabled != _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFLOOR)) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.ToggleOccluder(RealSpace3D.eWALL_ID.eFLOOR, _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFLOOR));
					bPrevFloorOccluderEnabled = _theTarget.GetToggleActive(RealSpace3D.eWALL_ID.eFLOOR);
				}

				// The stored popup index is cast straight to eRS3DCOLOR, relying on
				// sVirtualRoomColors following that enum's order.
				if (nPrevVirtualRoomColor != _theTarget.nVirtualRoomColor) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.rs3d_SetRoomColor((RealSpace3D.RealSpace3D_VirtualRoom.eRS3DCOLOR)_theTarget.nVirtualRoomColor);
					nPrevVirtualRoomColor = _theTarget.nVirtualRoomColor;
				}

				// The value has already been snapped to a multiple of 25 by the slider code above
				// before it reaches the target.
				if (prev_nLeftTransmissionStrength != _theTarget.nLeftTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eLEFT, _theTarget.nLeftTransmissionStrength);
					prev_nLeftTransmissionStrength = _theTarget.nLeftTransmissionStrength;
				}
				
				if (prev_nRightTransmissionStrength != _theTarget.nRightTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eRIGHT, _theTarget.nRightTransmissionStrength);
					prev_nRightTransmissionStrength = _theTarget.nRightTransmissionStrength;
				}
				
				if (prev_nFrontTransmissionStrength != _theTarget.nFrontTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eFRONT, _theTarget.nFrontTransmissionStrength);
					prev_nFrontTransmissionStrength = _theTarget.nFrontTransmissionStrength;
				}
				
				if (prev_nBackTransmissionStrength != _theTarget.nBackTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eBACK, _theTarget.nBackTransmissionStrength);
					prev_nBackTransmissionStrength = _theTarget.nBackTransmissionStrength;
				}
				
				if (prev_nCeilingTransmissionStrength != _theTarget.nCeilingTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eCEILING, _theTarget.nCeilingTransmissionStrength);
					prev_nCeilingTransmissionStrength = _theTarget.nCeilingTransmissionStrength;
				}
				
				if (prev_nFloorTransmissionStrength != _theTarget.nFloorTransmissionStrength) {
					if(!Application.isPlaying)
						UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
					_theTarget.UpdateOccluderTransmissionStrength (RealSpace3D.eWALL_ID.eFLOOR, _theTarget.nFloorTransmissionStrength);
					prev_nFloorTransmissionStrength = _theTarget.nFloorTransmissionStrength;
				}
			}
		}
		//- private members -------------------------------------------------------
		void AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE eMode)
		{
			// This copy of the size is scaled here, while the Sabine functions below read
			// theRoomSize from the target directly.
			Vector3 roomSize = _theTarget.theRoomSize;
			roomSize[0] *= _theTarget.fAdvanceUnitScaleFactor;
			roomSize[1] *= _theTarget.fAdvanceUnitScaleFactor;
			roomSize[2] *= _theTarget.fAdvanceUnitScaleFactor;
			// The mode decides whether saved coefficients or the in-progress edit values drive the
			// estimate. In edit mode, the reflection order and reverb length therefore follow what
			// the user is editing.
			if (eMode == eADVANCE_ELEMENTS_MODE.eREGULAR) {
				// The slot order is left, right, front, back, ceiling, floor. ComputeSabineRT60
				// pairs slots 0/1 with the y·z faces, 2/3 with x·y and 4/5 with x·z.
				_theWallReflections [0] = _theTarget.fLeftWall;
				_theWallReflections [1] = _theTarget.fRightWall;
				_theWallReflections [2] = _theTarget.fFrontWall;
				_theWallReflections [3] = _theTarget.fBackWall;
				_theWallReflections [4] = _theTarget.fCeiling;
				_theWallReflections [5] = _theTarget.fFloor;
			} else {
				_theWallReflections [0] = fLeftWall_EditMode;
				_theWallReflections [1] = fRightWall_EditMode;
				_theWallReflections [2] = fFrontWall_EditMode;
				_theWallReflections [3] = fBackWall_EditMode;
				_theWallReflections [4] = fCeiling_EditMode;
				_theWallReflections [5] = fFloor_EditMode;
			}

			// _theWallReflections has to be filled before these two calls, because both read it
			// through the Sabine functions. The early order is only clamped, while the late order
			// and reverb length are replaced by computed values.
			UpdateReflectionOrders (_theTarget.nEarlyReflectionOrder, _theTarget.nLateReflectionOrder);
			UpdateReverbLengthSeconds (_theTarget.fReverbLength);
		}

		/// <summary>
		/// Sabine estimate RT60 = 0.16 · V / A, where A sums each face area times (1 −
		/// coefficient), so a coefficient acts as reflectance. Example, with a room of x=5, y=3,
		/// z=4, scale 1 and every coefficient 0.8: faces 12+12+15+15+20+20 = 94, A = 94 × 0.2 =
		/// 18.8, V = 60, RT60 = 0.16 × 60 / 18.8 ≈ 0.51 s.
		/// </summary>
		double ComputeSabineRT60(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
		{
			// Dividing by the scale factor converts scene units to the units the 0.16 constant and
			// the 343 speed of sound assume.
			double[] dRoomDims = new double[] { room_size.x / scale_fac, room_size.y / scale_fac, room_size.z / scale_fac };

			double[] dAlfaC =
			{
				room_wall_reflections_coefficients[0], // left
				room_wall_reflections_coefficients[1], // right
				room_wall_reflections_coefficients[2], // front
				room_wall_reflections_coefficients[3], // back
				room_wall_reflections_coefficients[4], // ceiling
				room_wall_reflections_coefficients[5], //floor
			};
					
			double dSumNumeratorFactor =
				(dRoomDims[1] * dRoomDims[2])  *	(1.0 - dAlfaC[0]) +
					(dRoomDims[1] * dRoomDims[2])  *    (1.0 - dAlfaC[1]) +
					(dRoomDims[0] * dRoomDims[1])  *    (1.0 - dAlfaC[2]) +
					(dRoomDims[0] * dRoomDims[1])  *    (1.0 - dAlfaC[3]) +
					(dRoomDims[0] * dRoomDims[2])  *    (1.0 - dAlfaC[4]) +
					(dRoomDims[0] * dRoomDims[2])  *    (1.0 - dAlfaC[5]);
				
			double dRoomVolume = dRoomDims[0] * dRoomDims[1] * dRoomDims[2];
					
			// When A is zero, for example with every coefficient at 1.0, the division is skipped
			// and this large value is returned. Callers then clamp it to a 2 s reverb and 32 late
			// reflections.
			double RT60 = 1e6;
			if (0.0 != dSumNumeratorFactor)
				RT60 = 0.16 * (dRoomVolume / dSumNumeratorFactor);

			return RT60;

		}

		/// <summary>
		/// Reverb length is 0.8 × RT60, clamped to [0, 2] s. With the 0.51 s RT60 from the example
		/// above, this gives about 0.41 s.
		/// </summary>
		double ComputeSabineReverbSeconds(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
		{
			double dMaxT60Seconds = 2.0;

			double dRT60 = ComputeSabineRT60(room_size, room_wall_reflections_coefficients, scale_fac); //seconds 
			double dT60ReverbLengthSeconds = 0.8 * dRT60; //seconds

			if (dT60ReverbLengthSeconds > dMaxT60Seconds)
				dT60ReverbLengthSeconds = dMaxT60Seconds;

			if (dT60ReverbLengthSeconds < 0.0f)
				dT60ReverbLengthSeconds = 0.0f;

			return dT60ReverbLengthSeconds;
		}

		/// <summary>
		/// Counts how many room diagonals sound covers at 343 in 0.8 × RT60, truncated and clamped
		/// to [1, 32]. With the 5×3×4 example: 0.51 × 0.8 × 343 ≈ 140.1, diagonal √50 ≈ 7.07, so
		/// 140.1 / 7.07 ≈ 19.8, giving 19.
		/// </summary>
		int ComputeSabineLateOrderReflections(Vector3 room_size, double[] room_wall_reflections_coefficients, float scale_fac)
		{
			int nMaxNumberOfLateOrderReflections = 32;

			double dRT60 = ComputeSabineRT60 (room_size, room_wall_reflections_coefficients, scale_fac); //seconds

			double[] dRoomDims = new double[] { room_size.x / scale_fac, room_size.y / scale_fac, room_size.z / scale_fac };

			// because we need to deal with the longest path between vertices
			int nNewLateReflections = (int)(dRT60 * 0.8 * 343.0 / System.Math.Sqrt(dRoomDims[0] * dRoomDims[0] + dRoomDims[1] * dRoomDims[1] + dRoomDims[2] * dRoomDims[2])); 

			if (nNewLateReflections > nMaxNumberOfLateOrderReflections)
				nNewLateReflections = nMaxNumberOfLateOrderReflections;

			if (nNewLateReflections < 1)
				nNewLateReflections = 1;

			return nNewLateReflections;
		}

		/// <summary>
		/// The early order is clamped to [1, 4]. The late order is clamped and then replaced by the
		/// Sabine count, so the value passed in for it does not survive.
		/// </summary>
		void UpdateReflectionOrders (int nEarlyReflections, int nLateReflections)
		{
			int nMaxNumberOfEarlyOrderReflections = 4;
			
			_theTarget.nEarlyReflectionOrder = nEarlyReflections > nMaxNumberOfEarlyOrderReflections ? nMaxNumberOfEarlyOrderReflections : nEarlyReflections < 1 ? 1 : nEarlyReflections;
			
			_theTarget.nLateReflectionOrder = nLateReflections > 32 ? 32 : nLateReflections  < 0 ? 0: nLateReflections;
			
			_theTarget.nLateReflectionOrder = ComputeSabineLateOrderReflections (_theTarget.theRoomSize, _theWallReflections, _theTarget.fAdvanceUnitScaleFactor);
		}
		
		/// <summary>
		/// The passed length is clamped to [0, 2] and then replaced by the Sabine estimate, which
		/// has the same clamp.
		/// </summary>
		void UpdateReverbLengthSeconds (double lfReverbLengthSeconds)
		{
			double dMaxT60Seconds = 2.0;
			
			_theTarget.fReverbLength = (float)(lfReverbLengthSeconds > dMaxT60Seconds ? dMaxT60Seconds : lfReverbLengthSeconds < 0.0f ? 0.0f : lfReverbLengthSeconds);

			_theTarget.fReverbLength = (float)ComputeSabineReverbSeconds (_theTarget.theRoomSize, _theWallReflections, _theTarget.fAdvanceUnitScaleFactor);
		}

		/// <summary>
		/// Popup entry j lists sReflectionMaterials[nRS3DCustomMaterials + j − 1], and this index
		/// is that position. With 26 RS3D materials, entry 1 maps to 26. The arrays and current
		/// wall indices are reloaded afterwards because the list has shifted.
		/// </summary>
		void DeleteReflectionCoefficient()
		{
			int nIndex = nRCToDelete + (nRS3DCustomMaterials-1);
			_xmlDrone.RemoveReflectionCoefficient (nIndex);
			SetRCArrays ();
			SetRCWallsMaterial ();
		}

		/// <summary>
		/// GUI.enabled is a single flag, not a stack. The disable/enable helpers are used in pairs
		/// around controls, and any enable call turns on everything after it.
		/// </summary>
		void DisableEntry_WhenApplicationPlaying()
		{
			if (Application.isPlaying) {
				GUI.enabled = false;
			}
		}
		
		/// <summary>
		/// Despite its name, this disables unconditionally. Callers use it to lock a control and
		/// rely on EnableEntry_WhenEditMode to undo it.
		/// </summary>
		void DisableEntry_WhenEditMode()
		{
			GUI.enabled = false;
		}
		
		void EnableEntry_WhenApplicationPlaying()
		{
			if (Application.isPlaying) {
				GUI.enabled = true;
			}
		}
		
		void EnableEntry_WhenEditMode()
		{
			GUI.enabled = true;
		}
		
		/// <summary>
		/// Add either saves a new preset (room index 0, Custom) or overwrites the current user
		/// preset, then clears its yellow flag. Cancel drops all edit fields and reloads saved
		/// walls; for Custom it also switches to Default first.
		/// </summary>
		void HandleAddCancelButtons()
		{
			DisableEntry_WhenApplicationPlaying();
			// The last wall row leaves its tint in GUI.color, so the buttons are drawn with the
			// default colour.
			GUI.color = defaultColor;
			EditorGUILayout.BeginHorizontal();
			if(GUILayout.Button(new GUIContent("Add", "Save any edits to the virtual room"), GUILayout.Width(40))) {

				// With room index 0 (Custom), a new preset is created. Any other index replaces
				// the preset named in sPrevRoomType.
				if(_theTarget.nRoomType == (int)eROOMTYPES.eCUSTOM) {
					HandleRCPresetsAdditions();
				}
				else {
					HandleRCUsersEdits();
				}
				HandleAWallRCChanged(false);

			}

			EditorGUILayout.LabelField("Your Customized Room Material Reflections");

			if(GUILayout.Button(new GUIContent("Cancel", "Cancel and undo any edits"))) {
				eCurrentRCState = eRCSTATES.eDEFAULT;
		
				// Cancelling Custom switches to Default, because the unsaved preset has no entry
				// to fall back to. Otherwise the current preset's saved walls and coefficients are
				// reloaded, discarding slider edits.
				if(_theTarget.nRoomType == (int)eROOMTYPES.eCUSTOM) {
					ResetCustomEdit();
					_theTarget.nRoomType = (int)eROOMTYPES.eDEFAULT;
					SetRCWallsMaterial();
					UpdateRCWallSelections();
				}
				else {
					ResetCustomEdit();
					SetRCWallsMaterial();
					UpdateRCWallSelections();
				}
			}			
			EditorGUILayout.EndHorizontal();
			GUI.color = defaultColor;
			EnableEntry_WhenApplicationPlaying();
		}
		
		/// <summary>
		/// Returns true to go ahead with the deletion. The alt button also silences this dialog
		/// type, but only for this editor instance, because the flags are plain fields that are not
		/// serialized.
		/// </summary>
		bool HandleDeletionDialog (eDELETIONTYPES eType)
		{
			string message = "Notice: ";
			string message2 = "What would you like to do?";
			string button1 = "Proceed";
			string button2 = "Proceed and do not show notice again.";
			string button3 = "Cancel";
			
			if(eType == eDELETIONTYPES.ePRESETS)
				message = "Notice: You have choosen to delete the current custom preset. Once deleted it cannot be retrieved.";
			
			if(eType == eDELETIONTYPES.eRCS)
				message = "Notice: You have choosen to delete the selected reflection material. Reflection materials deleted will be removed from any custom\npresets they reside on. They will be replaced with the custom entry and coefficient equaling 0.0f. Please go through your custom presets and edit.";
			
			
			// DisplayDialogComplex returns 0 for ok, 1 for cancel and 2 for alt. Closing the dialog
			// (Escape or the close control) also returns 1, so Cancel is passed as the cancel button.
			int nSelButton = EditorUtility.DisplayDialogComplex(message, message2, button1, button3, button2);
			
			
			switch (nSelButton)
			{
			case 0:
				//-Proceed...
				return true;
				
			case 2:
				//-do not show again...
				if(eType == eDELETIONTYPES.ePRESETS)
					bShowPresetDeleteDialog = false;
				
				if(eType == eDELETIONTYPES.eRCS)
					bShowRCDeleteDialog = false;
				
				return true;
				
			case 1:
				//-cancel...
				return false;
				
			// Any unexpected dialog result is handled like Cancel, so nothing is deleted.
			default:
				//-not specified...
				return false;
			}
			
		}
		
		/// <summary>
		/// Only user materials are listed. Example: with 30 materials and nRS3DCustomMaterials 26,
		/// the popup holds the header and four entries. Because it is drawn with index 0 on every
		/// pass, it works as a one-shot chooser rather than a persistent selection.
		/// </summary>
		void HandleDeleteRC()
		{
			DisableEntry_WhenApplicationPlaying();
			EditorGUIUtility.labelWidth = 170.0f;
			gReflectionMaterialsToDelete = new GUIContent[(sReflectionMaterials.Length - nRS3DCustomMaterials) + 1];
			gReflectionMaterialsToDelete[0] = new GUIContent("User Created Reflection Materials", "Select a reflection material to delete");
			int j = 1;
			for(int i = nRS3DCustomMaterials; i<sReflectionMaterials.Length; i++)
				gReflectionMaterialsToDelete[j++] = new GUIContent(sReflectionMaterials[i]);
			
			// While a preset is being created or edited, the deletion popup is disabled so the
			// material list cannot shift under the edit rows.
			if (eCurrentRCState == eRCSTATES.eCUSTOM ||
			    eCurrentRCState == eRCSTATES.eCUSTOM_ADDITIONAL_EDIT) {
				DisableEntry_WhenEditMode();
			}
			

			nRCToDelete = nPopupRCDeletedSel = EditorGUILayout.Popup (new GUIContent("Delete Reflection Coefficient", "Pick a material from the drop down menu to delete"), 0, gReflectionMaterialsToDelete, GUILayout.Width (350));

			if (eCurrentRCState == eRCSTATES.eCUSTOM ||
				eCurrentRCState == eRCSTATES.eCUSTOM_ADDITIONAL_EDIT) {
				EnableEntry_WhenEditMode();
			}
			EnableEntry_WhenApplicationPlaying();
		}
		
		/// <summary>
		/// Shown only for user presets. i is the preset's position among them, used to index
		/// bAWallRCChanged, and the Edit button turns yellow when that preset has unsaved wall
		/// changes.
		/// </summary>
		void HandleEditDeleteButtons()
		{
			DisableEntry_WhenApplicationPlaying();
			GUI.color = defaultColor;
			EditorGUILayout.BeginHorizontal();
			int i = _theTarget.nRoomType - nRS3DCustomPresets;

			if( i >= 0)
			{
				// bAWallRCChanged is padded with false so the index is valid before it is read.
				// Presets created elsewhere may not have an entry yet.
				while(i >= _theTarget.bAWallRCChanged.Count) {
					_theTarget.bAWallRCChanged.Add(false);
				}

				if(_theTarget.bAWallRCChanged[i] == true)
				{
					GUI.color = Color.yellow;
				}
			}

			if(GUILayout.Button(new GUIContent("Edit", "Edit the current virtual room"), GUILayout.Width (50)))
			{
				// Switches to eCUSTOM_ADDITIONAL_EDIT. From the next pass, SetUsersEdit feeds the
				// edit rows from the target's current wall indices.
				eCurrentRCState = eRCSTATES.eCUSTOM_ADDITIONAL_EDIT;
				fLeftWall_EditMode = _theTarget.fLeftWall;
			}
			
			GUI.color = defaultColor;
			
			if(GUILayout.Button(new GUIContent("Delete", "Delete the current virtual room"), GUILayout.Width (50)))
			{
				bool bDeleteOK = true;
				if(bShowPresetDeleteDialog) {
					if(HandleDeletionDialog(eDELETIONTYPES.ePRESETS) == false)
						bDeleteOK = false;
				}
				
				if(bDeleteOK && _xmlDrone != null)
				{
					// The preset name is captured before removal, because afterwards the index no
					// longer names the same entry.
					SetRCRemoveParams();
					_xmlDrone.RemoveCustomPreset(sRoomType_Remove);

					if( i >= 0)
					{
						// Removing the flag keeps bAWallRCChanged aligned with the user presets
						// that remain.
						_theTarget.bAWallRCChanged.RemoveAt(i);
					}
					
					// If the deleted preset was last in the list, the selection steps back one,
					// but not below 4. Example: with 7 room types, deleting index 6 selects 5.
					if(sVirtualRoomTypes.Length-1 <= _theTarget.nRoomType) {
						_theTarget.nRoomType--;
						if(_theTarget.nRoomType < 4) {
							_theTarget.nRoomType = 4;
						}
					}
					SetRCWallsMaterial();
					UpdateRCWallSelections();
					ResetCustomEdit();
					eCurrentRCState = eRCSTATES.eDEFAULT;
				}
			}


			// Reset reloads the saved walls and coefficients and clears the yellow flag.
			// bInitialShowing stops the rest of this pass from flagging the reload as an edit.
			if(GUILayout.Button(new GUIContent("Reset", "Reset room to last saved version"), GUILayout.Width (50)))
			{
				SetRCWallsMaterial ();
				HandleAWallRCChanged (false);
				UpdateRCWallSelections();
				bInitialShowing = true;
			}
			
			EditorGUILayout.EndHorizontal();
			EnableEntry_WhenApplicationPlaying();
		}
		
		/// <summary>
		/// Validates the new preset before saving. Reserved preset names, the placeholder and an
		/// empty name are rejected, and each wall needs a typed name or a popup choice other than
		/// index 0. Failing fields turn light red and log an error.
		/// </summary>
		void HandleRCPresetsAdditions()
		{
			int nValidWallNames = 0xffff; //0- 15
			
			if(_theTarget.sRoomType == "Custom" || _theTarget.sRoomType == "Default" || _theTarget.sRoomType == "Cathedral" || _theTarget.sRoomType == "Office" || _theTarget.sRoomType == "Outside") {
				Debug.LogError("You cannot overwrite RealSpace3D Audio Presets. Please re-enter preset name.");
				RoomTypeColor = new Color(1.0f, 0.3f, 0.3f);
				// Each failed check ANDs in a mask that clears low bits, so the value remains
				// 0xffff only when every check passes.
				nValidWallNames &= 0xfff0;
			}
			else if(_theTarget.sRoomType == "Enter New Room Name" || _theTarget.sRoomType == "") {
				Debug.LogError("Please enter a name for the preset.");
				RoomTypeColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff0;
			}
			else {
				RoomTypeColor = defaultColor;
			}
			
			if(sLeftWall == "Select or Enter New Name" && nLeftWall_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Left Wall.");
				LeftWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff1;
			}
			else
				LeftWallColor = defaultColor;
			
			if(sRightWall == "Select or Enter New Name" && nRightWall_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Right Wall.");
				RightWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff2;
			}
			else
				RightWallColor = defaultColor;
			
			if(sFrontWall == "Select or Enter New Name" && nFrontWall_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Front Wall.");
				FrontWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff3;
			}
			else
				FrontWallColor = defaultColor;
			
			if(sBackWall == "Select or Enter New Name" && nBackWall_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Back Wall.");
				BackWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff3;
			}
			else
				BackWallColor = defaultColor;
			
			if(sCeiling == "Select or Enter New Name" && nCeiling_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Ceiling.");
				CeilingColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff4;
			}
			else
				CeilingColor = defaultColor;
			
			if(sFloor == "Select or Enter New Name" && nFloor_Selected_EditMode == 0) {
				Debug.LogError("Please enter a material name for the Floor.");
				FloorColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff5;
			}
			else
				FloorColor = defaultColor;
			
			// On success, each wall's name, edit coefficient and enable flag go to the drone. The
			// new preset gets its own false flag in bAWallRCChanged, and edit mode is left.
			if(nValidWallNames == 0xffff) {
				if(_xmlDrone != null) {
					_xmlDrone.AddCustomPreset(_theTarget.sRoomType, sLeftWall, fLeftWall_EditMode, (int) eLeftWall,
					                          sRightWall, fRightWall_EditMode, (int) eRightWall,
					                          sFrontWall, fFrontWall_EditMode, (int) eFrontWall,
					                          sBackWall,  fBackWall_EditMode,  (int) eBackWall,
					                          sCeiling,   fCeiling_EditMode,   (int) eCeiling,
					                          sFloor,     fFloor_EditMode,     (int) eFloor);
					ResetCustomEdit();
					_theTarget.bAWallRCChanged.Add(false);
					eCurrentRCState = eRCSTATES.eDEFAULT;
					// The old length is the index the new preset takes. Its walls are loaded here,
					// since the modified-preset branch at the top of OnInspectorGUI selects
					// Length−1, the same entry, which is no room-type change.
					_theTarget.nRoomType = sVirtualRoomTypes.Length; //force update to newest selection
					SetRCArrays();
					SetRCWallsMaterial();
					UpdateRCWallSelections();
				}
			}
		}

		/// <summary>
		/// Draws one row per wall, in the same wall order. If the popup changed, the material's
		/// name and coefficient are loaded. If the name text changed, the slider is unlocked for a
		/// user material. Otherwise the slider is locked according to the wall's flag. After each
		/// row, the reflection order and reverb are recomputed from the edit values.
		/// </summary>
		void HandleRCPresetsEditMode()
		{
			string toolTipString = "Select a preset material or enter a custom value";

			EditorGUILayout.BeginHorizontal ();
			GUI.color = LeftWallColor;
			// Each row re-enables the GUI first, because the previous row can leave GUI.enabled
			// false after its slider.
			EnableEntry_WhenEditMode();
			// -1 is coerced to 1 before indexing gReflectionMaterials, and prev is set too, so the
			// coercion is not seen as a popup change.
			if(nLeftWall_Selected_EditMode == -1) {
				prev_nLeftWall_Selected_EditMode = nLeftWall_Selected_EditMode = 1;
			}
			
			gReflectionMaterials [nLeftWall_Selected_EditMode].tooltip = toolTipString;
			// The popup result goes to both the edit index and the target, so the preset and the
			// target's wall selection stay equal while editing.
			_theTarget.nLeftWall_Selected = nLeftWall_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Left Wall", "The reflectance of the left wall"), nLeftWall_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nLeftWall_Selected_EditMode != prev_nLeftWall_Selected_EditMode) {
				sLeftWall = sReflectionMaterials [nLeftWall_Selected_EditMode];
				_theTarget.fLeftWall = fLeftWall_EditMode = fReflectionCoefficients [nLeftWall_Selected_EditMode];
				sLeftWall = EditorGUILayout.TextField (sLeftWall, GUILayout.Width (150));
				// Built-in materials get a locked slider and are saved with eDISABLED, so their
				// coefficients cannot be changed through a custom preset; others are saved with
				// their coefficient.
				if(IsMaterialRS3DCreated(_theTarget.nLeftWall_Selected)) {
					DisableEntry_WhenEditMode();
					eLeftWall = eRCSELECTION.eDISABLED;
				}
				else
					eLeftWall = eRCSELECTION.eENABLED;
				// For a built-in material the slider is drawn disabled, so the coefficient stays
				// at the value loaded from fReflectionCoefficients.
				fLeftWall_EditMode = EditorGUILayout.Slider("", fLeftWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nLeftWall_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nLeftWall_Selected_EditMode = nLeftWall_Selected_EditMode;
				prev_sLeftWall = sLeftWall;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
				
			} else if (sLeftWall != prev_sLeftWall) {
				// A typed name means a new user material, so its coefficient slider is editable
				// and the wall is saved with eENABLED.
				sLeftWall = EditorGUILayout.TextField(sLeftWall, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fLeftWall_EditMode = EditorGUILayout.Slider("", fLeftWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sLeftWall = sLeftWall;
				eLeftWall = eRCSELECTION.eENABLED;
			} else {
				sLeftWall = EditorGUILayout.TextField(sLeftWall, GUILayout.Width(150));
				// The disable/enable pair is chosen by the wall's flag, so a locked wall stays
				// locked on every later pass, not only on the pass where it was picked.
				if(eLeftWall == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fLeftWall_EditMode = EditorGUILayout.Slider("", fLeftWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eLeftWall == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			GUI.color = RightWallColor;
			EnableEntry_WhenEditMode();
			if(nRightWall_Selected_EditMode == -1) {
				prev_nRightWall_Selected_EditMode = nRightWall_Selected_EditMode = 1;
			}
			
			// Same logic as the left wall row, applied to the right wall's fields.
			gReflectionMaterials [nRightWall_Selected_EditMode].tooltip = toolTipString;
			_theTarget.nRightWall_Selected = nRightWall_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Right Wall", "The reflectance of the right wall"), nRightWall_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nRightWall_Selected_EditMode != prev_nRightWall_Selected_EditMode) {
				sRightWall = sReflectionMaterials [nRightWall_Selected_EditMode];
				_theTarget.fRightWall = fRightWall_EditMode = fReflectionCoefficients [nRightWall_Selected_EditMode];
				sRightWall = EditorGUILayout.TextField (sRightWall, GUILayout.Width (150));
				if(IsMaterialRS3DCreated(_theTarget.nRightWall_Selected)) {
					DisableEntry_WhenEditMode();
					eRightWall = eRCSELECTION.eDISABLED;
				}
				else
					eRightWall = eRCSELECTION.eENABLED;
				fRightWall_EditMode = EditorGUILayout.Slider("", fRightWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nRightWall_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nRightWall_Selected_EditMode = nRightWall_Selected_EditMode; 
				prev_sRightWall = sRightWall;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			} else if (sRightWall != prev_sRightWall) {
				sRightWall = EditorGUILayout.TextField(sRightWall, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fRightWall_EditMode = EditorGUILayout.Slider("", fRightWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sRightWall = sRightWall;
				eRightWall = eRCSELECTION.eENABLED;
			} else {
				sRightWall = EditorGUILayout.TextField(sRightWall, GUILayout.Width(150));
				if(eRightWall == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fRightWall_EditMode = EditorGUILayout.Slider("", fRightWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eRightWall == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			GUI.color = FrontWallColor;
			EnableEntry_WhenEditMode();
			if(nFrontWall_Selected_EditMode == -1) {
				prev_nFrontWall_Selected_EditMode = nFrontWall_Selected_EditMode = 1;
			}
			
			// Same logic as the left wall row, applied to the front wall's fields.
			gReflectionMaterials [nFrontWall_Selected_EditMode].tooltip = toolTipString;
			_theTarget.nFrontWall_Selected = nFrontWall_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Front Wall", "The reflectance of the front wall"), nFrontWall_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nFrontWall_Selected_EditMode != prev_nFrontWall_Selected_EditMode) {
				sFrontWall = sReflectionMaterials [nFrontWall_Selected_EditMode];
				_theTarget.fFrontWall = fFrontWall_EditMode = fReflectionCoefficients [nFrontWall_Selected_EditMode];
				sFrontWall = EditorGUILayout.TextField (sFrontWall, GUILayout.Width (150));
				if(IsMaterialRS3DCreated(_theTarget.nFrontWall_Selected)) {
					DisableEntry_WhenEditMode();
					eFrontWall = eRCSELECTION.eDISABLED;
				}
				else
					eFrontWall = eRCSELECTION.eENABLED;
				fFrontWall_EditMode = EditorGUILayout.Slider("", fFrontWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nFrontWall_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nFrontWall_Selected_EditMode = nFrontWall_Selected_EditMode; 
				prev_sFrontWall = sFrontWall;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			} else if (sFrontWall != prev_sFrontWall) {
				sFrontWall = EditorGUILayout.TextField(sFrontWall, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fFrontWall_EditMode = EditorGUILayout.Slider("", fFrontWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sFrontWall = sFrontWall;
				eFrontWall = eRCSELECTION.eENABLED;
			} else {
				sFrontWall = EditorGUILayout.TextField(sFrontWall, GUILayout.Width(150));
				if(eFrontWall == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fFrontWall_EditMode = EditorGUILayout.Slider("", fFrontWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eFrontWall == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			GUI.color = BackWallColor;
			EnableEntry_WhenEditMode();
			if(nBackWall_Selected_EditMode == -1) {
				prev_nBackWall_Selected_EditMode = nBackWall_Selected_EditMode = 1;
			}
			
			// Same logic as the left wall row, applied to the back wall's fields.
			gReflectionMaterials [nBackWall_Selected_EditMode].tooltip = toolTipString;
			_theTarget.nBackWall_Selected = nBackWall_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Back Wall", "The reflectance of the back wall"), nBackWall_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nBackWall_Selected_EditMode != prev_nBackWall_Selected_EditMode) {
				sBackWall = sReflectionMaterials [nBackWall_Selected_EditMode];
				_theTarget.fBackWall = fBackWall_EditMode = fReflectionCoefficients [nBackWall_Selected_EditMode];
				sBackWall = EditorGUILayout.TextField (sBackWall, GUILayout.Width (150));
				if(IsMaterialRS3DCreated(_theTarget.nBackWall_Selected)) {
					DisableEntry_WhenEditMode();
					eBackWall = eRCSELECTION.eDISABLED;
				}
				else
					eBackWall = eRCSELECTION.eENABLED;
				fBackWall_EditMode = EditorGUILayout.Slider("", fBackWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nBackWall_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nBackWall_Selected_EditMode = nBackWall_Selected_EditMode; 
				prev_sBackWall = sBackWall;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			} else if (sBackWall != prev_sBackWall) {
				sBackWall = EditorGUILayout.TextField(sBackWall, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fBackWall_EditMode = EditorGUILayout.Slider("", fBackWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sBackWall = sBackWall;
				eBackWall = eRCSELECTION.eENABLED;
			} else {
				sBackWall = EditorGUILayout.TextField(sBackWall, GUILayout.Width(150));
				if(eBackWall == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fBackWall_EditMode = EditorGUILayout.Slider("", fBackWall_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eBackWall == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			GUI.color = CeilingColor;
			EnableEntry_WhenEditMode();
			if(nCeiling_Selected_EditMode == -1) {
				prev_nCeiling_Selected_EditMode = nCeiling_Selected_EditMode = 1;
			}
			
			// Same logic as the left wall row, applied to the ceiling's fields.
			gReflectionMaterials [nCeiling_Selected_EditMode].tooltip = toolTipString;
			_theTarget.nCeiling_Selected = nCeiling_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Ceiling", "The reflectance of the ceiling"), nCeiling_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nCeiling_Selected_EditMode != prev_nCeiling_Selected_EditMode) {
				sCeiling = sReflectionMaterials [nCeiling_Selected_EditMode];
				_theTarget.fCeiling = fCeiling_EditMode = fReflectionCoefficients [nCeiling_Selected_EditMode];
				sCeiling = EditorGUILayout.TextField (sCeiling, GUILayout.Width (150));
				if(IsMaterialRS3DCreated(_theTarget.nCeiling_Selected)) {
					DisableEntry_WhenEditMode();
					eCeiling = eRCSELECTION.eDISABLED;
				}
				else
					eCeiling = eRCSELECTION.eENABLED;
				fCeiling_EditMode = EditorGUILayout.Slider("", fCeiling_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nCeiling_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nCeiling_Selected_EditMode = nCeiling_Selected_EditMode; 
				prev_sCeiling = sCeiling;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			} else if (sCeiling != prev_sCeiling) {
				sCeiling = EditorGUILayout.TextField(sCeiling, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fCeiling_EditMode = EditorGUILayout.Slider("", fCeiling_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sCeiling = sCeiling;
				eCeiling = eRCSELECTION.eENABLED;
			} else {
				sCeiling = EditorGUILayout.TextField(sCeiling, GUILayout.Width(150));
				if(eCeiling == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fCeiling_EditMode = EditorGUILayout.Slider("", fCeiling_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eCeiling == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			GUI.color = FloorColor;
			GUIStyle floorRCDisable = new GUIStyle(GUI.skin.textField);
			floorRCDisable.normal.textColor = Color.white;
			EnableEntry_WhenEditMode();
			if(nFloor_Selected_EditMode == -1) {
				prev_nFloor_Selected_EditMode = nFloor_Selected_EditMode = 1;
			}
			
			// Same logic as the left wall row, applied to the floor's fields.
			gReflectionMaterials [nFloor_Selected_EditMode].tooltip = toolTipString;
			_theTarget.nFloor_Selected = nFloor_Selected_EditMode = EditorGUILayout.Popup (new GUIContent("Floor", "The reflectance of the floor"), nFloor_Selected_EditMode, gReflectionMaterials, GUILayout.Width (200));
			if (nFloor_Selected_EditMode != prev_nFloor_Selected_EditMode) {
				sFloor = sReflectionMaterials [nFloor_Selected_EditMode];
				_theTarget.fFloor = fFloor_EditMode = fReflectionCoefficients [nFloor_Selected_EditMode];
				sFloor = EditorGUILayout.TextField (sFloor, EditorStyles.whiteLabel, GUILayout.Width (150));
				if(IsMaterialRS3DCreated(_theTarget.nFloor_Selected)) {
					DisableEntry_WhenEditMode();
					eFloor = eRCSELECTION.eDISABLED;
				}
				else
					eFloor = eRCSELECTION.eENABLED;
				fFloor_EditMode = EditorGUILayout.Slider("", fFloor_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(IsMaterialRS3DCreated(_theTarget.nFloor_Selected)) {
					EnableEntry_WhenEditMode();
				}
				prev_nFloor_Selected_EditMode = nFloor_Selected_EditMode; 
				prev_sFloor = sFloor;
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			} else if (sFloor != prev_sFloor) {
				sFloor = EditorGUILayout.TextField(sFloor, GUILayout.Width(150));
				EnableEntry_WhenEditMode();
				fFloor_EditMode = EditorGUILayout.Slider("", fFloor_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				DisableEntry_WhenEditMode();
				prev_sFloor = sFloor;
				eFloor = eRCSELECTION.eENABLED;
			} else {
				sFloor = EditorGUILayout.TextField(sFloor, GUILayout.Width(150));
				if(eFloor == eRCSELECTION.eDISABLED) {
					DisableEntry_WhenEditMode();
				} else {
					EnableEntry_WhenEditMode();
				}
				fFloor_EditMode = EditorGUILayout.Slider("", fFloor_EditMode, 0.0f, 1.0f, GUILayout.Width (45));
				if(eFloor == eRCSELECTION.eDISABLED){
					EnableEntry_WhenEditMode();
				}else{
					DisableEntry_WhenEditMode();
				}
				AdjustAdvanceElements(eADVANCE_ELEMENTS_MODE.eEDIT);
			}
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			// GUI is re-enabled so the Add and Cancel buttons can be clicked, whatever state the
			// floor row left it in.
			EnableEntry_WhenEditMode();
			HandleAddCancelButtons();
		}

		/// <summary>
		/// Draws the saved preset's walls. Built-in room types are entirely read-only. In user
		/// presets, walls using built-in materials have a locked slider. Changing a popup loads
		/// that material's coefficient, and any popup or slider change marks the preset as edited
		/// (yellow Edit).
		/// </summary>
		void HandleRCPresetsRegularMode()
		{
			if (IsRoomTypeRS3DCreated() == true)
				DisableEntry_WhenEditMode();
			
			// Index 0 and -1 are not valid wall materials here. If any wall has one, the room
			// falls back to Default with fixed material indices and a warning.
			if (_theTarget.nLeftWall_Selected == -1 || _theTarget.nLeftWall_Selected == 0
			    || _theTarget.nRightWall_Selected == -1 || _theTarget.nRightWall_Selected == 0
			    || _theTarget.nFrontWall_Selected == -1 || _theTarget.nFrontWall_Selected == 0
			    || _theTarget.nBackWall_Selected == -1 || _theTarget.nBackWall_Selected == 0
			    || _theTarget.nCeiling_Selected == -1 || _theTarget.nCeiling_Selected == 0
			    || _theTarget.nFloor_Selected == -1 || _theTarget.nFloor_Selected == 0) {
				Debug.LogWarning("Warning: The RS3D Audio custom reflection coefficient does not exist. A previous file merge, keep or overwrite may have removed it or you switched components without saving the custom preset. The default will be used.");
				_theTarget.nRoomType = (int)eROOMTYPES.eDEFAULT;
				eCurrentRCState = eRCSTATES.eDEFAULT;
				_theTarget.nLeftWall_Selected = 5;
				sLeftWall = sReflectionMaterials [_theTarget.nLeftWall_Selected];
				_theTarget.nRightWall_Selected = 5;
				sRightWall = sReflectionMaterials [_theTarget.nRightWall_Selected];
				_theTarget.nFrontWall_Selected = 1;
				sFrontWall = sReflectionMaterials [_theTarget.nFrontWall_Selected];
				_theTarget.nBackWall_Selected = 1;
				sBackWall = sReflectionMaterials [_theTarget.nBackWall_Selected];
				_theTarget.nCeiling_Selected = 25;
				sCeiling = sReflectionMaterials [_theTarget.nCeiling_Selected];
				_theTarget.nFloor_Selected = 23;
				sFloor = sReflectionMaterials [_theTarget.nFloor_Selected];
			}

			string toolTipString = "Select a preset material or enter a custom value";
			EditorGUILayout.BeginHorizontal ();
			gReflectionMaterials [_theTarget.nLeftWall_Selected].tooltip = toolTipString;
			_theTarget.nLeftWall_Selected = EditorGUILayout.Popup (new GUIContent("Left Wall", "Material Reflection Coefficient"), _theTarget.nLeftWall_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nLeftWall_Selected))
				DisableEntry_WhenEditMode ();
			// The slider is drawn before the popup check, so a newly picked material's table
			// coefficient overrides whatever the slider returned in the same pass.
			_theTarget.fLeftWall = EditorGUILayout.Slider ("", _theTarget.fLeftWall, 0.0f, 1.0f);
			// The comparison uses the pass-start snapshot from OnInspectorGUI. On a pass where the
			// room type changed, bInitialShowing keeps this from raising the flag.
			if (_theTarget.nLeftWall_Selected != prev_nLeftWall_Selected) {
				_theTarget.fLeftWall = fReflectionCoefficients [_theTarget.nLeftWall_Selected];
				HandleAWallRCChanged (true);
			}
			
			if (_theTarget.fLeftWall != fPrevLeftWall) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nLeftWall_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			// Same logic as the left wall row, for the right wall.
			gReflectionMaterials [_theTarget.nRightWall_Selected].tooltip = toolTipString;
			_theTarget.nRightWall_Selected = EditorGUILayout.Popup (new GUIContent("Right Wall", "Material Reflection Coefficient"), _theTarget.nRightWall_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nRightWall_Selected))
				DisableEntry_WhenEditMode ();
			_theTarget.fRightWall = EditorGUILayout.Slider ("", _theTarget.fRightWall, 0.0f, 1.0f);
			if (_theTarget.nRightWall_Selected != prev_nRightWall_Selected) {
				_theTarget.fRightWall = fReflectionCoefficients [_theTarget.nRightWall_Selected];
				HandleAWallRCChanged (true);
			}
			if (_theTarget.fRightWall != fPrevRightWall) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nRightWall_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			// Same logic as the left wall row, for the front wall.
			gReflectionMaterials [_theTarget.nFrontWall_Selected].tooltip = toolTipString;
			_theTarget.nFrontWall_Selected = EditorGUILayout.Popup (new GUIContent("Front Wall", "Material Reflection Coefficient"), _theTarget.nFrontWall_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nFrontWall_Selected))
				DisableEntry_WhenEditMode ();
			_theTarget.fFrontWall = EditorGUILayout.Slider ("", _theTarget.fFrontWall, 0.0f, 1.0f);
			if (_theTarget.nFrontWall_Selected != prev_nFrontWall_Selected) {
				_theTarget.fFrontWall = fReflectionCoefficients [_theTarget.nFrontWall_Selected];
				HandleAWallRCChanged (true);
			}
			if (_theTarget.fFrontWall != fPrevFrontWall) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nFrontWall_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			// Same logic as the left wall row, for the back wall.
			gReflectionMaterials [_theTarget.nBackWall_Selected].tooltip = toolTipString;
			_theTarget.nBackWall_Selected = EditorGUILayout.Popup (new GUIContent("Back Wall", "Material Reflection Coefficient"), _theTarget.nBackWall_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nBackWall_Selected))
				DisableEntry_WhenEditMode ();
			_theTarget.fBackWall = EditorGUILayout.Slider ("", _theTarget.fBackWall, 0.0f, 1.0f);
			if (_theTarget.nBackWall_Selected != prev_nBackWall_Selected) {
				_theTarget.fBackWall = fReflectionCoefficients [_theTarget.nBackWall_Selected];
				HandleAWallRCChanged (true);
			}
			if (_theTarget.fBackWall != fPrevBackWall) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nBackWall_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			// Same logic as the left wall row, for the ceiling.
			gReflectionMaterials [_theTarget.nCeiling_Selected].tooltip = toolTipString;
			_theTarget.nCeiling_Selected = EditorGUILayout.Popup (new GUIContent("Ceiling", "Material Reflection Coefficient"), _theTarget.nCeiling_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nCeiling_Selected))
				DisableEntry_WhenEditMode ();
			_theTarget.fCeiling = EditorGUILayout.Slider ("", _theTarget.fCeiling, 0.0f, 1.0f);
			if (_theTarget.nCeiling_Selected != prev_nCeiling_Selected) {
				_theTarget.fCeiling = fReflectionCoefficients [_theTarget.nCeiling_Selected];

				HandleAWallRCChanged (true);
			}
			if (_theTarget.fCeiling != fPrevCeiling) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nCeiling_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.BeginHorizontal ();
			// Same logic as the left wall row, for the floor.
			gReflectionMaterials [_theTarget.nFloor_Selected].tooltip = toolTipString;
			_theTarget.nFloor_Selected = EditorGUILayout.Popup (new GUIContent("Floor", "Material Reflection Coefficient"), _theTarget.nFloor_Selected, gReflectionMaterials, GUILayout.Width (225));
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nFloor_Selected))
				DisableEntry_WhenEditMode ();
			_theTarget.fFloor = EditorGUILayout.Slider ("", _theTarget.fFloor, 0.0f, 1.0f);
			if (_theTarget.nFloor_Selected != prev_nFloor_Selected) {
				_theTarget.fFloor = fReflectionCoefficients [_theTarget.nFloor_Selected];
				HandleAWallRCChanged (true);
			}
			if (_theTarget.fFloor != fPrevFloor) {
				HandleAWallRCChanged (true);
			}
			if (IsRoomTypeRS3DCreated () == false && IsMaterialRS3DCreated (_theTarget.nFloor_Selected))
				EnableEntry_WhenEditMode ();
			
			EditorGUILayout.EndHorizontal ();
			EditorGUILayout.Space ();
			EnableEntry_WhenEditMode ();
		}

		/// <summary>
		/// Saves edits to an existing user preset under a possibly new name, replacing the entry
		/// named sPrevRoomType. Unlike HandleRCPresetsAdditions, only empty names are rejected,
		/// because the fields start filled from the saved preset.
		/// </summary>
		void HandleRCUsersEdits()
		{
			int nValidWallNames = 0xffff; //0- 15
			
			if(_theTarget.sRoomType == "Custom" || _theTarget.sRoomType == "Default" || _theTarget.sRoomType == "Cathedral" || _theTarget.sRoomType == "Office" || _theTarget.sRoomType == "Outside") {
				Debug.LogError("You cannot overwrite RealSpace3D Audio Presets. Please re-enter preset name.");
				RoomTypeColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff0;
			}
			else if(_theTarget.sRoomType == "") {
				Debug.LogError("Please enter a name for the preset.");
				RoomTypeColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff0;
			}
			else {
				RoomTypeColor = defaultColor;
			}
			
			if(sLeftWall == "") {
				Debug.LogError("Please enter a material name for the Left Wall.");
				LeftWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff1;
			}
			else
				LeftWallColor = defaultColor;
			
			if(sRightWall == "") {
				Debug.LogError("Please enter a material name for the Right Wall.");
				RightWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff2;
			}
			else
				RightWallColor = defaultColor;
			
			if(sFrontWall == "") {
				Debug.LogError("Please enter a material name for the Front Wall.");
				FrontWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff3;
			}
			else
				FrontWallColor = defaultColor;
			
			if(sBackWall == "") {
				Debug.LogError("Please enter a material name for the Back Wall.");
				BackWallColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff3;
			}
			else
				BackWallColor = defaultColor;
			
			if(sCeiling == "") {
				Debug.LogError("Please enter a material name for the Ceiling.");
				CeilingColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff4;
			}
			else
				CeilingColor = defaultColor;
			
			if(sFloor == "") {
				Debug.LogError("Please enter a material name for the Floor.");
				FloorColor = new Color(1.0f, 0.3f, 0.3f);
				nValidWallNames &= 0xfff5;
			}
			else
				FloorColor = defaultColor;
			
			if(nValidWallNames == 0xffff ) {
				if(_xmlDrone != null) {
					_xmlDrone.ReplaceCustomPreset(sPrevRoomType, _theTarget.sRoomType, sLeftWall, fLeftWall_EditMode, (int) eLeftWall,
					                             sRightWall, fRightWall_EditMode, (int) eRightWall,
					                             sFrontWall, fFrontWall_EditMode, (int) eFrontWall,
					                             sBackWall,  fBackWall_EditMode,  (int) eBackWall,
					                             sCeiling,   fCeiling_EditMode,   (int) eCeiling,
					                             sFloor,     fFloor_EditMode,     (int) eFloor);
					// The walls are reloaded from the replaced preset and the arrays are rebuilt
					// before coefficients are read, so the coefficients come from the updated
					// table.
					SetRCWallsMaterial();
					ResetCustomEdit();
					SetRCArrays();
					UpdateRCWallSelections();
					eCurrentRCState = eRCSTATES.eDEFAULT;
				}
			}
		}

		/// <summary>
		/// Sets or clears the "unsaved changes" flag of the current user preset. Built-in room
		/// types (i &lt; 0) and indices beyond the flag list are ignored, as are calls while
		/// bInitialShowing is true.
		/// </summary>
		void HandleAWallRCChanged(bool bFlag)
		{
			if (bInitialShowing == true)
				return;

			int i = _theTarget.nRoomType - nRS3DCustomPresets;
			if (i >= 0) {
				if(bFlag == true && bShowOnce == true)
				{
					Debug.LogWarning("RS3D Audio Warning: The yellow edit button indicates that your changes will revert back to last saved settings if you switch presets w/out saving. Select edit to save. You can however test in play mode and current edit changes will remain. See manual for full documentation.");
					bShowOnce = false;
				}
				
				// The list is padded only in HandleEditDeleteButtons, so an index not yet covered
				// there is ignored here.
				if(i < _theTarget.bAWallRCChanged.Count)
					_theTarget.bAWallRCChanged[i] = bFlag;
			}
		}

		/// <summary>
		/// True for indices 1 to nRS3DCustomMaterials − 1. With a count of 26, indices 1–25 return
		/// true, while 0 and 26 upward return false.
		/// </summary>
		bool IsMaterialRS3DCreated(int nMaterialIndex)
		{
			if (nMaterialIndex < nRS3DCustomMaterials && nMaterialIndex != 0)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// True for room indices below nRS3DCustomPresets. Those presets are read-only and have no
		/// Edit or Delete buttons.
		/// </summary>
		bool IsRoomTypeRS3DCreated()
		{
			if (_theTarget.nRoomType < nRS3DCustomPresets)
				return true;
			
			return false;
		}

		/// <summary>
		/// Returns the edit form to its blank state. Setting the prev popup indices to 0 as well
		/// keeps the next edit pass from reading the reset as a new selection.
		/// </summary>
		void ResetCustomEdit()
		{
			_theTarget.sRoomType = sResetRoomType;
			sLeftWall = sResetText;
			sRightWall = sResetText;
			sFrontWall = sResetText;
			sBackWall = sResetText;
			sCeiling = sResetText;
			sFloor = sResetText;
			RoomTypeColor = Color.green;
			LeftWallColor = Color.green;
			RightWallColor = Color.green;
			FrontWallColor = Color.green;
			BackWallColor = Color.green;
			CeilingColor = Color.green;
			FloorColor = Color.green;
			fLeftWall_EditMode = 0.0f;
			fRightWall_EditMode = 0.0f;
			fFrontWall_EditMode = 0.0f;
			fBackWall_EditMode = 0.0f;
			fCeiling_EditMode = 0.0f;
			fFloor_EditMode = 0.0f;
			nLeftWall_Selected_EditMode = 0;
			nRightWall_Selected_EditMode = 0;
			nFrontWall_Selected_EditMode = 0;
			nBackWall_Selected_EditMode = 0;
			nCeiling_Selected_EditMode = 0;
			nFloor_Selected_EditMode = 0;
			prev_nLeftWall_Selected_EditMode = 0;
			prev_nRightWall_Selected_EditMode = 0;
			prev_nFrontWall_Selected_EditMode = 0;
			prev_nBackWall_Selected_EditMode = 0;
			prev_nCeiling_Selected_EditMode = 0;
			prev_nFloor_Selected_EditMode = 0;
		}
		
		/// <summary>
		/// The arrays come back through out parameters from the drone and replace the old ones. The
		/// GUIContent arrays are rebuilt to match, so popups and tooltips index the current lists.
		/// </summary>
		void SetRCArrays()
		{
			_xmlDrone.GetReflectionMaterialsArray (out sReflectionMaterials);
			_xmlDrone.GetReflectionCoefficientsArray (out fReflectionCoefficients);
			_xmlDrone.GetVirtualRoom_Types (out sVirtualRoomTypes);
			gReflectionMaterials = new GUIContent[sReflectionMaterials.Length];
			for (int i = 0; i < sReflectionMaterials.Length; i++) {
				gReflectionMaterials [i] = new GUIContent (sReflectionMaterials [i]);
			}
			
			gVirtualRoomTypes = new GUIContent[sVirtualRoomTypes.Length];
			for (int i = 0; i < sVirtualRoomTypes.Length; i++) {
				gVirtualRoomTypes [i] = new GUIContent (sVirtualRoomTypes [i]);
			}
		}
		
		/// <summary>
		/// Must run before RemoveCustomPreset, because it reads names at the current indices, which
		/// shift once the preset is gone.
		/// </summary>
		void SetRCRemoveParams()
		{
			sRoomType_Remove = sVirtualRoomTypes [_theTarget.nRoomType];
			sLeftWall_Remove = sReflectionMaterials [_theTarget.nLeftWall_Selected];
			sRightWall_Remove = sReflectionMaterials [_theTarget.nRightWall_Selected];
			sFrontWall_Remove = sReflectionMaterials [_theTarget.nFrontWall_Selected];
			sBackWall_Remove = sReflectionMaterials [_theTarget.nBackWall_Selected];
			sCeiling_Remove = sReflectionMaterials [_theTarget.nCeiling_Selected];
			sFloor_Remove = sReflectionMaterials [_theTarget.nFloor_Selected];
		}

		/// <summary>
		/// Loads only the six material indices for the current room type. Callers follow it with
		/// UpdateRCWallSelections when the coefficients should match the new materials.
		/// </summary>
		void SetRCWallsMaterial ()
		{
			_xmlDrone.GetVirtualRoom_WallPresets (out nMaterialIndexs, _theTarget.nRoomType);
			_theTarget.nLeftWall_Selected = nMaterialIndexs [0];
			_theTarget.nRightWall_Selected = nMaterialIndexs [1];
			_theTarget.nFrontWall_Selected = nMaterialIndexs [2];
			_theTarget.nBackWall_Selected = nMaterialIndexs [3];
			_theTarget.nCeiling_Selected = nMaterialIndexs [4];
			_theTarget.nFloor_Selected = nMaterialIndexs [5];
		}
		
		/// <summary>
		/// Called on every pass in eCUSTOM_ADDITIONAL_EDIT, so the edit indices track the target's
		/// indices, which the edit popups also write.
		/// </summary>
		void SetUsersEdit()
		{
			sPrevRoomType = sVirtualRoomTypes [_theTarget.nRoomType];
			nLeftWall_Selected_EditMode = _theTarget.nLeftWall_Selected;
			nRightWall_Selected_EditMode = _theTarget.nRightWall_Selected;
			nFrontWall_Selected_EditMode = _theTarget.nFrontWall_Selected;
			nBackWall_Selected_EditMode = _theTarget.nBackWall_Selected;
			nCeiling_Selected_EditMode = _theTarget.nCeiling_Selected;
			nFloor_Selected_EditMode = _theTarget.nFloor_Selected;
		}
		
		//! This function is required anytime the scene is reloaded and a new component is either loaded or selected
		void UpdateRCWallSelections()
		{
			//fix up -1 crtl-z type states.
			if (_theTarget.nLeftWall_Selected == -1)
				_theTarget.nLeftWall_Selected = 1;
			
			// Same -1 fix-up as the left wall, for the right wall.
			if (_theTarget.nRightWall_Selected == -1)
				_theTarget.nRightWall_Selected = 1;
			
			if (_theTarget.nFrontWall_Selected == -1)
				_theTarget.nFrontWall_Selected = 1;
			
			if (_theTarget.nBackWall_Selected == -1)
				_theTarget.nBackWall_Selected = 1;
			
			if (_theTarget.nCeiling_Selected == -1)
				_theTarget.nCeiling_Selected = 1;
			
			if (_theTarget.nFloor_Selected == -1)
				_theTarget.nFloor_Selected = 1;
			
			// Coefficients are re-read from the table at the selected indices, so slider values
			// not saved in a preset are overwritten here.
			_theTarget.fLeftWall = fReflectionCoefficients [_theTarget.nLeftWall_Selected];
			_theTarget.fRightWall = fReflectionCoefficients [_theTarget.nRightWall_Selected];
			_theTarget.fFrontWall = fReflectionCoefficients [_theTarget.nFrontWall_Selected];
			_theTarget.fBackWall = fReflectionCoefficients [_theTarget.nBackWall_Selected];
			_theTarget.fCeiling = fReflectionCoefficients [_theTarget.nCeiling_Selected];
			_theTarget.fFloor = fReflectionCoefficients [_theTarget.nFloor_Selected];
		}

		/// <summary>
		/// Marks the target dirty so the change is saved; the undo step is the state recorded at
		/// the top of OnInspectorGUI, before this pass's changes.
		/// </summary>
		void MarkDirty ()
		{
			// Recording again before SetDirty keeps Undo aware of the object whenever this is
			// called outside OnInspectorGUI's own record.
			Undo.RecordObject (_theTarget, "RealSpace3D Inspector");
			EditorUtility.SetDirty (_theTarget);
		}
	}
}
