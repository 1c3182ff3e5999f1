/*
 * Loads, edits and saves the audio configuration data kept as XML files: reflection coefficients
 * per material, virtual room presets that name a material for each of six surfaces, HRTF listings,
 * the exposed HRTF choice, recently used presets and a custom data path. A single instance,
 * created on first access, copies packaged data files from Resources into the persistent data
 * folder. It then reads built-in entries followed by user entries into lists that the UI indexes.
 * User entries are written back both to a persistent file and to a file under the project's
 * resource folder. Built-in and user entries share one list each, and counts taken after the
 * built-in read mark where user entries start. In the editor, a snapshot of the resource-folder
 * user files is compared at save time so that outside changes prompt a dialog, and unsaved edits
 * go to temp files that the next load prefers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

namespace RealSpace3DXMLDrone
{
    /// <summary>
    /// The constructor is protected, so other code reaches the object through Instance. Several
    /// lists are kept in step by index: _reflectionCoeffients with fCoefficients and
    /// sReflectionMaterials, and _virtualRoomPresets with sTypes. Any change to one must be made to
    /// its partners, because indexes found in one are used against the others;
    /// AddReflectionCoefficient, for example, returns an sReflectionMaterials index that
    /// GetRCMaterialName reads from _reflectionCoeffients.
    /// </summary>
    public class RealSpace3D_XMLDrone
    {
        //-----------------------------------
        //-----------------------------------
        //MEMBERS:

        // RC: Reflection Coefficients
        private RealSpace3DGuiController.RealSpace3D_GuiController _theGuiController = null;
        /// <summary>
        /// Full paths into the persistent data folder, set by SetFilePath, for the built-in
        /// coefficients, built-in presets, user coefficients, user presets, HRTF list and exposed
        /// HRTF choice. They stay null until SetFilePath runs, so every read and write depends on
        /// it having run first.
        /// </summary>
        private string sRCFile; private string sPresetFile; private string sURCFile; private string sUPresetFile; private string sHRTFFile; private string sExposedHRTFFile;
        //temps; RC means Reflection Coefficients
        private string sURCFile_Temp; private string sUPresetFile_Temp;

        /// <summary>
        /// Copies of the user coefficient and preset files under the custom data path's resource
        /// folder. The WriteUser methods write here as well as to the persistent files, and
        /// SetupVirtualRoomUserData snapshots them.
        /// </summary>
        private string sResourceFolder_URCFile; private string sResourceFolder_UPresetFile;

        /// <summary>
        /// sCustomDataPathFile is the persistent file holding the custom data path;
        /// sTheCustomDataPath is the absolute project folder built from it, which ends in "/" in
        /// every branch once SetupCustomPaths has run.
        /// </summary>
        private string sCustomDataPathFile; private string sTheCustomDataPath;

        //OG means original
        private string sOG_URCFile; //util for comparing _OG URC to _URC coming out of the resource folder
        private string sOG_PresetsFile; //util for comparing _OG Presets to _Presets coming out of the resource folder

        /// <summary>
        /// The logo and prefab locations are relative; SetLogoPath and SetPrefabsPath prefix them
        /// with "Assets" and the custom folder to produce sRS3DLogoPath and sRS3DPrefabsPath.
        /// </summary>
        private string sRS3DLogoPath; private string sRS3DLogoLocation = "RealSpace3D/Editor/Images/realspace3d.png";
        private string sRS3DPrefabsPath; private string sRS3DPrefabsLocation = "RealSpace3D/Resources/DontTouch/";

        //for the recently used presets
        private string sPreviousPresetsFile;

        //tones - terms of art
        private ArrayList fCoefficients = new ArrayList();
        /// <summary>
        /// fCoefficients and this list mirror _reflectionCoeffients entry for entry, and sTypes
        /// mirrors _virtualRoomPresets. Index 0 of each pair is the "Custom" entry that the Read
        /// methods insert.
        /// </summary>
        private ArrayList sReflectionMaterials = new ArrayList();
        private ArrayList sTypes = new ArrayList();

        //serializable
        List<RealSpace3D_ReflectionCoefficients> _reflectionCoeffients = null;
        /// <summary>
        /// Snapshots of the resource-folder user coefficients and presets, taken at editor load.
        /// The WriteUser methods compare them with the files' current contents to learn whether
        /// something else changed those files since.
        /// </summary>
        List<RealSpace3D_ReflectionCoefficients> _OG_reflectionCoeffients = null;
        List<RealSpace3D_VirtualRoomPresets> _virtualRoomPresets = null;
        List<RealSpace3D_VirtualRoomPresets> _OG_virtualRoomPresets = null;
        private List<RealSpace3D_HRTFs> _hrtfs = null;
        private List<RealSpace3D_CustomDataPath> _customDataPath = null;
        private List<RealSpace3D_HRTFs_Exposed> _exposedHRTF = null;
        private List<string> cachedPreviousPresets = null;
        
        //bools and flags
        private bool bCustomPresetModified = false;
        /// <summary>
        /// Set by WriteVirtualRoomUserData so that the finalizer writes no temp files after a full
        /// save.
        /// </summary>
        private bool bDontWriteTempFiles = false;
        /// <summary>
        /// Gates both Init's GUI controller lookup and the finalizer's temp-file writes; it stays
        /// false until SetEditorRun(true) is called.
        /// </summary>
        private bool bEditorRun = false;

        //misc
        private int[] nPresetIndexes = null;
        /// <summary>
        /// Per-surface results of AddReflectionCoefficient, shared by AddCustomPreset and
        /// ReplaceCustomPreset and reset to 0 at the start of each. nPresetIndexes is allocated by
        /// ReadVirtualRoomPresets and handed out by reference from GetVirtualRoom_WallPresets.
        /// </summary>
        private int nLeftWallIndex = 0, nRightWallIndex = 0, nFrontWallIndex = 0, nBackWallIndex = 0, nCeilingIndex = 0, nFloorIndex = 0;
        //these are the number of built-in materials and presets that RealSpace3D ships with
        private int nRS3DCustomMaterials = 0, nRS3DCustomPresets = 0;

        //static RealSpace3D_XMLDrone _instance
        private static RealSpace3D_XMLDrone _instance = null;

        //enum eNOTICETYPE
        private enum eNOTICETYPE { eNOTICETYPE_USER_RCS = 0, eNOTICETYPE_USER_PRESETS }

        //enum eRCSELECTION
        private enum eRCSELECTION { eDISABLED = 0, eENABLED = 1 };
        
        //-----------------------------------
        //-----------------------------------
        //CONSTRUCTOR/DESTRUCTOR & INIT:

        protected RealSpace3D_XMLDrone()
        {
            // Starts false, so the finalizer writes temp files unless WriteVirtualRoomUserData
            // runs during this instance's life.
            bDontWriteTempFiles = false;
            // Fixed persistent folder used for every copied data file;
            // CopyFromResourcesIntoPersistent creates it if it is missing.
            string sUnityDataPath = Application.persistentDataPath + "/RealSpace3D/DontTouch/";

            // This name is one of the three that CopyFromResourcesIntoPersistent rewrites even
            // when present, so each construction replaces the persistent copy with the packaged
            // one, provided the resource loads, before it is read.
            CopyFromResourcesIntoPersistent(sUnityDataPath, "can_touch_my", eCOPYTYPE.eTEXT);

            sCustomDataPathFile = sUnityDataPath + "can_touch_my";
            // If the file is missing, ReadCustomDataPath logs an error and yields an empty string,
            // which SetupCustomPaths treats as "use Application.dataPath".
            ReadCustomDataPath(out sTheCustomDataPath);
            SetupCustomPaths(sTheCustomDataPath);

            // SetFilePath builds the resource-folder paths from sTheCustomDataPath, so it must
            // follow SetupCustomPaths; it also sets every persistent path that the reads below
            // use.
            SetFilePath();

            // The finalizer later writes whatever list is stashed back to this same file.
            ReadPreviousPresets(out cachedPreviousPresets);
            if (cachedPreviousPresets.Count == 0) { cachedPreviousPresets = new List<string>(); }

            // Loads built-in and then user coefficients and presets; in the editor it first
            // snapshots the resource-folder user files.
            SetupVirtualRoomUserData();

            //----------

            _hrtfs = new List<RealSpace3D_HRTFs>();

            // ReadHRTFs replaces _hrtfs with the deserialized list.
            ReadHRTFs();
        }

        //----------

        ~RealSpace3D_XMLDrone()
        {
            // The finalizer runs on the garbage collector's thread. It writes only the temp files,
            // which the next load reads in preference to the saved user files, so none are written
            // once WriteVirtualRoomUserData has saved those.
            if (bEditorRun && !bDontWriteTempFiles)
            {
                WriteUserReflectionCoefficients_Internal();
                WriteUserVirtualRoomPresets_Internal();
            }
            // This runs whether or not the editor flag is set. It saves the list last given to
            // StashPreviousPresets, or the one read at construction.
            WritePreviousPresets(GetStashedPreviousPresets());
        }

        //---------

        //INSTANCE
        public static RealSpace3D_XMLDrone Instance
        {
            get
            {
                // The constructor reads and copies files, so the first access to Instance does all
                // of the loading.
                if (_instance == null) { _instance = new RealSpace3D_XMLDrone(); }
                return _instance;
            }
        }

        //---------

        internal void Init()
        {

            // SetEditorRun(true) must be called before Init; otherwise _theGuiController stays
            // null. WriteUserReflectionCoefficients and WriteUserVirtualRoomPresets use it for
            // their dialog when a resource-folder file has changed.
            if (bEditorRun)
            {
                //grab the global gui controller
                _theGuiController = RealSpace3DGuiController.RealSpace3D_GuiController.Instance;

                //setup the GUI Methods and do setters for the custom data paths
                _theGuiController.SetupGUIMethods(sTheCustomDataPath);
            }
        }

        //----------
        //----------
        //METHODS:
        //----------
        //----------
        //----------
        internal void AddCustomPreset(string sType, string sLeftWall, float fLeftWall, int eLeftWall, string sRightWall, float fRightWall, int eRightWall,
            string sFrontWall, float fFrontWall, int eFrontWall, string sBackWall, float fBackWall, int eBackWall,
            string sCeiling, float fCeiling, int eCeiling, string sFloor, float fFloor, int eFloor)
        {

            // Indexes are reset so that a surface whose flag is not eRCSELECTION.eENABLED keeps
            // the name it was passed, with no coefficient stored for it.
            nLeftWallIndex = 0; nRightWallIndex = 0; nFrontWallIndex = 0; nBackWallIndex = 0; nCeilingIndex = 0; nFloorIndex = 0;

            //add RC's to XML
            if (eLeftWall == (int)eRCSELECTION.eENABLED) { nLeftWallIndex = AddReflectionCoefficient(sLeftWall, fLeftWall); }
            if (eRightWall == (int)eRCSELECTION.eENABLED) { nRightWallIndex = AddReflectionCoefficient(sRightWall, fRightWall); }
            if (eFrontWall == (int)eRCSELECTION.eENABLED) { nFrontWallIndex = AddReflectionCoefficient(sFrontWall, fFrontWall); }
            if (eBackWall == (int)eRCSELECTION.eENABLED) { nBackWallIndex = AddReflectionCoefficient(sBackWall, fBackWall); }
            if (eCeiling == (int)eRCSELECTION.eENABLED) {  nCeilingIndex = AddReflectionCoefficient(sCeiling, fCeiling); }
            if (eFloor == (int)eRCSELECTION.eENABLED) { nFloorIndex = AddReflectionCoefficient(sFloor, fFloor); }

            // A non-zero index means a new entry was stored, possibly under a suffixed name, so
            // the preset must point at that stored name. With "Glass" at 0.5 already present,
            // enabling the left wall as "Glass" at 0.7 stores "Glass_1" and LeftWall becomes
            // "Glass_1"; at 0.5 the call returns 0 and LeftWall stays "Glass".
            if (nLeftWallIndex > 0) { sLeftWall = GetRCMaterialName(nLeftWallIndex); }
            if (nRightWallIndex > 0) { sRightWall = GetRCMaterialName(nRightWallIndex); }
            if (nFrontWallIndex > 0) { sFrontWall = GetRCMaterialName(nFrontWallIndex); }
            if (nBackWallIndex > 0) { sBackWall = GetRCMaterialName(nBackWallIndex); }
            if (nCeilingIndex > 0) { sCeiling = GetRCMaterialName(nCeilingIndex); }
            if (nFloorIndex > 0) { sFloor = GetRCMaterialName(nFloorIndex); }
            
            //add Preset to XML
            AddPreset(sType, sLeftWall, sRightWall, sFrontWall, sBackWall, sCeiling, sFloor);

            //state that a custom preset has been modified to true
            SetCustomPresetModified(true);
        }

        //----------

        public void AddPreset(string sType, string sLeftWall, string sRightWall, string sFrontWall, string sBackWall, string sCeiling, string sFloor, bool bDuplicate = true)
        {
            RealSpace3D_VirtualRoomPresets Preset = new RealSpace3D_VirtualRoomPresets();

            // This counts types that start with sType, not exact matches. With "Office" and
            // "Office_1" present, a new "Office" becomes "Office_2". A type named "Office Large"
            // also counts toward that number. A suffix already taken (an earlier copy was
            // removed) is stepped past.
            int tempIndex = _virtualRoomPresets.Count(item => item.Type.StartsWith(sType));

            // With bDuplicate false the name is stored as given, even if another preset already
            // has it.
            if (bDuplicate)
            {
                if (tempIndex > 0)
                {
                    while (_virtualRoomPresets.Exists(item => item.Type == sType + "_" + tempIndex.ToString())) tempIndex++;
                    sType = sType + "_" + tempIndex.ToString();
                }
            }

            Preset.Type = sType;
            Preset.LeftWall = sLeftWall;
            Preset.RightWall = sRightWall;
            Preset.FrontWall = sFrontWall;
            Preset.BackWall = sBackWall;
            Preset.Ceiling = sCeiling;
            Preset.Floor = sFloor;
            _virtualRoomPresets.Add(Preset);

            // sTypes is appended alongside so that the two lists stay index-aligned.
            sTypes.Add(sType);
        }

        //----------

        internal int AddReflectionCoefficient(string sReflectionMaterial, float fCoefficient, bool bSkipDuplicates = false)
        {
            // This is an exact-name lookup; only an entry with the same name and the same value
            // counts as already present.
            RealSpace3D_ReflectionCoefficients theRC = _reflectionCoeffients.Find(item => item.ReflectionMaterial == sReflectionMaterial);

            // this reflection material and coefficient are already in the XML, so return 0
            if (theRC != null)
            {
                if (theRC.Coefficient == fCoefficient) return 0;
            }

            // The prefix count works as in AddPreset. With "Glass Pane" present, adding "Glass"
            // gives a count of 1, so the new entry becomes "Glass_1" even though no exact "Glass"
            // exists.
            int tempIndex = _reflectionCoeffients.Count(item => item.ReflectionMaterial.StartsWith(sReflectionMaterial));
            if (tempIndex > 0)
            {
                // With bSkipDuplicates, any prefix match means nothing is added and 0 is returned.
                if (bSkipDuplicates) return 0;
                while (_reflectionCoeffients.Exists(item => item.ReflectionMaterial == sReflectionMaterial + "_" + tempIndex.ToString())) tempIndex++;
                sReflectionMaterial = sReflectionMaterial + "_" + tempIndex.ToString();
            }

            RealSpace3D_ReflectionCoefficients RC = new RealSpace3D_ReflectionCoefficients();
            RC.ReflectionMaterial = sReflectionMaterial;
            RC.Coefficient = fCoefficient;
            _reflectionCoeffients.Add(RC);

            fCoefficients.Add(fCoefficient);
            sReflectionMaterials.Add(sReflectionMaterial);

            // Returns the new entry's index in sReflectionMaterials. That index is never 0 once
            // ReadReflectionCoefficients has put "Custom" first, so callers read 0 as "nothing
            // added".
            return sReflectionMaterials.Count - 1;
        }

        //----------

        internal void Cleanup()
        {
            // Removes the user temp files and both snapshot files; only an IOException is caught,
            // and it is logged.
            DeleteTempFile(sURCFile_Temp);
            DeleteTempFile(sUPresetFile_Temp);
            DeleteTempFile(sOG_URCFile);
            DeleteTempFile(sOG_PresetsFile);

            // Setting RS3D_DoOnce to 1 makes the next editor load take a fresh snapshot from the
            // resource-folder files.
            SetPlayerPrefInt("RS3D_DoOnce", 1);
        }

        //----------

        internal void CopyFromResourcesIntoPersistent(string sUnityDataPath, string sFilename, eCOPYTYPE eType)
        {
            string sDatafile = sUnityDataPath + sFilename;

            // The editor and player branches apply the same rule. The three listed names are
            // always rewritten from the packaged resource, and any other file is left alone once
            // it exists in the persistent folder.
            if (!Application.isEditor)
            {
                //always overwrite files that will need updating. The user has no control over these files.
                if (sFilename == "hrtf-urc-jjh2-9" ||
                    sFilename == "hrtf-up-ahg9" ||
                    sFilename == "can_touch_my") { /*DON'T RETURN see: Bug #5239 */}
                else
                {
                    //if the file exists, and it's not the one's below, return
                    if (CheckFileExists(sDatafile)) { return; }
                }
            }
            else
            {
                //always overwrite files that will need updating. The user has no control over these files.
                if (sFilename == "hrtf-urc-jjh2-9" ||
                    sFilename == "hrtf-up-ahg9" ||
                    sFilename == "can_touch_my") {  /*DON'T RETURN see: Bug #5239 */}
                else
                {
                    if (CheckFileExists(sDatafile)) { return; }
                }
            }

            string sPath = sUnityDataPath;
            if (!Directory.Exists(sPath)) { Directory.CreateDirectory(sPath); }

            // Resources.Load takes a path under a Resources folder, without an extension.
            string sResourceFile = "DontTouch/DataFiles/" + sFilename;
            TextAsset t = Resources.Load(sResourceFile) as TextAsset;

            // A missing resource is skipped silently, leaving any existing file in place and
            // creating nothing new.
            if (t == null)
            {
                return;
            }

            // eTEXT writes the asset's text; any other type writes its raw bytes, which binary
            // files need.
            if (eType == eCOPYTYPE.eTEXT) File.WriteAllText(sDatafile, t.text);
            else File.WriteAllBytes(sDatafile, t.bytes);
        }

        //----------

        internal void DebugPresets()
        {
            // Includes the inserted "Custom" and "Default" entries.
            foreach (RealSpace3D_VirtualRoomPresets myPreset in _virtualRoomPresets)
            {
                Debug.LogWarning("Room Type: " + myPreset.Type);
                Debug.LogWarning("Left Wall: " + myPreset.LeftWall);
                Debug.LogWarning("Right Wall: " + myPreset.RightWall);
                Debug.LogWarning("Front Wall: " + myPreset.FrontWall);
                Debug.LogWarning("Back Wall: " + myPreset.BackWall);
                Debug.LogWarning("Ceiling: " + myPreset.Ceiling);
                Debug.LogWarning("Floor: " + myPreset.Floor);
                Debug.LogWarning("\n");
            }
        }

        //----------

        internal void DebugRC()
        {
            // Includes "Custom" at index 0 with coefficient 0.
            foreach (RealSpace3D_ReflectionCoefficients myRC in _reflectionCoeffients)
                Debug.LogWarning("Reflection Material: " + myRC.ReflectionMaterial + " Coefficient: " + myRC.Coefficient);

        }

        //----------

        internal void DebugRoomTypes()
        {
            for (int i = 0; i < sTypes.Count; i++) Debug.LogWarning("Room Types list: " + sTypes[i]);
        }

        //----------

        internal void DebugInitWrite_HRTFs()
        {
            // Appends five fixed entries to whatever _hrtfs already holds, then rewrites the whole
            // HRTF file.
            RealSpace3D_HRTFs t1 = new RealSpace3D_HRTFs(); t1.Filename = "hrtf-cp048-r4"; t1.Description = "Default";
            RealSpace3D_HRTFs t2 = new RealSpace3D_HRTFs(); t2.Filename = "hrtf-cp021-r4"; t2.Description = "Bassy_LG_Ear";
            RealSpace3D_HRTFs t3 = new RealSpace3D_HRTFs(); t3.Filename = "hrtf-cp165-r4"; t3.Description = "Bassy_SM_Ear";
            RealSpace3D_HRTFs t4 = new RealSpace3D_HRTFs(); t4.Filename = "hrtf-brent-r1"; t4.Description = "Thin_LG_Ear";
            RealSpace3D_HRTFs t5 = new RealSpace3D_HRTFs(); t5.Filename = "hrtf-virgin-r1"; t5.Description = "Thin_SM_Ear";

            _hrtfs.Add(t1); _hrtfs.Add(t2); _hrtfs.Add(t3); _hrtfs.Add(t4); _hrtfs.Add(t5);

            WriteHRTFs();
        }

        //----------

        internal void DebugInitWrite_ReflectionCoefficients()
        {
            // The two entries go after the current list. WriteReflectionCoefficients drops only
            // index 0, so the existing entries are rewritten along with these.
            RealSpace3D_ReflectionCoefficients t1 = new RealSpace3D_ReflectionCoefficients(); t1.ReflectionMaterial = "Plaster"; t1.Coefficient = 0.75f;
            RealSpace3D_ReflectionCoefficients t2 = new RealSpace3D_ReflectionCoefficients(); t2.ReflectionMaterial = "Metal"; t2.Coefficient = 0.65f;

            _reflectionCoeffients.Add(t1); _reflectionCoeffients.Add(t2);

            WriteReflectionCoefficients();
        }

        //----------

        internal void DebugInitWrite_VirtualRoomPresets()
        {
            // The three presets are appended after the existing ones. The write then drops the
            // first two list entries, which are "Custom" and "Default" when ReadVirtualRoomPresets
            // has run.
            RealSpace3D_VirtualRoomPresets P1 = new RealSpace3D_VirtualRoomPresets();
            P1.Type = "Cathedral";
            P1.LeftWall = "Marble";
            P1.RightWall = "Marble";
            P1.FrontWall = "Marble";
            P1.BackWall = "Marble";
            P1.Ceiling = "Marble";
            P1.Floor = "Marble";

            RealSpace3D_VirtualRoomPresets P2 = new RealSpace3D_VirtualRoomPresets();
            P2.Type = "Office";
            P2.LeftWall = "Heavy Curtain";
            P2.RightWall = "Glass";
            P2.FrontWall = "Plaster";
            P2.BackWall = "Plaster";
            P2.Ceiling = "Acoustic Tile";
            P2.Floor = "Heavy Carpet";

            RealSpace3D_VirtualRoomPresets P3 = new RealSpace3D_VirtualRoomPresets();
            P3.Type = "Outdoor";
            P3.LeftWall = "Air";
            P3.RightWall = "Air";
            P3.FrontWall = "Air";
            P3.BackWall = "Air";
            P3.Ceiling = "Air";
            P3.Floor = "Grass";

            _virtualRoomPresets.Add(P1); _virtualRoomPresets.Add(P2); _virtualRoomPresets.Add(P3);

            WriteVirtualRoomPresets();
        }

        //----------

        private static int ReturnSearchArray(string sIn, out string[] sOut)
        {
            // Use StringBuilder to efficiently accumulate characters.
            sOut = new string[sIn.Length + 1];
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Loop over each character.
            int nNumStrings = 0;
            // Splits sIn into runs of ASCII letters. A digit, '.', '_' or space closes the current
            // run, and any other character is dropped without splitting. sOut has one slot per
            // character plus one, which is enough because each character closes at most one run
            // and one more run is added at the end.
            foreach (var c in sIn)
            {
                // Categorize the character.
                if ((('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z')))
                {
                    sb.Append(c);
                }
                // Consecutive separators each store a run, so they yield empty strings. For
                // example, "Glass 12" gives "Glass", "", "" and "" with a count of 4.
                if ((('0' <= c && c <= '9') || c == '.' || c == '_' || c == ' '))
                {
                    sOut[nNumStrings++] = sb.ToString();
                    sb.Length = 0;
                }
            }
            // The final run is always stored, so the count is at least 1, and an input ending in a
            // separator gets a trailing empty string. For example, "Brick Wall" gives "Brick" and
            // "Wall" with a count of 2.
            sOut[nNumStrings++] = sb.ToString();

            return (nNumStrings);
        }

        //----------

        /// <summary>
        /// find the approximate reflection coefficient from searching a string
        /// </summary>
        /// <param name="sMaterialName"></param>
        /// <returns></returns>
        public float FindApproximateReflectionCoefficient(string sMaterialName)
        {
            string[] ssIn;
            // Materials are tried in list order ("Custom", then the built-ins sorted by name, then
            // user entries), and the first hit wins.
            int nNumStrings = ReturnSearchArray(sMaterialName, out ssIn);

            for (int i = 0; i < _reflectionCoeffients.Count; i++)
            {
                for (int j = 0; j < nNumStrings; j++)
                {
                    // An empty token ends the search for this material, so tokens after a digit or
                    // a doubled separator are never tried; in "Glass 12" only "Glass" is searched.
                    // A non-empty token is then looked for, ignoring case, inside the material
                    // name.
                    if (ssIn[j] == "") { break; }

                    //search for whole string
                    if (_reflectionCoeffients[i].ReflectionMaterial.IndexOf(ssIn[j], StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        //found something so return
                        return _reflectionCoeffients[i].Coefficient;
                    }

                    //didn't find anything yet; decompose and search
                    string[] sNameParts;
                    // The second test reverses the direction: it looks for a word of the material
                    // name inside the token, with case-sensitive matching, and only counts words
                    // longer than three characters. For example, token "Marblefloor" matches
                    // material "Marble Tile" through "Marble".
                    DecomposeRCMaterialName(i, out sNameParts);

                    for (int k = 0; k < sNameParts.Length; k++)
                    {
                        if (ssIn[j].Contains(sNameParts[k]))
                        {
                            if (sNameParts[k].Length > 3)
                                return _reflectionCoeffients[i].Coefficient;
                        }
                    }//k loop
                }
            }

            // 0.0f means no material matched; it is also the coefficient of "Custom".
            return 0.0f;
        }

        //GET FUNCTIONS//

        //----------

        internal bool GetCustomPresetModified() { return bCustomPresetModified; }

        //----------

        internal void GetHRTF_FilesAndDescriptions(out List<string> hrtfList, out string[] hrtfDescriptions)
        {
            // Both outputs follow _hrtfs order, so a position in one matches the same position in
            // the other.
            hrtfList = new List<string>();
            hrtfDescriptions = new string[_hrtfs.Count];

            for (int i = 0; i < _hrtfs.Count; i++)
            {
                hrtfList.Add(_hrtfs[i].Filename);
                hrtfDescriptions[i] = _hrtfs[i].Description;
            }
        }

        //----------

        internal string GetLogoPath() { return sRS3DLogoPath; }

        //----------

        internal int GetNumUserPresets() { return _virtualRoomPresets.Count - nRS3DCustomPresets; }

        //----------

        internal int GetNumRS3DMaterials() { return nRS3DCustomMaterials; }

        //----------

        internal int GetNumRS3DPresets() { return nRS3DCustomPresets; }

        //----------

        internal int GetMaterialIndex(string sMaterialName) { return sReflectionMaterials.IndexOf(sMaterialName); }

        //----------

        internal int GetPlayerPrefInt(string sKey)
        {
            // A missing key yields the integer value of ePLAYERPREF_ERRORS.eKEY_DOESNT_EXIST,
            // which SetupVirtualRoomUserData treats like RS3D_DoOnce being 1.
            if (PlayerPrefs.HasKey(sKey)) return PlayerPrefs.GetInt(sKey);
            else return (int)ePLAYERPREF_ERRORS.eKEY_DOESNT_EXIST;
        }

        //----------

        internal string GetPlayerPrefString(string sKey)
        {
            // A missing key yields that enum member's name as a string.
            if (PlayerPrefs.HasKey(sKey)) return PlayerPrefs.GetString(sKey);
            else return ePLAYERPREF_ERRORS.eKEY_DOESNT_EXIST.ToString();
        }

        //----------

        internal void GetReflectionCoefficientsArray(out float[] theArray) { theArray = new float[fCoefficients.Count]; fCoefficients.CopyTo(theArray); }

        //----------

        internal List<string> GetStashedPreviousPresets() { return cachedPreviousPresets; }

        //----------

        internal int GetVirtualRoom_Index(string sRoomType) { return _virtualRoomPresets.FindIndex(item => item.Type == sRoomType); }

        //----------

        internal int GetVirtualRoom_NumPresets() { return _virtualRoomPresets.Count; }

        //----------

        internal string GetVirtualRoom_Name(int nIndex)
        {
            // An index past the end returns entry 1, the "Default" preset inserted by
            // ReadVirtualRoomPresets; a negative index throws.
            if (nIndex >= _virtualRoomPresets.Count) return _virtualRoomPresets[1].Type; //default to plausible preset if out of range
            else return _virtualRoomPresets[nIndex].Type;
        }

        //----------

        internal void GetVirtualRoom_Types(out string[] theArray) { theArray = new string[sTypes.Count]; sTypes.CopyTo(theArray); }

        //----------

        internal void GetVirtualRoom_WallPresets(out int[] theArray, int nIndex)
        {
            // The six slots are indexed by eWALLS, and GetMaterialIndex gives -1 for a surface
            // name not in sReflectionMaterials.
            nPresetIndexes[(int)eWALLS.LEFTWALL] = GetMaterialIndex(_virtualRoomPresets[nIndex].LeftWall);
            nPresetIndexes[(int)eWALLS.RIGHTWALL] = GetMaterialIndex(_virtualRoomPresets[nIndex].RightWall);
            nPresetIndexes[(int)eWALLS.FRONTWALL] = GetMaterialIndex(_virtualRoomPresets[nIndex].FrontWall);
            nPresetIndexes[(int)eWALLS.BACKWALL] = GetMaterialIndex(_virtualRoomPresets[nIndex].BackWall);
            nPresetIndexes[(int)eWALLS.CEILING] = GetMaterialIndex(_virtualRoomPresets[nIndex].Ceiling);
            nPresetIndexes[(int)eWALLS.FLOOR] = GetMaterialIndex(_virtualRoomPresets[nIndex].Floor);

            // The caller gets the shared array itself, so the next call overwrites values that a
            // caller may still hold.
            theArray = nPresetIndexes;
        }

        //----------

        internal void MoveDNAs()
        {
            string sPath = string.Empty;
            // Binary files copied into the persistent folder; existing copies are kept because
            // these names are not in the always-overwrite set.
            string[] sFiles = new string[] { "andsv.icb", "dna.dll", "libdna.dylib", "libdna.so" };

            sPath = Application.persistentDataPath + "/RealSpace3D/DontTouch/";

            // Android and iPhone builds get only the first file.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                for (int i = 0; i < sFiles.Length; i++) CopyFromResourcesIntoPersistent(sPath, sFiles[i], eCOPYTYPE.eBYTES);
            }
            else
            {
                //mobile platforms
                CopyFromResourcesIntoPersistent(sPath, sFiles[0], eCOPYTYPE.eBYTES);
            }
        }

        //----------

        internal void MoveHRTFs()
        {
            string sPath = string.Empty;
            // Binary files, each copied only if it is absent from the persistent folder.
            string[] sFiles = new string[] { "hrtf-brent-r1", "hrtf-cp021-r1", "hrtf-cp048-r1", "hrtf-cp165-r1", "hrtf-virgn-r1" };

            sPath = Application.persistentDataPath + "/RealSpace3D/DontTouch/";
            for (int i = 0; i < sFiles.Length; i++) CopyFromResourcesIntoPersistent(sPath, sFiles[i], eCOPYTYPE.eBYTES);
         }

        //----------

        internal bool ReadExposedHRTFs(out bool bExposed, out bool bCustomSelect, out string sFilename)
        {
            // Keeps the whole list in _exposedHRTF but returns only the first entry's flags and
            // description, so the file must hold at least one entry.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs_Exposed>));
            TextReader tr = new StreamReader(sExposedHRTFFile);

            _exposedHRTF = (List<RealSpace3D_HRTFs_Exposed>)serializer.Deserialize(tr);

            bExposed = _exposedHRTF[0].Expose;
            bCustomSelect = _exposedHRTF[0].CustomHRTF_Selector;
            sFilename = _exposedHRTF[0].Description;

            tr.Close(); tr.Dispose();

            return true;
        }

        //----------

        internal bool ReadExposedHRTFs(out bool bExposed, out bool bCustomSelect, out List<string> sFilenames)
        {
            // Flags come from the first entry only, while every entry's description is returned.
            // After WriteExposedHRTF(string) this gives two names, with the fixed one first.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs_Exposed>));
            TextReader tr = new StreamReader(sExposedHRTFFile);

            _exposedHRTF = (List<RealSpace3D_HRTFs_Exposed>)serializer.Deserialize(tr);

            bExposed = _exposedHRTF[0].Expose;
            bCustomSelect = _exposedHRTF[0].CustomHRTF_Selector;

            sFilenames = new List<string>();

            foreach (var tFile in _exposedHRTF)
                sFilenames.Add(tFile.Description);

            tr.Close(); tr.Dispose();

            return true;
        }

        //----------

        internal void ReadHRTFs()
        {
            // Replaces _hrtfs outright, so additions to it that have not been written are dropped.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs>));
            TextReader tr = new StreamReader(sHRTFFile);

            _hrtfs = (List<RealSpace3D_HRTFs>)serializer.Deserialize(tr);

            tr.Close(); tr.Dispose();
        }

        //----------

        internal void ReadPreviousPresets(out List<string> thePreviousPresets)
        {
            // Entries are unwrapped to plain strings, keeping file order.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_PreviousPresets>));
            TextReader tr = new StreamReader(sPreviousPresetsFile);

            List<RealSpace3D_PreviousPresets> tPresets = (List<RealSpace3D_PreviousPresets>)serializer.Deserialize(tr);

            thePreviousPresets = new List<string>();

            foreach (var tPreset in tPresets)
                thePreviousPresets.Add(tPreset.sPreset);

            tr.Close(); tr.Dispose();
        }

        //----------

        internal void ReadReflectionCoefficients()
        {
            // Reads the built-ins, sorts them by material name, then puts "Custom" at index 0. It
            // appends to fCoefficients and sReflectionMaterials without clearing them, so it must
            // run once per instance and before ReadUserReflectionCoefficients.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            
            TextReader tr = new StreamReader(sRCFile);

            _reflectionCoeffients = (List<RealSpace3D_ReflectionCoefficients>)serializer.Deserialize(tr);

            List<RealSpace3D_ReflectionCoefficients> tRCS = _reflectionCoeffients.OrderBy(item => item.ReflectionMaterial).ToList();
            _reflectionCoeffients.Clear();
            _reflectionCoeffients = tRCS;

            tr.Close(); tr.Dispose();

            //hard insert; this is for the UI
            _reflectionCoeffients.Insert(0, new RealSpace3D_ReflectionCoefficients { ReflectionMaterial = "Custom", Coefficient = 0.0f });

            // Filling after the sort and the insert makes the parallel lists match the final
            // order, "Custom" included.
            for (int i = 0; i < _reflectionCoeffients.Count; i++)
            {
                fCoefficients.Add(_reflectionCoeffients[i].Coefficient);
                sReflectionMaterials.Add(_reflectionCoeffients[i].ReflectionMaterial);
            }
        }

        //----------

        internal void ReadUserReflectionCoefficients()
        {
            string sUR = string.Empty;
            // A temp file left by a session that did not save wins over the saved user file.
            if (CheckFileExists(sURCFile_Temp)) sUR = sURCFile_Temp; else sUR = sURCFile;

            TextReader tr = new StreamReader(sUR);
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));

            List<RealSpace3D_ReflectionCoefficients> userRCs = (List<RealSpace3D_ReflectionCoefficients>)serializer.Deserialize(tr);

            tr.Close(); tr.Dispose();

            // User entries follow the built-ins in file order, unsorted, so index
            // nRS3DCustomMaterials holds the first user entry.
            for (int i = 0; i < userRCs.Count; i++)
            {
                _reflectionCoeffients.Add(userRCs[i]);
                fCoefficients.Add(userRCs[i].Coefficient);
                sReflectionMaterials.Add(userRCs[i].ReflectionMaterial);
                
            }
            
        }

        //----------

        internal void ReadUserVirtualRoomPresets()
        {
            string sUR = string.Empty;
            // As with coefficients, a leftover temp file wins over the saved user presets.
            if (CheckFileExists(sUPresetFile_Temp)) sUR = sUPresetFile_Temp; else sUR = sUPresetFile;

            TextReader tr = new StreamReader(sUR);
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));

            List<RealSpace3D_VirtualRoomPresets> userRs = (List<RealSpace3D_VirtualRoomPresets>)serializer.Deserialize(tr);

            tr.Close(); tr.Dispose();

            // User presets follow the built-ins unsorted, so index nRS3DCustomPresets holds the
            // first one.
            for (int i = 0; i < userRs.Count; i++)
            {
                _virtualRoomPresets.Add(userRs[i]);
                sTypes.Add(userRs[i].Type);
            }
        }

        //----------

        internal void ReadVirtualRoomPresets()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            
            TextReader tr = new StreamReader(sPresetFile);

            _virtualRoomPresets = (List<RealSpace3D_VirtualRoomPresets>)serializer.Deserialize(tr);

            // Sorting happens before the two fixed entries go in, so "Custom" is always index 0
            // and "Default" index 1, whatever the preset names are.
            List<RealSpace3D_VirtualRoomPresets> tPresets = _virtualRoomPresets.OrderBy(item => item.Type).ToList();
            _virtualRoomPresets.Clear();
            _virtualRoomPresets = tPresets;

            tr.Close(); tr.Dispose();

            //hard insert; this is for the UI
            _virtualRoomPresets.Insert(0, new RealSpace3D_VirtualRoomPresets { Type= "Custom", LeftWall="Custom", RightWall="Custom", FrontWall="Custom", BackWall="Custom", Ceiling="Custom", Floor="Custom"});
            _virtualRoomPresets.Insert(1, new RealSpace3D_VirtualRoomPresets { Type = "Default", LeftWall = "Brick Wall", RightWall = "Brick Wall", FrontWall = "Acoustic Tile", BackWall = "Acoustic Tile", Ceiling = "Plaster", Floor = "Office Carpet" });

            // Allocated here, so GetVirtualRoom_WallPresets needs this method to have run first.
            nPresetIndexes = new int[6];


            // sTypes is appended, not cleared, which again limits this method to one call per
            // instance.
            for (int i = 0; i < _virtualRoomPresets.Count; i++) sTypes.Add(_virtualRoomPresets[i].Type);
        }

        //----------

        internal int ReflectionCoefficientsListSize() { return _reflectionCoeffients.Count; }

        //----------

        internal void RemovePreset(string sRoomType)
        {
            // Index 0 ("Custom") is never removed, and an unknown name (-1) does nothing; sTypes
            // loses its first entry with that name.
            int tLoc = _virtualRoomPresets.FindIndex(item => item.Type == sRoomType);
            if (tLoc > 0) { _virtualRoomPresets.RemoveAt(tLoc); RemoveEntry(ref sTypes, sRoomType); }
        }

        //----------

        internal void RemoveCustomPreset(string sRoomType)
        {
            RemovePreset(sRoomType);
            SetCustomPresetModified(true);
            // Saves the user presets at once, which can show the dialog when the resource-folder
            // file has changed.
            WriteUserVirtualRoomPresets();
        }

        //----------

        internal void RemoveReflectionCoefficient(int nIndex)
        {
            // The name is kept before removal so that presets using it can be repointed below. The
            // same index is removed from all three parallel lists, and user coefficients are saved
            // before any preset is touched.
            string tReflectionMaterial = _reflectionCoeffients[nIndex].ReflectionMaterial;

            _reflectionCoeffients.RemoveAt(nIndex);
            fCoefficients.RemoveAt(nIndex);
            sReflectionMaterials.RemoveAt(nIndex);
            WriteUserReflectionCoefficients();

            //now check if any presets were using this reflection coefficient
            //and if so, set to custom

            for (int i = GetNumRS3DPresets(); i < _virtualRoomPresets.Count; i++)
            {
                // Only user presets, from GetNumRS3DPresets on, are repointed; a surface that used
                // the removed material becomes "Custom". These preset edits stay in memory until a
                // preset write.
                if (tReflectionMaterial == (_virtualRoomPresets[i].LeftWall)) _virtualRoomPresets[i].LeftWall = "Custom";
                if (tReflectionMaterial == (_virtualRoomPresets[i].RightWall)) _virtualRoomPresets[i].RightWall = "Custom";
                if (tReflectionMaterial == (_virtualRoomPresets[i].FrontWall)) _virtualRoomPresets[i].FrontWall = "Custom";
                if (tReflectionMaterial == (_virtualRoomPresets[i].BackWall)) _virtualRoomPresets[i].BackWall = "Custom";
                if (tReflectionMaterial == (_virtualRoomPresets[i].Ceiling)) _virtualRoomPresets[i].Ceiling = "Custom";
                if (tReflectionMaterial == (_virtualRoomPresets[i].Floor)) _virtualRoomPresets[i].Floor = "Custom";
            }
        }

        //----------

        internal void ReplaceCustomPreset(string sPrevRoomType, string sRoomType, string sLeftWall, float fLeftWall, int eLeftWall, string sRightWall, float fRightWall, int eRightWall,
            string sFrontWall, float fFrontWall, int eFrontWall, string sBackWall, float fBackWall, int eBackWall,
            string sCeiling, float fCeiling, int eCeiling, string sFloor, float fFloor, int eFloor)
        {

            // An unknown previous name leaves everything unchanged.
            int tLoc = _virtualRoomPresets.FindIndex(item => item.Type == sPrevRoomType);
            if (tLoc < 0) return;

            int nLocVPR = tLoc;
            // The sTypes index is found separately; it equals nLocVPR as long as the two lists
            // stay aligned.
            int numTypesLoc = sTypes.IndexOf(sPrevRoomType);

            // The coefficient handling is the same as in AddCustomPreset, including the suffixed
            // names it can produce.
            nLeftWallIndex = 0; nRightWallIndex = 0; nFrontWallIndex = 0; nBackWallIndex = 0; nCeilingIndex = 0; nFloorIndex = 0;

            //add RC's to XML
            if (eLeftWall == (int)eRCSELECTION.eENABLED) { nLeftWallIndex = AddReflectionCoefficient(sLeftWall, fLeftWall); }
            if (eRightWall == (int)eRCSELECTION.eENABLED) { nRightWallIndex = AddReflectionCoefficient(sRightWall, fRightWall); }
            if (eFrontWall == (int)eRCSELECTION.eENABLED) { nFrontWallIndex = AddReflectionCoefficient(sFrontWall, fFrontWall); }
            if (eBackWall == (int)eRCSELECTION.eENABLED) { nBackWallIndex = AddReflectionCoefficient(sBackWall, fBackWall); }
            if (eCeiling == (int)eRCSELECTION.eENABLED) { nCeilingIndex = AddReflectionCoefficient(sCeiling, fCeiling); }
            if (eFloor == (int)eRCSELECTION.eENABLED) { nFloorIndex = AddReflectionCoefficient(sFloor, fFloor); }

            if (nLeftWallIndex > 0) { sLeftWall = GetRCMaterialName(nLeftWallIndex); }
            if (nRightWallIndex > 0) { sRightWall = GetRCMaterialName(nRightWallIndex); }
            if (nFrontWallIndex > 0) { sFrontWall = GetRCMaterialName(nFrontWallIndex); }
            if (nBackWallIndex > 0) { sBackWall = GetRCMaterialName(nBackWallIndex); }
            if (nCeilingIndex > 0) { sCeiling = GetRCMaterialName(nCeilingIndex); }
            if (nFloorIndex > 0) { sFloor = GetRCMaterialName(nFloorIndex); }

            //if the user didn't enter a room name, restore it to the presets name
            if (sRoomType == "Enter New Room Name") sRoomType = sPrevRoomType;

            // The preset is edited in place, so it keeps its position in both lists. Unlike
            // AddPreset, no suffix is added to the new name.
            _virtualRoomPresets[nLocVPR].Type = sRoomType;
            _virtualRoomPresets[nLocVPR].LeftWall = sLeftWall;
            _virtualRoomPresets[nLocVPR].RightWall = sRightWall;
            _virtualRoomPresets[nLocVPR].FrontWall = sFrontWall;
            _virtualRoomPresets[nLocVPR].BackWall = sBackWall;
            _virtualRoomPresets[nLocVPR].Ceiling = sCeiling;
            _virtualRoomPresets[nLocVPR].Floor = sFloor;

            sTypes[numTypesLoc] = sRoomType;
        }

        //----------

        internal void SetCustomPresetModified(bool bFlag) { bCustomPresetModified = bFlag; }

        //----------

        /// <summary>
        /// tells RealSpace3D_XMLDrone that we're running headless in the editor
        /// </summary>
        /// <param name="bFLag"></param>
        internal void SetEditorRun(bool bFLag) { bEditorRun = bFLag; }

        //----------

        internal void SetFilePath()
        {
            // Built from sTheCustomDataPath, so SetupCustomPaths must have run first.
            sResourceFolder_URCFile = sTheCustomDataPath + "/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-urc-jjh2-9.bytes";
            sResourceFolder_UPresetFile = sTheCustomDataPath + "/RealSpace3D/Resources/DontTouch/DataFiles/hrtf-up-ahg9.bytes";

            string sPath = string.Empty;

            // Order matters here, because eFILE_ENTRIES values pick names from this array by
            // position; reordering it would mismatch every path below. Each file is copied as text
            // into the persistent folder.
            string[] sFiles = new string[] { "hrtf-rc-reh9", "hrtf-p-rjh9", "hrtf-urc-jjh2-9", "hrtf-up-ahg9", "hrtf-009", "hrtf-ex9", "hrtf-pp-9" };

            sPath = Application.persistentDataPath + "/RealSpace3D/DontTouch/";
            for (int i = 0; i < sFiles.Length; i++) 
                CopyFromResourcesIntoPersistent(sPath, sFiles[i], eCOPYTYPE.eTEXT);

            sRCFile = sPath + sFiles[(int)eFILE_ENTRIES.eRCFile]; sPresetFile = sPath + sFiles[(int)eFILE_ENTRIES.ePresetFile];
            sURCFile = sPath + sFiles[(int)eFILE_ENTRIES.eURCFile]; sUPresetFile = sPath + sFiles[(int)eFILE_ENTRIES.eUPresetFile];
            sHRTFFile = sPath + sFiles[(int)eFILE_ENTRIES.eHRTFFile]; sExposedHRTFFile = sPath + sFiles[(int)eFILE_ENTRIES.eExposedHRTFFile];
            sPreviousPresetsFile = sPath + sFiles[(int)eFILE_ENTRIES.ePrevPresetFile];

            //temp files; RC means Reflection Coefficients.
            sURCFile_Temp = sPath + sFiles[(int)eFILE_ENTRIES.eURCFile] + "-temp";
            // Temp names add "-temp" to the user file names; the two snapshot files have fixed
            // names in the same folder.
            sUPresetFile_Temp = sPath + sFiles[(int)eFILE_ENTRIES.eUPresetFile] + "-temp";
            sOG_URCFile = sPath + "og-urc-temp"; sOG_PresetsFile = sPath + "og-up-temp";

            // The binary files are copied last.
            MoveHRTFs();
            MoveDNAs();
        }

        //----------

        internal void SetPlayerPrefInt(string sKey, int nValue) { PlayerPrefs.SetInt(sKey, nValue); PlayerPrefs.Save(); }

        //----------

        internal void SetPlayerPrefString(string sKey, string sString) { PlayerPrefs.SetString(sKey, sString); PlayerPrefs.Save(); }

        //----------

        internal void SetupVirtualRoomUserData()
        {
            // The modified flag is cleared before anything is loaded.
            SetCustomPresetModified(false);

            if (Application.isEditor)
            {
                int nDoOnce = GetPlayerPrefInt("RS3D_DoOnce");

                // On the first editor run, or after Cleanup set the key to 1, the resource-folder
                // user files are read into the _OG lists and saved as the snapshot files. The key
                // is then set to 0 so that later loads reuse that snapshot.
                if (nDoOnce == 1 || nDoOnce == (int)ePLAYERPREF_ERRORS.eKEY_DOESNT_EXIST)
                {
                    _OG_reflectionCoeffients = new List<RealSpace3D_ReflectionCoefficients>();
                    ReadUserModifiedReflectionCoefficients(out _OG_reflectionCoeffients, sResourceFolder_URCFile);

                    _OG_virtualRoomPresets = new List<RealSpace3D_VirtualRoomPresets>();
                    ReadUserModifiedVirtualRoomPresets(out _OG_virtualRoomPresets, sResourceFolder_UPresetFile);

                    WriteUserModifiedReflectionCoefficients();
                    WriteUserModifiedVirtualRoomPresets();

                    SetPlayerPrefInt("RS3D_DoOnce", 0);
                }
                else
                {
                    // Later loads read the snapshot files. If one is gone, because the WriteUser
                    // methods delete it after saving, the resource-folder file itself becomes the
                    // baseline, and it then holds the last saved state.
                    _OG_reflectionCoeffients = new List<RealSpace3D_ReflectionCoefficients>();
                    bool bFLag = ReadUserModifiedReflectionCoefficients(out _OG_reflectionCoeffients, sOG_URCFile);
                    if (!bFLag) { ReadUserModifiedReflectionCoefficients(out _OG_reflectionCoeffients, sResourceFolder_URCFile); }

                    _OG_virtualRoomPresets = new List<RealSpace3D_VirtualRoomPresets>();
                    bFLag = ReadUserModifiedVirtualRoomPresets(out _OG_virtualRoomPresets, sOG_PresetsFile);
                    if (!bFLag) { ReadUserModifiedVirtualRoomPresets(out _OG_virtualRoomPresets, sResourceFolder_UPresetFile); }
                }
            }
            else { Cleanup(); }
            

            // Outside the editor, Cleanup has already removed the temp files, so the user reads
            // below use the saved user files.
            _reflectionCoeffients = new List<RealSpace3D_ReflectionCoefficients>();
            ReadReflectionCoefficients();
            // The count includes the inserted "Custom", so it is the index of the first user
            // coefficient, where GetRange in the writers starts. For example, 20 built-in
            // materials make the count 21.
            nRS3DCustomMaterials = _reflectionCoeffients.Count;
            ReadUserReflectionCoefficients();

            _virtualRoomPresets = new List<RealSpace3D_VirtualRoomPresets>();
            ReadVirtualRoomPresets();
            // Likewise, this count covers "Custom", "Default" and the built-in presets.
            nRS3DCustomPresets = _virtualRoomPresets.Count;
            ReadUserVirtualRoomPresets();
        }

        //----------

        internal void StashPreviousPresets(List<string> thePreviousPresets) { cachedPreviousPresets = thePreviousPresets; }

        //----------

        internal void WriteCustomDataPath(string sPath)
        {
            // Writes a one-entry list, matching ReadCustomDataPath, which reads entry 0. The
            // constructor recopies this file from the packaged resource before reading it.
            RealSpace3D_CustomDataPath t1 = new RealSpace3D_CustomDataPath();
            t1.CustomDataPath = sPath;

            List<RealSpace3D_CustomDataPath> userD = new List<RealSpace3D_CustomDataPath>(); userD.Add(t1);

            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_CustomDataPath>));
            TextWriter tw = new StreamWriter(sCustomDataPathFile);
            serializer.Serialize(tw, userD);
            tw.Close(); tw.Dispose();
        }

        //----------

        //if sHRTFFilename == "" or string.Empty, then the user doesn't want to override the HRTF.
        
        /// <summary>
        /// this function enables RealSpace3D to use your custom HRTF (where sHRTFFilename is an ICUBE)
        /// also, writes it to the hrtf-ex9 file
        /// </summary>
        /// <param name="sHRTFFilename"></param>
        internal void WriteExposedHRTF(string sHRTFFilename)
        {
            // Writes two entries with both flags set: a fixed description first and the caller's
            // name second. The string overload of ReadExposedHRTFs returns only the first.
            _exposedHRTF = new List<RealSpace3D_HRTFs_Exposed>();
            RealSpace3D_HRTFs_Exposed t = new RealSpace3D_HRTFs_Exposed();
            t.Expose = true; t.CustomHRTF_Selector = true; t.Description = "hrtf-bem-jsmith-v1";
            _exposedHRTF.Add(t);

            RealSpace3D_HRTFs_Exposed t1 = new RealSpace3D_HRTFs_Exposed();
            t1.Expose = true; t1.CustomHRTF_Selector = true; t1.Description = sHRTFFilename;
            _exposedHRTF.Add(t1);

            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs_Exposed>));
            TextWriter tw = new StreamWriter(sExposedHRTFFile);
            serializer.Serialize(tw, _exposedHRTF);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteExposedHRTF(bool bExpose, bool bCustomHRTF_Selector, string sHRTFFilename)
        {
            // Replaces the file with a single entry that carries exactly the given flags and name.
            _exposedHRTF = new List<RealSpace3D_HRTFs_Exposed>();
            RealSpace3D_HRTFs_Exposed t1 = new RealSpace3D_HRTFs_Exposed();
            t1.Expose = bExpose; t1.CustomHRTF_Selector = bCustomHRTF_Selector; t1.Description = sHRTFFilename;
            _exposedHRTF.Add(t1);

            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs_Exposed>));
            TextWriter tw = new StreamWriter(sExposedHRTFFile);
            serializer.Serialize(tw, _exposedHRTF);
            tw.Close(); tw.Dispose();
        }

        //---------

        internal void WritePreviousPresets(List<string> thePreviousPresets)
        {
            // Each string is wrapped in a RealSpace3D_PreviousPresets entry, and the file is
            // replaced.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_PreviousPresets>));
            TextWriter tw = new StreamWriter(sPreviousPresetsFile);

            List<RealSpace3D_PreviousPresets> theOut = new List<RealSpace3D_PreviousPresets>();
            foreach (var tPreset in thePreviousPresets)
            {
                RealSpace3D_PreviousPresets entry = new RealSpace3D_PreviousPresets();
                entry.sPreset = tPreset;
                theOut.Add(entry);
            }

            serializer.Serialize(tw, theOut);
            tw.Close(); tw.Dispose();
        }

        //---------

        /// <summary>
        /// add this HRTF file listing to the UI
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="sDescription"></param>
        internal void WriteUserHRTF(string sFilename, string sDescription)
        {
            //overkill, but it's easier :)
            _hrtfs = new List<RealSpace3D_HRTFs>();
            // Reading first means the new entry is added to the file's current contents rather
            // than to an in-memory list that may differ from it.
            ReadHRTFs();

            RealSpace3D_HRTFs t1 = new RealSpace3D_HRTFs();
            t1.Filename = sFilename; t1.Description = sDescription; _hrtfs.Add(t1);

            WriteHRTFs();
        }

        //----------

        internal void WriteHRTFs()
        {
            // Overwrites the HRTF file with the whole _hrtfs list.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_HRTFs>));
            TextWriter tw = new StreamWriter(sHRTFFile);
            serializer.Serialize(tw, _hrtfs);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteReflectionCoefficients()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            TextWriter tw = new StreamWriter(sRCFile);

            // The UI-only "Custom" slot is removed from a copy, so the file is saved without it
            // while the live list stays in step with fCoefficients and sReflectionMaterials.
            List<RealSpace3D_ReflectionCoefficients> theRCs = new List<RealSpace3D_ReflectionCoefficients>(_reflectionCoeffients);
            theRCs.RemoveAt(0);

            serializer.Serialize(tw, theRCs);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteUserReflectionCoefficients()
        {
            List<RealSpace3D_ReflectionCoefficients> userRCs = new List<RealSpace3D_ReflectionCoefficients>();

            // User entries are everything from nRS3DCustomMaterials on, and the second GetRange
            // argument is a count, not an end index. For example, 24 entries with a built-in count
            // of 21 give start 21 and count 3.
            int start = nRS3DCustomMaterials;
            int end = _reflectionCoeffients.Count - start;

            userRCs = _reflectionCoeffients.GetRange(start, end);

            XmlSerializer serializer;
            TextWriter tw;

            // The dialog appears only when the resource-folder file exists and differs from the
            // load-time snapshot, compared entry by entry in order. It needs _theGuiController,
            // which Init sets in editor runs.
            if (CheckFileExists(sResourceFolder_URCFile))
            {
                List<RealSpace3D_ReflectionCoefficients> theModifiedRCs = new List<RealSpace3D_ReflectionCoefficients>();
                ReadUserModifiedReflectionCoefficients(out theModifiedRCs, sResourceFolder_URCFile);

                //check if _OG is the same as _rcs. if it's not, dialog to the user

                if (!AreTheSameURCs(_OG_reflectionCoeffients, theModifiedRCs))
                {
                    // The returned int is cast to eWRITE_ACTIONS. Overwrite keeps the in-memory
                    // user list as it is, merge appends the file's entries after it, and keep
                    // replaces it with the file's entries. Any other result behaves like
                    // overwrite.
                    eWRITE_ACTIONS theResult = (eWRITE_ACTIONS)_theGuiController.DisplayDialogComplex(0, (int)eNOTICETYPE.eNOTICETYPE_USER_RCS);

                    //overwrite
                    if (theResult == eWRITE_ACTIONS.eOVERWRITE)
                    {

                    }
                    //merge
                    else if (theResult == eWRITE_ACTIONS.eMERGE)
                    {
                        userRCs.AddRange(theModifiedRCs);
                    }
                    //KEEP
                    else if (theResult == eWRITE_ACTIONS.eKEEP)
                    {
                        userRCs.Clear();
                        theModifiedRCs.ForEach(val => userRCs.Add(val));
                    }
                }
            }

            //write to both the file where we get our presets from, and the file where we keep a copy of user presets
            serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            // The same list goes to the resource-folder file and to the persistent user file.
            tw = new StreamWriter(sResourceFolder_URCFile);
            serializer.Serialize(tw, userRCs);
            tw.Close(); tw.Dispose();

            serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            tw = new StreamWriter(sURCFile);
            serializer.Serialize(tw, userRCs);
            tw.Close(); tw.Dispose();

            //now delete the temp files
            DeleteTempFile(sURCFile_Temp);
            // Deleting the snapshot makes the next editor load, with RS3D_DoOnce at 0, use the
            // file just written as its baseline, so this save is not later seen as an outside
            // change.
            DeleteTempFile(sOG_URCFile);
        }

        //----------

        internal void WriteUserVirtualRoomPresets()
        {
            List<RealSpace3D_VirtualRoomPresets> userPs = new List<RealSpace3D_VirtualRoomPresets>();

            // The start is nRS3DCustomPresets, so "Custom", "Default" and the built-in presets are
            // never written here.
            int start = nRS3DCustomPresets;
            int end = _virtualRoomPresets.Count - start;

            userPs = _virtualRoomPresets.GetRange(start, end);

            XmlSerializer serializer;
            TextWriter tw;

            if (CheckFileExists(sResourceFolder_UPresetFile))
            {
                List<RealSpace3D_VirtualRoomPresets> theModifiedPresets = new List<RealSpace3D_VirtualRoomPresets>();
                ReadUserModifiedVirtualRoomPresets(out theModifiedPresets, sResourceFolder_UPresetFile);

                //check if _OG is the same as _p . if it's not, dialog to the user

                if (!AreTheSamePresets(_OG_virtualRoomPresets, theModifiedPresets))
                {
                    // Follows the same dialog rules as for coefficients, but passes
                    // eNOTICETYPE_USER_PRESETS so the dialog can tell the two cases apart.
                    eWRITE_ACTIONS theResult = (eWRITE_ACTIONS)_theGuiController.DisplayDialogComplex(0, (int)eNOTICETYPE.eNOTICETYPE_USER_PRESETS);

                    //overwrite
                    if (theResult == eWRITE_ACTIONS.eOVERWRITE)
                    {

                    }
                    //merge
                    else if (theResult == eWRITE_ACTIONS.eMERGE)
                    {
                        userPs.AddRange(theModifiedPresets);
                    }
                    //KEEP
                    else if (theResult == eWRITE_ACTIONS.eKEEP)
                    {
                        userPs.Clear();
                        theModifiedPresets.ForEach(val => userPs.Add(val));
                    }
                }
            }

            //write to both the file where we get our presets from, and the file where we keep a copy of user presets

            serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            tw = new StreamWriter(sResourceFolder_UPresetFile);
            serializer.Serialize(tw, userPs);
            tw.Close(); tw.Dispose();

            serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            tw = new StreamWriter(sUPresetFile);
            serializer.Serialize(tw, userPs);
            tw.Close(); tw.Dispose();

            //now delete the temp files
            DeleteTempFile(sUPresetFile_Temp);
            // As with coefficients, removing the snapshot makes the freshly written file the
            // baseline for the next editor load.
            DeleteTempFile(sOG_PresetsFile);
        }

        //----------

        internal void WriteUserReflectionCoefficients_Internal()
        {
            List<RealSpace3D_ReflectionCoefficients> userRCs = new List<RealSpace3D_ReflectionCoefficients>();

            // Writes only the temp file, with no dialog and no resource-folder copy.
            // ReadUserReflectionCoefficients prefers this file on the next load, and the finalizer
            // is what calls this method.
            int start = nRS3DCustomMaterials;
            int end = _reflectionCoeffients.Count - start;

            userRCs = _reflectionCoeffients.GetRange(start, end);

            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            TextWriter tw = new StreamWriter(sURCFile_Temp);
            serializer.Serialize(tw, userRCs);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteUserVirtualRoomPresets_Internal()
        {
            List<RealSpace3D_VirtualRoomPresets> userPs = new List<RealSpace3D_VirtualRoomPresets>();

            // The preset counterpart of the temp write, read back first by
            // ReadUserVirtualRoomPresets.
            int start = nRS3DCustomPresets;
            int end = _virtualRoomPresets.Count - start;

            userPs = _virtualRoomPresets.GetRange(start, end);

            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            TextWriter tw = new StreamWriter(sUPresetFile_Temp);
            serializer.Serialize(tw, userPs);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteVirtualRoomPresets()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            TextWriter tw = new StreamWriter(sPresetFile);

            // The second RemoveAt(0) takes what was index 1, so this drops both "Custom" and
            // "Default" from a copy before saving. The live list keeps both, in step with sTypes.
            List<RealSpace3D_VirtualRoomPresets> thePresets = new List<RealSpace3D_VirtualRoomPresets>(_virtualRoomPresets);
            thePresets.RemoveAt(0);
            thePresets.RemoveAt(0);

            serializer.Serialize(tw, thePresets);
            tw.Close(); tw.Dispose();
        }

        //----------

        internal void WriteVirtualRoomUserData()
        {
            // Coefficients are saved before presets, and each save may show its own dialog.
            WriteUserReflectionCoefficients();
            WriteUserVirtualRoomPresets();

            bDontWriteTempFiles = true;
        }

        //----------

        /// <summary>
        /// RS3D_GuI instantiates a _MonoBehaviour_ to do an upgrade migration on prefabs
        /// </summary>
        public void DoUpgradeMigration()
        {
            // Runs only when this streaming-assets folder exists.
            string sPath = Application.streamingAssetsPath + "/RealSpace3D/DontTouch/";

            if (Directory.Exists(sPath))
            {
                // GetFiles returns full paths built from sPath, so the IndexOf lookups below
                // compare against sPath plus the file name.
                string[] sFiles = Directory.GetFiles(sPath, "*.icb");

                int locPath = 0;

                //move hrtf-up-ahg9.icb to hrtf-up-ahg9.bytes
                string[] sTemp0 = new string[2];
                // Array.IndexOf returns -1 for a missing file. Both .icb files must be present;
                // after an earlier run moved them there is nothing to migrate.
                locPath = Array.IndexOf(sFiles, sPath + "hrtf-up-ahg9.icb");
                if (locPath < 0) return;
                sTemp0[0] = sFiles[locPath];

                //move hrtf-urc-jjh2-9.icb to hrtf-urc-jjh2-9.bytes
                locPath = Array.IndexOf(sFiles, sPath + "hrtf-urc-jjh2-9.icb");
                if (locPath < 0) return;
                sTemp0[1] = sFiles[locPath];

                if (sTemp0.Length > 1)
                {
                    for (int i = 0; i < sTemp0.Length; i++)
                    {
                        // Each .icb file is renamed to the same name with .bytes; FileInfo.MoveTo
                        // throws if a file with the target name already exists.
                        FileInfo t = new FileInfo(sTemp0[i]);
                        t.MoveTo(Path.ChangeExtension(sTemp0[i], ".bytes"));
                    }
                }

                string sTemp = string.Empty;
                // The target is the custom data path when one is set, and otherwise
                // Application.dataPath.
                if (sTheCustomDataPath.Length != 0) sTemp = sTheCustomDataPath;
                else { sTemp = Application.dataPath; }

                string sTempCopyPath = sTemp + "/RealSpace3D/Resources/DontTouch/DataFiles/";
                string sTempCopySourcePath = sPath;

                // Every .bytes file in the folder is copied, not only the two just renamed.
                string[] sOld = Directory.GetFiles(sPath, "*.bytes");

                foreach (var sNewPath in sOld)
                {
                    // The target path is made by replacing the source folder text within the full
                    // path, and File.Copy with true overwrites existing copies.
                    File.Copy(sNewPath, sNewPath.Replace(sTempCopySourcePath, sTempCopyPath), true);
                }
            }
        }

        //----------
        //----------
        //PUBLIC API WrAPPER FUNCTIONS:
        public string GetPrefabsPath()
        {
            // Set by SetPrefabsPath during SetupCustomPaths; it is
            // "Assets/RealSpace3D/Resources/DontTouch/" when no custom path is in use.
            return sRS3DPrefabsPath;
        }

        //----------

        public float GetRCCoefficient(int nIndex) { return _reflectionCoeffients[nIndex].Coefficient; }

        //----------

        public void GetReflectionMaterialsArray(out string[] theArray)
        {
            // Returns a copy of sReflectionMaterials, with "Custom" first.
            theArray = new string[sReflectionMaterials.Count];
            sReflectionMaterials.CopyTo(theArray);
        }

        //----------

        public void ReadCustomDataPath(out string sPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_CustomDataPath>));
            TextReader tr;

            try
            {
                // Only a missing file is caught, and the empty out value then sends
                // SetupCustomPaths to Application.dataPath. Other I/O or XML errors propagate.
                tr = new StreamReader(sCustomDataPathFile);
            }
            catch (FileNotFoundException)
            {
                Debug.LogError("RealSpace3D could not find the custom data path file: " + sCustomDataPathFile);
                sPath = string.Empty;
                return;
            }

            List<RealSpace3D_CustomDataPath> tD = (List<RealSpace3D_CustomDataPath>)serializer.Deserialize(tr);

            // Only the first entry is used.
            sPath = tD[0].CustomDataPath;

            tr.Close(); tr.Dispose();
        }

        //----------

        public void rs3d_GetHRTF_FilesAndDescriptions(out List<string> hrtfList, out string[] hrtfDescriptions)
        {
            GetHRTF_FilesAndDescriptions(out hrtfList, out hrtfDescriptions);
        }

        //----------

        public bool rs3d_ReadExposedHRTFs(out bool bExposed, out bool bCustomSelect, out string sFilename) { return ReadExposedHRTFs(out bExposed, out bCustomSelect, out sFilename); }

        //----------

        public void rs3d_SetCustomHRTF(string sFilename)
        {
            // An empty name turns both flags off and any other name turns both on; the file holds
            // one entry either way.
            if (sFilename == "" || sFilename == string.Empty)
            {
                WriteExposedHRTF(false, false, sFilename);
            }
            else
            {
                WriteExposedHRTF(true, true, sFilename);
            }
        }

        //----------
        //----------
        //PRIVATE HELPER FUNCTIONS:
        //----

        private static bool CheckFileExists(string sFile)
        {
            if (File.Exists(sFile)) return true;
            else return false;
        }

        //----------

        private void DeleteTempFile(string sFile)
        {
            // File.Delete does not throw for a file that is not there, so deleting absent temp
            // files is not an error; only an IOException is caught and logged.
            try
            {
                File.Delete(sFile);
            }
            catch (IOException)
            {
                Debug.LogWarning("RS3D_XMLDrone: Could not delete file");
            }
        }


        //----------

        private bool AreTheSameURCs(List<RealSpace3D_ReflectionCoefficients> List1, List<RealSpace3D_ReflectionCoefficients> List2)
        {
            // The lists are equal only when their counts match and each position has the same
            // material and an exactly equal coefficient; the same entries in another order count
            // as different.
            if (List1.Count == List2.Count)
            {
                for (int i = 0; i < List1.Count; i++)
                {
                    if (List1[i].Coefficient != List2[i].Coefficient || List1[i].ReflectionMaterial != List2[i].ReflectionMaterial)
                    {
                        return false;
                    }
                }

                return true;
            }
            else return false;
        }

        //----------

        private bool AreTheSamePresets(List<RealSpace3D_VirtualRoomPresets> List1, List<RealSpace3D_VirtualRoomPresets> List2)
        {
            // Uses the same positional rule, across the type and all six surfaces.
            if (List1.Count == List2.Count)
            {
                for (int i = 0; i < List1.Count; i++)
                {
                    if (List1[i].Type != List2[i].Type ||
                        List1[i].LeftWall != List2[i].LeftWall ||
                        List1[i].RightWall != List2[i].RightWall ||
                        List1[i].FrontWall != List2[i].FrontWall ||
                        List1[i].BackWall != List2[i].BackWall ||
                        List1[i].Ceiling != List2[i].Ceiling ||
                        List1[i].Floor != List2[i].Floor)
                    {
                        return false;
                    }
                }

                return true;
            }
            else return false;
        }

        //----------

        private void DecomposeRCMaterialName(int nIndex, out string[] sRCs)
        {
            char[] delimiterChars = { ' ', ',', '.', ':', '_' };
            // Consecutive delimiters give empty parts, which FindApproximateReflectionCoefficient
            // skips through its length test.
            sRCs = _reflectionCoeffients[nIndex].ReflectionMaterial.Split(delimiterChars);
        }

        //----------

        private string GetRCMaterialName(int nIndex) { return _reflectionCoeffients[nIndex].ReflectionMaterial; }

        //----------

        //Method will read an "edited" or "saved up copy" of RCs or PRESETS
        private bool ReadUserModifiedReflectionCoefficients(out List<RealSpace3D_ReflectionCoefficients> _theModifiedRCs, string sFile)
        {
            // A missing file yields null and false; SetupVirtualRoomUserData uses false to fall
            // back to the resource-folder file.
            if (!File.Exists(sFile))
            {
                _theModifiedRCs = null;
                return false;
            }
            else
            {
                TextReader tr = new StreamReader(sFile);
                XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));

                _theModifiedRCs = (List<RealSpace3D_ReflectionCoefficients>)serializer.Deserialize(tr);

                tr.Close(); tr.Dispose();

                return true;
            }
        }

        //----------

        private bool ReadUserModifiedVirtualRoomPresets(out List<RealSpace3D_VirtualRoomPresets> _theModifiedPresets, string sFile)
        {
            // Follows the same contract for presets: null and false for a missing file.
            if (!File.Exists(sFile))
            {
                _theModifiedPresets = null;
                return false;
            }
            else
            {
                TextReader tr = new StreamReader(sFile);
                XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));

                _theModifiedPresets = (List<RealSpace3D_VirtualRoomPresets>)serializer.Deserialize(tr);

                tr.Close(); tr.Dispose();

                return true;
            }
        }

        //----------

        private int RemoveEntry(ref ArrayList arrayList, string entry)
        {
            // Removes the first equal entry. RemovePreset calls this only with a name it has just
            // found in _virtualRoomPresets, whose order sTypes mirrors.
            int theIndex = arrayList.IndexOf(entry);
            arrayList.RemoveAt(theIndex);

            return theIndex;
        }

        //----------

        private void RemoveEntryByIndex(ref ArrayList arrayList, int nIndex)
        {
            arrayList.RemoveAt(nIndex);
        }

        //----------

        private bool SanityCheck(string sCustomDataPath)
        {
            bool bPref = false;
            bool bPost = false;
            string sTempCustomDataPath = string.Empty;

            // Indexing [0] needs a non-empty string, and SetupCustomPaths handles the empty case
            // before calling this. Leading and trailing slashes are added where missing, so
            // "Plugins", "/Plugins" and "Plugins/" all become "/Plugins/".
            if (sCustomDataPath[0] == '/') bPref = true;
            if (sCustomDataPath[sCustomDataPath.Length - 1] == '/') bPost = true;

            //if not both true and not both false
            if (!bPref && !bPost) sTempCustomDataPath = sTempCustomDataPath + "/" + sCustomDataPath + "/";
            if (bPref && !bPost) sTempCustomDataPath = sTempCustomDataPath + sCustomDataPath + "/";
            if (!bPref & bPost) sTempCustomDataPath = sTempCustomDataPath + "/" + sCustomDataPath;
            if (bPref & bPost) sTempCustomDataPath = sCustomDataPath;

            // The normalized folder must exist under Application.dataPath; only then are the logo,
            // prefab and data paths switched to it. On failure nothing is changed here, and
            // SetupCustomPaths applies the defaults.
            if (Directory.Exists(Application.dataPath + sTempCustomDataPath)) 
            { 
                SetLogoPath(sTempCustomDataPath);
                SetPrefabsPath(sTempCustomDataPath);
                sTheCustomDataPath = Application.dataPath + sTempCustomDataPath;
            }
            else
            {
                return false;
            }

            return true;
        }

        //----------

        private void SetLogoPath(string sCustomDataPath) 
        {
            // With "/Plugins/" this gives
            // "Assets/Plugins/RealSpace3D/Editor/Images/realspace3d.png"; with an empty path it
            // gives "Assets/RealSpace3D/Editor/Images/realspace3d.png".
            if (sCustomDataPath != string.Empty) { 
                sRS3DLogoPath = "Assets" + sCustomDataPath + sRS3DLogoLocation; 
            }

            else { 
                sRS3DLogoPath = "Assets/" + sRS3DLogoLocation;
            }
        }

        //----------

        private void SetupCustomPaths(string sCustomDataPath)
        {
            // An empty path and a failed check both end at Application.dataPath plus "/", with the
            // logo and prefab paths under "Assets/".
            if (sCustomDataPath == string.Empty || sCustomDataPath.Length == 0)
            {
                SetLogoPath(string.Empty);
                SetPrefabsPath(string.Empty);
                sTheCustomDataPath = Application.dataPath + "/";
            }
            else
            {
                if (!SanityCheck(sCustomDataPath))
                {
                    Debug.LogError("RealSpace3D detected an error in your custom path and is defaulting to Application.dataPath. Please check that the path exists.");
                    SetLogoPath(string.Empty);
                    SetPrefabsPath(string.Empty);
                    sTheCustomDataPath = Application.dataPath + "/";
                }
            }
        }

        //----------

        private void SetPrefabsPath(string sCustomDataPath)
        {
            // Built the same way as in SetLogoPath, so "/Plugins/" gives
            // "Assets/Plugins/RealSpace3D/Resources/DontTouch/".
            if (sCustomDataPath != string.Empty)
            {
                sRS3DPrefabsPath = "Assets" + sCustomDataPath + sRS3DPrefabsLocation;
            }

            else
            {
                sRS3DPrefabsPath = "Assets/" + sRS3DPrefabsLocation;
            }
        }

        //----------

        private void WriteUserModifiedReflectionCoefficients()
        {
            // Saves the snapshot taken at load, so later editor loads compare against it instead
            // of re-reading the resource-folder file.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_ReflectionCoefficients>));
            TextWriter tw = new StreamWriter(sOG_URCFile);

            serializer.Serialize(tw, _OG_reflectionCoeffients);
            tw.Close(); tw.Dispose();
        }

        //----------

        private void WriteUserModifiedVirtualRoomPresets()
        {
            // Saves the preset snapshot, used the same way as the coefficient snapshot.
            XmlSerializer serializer = new XmlSerializer(typeof(List<RealSpace3D_VirtualRoomPresets>));
            TextWriter tw = new StreamWriter(sOG_PresetsFile);

            serializer.Serialize(tw, _OG_virtualRoomPresets);
            tw.Close(); tw.Dispose();
        }
    }
}
