/*
 * Binds one Unity AudioSource to the RealSpace3D native backend. It does this through the
 * platform-switcher singleton, and the component is hidden from the editor's Add Component menu,
 * Hierarchy and Inspector. Each source carries two keys: a random float ID, and a string tag. The
 * float ID is written into the AudioSource's spatializer or ambisonic-decoder parameters so the
 * audio plugin can tell sources apart, and it also keys the native pointer store. The string tag
 * keys the switcher calls: start, reset, room assignment, position updates and the RT60 query. The
 * expected order is Awake, then CreateSoundProcessor, then SetSoundSourceTag and a
 * SetSoundSourceID_ method, before any start, mode or position call.
 */
using System;
using UnityEngine;
using RealSpace3D;
using UnityEngine.Audio;

namespace RealSpace3D
{
    [Serializable]


    [ExecuteInEditMode]
    [AddComponentMenu("")]                                          // hide script from Editor-AddCompontent menu

    public class RealSpace3D_SoundProcessor_New : MonoBehaviour    {

        /// <summary>
        /// Stays null until CreateSoundProcessor runs, and every spatializer, decoder and name call
        /// below dereferences it.
        /// </summary>
        [HideInInspector]
        public AudioSource                              spAudio                 = null;

        /// <summary>
        /// Logging singleton, fetched in Awake.
        /// </summary>
        private RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler          theLogHandler;
        /// <summary>
        /// Backend that receives every tag-keyed and ID-keyed call; it is assigned in Awake and
        /// assigned again in the first StartSoundSource overload.
        /// </summary>
        private RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher    _theSwitcher;
        /// <summary>
        /// Mirrors the last value passed to SetRealSpace3DRunning; SetPlay3DSound writes the same
        /// plugin flags but leaves this field unchanged.
        /// </summary>
        private bool                                    _bRealSpace3DIsRunning  = false;
        /// <summary>
        /// Random value set by a SetSoundSourceID_ method; until then it is 0, and that 0 is what
        /// the mode setters would write as the plugin index.
        /// </summary>
        private float                                   _fSoundSourceID         = 0.0f;
        /// <summary>
        /// Error display singleton, fetched when the component is constructed rather than in Awake.
        /// </summary>
        private RealSpace3DAudioSourceErrDisplayMgr.RealSpace3D_AudioSource_ErrDisplayMgr     _theErrDisplayMgr
                                                                                = RealSpace3DAudioSourceErrDisplayMgr.RealSpace3D_AudioSource_ErrDisplayMgr.Instance;
        /// <summary>
        /// Name kept only for callers of GetSourceName; nothing here derives it from the GameObject
        /// or AudioSource name.
        /// </summary>
        private string                                  _sSourceName            = null;
        /// <summary>
        /// Key passed to the switcher for start, reset, room, RT60, pointer lookup and position
        /// calls, so it must be set before any of them.
        /// </summary>
        private string                                  _sSoundSourceTag        = null;
        private void Awake()
        {
            // Singletons are cached here, so methods that use _theSwitcher fail if they are called
            // on a component whose Awake has not run.
            _theSwitcher    = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;
            theLogHandler   = RealSpace3DLoggerHandler.RealSpace3D_LoggerHandler.Instance;

            // Hides the component in both Hierarchy and Inspector.
            this.hideFlags      = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
        }

        // ---------------------------------------------------------------------
        internal void CreateSoundProcessor()
        {
            // GetComponent returns null when the GameObject has no AudioSource, and the next line
            // would then throw a NullReferenceException.
            spAudio  =  transform .GetComponent < AudioSource > ();
            transform .name = spAudio.name;
        }
        // ---------------------------------------------------------------------
        internal void DestroySoundSourcePtr(float fSoundSourceID)
        {
            // Releases the native pointer registered under this float ID by SetSoundSourcePtr; the
            // lookup in GetSoundSourcePtr is keyed by tag instead.
            _theSwitcher.DestroySoundSourcePtr(fSoundSourceID);
        }
        // ---------------------------------------------------------------------
        internal AudioSource GetAudioSource()
        {
            // Returns the AudioSource cached by CreateSoundProcessor, or null before that call.
            return spAudio;
        }

        internal bool GetRealSpace3DRunning()
        {
            // Reflects only SetRealSpace3DRunning calls, not the combo or ambisonic modes.
            return _bRealSpace3DIsRunning;
        }

        internal string GetSourceName()
        {
            return _sSourceName;
        }

        internal float GetSoundSourceID()
        {
            // Returns 0 until a SetSoundSourceID_ method has run.
            return _fSoundSourceID;
        }

        internal string GetSoundSourceTag()
        {
            return _sSoundSourceTag;
        }

        internal unsafe void* GetSoundSourcePtr()
        {
            // Native pointer looked up by tag, while the Set and Destroy pointer methods key by
            // the float ID, so both keys must refer to the same source.
            return _theSwitcher.GetSoundSourcePtr( _sSoundSourceTag );
        }

        internal string GetSoundProcessorName()
        {
            // Component.name is the owning GameObject's name, so this matches the name
            // CreateSoundProcessor assigned.
            return spAudio.name;
        }
        /// <summary>
        /// <function> GetUnityNAPVersion </function>
        /// <return> bool </return>
        /// <describ>  get boolean value as return value </describ>
        /// </summary>
        private bool GetUnityNAPVersion()
        {
            // Forwards the switcher's platform check.
            return _theSwitcher.IsUnityNAPVersion();
        }

        internal double QuerySoundSourceRT60Value()
        {
            // Asks the backend for the reverb time of the source registered under the current tag.
            return _theSwitcher.QuerySoundSourceRT60Value(_sSoundSourceTag);
        }

        internal void ResetSoundSource(
            bool    bDopplerDamper, 
            bool    bFastSpatialization, 
            bool    bIsPlaying, 
            double  lfDirectArrival, 
            double  lfEarlyReflections, 
            double  lfLateTail )
        {
            // Reapplies the flags and the direct, early-reflection and late-tail levels to the
            // source under this tag; the switcher's parameter order differs from this method's,
            // with the Doppler flag second here.
            _theSwitcher.ResetSoundSource(
                _sSoundSourceTag, 
                bDopplerDamper, 
                bFastSpatialization, 
                bIsPlaying, 
                lfDirectArrival, 
                lfEarlyReflections, 
                lfLateTail);
        }

        internal void SetAmbisonicIndex(
            float fSoundSourceID )
        {
            // Sets the ambisonic index on the switcher directly and does not touch the
            // AudioSource's decoder parameters.
            _theSwitcher.SetAmbisonicIndex(fSoundSourceID );
        }

        internal void SetPlay3DSound(bool bFlag)
        {
            // These two flags are cleared before the branch, and each branch writes them to 0
            // again.
            spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
            spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
            // The true branch writes the same values as SetRealSpace3DRunning(true): index,
            // running 1, combo flags 0, Bypass 1.
            if ( bFlag == true)
            {
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex,  _fSoundSourceID );
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 1.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 1.0f);
            }
            else
            {
                // Off state: the index is still written, and every mode flag and Bypass end at 0.
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetRealSpaceAmbisonicsRunning(bool bFlag)
        {
            // Ambisonic-decoder counterpart of SetRealSpace3DRunning: only the ambisonics running
            // flag is 1, the 3D and combo flags are 0, and Bypass is 1.
            if( bFlag == true )
            {
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 1.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Bypass, 1.0f);
            }
            else
            {
                // Disables every decoder mode flag and Bypass while leaving the index set.
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetRealSpaceAmbisonicsComboRunning(bool bFlag)
        {
            // Turns on combo mode on the decoder with ambisonics-only mode off; in every setter,
            // Bypass tracks whether a mode is on.
            if( bFlag == true )
            {
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 1.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Bypass, 1.0f);
            }
            else
            {
                // Same off state as SetRealSpaceAmbisonicsRunning(false), so either method can
                // shut down the decoder.
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceComboIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Play3DSound, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpace3DIsRunning, 0.0f);
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetRealSpaceAmbisonicsComboType(bool bFlag)
        {
            // Writes only the combo mode selector, 1 or 0, and leaves the running flags as they
            // are.
            if( bFlag )
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsComboMode, 1.0f);
            else
                spAudio.SetAmbisonicDecoderFloat((int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsComboMode,  0.0f);
        }

        internal void SetRealSpace3DComboRunning(bool bFlag)
        {
            // Spatializer combo mode: the plain running flag is 0, the combo flag is 1, and Bypass
            // is 1.
            if (bFlag == true)
            {
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 1.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 1.0f);
            }
            else
            {
                // Off state, identical to SetRealSpace3DRunning(false) except that the cached
                // running bool is left unchanged.
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetRealSpace3DComboType(bool bFlag)
        {
            // Selects the spatializer combo mode with a 1 or 0 flag, independent of whether combo
            // is running.
            if (bFlag == true)
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceComboMode, 1.0f);
            else
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceComboMode, 0.0f);
        }

        internal void SetRealSpace3DRunning(bool bFlag)
        {
            // Cached before the plugin writes, so GetRealSpace3DRunning reflects the request even
            // if a following call throws.
            _bRealSpace3DIsRunning = bFlag;
            // Spatializer 3D mode: the index and running flag are set, Play3DSound and both combo
            // flags are cleared, and Bypass is 1.
            if ( bFlag == true )
            {
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID );
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 1.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 1.0f);
            }
            else
            {
                // Every spatializer mode flag and Bypass go to 0; the index stays so the plugin
                // still has this source's ID.
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Play3DSound, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsAmbisonicComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIsComboRunning, 0.0f);
                spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.Bypass, 0.0f);
            }
        }

        internal void SetSourceName(string sSourceName)
        {
            // Only stored here; it does not rename the GameObject.
            _sSourceName = sSourceName;
        }

        internal void SetSoundSourceID_Ambisonic()
        {
            // Unity's float Random.Range includes both ends, so the ID lies in [0, 1] and can
            // equal 0. Each call replaces the ID, and later mode setters send the new value.
            _fSoundSourceID = UnityEngine.Random.Range(0.0f, 1.0f);
            // Sends the new ID to the ambisonic decoder only; the spatializer index is updated the
            // next time a spatializer mode setter runs.
            spAudio.SetAmbisonicDecoderFloat( (int)RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIndex, _fSoundSourceID);
        }

        internal void SetSoundSourceID_Spatializer()
        {
            // Same random scheme as the ambisonic variant, written to the spatializer index
            // instead.
            _fSoundSourceID = UnityEngine.Random.Range(0.0f, 1.0f);
            spAudio.SetSpatializerFloat((int)RealSpaceProcessParams.RealSpaceIndex, _fSoundSourceID);
        }

        internal unsafe void SetSoundSourcePtr(float fSoundSourceID, void* pSoundSourcePtr)
        {
            // Registers the pointer under the float ID supplied by the caller, which can differ
            // from _fSoundSourceID.
            _theSwitcher.SetSoundSourcePtr( fSoundSourceID, pSoundSourcePtr);
        }

        internal void SetSoundSourceTag(string sSoundSourceTag)
        {
            // Must be set before the StartSoundSource, ResetSoundSource, SetVirtualRoomID,
            // UpdateSourcePosition, RT60 and pointer-lookup calls, since all of them pass this
            // tag.
            _sSoundSourceTag = sSoundSourceTag;
        }

        internal RealSpace3D_StatusCodes.vsSTATUS StartSoundSource(
            float   fSoundRange_MinDist, 
            float   fSoundRange_MaxDist, 
            bool    bFastSpatialization, 
            bool    bDopplerDamper,
            bool    bUseHRTFInterpolation, 
            string  sVirtualRoomID,
            bool    bShowRT60)
        {
            // Fetches the singleton again, so this overload does not depend on Awake having
            // assigned _theSwitcher.
            _theSwitcher = RealSpace3DPlatformSwitcher.RealSpace3D_PlatformSwitcher.Instance;
            // Float distances are widened to double for the backend, and the backend's status code
            // is returned unchanged to the caller.
            return _theSwitcher.SetSoundSource(   _sSoundSourceTag,
                                                   (double)fSoundRange_MinDist,
                                                   (double)fSoundRange_MaxDist,
                                                   bFastSpatialization,
                                                   bDopplerDamper,
                                                   bUseHRTFInterpolation,
                                                   sVirtualRoomID,
                                                   bShowRT60);
        }

        internal RealSpace3D_StatusCodes.vsSTATUS StartSoundSource(
            int   nAmbisonicsType,
            float fSoundRange_MinDist,
            float fSoundRange_MaxDist 
        )
        {
            // Ambisonic overload: it takes an ambisonics type instead of spatialization flags, and
            // uses the switcher cached in Awake.
            return _theSwitcher.SetSoundSource(   _sSoundSourceTag,
                                                   nAmbisonicsType,
                                                   (double)fSoundRange_MinDist,
                                                   (double)fSoundRange_MaxDist);
        }

        internal void SetVirtualRoomID(string sVirtualRoomID)

        {
            // Moves the source under the current tag to another virtual room.
            _theSwitcher.SetVirtualRoomID(_sSoundSourceTag, sVirtualRoomID );
        }

		internal void UpdateSourcePosition(Vector3 theRoomCenter,
                                           Vector3 theSoundSource,                  
                                           RealSpace3D_AudioListener theAudioListener)
        {
             // The room center, source position, listener world position and listener rotation are
             // flattened to scalars. The quaternion is passed in w, x, y, z order; for example, an
             // unrotated listener sends 1, 0, 0, 0. The listener position and rotation are read
             // fresh on each call.
             _theSwitcher.UpdateSourcePosition   (_sSoundSourceTag,

                                                 theRoomCenter.x, theRoomCenter.y, theRoomCenter.z,
                                                 theSoundSource.x, theSoundSource.y, theSoundSource.z,

                                                theAudioListener.transform.position.x,   theAudioListener.transform.position.y,   theAudioListener.transform.position.z, 
                                                theAudioListener.transform.rotation.w,   theAudioListener.transform.rotation.x,   theAudioListener.transform.rotation.y,   theAudioListener.transform.rotation.z);
        }
    }
}
