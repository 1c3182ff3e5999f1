/*
 * Connects one AudioSource to a native spatializer and ambisonic decoder through a shared platform
 * switcher. Awake fetches the switcher and logger singletons. For a freshly created object still
 * named "New Game Object", it also resets the AudioSource to fixed defaults and gives it a
 * numbered name. Most switcher calls use _sSoundSourceTag as their key, so SetSoundSourceTag must
 * come before StartSoundSource, ResetSoundSource, QuerySoundSourceRT60Value, SetVirtualRoomID or
 * UpdateSourcePosition. The mode setters write a whole group of flags into the spatializer or
 * ambisonic decoder parameters, so within each group the last setter called decides which flags
 * end up on.
 */
using UnityEngine;
using System.Collections;
using RealSpace3D_StatusCodes;
using RealSpace3DPlatformSwitcher;
using RealSpace3DLoggerHandler;
using RealSpace3DAudioSourceErrDisplayMgr;
namespace RealSpace3D
{
    /// <summary>
    /// RequireComponent makes sure an AudioSource exists, so the GetComponent call in Awake finds
    /// one. ExecuteInEditMode makes Awake run in the editor as well as in play mode.
    /// AddComponentMenu("") keeps the class out of the Add Component menu.
    /// </summary>
    [System.Serializable]
    [RequireComponent (typeof(AudioSource))]
    [AddComponentMenu ("")]
    [ExecuteInEditMode]
    public class RealSpace3D_SoundProcessor : MonoBehaviour
    {
        private bool _bErrorReported = false;
        private bool _bRealSpace3DIsRunning = false;
        private bool _bShowErrorMsg = false;
        private bool _bUnityVersionNAP = false;
        /// <summary>
        /// Shared singleton instance, taken once when the field is initialised.
        /// </summary>
        private RealSpace3D_StatusCodes.ErrorMsg theErrorMsg = RealSpace3D_StatusCodes.ErrorMsg.Instance;
        /// <summary>
        /// Index of this source in the native plugin. It stays 0 until one of the SetSoundSourceID
        /// methods draws a random value between 0 and 1. Every mode setter writes it again as the
        /// index parameter.
        /// </summary>
        private float _fSoundSourceID = 0.0f;
        /// <summary>
        /// Shared display manager whose counter decides whether ShowMessage shows anything.
        /// </summary>
        private RealSpace3DAudioSourceErrDisplayMgr.RealSpace3D_AudioSource_ErrDisplayMgr _theErrDisplayMgr = RealSpace3DAudioSourceErrDisplayMgr.RealSpace3D_AudioSource_ErrDisplayMgr.Instance;
        private string _sMsgText = null;
        private string _sSourceName = null;
        /// <summary>
        /// Lookup key for this source in the switcher. It is null until SetSoundSourceTag is
        /// called, and every tag-based switcher call in this class passes it unchanged.
        /// </summary>
        private string _sSoundSourceTag = null;

        [HideInInspector]
        public AudioSource spAudio = null; // Audio source on which the data processing occurs
        private System.IntPtr _pSoundBuffer;

        private RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler theLogHandler = null;
        private RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher _theSwitcher;
        /// <summary>
        /// Runs before any other member here is used. It must set _theSwitcher and spAudio, because
        /// nearly every other method dereferences one of them.
        /// </summary>
        void Awake ()
        {
            _theSwitcher = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;
            theLogHandler = RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler.Instance;

            // Cannot return null here, since RequireComponent guarantees the component.
            spAudio = gameObject.GetComponent<AudioSource> ();

            // Only a brand-new object with the default name gets these defaults. An object already
            // renamed, for example "RS3D_SP_0" after a scene reload, keeps the settings it has.
            if (spAudio.name == "New Game Object") {
                spAudio.outputAudioMixerGroup = null;
                spAudio.volume = 1.0f;
                spAudio.pitch = 1.0f;

                spAudio.maxDistance = 10.0f;
                spAudio.minDistance = 0.5f;

                spAudio.bypassReverbZones = false;
                spAudio.bypassListenerEffects = false;

                spAudio.clip = null;
                spAudio.playOnAwake = true;
                spAudio.loop = true;
                spAudio.mute = false;

                spAudio.dopplerLevel = 1.0f;
                spAudio.rolloffMode = AudioRolloffMode.Logarithmic;

                spAudio.priority = 128;
                spAudio.bypassEffects = false;

                // A spatialBlend of 0 leaves Unity's own 3D attenuation blend at fully 2D. Setting
                // spatialize to true still routes the source through the installed spatializer
                // plugin, which is where the SetSpatializerFloat values below are read.
                spAudio.spatialBlend = 0.0f;
                spAudio.spatialize = true;
                spAudio.panStereo = 0.0f;
                spAudio.reverbZoneMix = 1.0f;

                _bUnityVersionNAP = true;

                // The AudioSource name is the GameObject's name, so this renames the object
                // itself. That also stops the default-name check above from matching on later
                // Awakes. For example, the first processor becomes "RS3D_SP_0" and the counter
                // moves to 1.
                spAudio.name = "RS3D_SP_" + nCounter;
                nCounter++;
                _bErrorReported = false;
            } else {
                // Do nothing
            }
        }

        /// <summary>
        /// Coroutine that asks the shared manager to bump its shown count, then reads the count
        /// back. Only when that value is below 1 does it set the text and flag, wait fDuration
        /// seconds, and clear the flag. Otherwise it just yields one frame.
        /// </summary>
        private IEnumerator ShowMessage(string sMsg, float fDuration)
        {
            _theErrDisplayMgr.SetDisplayShownCount ();
            if (_theErrDisplayMgr.GetDisplayShownCount () < 1) {
                _bShowErrorMsg = true;
                _sMsgText = sMsg;

                yield return new WaitForSeconds(fDuration);

                _bShowErrorMsg = false;
            } else {
                yield return null;
            }
        }

        /// <summary>
        /// Uses the ID passed in rather than _fSoundSourceID, so the caller chooses which native
        /// entry is destroyed.
        /// </summary>
        internal void DestroySoundSourcePtr(float fSoundSourceID)
        {
            _theSwitcher.DestroySoundSourcePtr (fSoundSourceID);
        }

        internal AudioSource GetAudioSource()
        {
            return spAudio;
        }

        internal bool GetRealSpace3DRunning()
        {
            return _bRealSpace3DIsRunning;
        }

        internal string GetSourceName()
        {
            return _sSourceName;
        }

        internal float GetSoundSourceID()
        {
            return _fSoundSourceID;
        }

        internal string GetSoundSourceTag()
        {
            return _sSoundSourceTag;
        }

        /// <summary>
        /// Looks the pointer up by tag. SetSoundSourcePtr, by contrast, stores it under a float ID.
        /// </summary>
        internal unsafe void* GetSoundSourcePtr()
        {
            return _theSwitcher.GetSoundSourcePtr (_sSoundSourceTag);
        }

        internal string GetSoundProcessorName()
        {
            return spAudio.name;
        }

        private bool GetUnityNAPVersion()
        {
            return _theSwitcher.IsUnityNAPVersion ();
        }

        /// <summary>
        /// Forwards the query for the tagged source and returns the switcher's value unchanged.
        /// </summary>
        internal double QuerySoundSourceRT60Value()
        { 
            return _theSwitcher.QuerySoundSourceRT60Value (_sSoundSourceTag);
        }

        /// <summary>
        /// Forwards every setting for the tagged source to the switcher in the same order it
        /// received them.
        /// </summary>
        internal void ResetSoundSource(bool bDopplerDamper, bool bFastSpatialization, bool bIsPlaying, double lfDirectArrival, double lfEarlyReflections, double lfLateTail)
        {
            _theSwitcher.ResetSoundSource (_sSoundSourceTag, bDopplerDamper, bFastSpatialization, bIsPlaying, lfDirectArrival, lfEarlyReflections, lfLateTail);
        }

        internal void SetAmbisonicIndex(float fSoundSourceID)
        {
            _theSwitcher.SetAmbisonicIndex (fSoundSourceID);
        }

        /// <summary>
        /// With true, this writes the same spatializer flags as SetRealSpace3DRunning(true): index,
        /// running 1, both combo flags 0, Play3DSound 0, Bypass 1. Unlike that method, it does not
        /// update _bRealSpace3DIsRunning, so GetRealSpace3DRunning keeps its old value.
        /// </summary>
        internal void SetPlay3DSound(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 1.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 1.0f);
            } else { 
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        /// <summary>
        /// Plain ambisonic mode on the decoder parameters. True sets the ambisonics-running flag
        /// and Bypass to 1 and clears the combo and 3D flags. False writes 0 to every flag but
        /// still sends the current index.
        /// </summary>
        internal void SetRealSpaceAmbisonicsRunning(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 1.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Bypass, 1.0f);
            } else { 
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Bypass, 0.0f);
            }
        }

        /// <summary>
        /// Same as the plain ambisonic setter, except that true raises the combo flag instead of
        /// the ambisonics-running flag. Calling one after the other therefore leaves only the last
        /// one's flag set.
        /// </summary>
        internal void SetRealSpaceAmbisonicsComboRunning(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 1.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Bypass, 1.0f);
            } else { 
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.Bypass, 0.0f);
            }
        }

        /// <summary>
        /// Writes only the combo-mode value (1 or 0) and touches no running flags, so it can be set
        /// before or after SetRealSpaceAmbisonicsComboRunning.
        /// </summary>
        internal void SetRealSpaceAmbisonicsComboType(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsComboMode, 1.0f);
            } else {
                spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsComboMode, 0.0f);
            }
        }

        /// <summary>
        /// Spatializer combo mode. True raises the combo flag and Bypass and clears the plain
        /// running flag. False clears every flag, just as the other spatializer setters do.
        /// </summary>
        internal void SetRealSpace3DComboRunning(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 1.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 1.0f);
            } else { 
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        /// <summary>
        /// Writes only the spatializer combo-mode value, leaving the running flags as they are.
        /// </summary>
        internal void SetRealSpace3DComboType(bool bFlag)
        {
            if (bFlag == true) {
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceComboMode, 1.0f);
            } else {
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceComboMode, 0.0f);
            }
        }

        /// <summary>
        /// The only method that records the running state read back by GetRealSpace3DRunning. It
        /// then writes the matching spatializer flag group, with Bypass following bFlag.
        /// </summary>
        internal void SetRealSpace3DRunning(bool bFlag)
        {
            _bRealSpace3DIsRunning = bFlag;

            if (bFlag == true) {
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 1.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 1.0f);
            } else { 
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetSourceName(string sSourceName)
        {
            _sSourceName = sSourceName;
        }

        /// <summary>
        /// Draws a new random index and writes it to the ambisonic decoder. Calling it again
        /// replaces _fSoundSourceID, and the mode setters send the newest value.
        /// </summary>
        internal void SetSoundSourceID_Ambisonic()
        {
            _fSoundSourceID = Random.Range (0.0f, 1.0f);

            spAudio.SetAmbisonicDecoderFloat ((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
        }

        /// <summary>
        /// Same as the ambisonic version, but it writes the index to the spatializer parameter
        /// instead.
        /// </summary>
        internal void SetSoundSourceID_Spatializer()
        {
            _fSoundSourceID = Random.Range (0.0f, 1.0f);

            spAudio.SetSpatializerFloat ((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
        }

        /// <summary>
        /// Stores the pointer under the ID the caller passes, which need not be _fSoundSourceID.
        /// </summary>
        internal unsafe void SetSoundSourcePtr(float fSoundSourceID, void* pSoundSourcePtr)
        {
            _theSwitcher.SetSoundSourcePtr (fSoundSourceID, pSoundSourcePtr);
        }

        internal void SetSoundSourceTag(string sSoundSourceTag)
        {
            _sSoundSourceTag = sSoundSourceTag;
        }

        /// <summary>
        /// Fetches the switcher singleton again before using it. That way this overload still
        /// reaches the switcher if it is called while _theSwitcher has not yet been set by Awake.
        /// The returned status comes straight from the switcher.
        /// </summary>
        internal RealSpace3D_StatusCodes.vsSTATUS StartSoundSource(float fSoundRange_MinDist, float fSoundRange_MaxDist, bool bFastSpatialization, bool bDopplerDamper, bool bUseHRTFInterpolation, string sVirtualRoomID, bool bShowRT60)
        {
            _theSwitcher = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;

            return _theSwitcher.SetSoundSource (_sSoundSourceTag, fSoundRange_MinDist, fSoundRange_MaxDist, bFastSpatialization, bDopplerDamper, bUseHRTFInterpolation, sVirtualRoomID, bShowRT60);
        }

        /// <summary>
        /// Ambisonic overload. It uses the cached _theSwitcher as it stands, so it relies on Awake
        /// or the other overload having set it.
        /// </summary>
        internal vsSTATUS StartSoundSource(int nAmbisonicsType, float fSoundRange_MinDist, float fSoundRange_MaxDist)
        {
            return _theSwitcher.SetSoundSource (_sSoundSourceTag, nAmbisonicsType, fSoundRange_MinDist, fSoundRange_MaxDist);
        }

        internal void SetVirtualRoomID(string sVirtualRoomID)
        {
            _theSwitcher.SetVirtualRoomID (_sSoundSourceTag, sVirtualRoomID);
        }

        /// <summary>
        /// Breaks the vectors and listener transform into separate floats. The order is room centre
        /// xyz, source xyz, listener world position xyz, then listener rotation as w, x, y, z.
        /// theAudioListener must not be null, because its transform is read six times.
        /// </summary>
        internal void UpdateSourcePosition(Vector3 theRoomCenter, Vector3 theSoundSource, RealSpace3D_AudioListener theAudioListener)
        {
            _theSwitcher.UpdateSourcePosition (_sSoundSourceTag, theRoomCenter.x, theRoomCenter.y, theRoomCenter.z, theSoundSource.x, theSoundSource.y, theSoundSource.z, theAudioListener.transform.position.x, theAudioListener.transform.position.y, theAudioListener.transform.position.z, theAudioListener.transform.rotation.w, theAudioListener.transform.rotation.x, theAudioListener.transform.rotation.y, theAudioListener.transform.rotation.z);
        }

        /// <summary>
        /// Static counter shared by every instance and read only in Awake to number default-named
        /// objects. Nothing shown resets it, so the numbers keep rising for as long as the static
        /// value lives.
        /// </summary>
        static int nCounter = 0;
    }
}
