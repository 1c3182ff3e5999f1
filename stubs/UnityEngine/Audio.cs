// Stand-in for Unity (UnityEngine): audio sources and clips as state that the host's frames
// advance (nothing is heard), a small 16-bit PCM .wav reader, AudioSettings, Microphone and
// the mixer's groups.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public struct AudioConfiguration
    {
        public int dspBufferSize;
        public int sampleRate;
    }

    public sealed class AudioClip : Object
    {
        private float[] _theData;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;


        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples <= 0)
                throw new ArgumentException("Length, channels and frequency of an AudioClip must be greater than 0.");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _theData = new float[lengthSamples * channels] };
        }

        // Interleaved samples from offsetSamples (a sample frame index) on.
        public bool GetData(float[] data, int offsetSamples)
        {
            // Reading past the clip's end fills the rest of data with zeros here, whereas Unity
            // wraps around and reads on from the clip's start.
            int nStart = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = nStart + i < _theData.Length ? _theData[nStart + i] : 0f;
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            // Samples that run past the clip's end are dropped here, whereas Unity wraps them
            // around to the clip's start.
            int nStart = offsetSamples * channels;
            for (int i = 0; i < data.Length && nStart + i < _theData.Length; i++) _theData[nStart + i] = data[i];
            return true;
        }

        // RIFF/WAVE with 16-bit PCM samples.
        internal static AudioClip FromWav(string sName, byte[] b)
        {
            int nChannels = 0, nRate = 0, nBits = 0;
            for (int n = 12; n + 8 <= b.Length;)
            {
                string sId = System.Text.Encoding.ASCII.GetString(b, n, 4);
                int nSize = BitConverter.ToInt32(b, n + 4);
                if (sId == "fmt ")
                {
                    nChannels = BitConverter.ToInt16(b, n + 10);
                    nRate = BitConverter.ToInt32(b, n + 12);
                    nBits = BitConverter.ToInt16(b, n + 22);
                }
                else if (sId == "data" && nBits == 16 && nChannels > 0)
                {
                    int nCount = Math.Min(nSize, b.Length - n - 8) / 2;
                    AudioClip theClip = Create(sName, Math.Max(1, nCount / nChannels), nChannels, nRate, false);
                    for (int i = 0; i < nCount; i++) theClip._theData[i] = BitConverter.ToInt16(b, n + 8 + i * 2) / 32768f;
                    return theClip;
                }
                n += 8 + nSize + (nSize & 1);
            }
            Debug.LogError("The audio file " + sName + " is not a 16-bit PCM wave file.");
            return null;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> _thePlaying = new List<AudioSource>();

        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float[] m_SpatializerFloats = new float[16];
        [SerializeField] private float[] m_AmbisonicDecoderFloats = new float[16];
        private bool _bPlaying, _bPaused;
        private float _fTime, _fDelay, _fOneShotLeft;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }

        public bool isPlaying => (_bPlaying && !_bPaused) || _fOneShotLeft > 0f;

        public float time
        {
            get => _fTime;
            set => _fTime = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length);
        }

        public int timeSamples
        {
            get => m_Clip == null ? 0 : (int)(_fTime * m_Clip.frequency);
            set => time = m_Clip == null ? 0f : (float)value / m_Clip.frequency;
        }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            _bPlaying = true;
            _bPaused = false;
            _fDelay = 0f;
            if (!_thePlaying.Contains(this)) _thePlaying.Add(this);
        }

        /// <summary>
        /// The delay is read here as samples at the clip's own frequency, whereas Unity counts it
        /// in samples at 44100 Hz.
        /// </summary>
        public void Play(ulong delay) { Play(); _fDelay = m_Clip == null ? 0f : (float)delay / m_Clip.frequency; }
        public void PlayDelayed(float delay) { Play(); _fDelay = delay; }
        public void PlayScheduled(double time) { Play(); _fDelay = (float)Math.Max(0.0, time - AudioSettings.dspTime); }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored here, whereas in Unity it scales the loudness of the one-shot.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            _fOneShotLeft = Math.Max(_fOneShotLeft, clip.length);
            if (!_thePlaying.Contains(this)) _thePlaying.Add(this);
        }

        public void Pause() { if (_bPlaying) _bPaused = true; }
        public void UnPause() { _bPaused = false; }

        public void Stop()
        {
            _bPlaying = false;
            _bPaused = false;
            _fTime = 0f;
            _fOneShotLeft = 0f;
            _thePlaying.Remove(this);
        }

        public bool SetSpatializerFloat(int index, float value) => SetParameter(m_SpatializerFloats, index, value);
        public bool GetSpatializerFloat(int index, out float value) => GetParameter(m_SpatializerFloats, index, out value);
        public bool SetAmbisonicDecoderFloat(int index, float value) => SetParameter(m_AmbisonicDecoderFloats, index, value);
        public bool GetAmbisonicDecoderFloat(int index, out float value) => GetParameter(m_AmbisonicDecoderFloats, index, out value);

        private static bool SetParameter(float[] theValues, int index, float value)
        {
            if (index < 0 || index >= theValues.Length) return false;
            theValues[index] = value;
            return true;
        }

        private static bool GetParameter(float[] theValues, int index, out float value)
        {
            value = index >= 0 && index < theValues.Length ? theValues[index] : 0f;
            return index >= 0 && index < theValues.Length;
        }

        // A source plays on awake when it is enabled in play mode, and stops when disabled.
        internal override void OnStandInEnable() { if (Application.isPlaying && m_PlayOnAwake) Play(); }
        internal override void OnStandInDisable() => Stop();

        // The host's frames move the play position; a clip that does not loop stops at its end.
        internal static void AdvanceAll(float fDelta)
        {
            AudioSettings.dspTime += fDelta;
            foreach (AudioSource s in _thePlaying.ToList())
            {
                if (s._bDestroyed) { _thePlaying.Remove(s); continue; }
                if (s._fOneShotLeft > 0f) s._fOneShotLeft = Math.Max(0f, s._fOneShotLeft - fDelta);
                if (!s._bPlaying || s._bPaused) continue;
                if (s._fDelay > 0f) { s._fDelay -= fDelta; continue; }
                if (s.m_Clip == null) { s.Stop(); continue; }
                s._fTime += fDelta * Math.Abs(s.m_Pitch);
                if (s._fTime < s.m_Clip.length) continue;
                if (s.m_Loop && s.m_Clip.length > 0f) s._fTime %= s.m_Clip.length;
                else s.Stop();
            }
        }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// This is a fixed value here, whereas Unity reports the rate of the current output device.
        /// </summary>
        public static int outputSampleRate => 48000;
        public static double dspTime { get; internal set; }

        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
        {
            // These sizes are fixed here, whereas Unity reports the buffer that the audio system
            // is configured with.
            bufferLength = 1024;
            numBuffers = 4;
        }

    }

    // No device records here: Start gives a silent clip.
    public static class Microphone
    {
        /// <summary>
        /// deviceName and loop are ignored here, whereas in Unity loop makes recording wrap back to
        /// the clip's start once the clip is full.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) => AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : UnityEngine.Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixer : UnityEngine.Object
    {
        private readonly List<AudioMixerGroup> _theGroups = new List<AudioMixerGroup>();

        public AudioMixer(params string[] theGroupPaths)
        {
            foreach (string s in theGroupPaths.DefaultIfEmpty("Master")) _theGroups.Add(new AudioMixerGroup { name = s, audioMixer = this });
        }

        // Groups whose path contains the text, as Unity matches sub-paths.
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _theGroups.Where(g => string.IsNullOrEmpty(subPath) || g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
    }
}
