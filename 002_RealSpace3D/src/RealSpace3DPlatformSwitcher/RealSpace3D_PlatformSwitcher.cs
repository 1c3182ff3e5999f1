using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using UnityEngine;


namespace RealSpace3DPlatformSwitcher
{
    public class RealSpace3D_PlatformSwitcher
    {
        #region Private Members
        /// <summary>
        /// The single instance is created lazily on first access to Instance and kept for the rest
        /// of the process.
        /// </summary>
        private static RealSpace3D_PlatformSwitcher _instance = null;
        #endregion

        #region External "C" DLL Methods

        /// <summary>
        /// Every import uses "__Internal", so the native functions must be statically linked into
        /// the app binary rather than loaded from a separate library at run time.
        /// </summary>
        [DllImport("__Internal")]
        private static extern bool _rs3dBypassLicenseCheck(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern int _rs3dCheckExpiration(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern int _rs3dCheckValidation(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern void _rs3dCleanup3DSoundEngine();

        [DllImport("__Internal")]
        private static extern void _rs3dCreateOccluder(string sOccluderTag);

        [DllImport("__Internal")]
        private static extern void _rs3dDebugFileReset(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern void _rs3dDebugPrint(string sTag);

        [DllImport("__Internal")]
        private static extern void _rs3dDestroyOccluder(string sOccluderTag);

        [DllImport("__Internal")]
        private static extern void _rs3dNAP_DestroySoundSourcePtr(float fSoundSourceID);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dDestroySource(string sTag);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dDestroyVirtualRoom(string sTag);

        [DllImport("__Internal")]
        private static extern int _rs3dDoDeactivation(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern int _rs3dDoLicenseEvaluation(string sPlatform, string sAppDataPath, int nOSBitSize);

        [DllImport("__Internal")]
        private static extern int _rs3dDoReactivation(string sAppDataPath, string sActivationCode);

        [DllImport("__Internal")]
        private static extern void _rs3dDoSetup(string sPlatform, string sAppDataPath, int nOSBitSize);

        [DllImport("__Internal")]
        private static extern int _rs3dGetBuildDate();

        [DllImport("__Internal")]
        private static extern bool _rs3dGetButtonActivated(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern bool _rs3dGetButtonDeactivated(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern bool _rs3dGetButtonReactivated(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern int _rs3dGetEarlyOrderReflections(string sTag);

        [DllImport("__Internal")]
        private static extern int _rs3dGetLateOrderReflections(string sTag);

        [DllImport("__Internal")]
        private static extern int _rs3dGetLicenseActivated(string sAppDataPath, int eMode, int nPlatform);

        [DllImport("__Internal")]
        private static extern bool _rs3dGetSetupActivated(string sAppDataPath);

        [DllImport("__Internal")]
        private static extern bool _rs3dGetUpgradedToPaid(string sAppDataPath);

        /// <summary>
        /// Pointer signatures need the assembly compiled with unsafe code enabled. The callers then
        /// hold a raw native pointer that the garbage collector does not track.
        /// </summary>
        [DllImport("__Internal")]
        private static extern unsafe void* _rs3dGetSoundSourcePtr(string sTag);

        [DllImport("__Internal")]
        private static extern int _rs3dGetVersionMajor();

        [DllImport("__Internal")]
        private static extern int _rs3dGetVersionMinor();

        [DllImport("__Internal")]
        private static extern void _rs3dInit3DSoundEngine(string sAppDataPath, int kEngine, int nDSPBufferSize, int nSampleRate, int nLoggingOn, int nDeepLogging, string sLogFile, double fUnitScaleFactor);

        [DllImport("__Internal")]
        private static extern void _rs3dInitAmbisonicsSoundEngine(string sAppDataPath, string sHRTFSelected, int nChannelCount, int nAmbisonicsFormat);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dIs3DSoundEngineRunning();

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dIsSourceInRange(string sTag);

        [DllImport("__Internal")]
        private static extern int _rs3dQuerySourceResetComplete(string sTag);

        [DllImport("__Internal")]
        private static extern double _rs3dQuerySourceRT60Value(string sTag);

        [DllImport("__Internal")]
        private static extern void _rs3dRemoveLocalOccluder(string sTag, string sOccluderTag);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dResetSoundSource(string sTag, bool bDopplerDamper, bool bFastSpatialization, bool bIsPlaying, double lfDirectArrival, double lfEarlyReflections, double lfLateTail);

        [DllImport("__Internal")]
        private static extern int _rs3dSetActivationCode(string sAppDataPath, string sActivationCode, string sPassword, string sNewPassword);

        [DllImport("__Internal")]
        private static extern void _rs3dNAP_SetAmbisonicIndex(float fSoundSourceID);

        /// <summary>
        /// pData must point to unmanaged memory holding the occluder vertices, and nNumVertices
        /// tells the native side how many to read. This wrapper does no copying or pinning.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void _rs3dSetOccluder(string sTag, string sOccluderTag, IntPtr data, int nNumVertices, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ);

        [DllImport("__Internal")]
        private static extern void _rs3dSetOccluderActiveState(string sTag, string sOccluderTag, int nFlag);

        [DllImport("__Internal")]
        private static extern void _rs3dSetOccluderStrength(string sTag, string sOccluderTag, double lfStrength);

        [DllImport("__Internal")]
        private static extern void _rs3dSetPersonalization(string sHRTFSelected, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight);

        /// <summary>
        /// The managed string array is marshalled as an array of native strings. nSize is passed
        /// separately and is expected to match the array length.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void _rs3dSetPersonalizationAB(string[] sHRTFsSelected, int nSize, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dSetSoundSource(string sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist, bool bFastSpatialization, bool bDopplerDamper, bool bUseHRTFInterpolation, string sVirtualRoomID, bool bShowRT60);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dSetSoundSource_AMBI(string sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dSetSoundSource_3DCombo(string sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist);

        /// <summary>
        /// The float ID is the key that pairs the pointer with a NativeAudioPointer. The same value
        /// is passed to the set, destroy and ambisonic-index calls.
        /// </summary>
        [DllImport("__Internal")]
        private static extern unsafe void _rs3dNAP_SetSoundSourcePtr(float fSoundSourceID, void* pSoundSourcePtr);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dSetupVirtualRoom(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder);

        [DllImport("__Internal")]
        private static extern void _rs3dSetVolume(string sTag, float fVolume);

        [DllImport("__Internal")]
        private static extern void _rs3dSetVirtualRoomID(string sTag, string sVirtualRoomID);

        [DllImport("__Internal")]
        private static extern void _rs3dShutdown3DSoundEngine();

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dStart3DSoundEngine();

        [DllImport("__Internal")]
        private static extern void _rs3dUpdateReflectionOrders(string sTag, int nEarlyReflections, int nLateReflections);

        [DllImport("__Internal")]
        private static extern void _rs3dUpdateReverbLengthSeconds(string sTag, double lfReverbLengthSeconds);

        [DllImport("__Internal")]
        private static extern void _rs3dUpdateSourcePosition(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfX_src, double lfY_src, double lfZ_src, double lfX_listnr, double lfY_listnr, double lfZ_listnr, double lfW_listnr_rot, double lfX_listnr_rot, double lfY_listnr_rot, double lfZ_listnr_rot);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dUpdateVirtualRoom(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder);

        [DllImport("__Internal")]
        private static extern RealSpace3D_StatusCodes.vsSTATUS _rs3dVirtualRoomMoved(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor);
        #endregion

        #region ThreeLib Singleton
        /// <summary> * *Class Constructor* * </summary>
        protected RealSpace3D_PlatformSwitcher() { }
        #endregion


        #region Helper Methods
        //!! Method to provide access to the platform switcher singleton
        public static RealSpace3D_PlatformSwitcher Instance
        {
            get
            {
                // There is no locking, so the first access is expected to come from the main
                // thread.
                if (_instance == null)
                    _instance = new RealSpace3D_PlatformSwitcher();
                return _instance;
            }
        }

        /// <returns>A boolean value indicating if the file exists (true) or not (false).</returns>
        /// <summary> Tests for the existence of the specified file.</summary>
        private bool CheckFileExists(string sFile)
        {
            return (File.Exists(sFile));
        }

        /// <summary> Performs required iOS post build work to SET bitcode to NO or ignore(NO).</summary>
        /// <param name="sBuildLocation">Location of the iOS build location.</param>
        /// <returns>none</returns>  
        private void DoXcodeBitcodeWork(string sBuildLocation)
        {
            // project.pbxproj sits inside the .xcodeproj bundle directory of the Unity-generated
            // Xcode build.
            sBuildLocation = sBuildLocation + "/Unity-iPhone.xcodeproj";

            // Tracking flag to know if the bitcode setting was found...
            bool bFoundBitCodeSetting = false;

            // Set up the file/path in the iOS build location
            string sSearchString = "ENABLE_BITCODE = YES;";

            string sNO = "NO";


            string sUnityUnityAppController_Path = sBuildLocation + "/project.pbxproj";
            // If the project file is missing, the method returns without logging, and the bitcode
            // step is skipped silently.
            if (false == CheckFileExists(sUnityUnityAppController_Path)) { return; }


            List<string> sNewFile = new List<string>();
            string[] sFile = File.ReadAllLines(sUnityUnityAppController_Path);

            foreach (string s in sFile)
            {
                // Replace YES with NO in ENABLE_BITCODE = YES;
                int nStartIndexYES = 0;
                // A line is rewritten only when the exact text "ENABLE_BITCODE = YES;" appears
                // after the start of the line. A setting already "NO" never matches.
                if (s.IndexOf(sSearchString) > 0)
                {
                    bFoundBitCodeSetting = true;
                    // Only the first "YES" in the line is replaced. The search key holds no other
                    // "YES", so this is the setting's value. For example, "ENABLE_BITCODE = YES;"
                    // becomes "ENABLE_BITCODE = NO;", and the line gets one character shorter.
                    nStartIndexYES = s.IndexOf("YES");
                    StringBuilder sb = new StringBuilder(s);
                    // Removing exactly 3 characters matches the length of "YES". Inserting sNO
                    // then writes "NO" at the same position.
                    sb.Remove(nStartIndexYES, 3);
                    sb.Insert(nStartIndexYES, sNO);
                    sNewFile.Add(sb.ToString());
                }
                else
                {
                    sNewFile.Add(s);
                }
            }

            // If no line held the setting, the project file is left exactly as it was on disk.
            if (false == bFoundBitCodeSetting) { return; }

            // Recreate the project file and write the edited lines
            using (File.Create(sUnityUnityAppController_Path)) { }

            foreach (string s in sNewFile)
                File.AppendAllText(sUnityUnityAppController_Path, s + Environment.NewLine);
        }
        #endregion


        #region DLL Calls
        //!! Bypasses the license check
        public bool BypassLicenseCheck(string sAppDataPath)
        {
            return _rs3dBypassLicenseCheck(sAppDataPath);
        }

        //!! Checks whether the license has expired
        public int CheckExpiration(string sAppDataPath)
        {
            return (_rs3dCheckExpiration(sAppDataPath));
        }

        //!! Checks whether the license file is valid
        public int CheckValidation(string sAppDataPath)
        {
            return (_rs3dCheckValidation(sAppDataPath));
        }

        //!! Cleans up the 3D sound engine
        internal void Cleanup3DSoundEngine()
        {
            _rs3dCleanup3DSoundEngine();
        }

        //!! Creates an occluder
        internal void CreateOccluder(string sOccluderTag)
        {
            _rs3dCreateOccluder(sOccluderTag);
        }

        //!! Resets the debug file
        public void DebugFileReset(string sAppDataPath)
        {
            _rs3dDebugFileReset(sAppDataPath);
        }

        //!! Prints a debug string for internal RS3D Platform Switcher debugging
        internal void DebugPrint(string sTag)
        {
            _rs3dDebugPrint(sTag);
        }

        //!! Destroys the sound source pointer for the calling NativeAudioPointer.
        internal void DestroySoundSourcePtr(float fSoundSourceID)
        {
            _rs3dNAP_DestroySoundSourcePtr(fSoundSourceID);
        }

        //!! Destroys an occluder
        internal void DestroyOccluder(string sOccluderTag)
        {
            _rs3dDestroyOccluder(sOccluderTag);
        }

        //!! Deletes a specific sound source which rS3D was informed of by a calling threelib.
        internal RealSpace3D_StatusCodes.vsSTATUS DestroySource(string sTag)
        {
            return _rs3dDestroySource(sTag);
        }

        //!! Deletes a virtual room which was previously setup on the rS3D side.
        internal RealSpace3D_StatusCodes.vsSTATUS DestroyVirtualRoom(string sTag)
        {
            return _rs3dDestroyVirtualRoom(sTag);
        }

        //!! Performs a deactivation of the license.
        public int DoDeactivation(string sAppDataPath)
        {
            return (_rs3dDoDeactivation(sAppDataPath));
        }

        //!! Evaluates the license for the given platform
        internal int DoLicenseEvaluation(string sPlatform, string sAppDataPath, int nOSBitSize)
        {
            return (_rs3dDoLicenseEvaluation(sPlatform, sAppDataPath, nOSBitSize));
        }

        //!! Reactivates the license with the given activation code.
        public int DoReactivation(string sAppDataPath, string sActivationCode)
        {
            return(_rs3dDoReactivation(sAppDataPath, sActivationCode));
        }

        //!! Performs the setup for the given platform.
        public void DoSetup(string sPlatform, string sAppDataPath, int nOSBitSize)
        {
            _rs3dDoSetup(sPlatform, sAppDataPath, nOSBitSize);
        }

        //!! Queries the build date of your RealSpace3D library and returns it as a number.
        public int GetBuildDate() {
            return(_rs3dGetBuildDate());
        }
        
        //!! Queries if the activation button was used.
        public bool GetButtonActivated(string sAppDataPath)
        {
            return(_rs3dGetButtonActivated(sAppDataPath));
        }


        //!! Queries if the deactivation button was used.
        public bool GetButtonDeactivated(string sAppDataPath)
        {
            return (_rs3dGetButtonDeactivated(sAppDataPath));
        }


        //!! Queries if the reactivation button was used.
        public bool GetButtonReactivated(string sAppDataPath)
        {
            return (_rs3dGetButtonReactivated(sAppDataPath));
        }
        

        //!! Queries the early order reflections of a sound source
        internal int GetEarlyOrderReflections(string sTag)
        {
             return (_rs3dGetEarlyOrderReflections(sTag));
        }


        //!! Queries the late order reflections of a sound source
        internal int GetLateOrderReflections(string sTag)
        {
            return (_rs3dGetLateOrderReflections(sTag));
        }


        //!! Queries the license activation state for the given mode and platform
        public int GetLicenseActivated(string sAppDataPath, RealSpace3D_DNA_Status_Codes.vsMODE eMode, RealSpace3D_DNA_Status_Codes.vsPLATFORMS ePlatform)
        {
            // The enums are passed as their integer values, so reordering or renumbering their
            // members changes what the native side receives.
            return (_rs3dGetLicenseActivated(sAppDataPath, (int)eMode, (int)ePlatform));
        }


        //!! Queries the machine processor type and returns the bit size as 32 or 64.
        public int GetProcessorBitSize()
        {
            // Any platform other than the Windows and macOS editors keeps this default of 64.
            int nBitSize = 64;

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                String sPROCESSOR_ARCHITECTURE = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
                // Windows sets PROCESSOR_ARCHITEW6432 only for a 32-bit process running on 64-bit
                // Windows. An unset variable comes back as null.
                String sPROCESSOR_THIRTYTWO_BIT = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

                // PROCESSOR_ARCHITECTURE reflects the running process, so "x86" yields 32 even on
                // a 64-bit machine if the editor itself is 32-bit.
                if ((sPROCESSOR_ARCHITECTURE == "x86") || (sPROCESSOR_THIRTYTWO_BIT == "undefined")){
                    nBitSize = 32;
                }
                else {
                    nBitSize = 64;
                }
            }

            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // The match is by substring. For example, "Intel(R) Core(TM) i7-4770HQ" contains
                // "i7" and yields 64, and any text matching none of the checks yields 32.
                String sType = SystemInfo.processorType;

                // Catch the following: If (Xeon OR i3 OR i5 OR i7) Then must be 64-bit
                if ((true == sType.Contains("Xeon")) || (true == sType.Contains("i3")) || (true == sType.Contains("i5")) || (true == sType.Contains("i7")))
                {
                    nBitSize = 64;
                }
                else
                {
                    // If not one of the above 4 known 64 bit machines, catch older processors that can be both 64 bit or 32BIT
                    if ((sType.Contains("Core 2")) && (sType.Contains("Duo")))
                    {
                        nBitSize = 64;
                    }
                    else
                    {
                        // Catch 32bit processor for older machines...
                        nBitSize = 32;
                    }
                }
            }

            return nBitSize;
        }


        //!! Queries if the setup was activated
        public bool GetSetupActivated(string sAppDataPath)
        {
            return(_rs3dGetSetupActivated(sAppDataPath));
        }


        //!! Queries if the license was upgraded to paid
        public bool GetUpgradedToPaid(string sAppDataPath)
        {
            return(_rs3dGetUpgradedToPaid(sAppDataPath));
        }


        //!! Get the native audio pointer for a calling NativeAudioPointer.
        internal unsafe void* GetSoundSourcePtr(string sTag)
        {
            return _rs3dGetSoundSourcePtr(sTag);
        }


        //!! Queries the major version of the plugin
        public int GetVersionMajor()
        {
            return (_rs3dGetVersionMajor());
        }


        //!! Queries the minor version of the plugin
        public int GetVersionMinor()
        {
            return (_rs3dGetVersionMinor());
        }


        //!! Initializes the rS3D sound engine with the desired internal settings.
        internal void Init3DSoundEngine(string sAppDataPath, int kEngine, int nDSPBufferSize, int nSampleRate, int nLoggingOn, int nDeepLogging, string sLogFile, double fUnitScaleFactor)
        {
            // The logging flags are passed as ints, not bools, and the unit scale factor is passed
            // as a double.
            _rs3dInit3DSoundEngine(sAppDataPath, kEngine, nDSPBufferSize, nSampleRate, nLoggingOn, nDeepLogging, sLogFile, fUnitScaleFactor);
        }


        //!! Initializes the rS3D sound engine AMBISONIC version of audio.
        internal void InitAmbisonicsSoundEngine(string sAppDataPath, string sHRTFsSelected, int nChannelCount, int nAmbisonicsFormat)
        {
            _rs3dInitAmbisonicsSoundEngine(sAppDataPath, sHRTFsSelected, nChannelCount, nAmbisonicsFormat);
        }


        //!! Queries if the 3D sound engine is running
        internal RealSpace3D_StatusCodes.vsSTATUS Is3DSoundEngineRunning()
        {
            return(_rs3dIs3DSoundEngineRunning());
        }


        //!! Queries if a sound source is in range
        internal RealSpace3D_StatusCodes.vsSTATUS IsSourceInRange(string sTag)
        {
            return (_rs3dIsSourceInRange(sTag));
        }


        //!! Queries if the Unity Version is 5.2 or greater, which is the version that Native Audio Plugin was implemented.
        internal bool IsUnityNAPVersion()
        {
            // The major number comes from the text before the first dot, and the minor from the
            // single character after it. For example, "5.2.0f3" gives 5 and 2, so true; "5.1.4f1"
            // gives 5 and 1, so false; "2017.1.0f3" gives 2017, so true.
            string sUnityEngineVersion = Application.unityVersion;
            int nPos = sUnityEngineVersion.IndexOf(".");
            // A version string with no dot is treated as older than 5.2.
            if (-1 == nPos) { return (false); }
            
            int nPrefix;
            if (false == int.TryParse(sUnityEngineVersion.Substring(0, nPos), out nPrefix)) { return (false); }
            // GetNumericValue returns -1 for a non-digit character, so with a major of 5 that
            // counts as older than 5.2.
            int nSuffix = (int)Char.GetNumericValue(sUnityEngineVersion[nPos + 1]);

            if (nPrefix < 5) { return (false); }
            if ((nPrefix == 5) && (nSuffix < 2)) { return (false); }

            return (true);
        }


        //!! Queries if the reset is completed for a specific calling threelib
        internal int QuerySoundSourceResetComplete(string sTag)
        {
            return (_rs3dQuerySourceResetComplete(sTag));
        }


        //!! Queries the RT60 value of a specific sound source
        internal double QuerySoundSourceRT60Value(string sTag)
        {
            return (_rs3dQuerySourceRT60Value(sTag));
        }


        //!! Removes a local occluder from a sound source
        internal void RemoveLocalOccluder(string sTag, string sOccluderTag)
        {
            _rs3dRemoveLocalOccluder(sTag, sOccluderTag);
        }


        //!! Resets a sound source
        internal void ResetSoundSource(string sTag, bool bDopplerDamper, bool bFastSpatialization, bool bIsPlaying, double lfDirectArrival, double lfEarlyReflections, double lfLateTail)
        {
           // The native status is returned but dropped here, so callers cannot see whether the
           // reset was accepted. QuerySoundSourceResetComplete is the separate query for
           // completion.
           _rs3dResetSoundSource(sTag, bDopplerDamper, bFastSpatialization, bIsPlaying, lfDirectArrival, lfEarlyReflections, lfLateTail);
        }


        //!! Method to change the user license by activation code and password/new password.
        public int SetActivationCode(string sAppDataPath, string sActivationCode, string sPassword, string sNewPassword)
        {
            return (_rs3dSetActivationCode(sAppDataPath, sActivationCode, sPassword, sNewPassword));
        }


        //!! Method to set the ambisonic index for the Native audio plugin.
        internal void SetAmbisonicIndex(float fSoundSourceID)
        {
            _rs3dNAP_SetAmbisonicIndex(fSoundSourceID);
        }

        //!! Sets the geometry of an occluder for a sound source
        internal void SetOccluder(string sTag, string sOccluderTag, IntPtr pData, int nNumVertices, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ)
        {
            _rs3dSetOccluder(sTag, sOccluderTag, pData, nNumVertices, lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ);
        }

        //!! Sets the active state of an occluder
        internal void SetOccluderActiveState(string sTag, string sOccluderTag, int nFlag)
        {
            _rs3dSetOccluderActiveState(sTag, sOccluderTag, nFlag);
        }

        //!! Sets the strength of an occluder
        internal void SetOccluderStrength(string sTag, string sOccluderTag, double lfStrength)
        {
            _rs3dSetOccluderStrength(sTag, sOccluderTag, lfStrength);
        }

        //!! Sets the HRTF personalization
        internal void SetPersonalization(string sHRTFSelected, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight)
        {
            _rs3dSetPersonalization(sHRTFSelected, lfHeadRadius, lfTorsoRadius, lfNeckHeight);
        }


        //!! Sets the HRTF personalization for several HRTFs
        internal void SetPersonalizationAB(string[] sHRTFsSelected, int nSize, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight)
        {
            _rs3dSetPersonalizationAB(sHRTFsSelected, nSize, lfHeadRadius, lfTorsoRadius, lfNeckHeight);
        }


        //!! Sets up a sound source
        internal RealSpace3D_StatusCodes.vsSTATUS SetSoundSource(string sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist, bool bFastSpatialization, bool bDopplerDamper, bool bUseHRTFInterpolation, string sVirtualRoomID, bool bShowRT60)
        {
            // The argument order differs from ResetSoundSource, where the Doppler flag comes
            // before fast spatialization. The names must follow each native signature.
            return (_rs3dSetSoundSource(sTag, lfSoundRange_MinDist, lfSoundRange_MaxDist, bFastSpatialization, bDopplerDamper, bUseHRTFInterpolation, sVirtualRoomID, bShowRT60));
        }


        //!! Sets up an ambisonics sound source
        internal RealSpace3D_StatusCodes.vsSTATUS SetSoundSource(string sTag, int nAmbisonicsType, double lfSoundRange_MinDist, double lfSoundRange_MaxDist)
        {
            // Only 0 selects the ambisonics source. Every other value, negative ones included,
            // sets up the 3D combo source.
            if (nAmbisonicsType == 0)
                return (_rs3dSetSoundSource_AMBI(sTag, lfSoundRange_MinDist, lfSoundRange_MaxDist));
            else
                return (_rs3dSetSoundSource_3DCombo(sTag, lfSoundRange_MinDist, lfSoundRange_MaxDist));
        }


        //!! Method to set the native audio pointer from a calling NativeAudioPointer script.
        internal unsafe void SetSoundSourcePtr(float fSoundSourceID, void* pSoundSourcePtr)
        {
            _rs3dNAP_SetSoundSourcePtr(fSoundSourceID, pSoundSourcePtr);
        }


        //!! Performs the iOS post build edits of the Xcode project
        public void SetupiOSRun(string sBuildLocation)
        {
            // Set up the error messages ...
            string sErrorFile  = "iOS Post Build errored. Please be sure to build your iOS application first in Unity.";
            // The already-done message is logged as a warning, not an error, because a second
            // post-build run is expected to find the edits in place.
            string sErrorAlreadyDone = "RS3D Audio has performed grunt work already. You are set!";
            string sSuccessBuild = "iOS Post Build complete. RS3D Audio happy to do the grunt work for you.";

            // This initial value is always overwritten by the header step's result.
            RealSpace3D_StatusCodes.vsSTATUS eResult = RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS;

            // Call the stage #1
            eResult = EditiOSHeader(sBuildLocation);
            // The steps run in a fixed order: header, then .mm source, then bitcode. A missing
            // file or already-done result at any step stops every later step.
            switch (eResult)
            {
                case RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST:
                    Debug.LogError(sErrorFile);
                    break;
                
                case RealSpace3D_StatusCodes.vsSTATUS.kERROR_WORK_ALREADY_DONE:
                    Debug.LogWarning(sErrorAlreadyDone);
                    break;
                
                // The default branch covers kSUCCESS and any other status, so only the two named
                // statuses stop the run here.
                default:
                    // Header was edited so proceed with editing solution next...
                    eResult = EditiOSSolution(sBuildLocation);
                    switch (eResult)
                    {
                        case RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST:
                            Debug.LogError(sErrorFile);
                            break;
                        
                        case RealSpace3D_StatusCodes.vsSTATUS.kERROR_WORK_ALREADY_DONE:
                            Debug.LogWarning(sErrorAlreadyDone);
                            break;

                        // The bitcode edit runs only after both source edits succeeded. The
                        // success message is logged even when the bitcode edit found nothing to
                        // change.
                        default:
                            // Success!
                            DoXcodeBitcodeWork(sBuildLocation);
                            Debug.Log(sSuccessBuild);
                            break;
                    } 

                    break;
            }
        }//END-SetupiOS


        //!! Sets up a virtual room
        internal void SetupVirtualRoom(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder)
        {
            _rs3dSetupVirtualRoom(sTag, lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ, lfRoomSizeX, lfRoomSizeY, lfRoomSizeZ, lfLeftWall, lfRightWall, lfFrontWall, lfBackWall, lfCeiling, lfFloor, lfReverbLength, nEarlyReflectionOrder, nLateReflectionOrder);
        }


        //!! Sets the volume of a sound source
        internal void SetVolume(string sTag, float fVolume)
        {
            _rs3dSetVolume(sTag, fVolume);
        }


        //!! Sets the virtual room of a sound source
        internal void SetVirtualRoomID(string sTag, string sVirtualRoomID)
        {
            _rs3dSetVirtualRoomID(sTag, sVirtualRoomID);
        }


        //!! Engine shutdown
        internal void Shutdown3DSoundEngine()
        {
            _rs3dShutdown3DSoundEngine();
        }


        //!! Starts the 3D sound engine
        internal RealSpace3D_StatusCodes.vsSTATUS Start3DSoundEngine()
        {
            return (_rs3dStart3DSoundEngine());
        }


        //!! Updates the reflection orders of a sound source
        internal void UpdateReflectionOrders(string sTag, int nEarlyReflections, int nLateReflections)
        {
            _rs3dUpdateReflectionOrders(sTag, nEarlyReflections, nLateReflections);
        }


        //!! Updates the reverb length in seconds
        internal void UpdateReverbLengthSeconds(string sTag, double lfReverbLengthSeconds)
        {
            _rs3dUpdateReverbLengthSeconds(sTag, lfReverbLengthSeconds);
        }


        //!! Updates the source and listener positions
        internal void UpdateSourcePosition(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfX_src, double lfY_src, double lfZ_src, double lfX_listnr, double lfY_listnr, double lfZ_listnr, double lfW_listnr_rot, double lfX_listnr_rot, double lfY_listnr_rot, double lfZ_listnr_rot)
        {
            _rs3dUpdateSourcePosition(sTag, lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ, lfX_src, lfY_src, lfZ_src, lfX_listnr, lfY_listnr, lfZ_listnr, lfW_listnr_rot, lfX_listnr_rot, lfY_listnr_rot, lfZ_listnr_rot);
        }


        //!! Updates a virtual room
        internal void UpdateVirtualRoom(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder)
        {
            _rs3dUpdateVirtualRoom(sTag, lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ, lfRoomSizeX, lfRoomSizeY, lfRoomSizeZ, lfLeftWall, lfRightWall, lfFrontWall, lfBackWall, lfCeiling, lfFloor, lfReverbLength, nEarlyReflectionOrder, nLateReflectionOrder);
        }


        //!! Informs the engine that a virtual room has moved
        internal void VirtualRoomMoved(string sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor)
        {
            _rs3dVirtualRoomMoved(sTag, lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ, lfRoomSizeX, lfRoomSizeY, lfRoomSizeZ, lfLeftWall, lfRightWall, lfFrontWall, lfBackWall, lfCeiling, lfFloor);
        }

        #endregion

        #region Specialty Methods
      
        //!! Updates the xcode header file
        // Returns: vsSTATUS kSUCCESS, kERROR_FILE_DOESNT_EXIST or kERROR_WORK_ALREADY_DONE
        private RealSpace3D_StatusCodes.vsSTATUS EditiOSHeader(string sBuildLocation)
        {
            // Tracking flag to know if the required import line was found...
            bool bFoundHeaderEdit = false;

            // Set up the file/path in the iOS build location
            string sUnityFileName = "#import <QuartzCore/CADisplayLink.h>";
            string sYourFileName  = "#import \"AudioPluginInterface.h\"";
            // This is the header of the Unity-generated app controller in the Xcode build's
            // Classes folder.
            string sUnityUnityAppController_Path = sBuildLocation + "/Classes/UnityAppController.h";
            if (false == CheckFileExists(sUnityUnityAppController_Path))  { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST); }

            List<string> sNewFile = new List<string>();
            string[] sFile        = File.ReadAllLines(sUnityUnityAppController_Path);

            foreach (string s in sFile)
                sNewFile.Add(s);

            // Check if the AudioPluginInterface was already added through previous post build actions
            if ( (sNewFile.IndexOf(sYourFileName) > 0) ) { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_WORK_ALREADY_DONE); }

            // Perform the conditional check now, if #import <QuartzCore/CADisplayLink.h  was NOT found - this line is requried, and must be present. If not fail...
            if (sNewFile.IndexOf(sUnityFileName) > 0) { bFoundHeaderEdit = true; }
            // The new import goes on the line directly after the QuartzCore import. When that
            // anchor is absent, the list is still changed, but the check below returns before
            // anything is written.
            sNewFile.Insert(sNewFile.IndexOf(sUnityFileName) + 1, sYourFileName);

            // A missing anchor line is reported with the same status as a missing file, so the
            // caller logs the same error for both.
            if (false == bFoundHeaderEdit) { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST); }

            // Recreate the header file and write the edited lines
            using (File.Create(sUnityUnityAppController_Path)) { }

            foreach (string s in sNewFile)
                File.AppendAllText(sUnityUnityAppController_Path, s + Environment.NewLine);

            return (RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS);
        }




        //!! Replaces the preStartUnity line of the app controller to register the audio plugin
         // Returns: vsSTATUS kSUCCESS, kERROR_FILE_DOESNT_EXIST or kERROR_WORK_ALREADY_DONE
        private RealSpace3D_StatusCodes.vsSTATUS EditiOSSolution(string sBuildLocation)
        {
            // Tracking flag to know if the preStartUnity line was found...
            bool bFoundHeaderEdit = false;

            // Set up the file/path in the iOS build location
            string sKeySecondFindKey = "(void)preStartUnity";
            // This line both defines preStartUnity and registers the plugin's effect definitions
            // with Unity's audio system.
            string sSolutionTextLine = "- (void)preStartUnity {UnityRegisterAudioPlugin(&UnityGetAudioEffectDefinitions);}";

            // This is the Objective-C++ source of the app controller, in the same Classes folder
            // as the header edited first.
            string sUnityUnityAppController_Path = sBuildLocation + "/Classes/UnityAppController.mm";
            if (false == CheckFileExists(sUnityUnityAppController_Path)) { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST); }

            List<string> sNewFile = new List<string>();
            string[] sFile = File.ReadAllLines(sUnityUnityAppController_Path);

            // Read the file line by line; the preStartUnity line inside UnityAppController.mm is replaced.
            foreach (string s in sFile)
            {
                // This check runs before the key match on purpose. The replacement line itself
                // contains "(void)preStartUnity", so on a second run it is reported as already
                // done instead of being replaced again.
                if (s.IndexOf(sSolutionTextLine) > 0) { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_WORK_ALREADY_DONE); }

                // Each line containing the key is replaced whole by the single-line method that
                // registers the audio plugin. Any other text on that line is dropped.
                if (s.IndexOf(sKeySecondFindKey) > 0)
                {
                    bFoundHeaderEdit    = true;
                    sNewFile.Add(sSolutionTextLine);
                }
                else
                {
                    sNewFile.Add(s);
                }
            }

            // If no preStartUnity line was found, nothing is written, and the missing-file status
            // is returned.
            if (false == bFoundHeaderEdit) { return (RealSpace3D_StatusCodes.vsSTATUS.kERROR_FILE_DOESNT_EXIST); }

            // Recreate the source file and write the edited lines
            using (File.Create(sUnityUnityAppController_Path)) { }

            foreach (string s in sNewFile)
                File.AppendAllText(sUnityUnityAppController_Path, s + Environment.NewLine);

            return (RealSpace3D_StatusCodes.vsSTATUS.kSUCCESS);
        }
        

        #endregion
    }
}

// END
