// Stand-in for Unity's audio: AudioClip, AudioSource, AudioMixer (not the real engine); nothing is heard, time and length are real
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13 }

    public partial class AudioClip : Object
    {
        public float length { get; internal set; }

        // Length from the bytes: WAV header, MP3 frames (NAudio), OGG (NVorbis).
        internal static AudioClip FromBytes(byte[] data, string name)
        {
            var clip = new AudioClip { name = name };
            try { clip.length = Length(data ?? new byte[0]); }
            catch (Exception e) { Debug.LogError("Error: Cannot create FMOD::Sound instance for clip \"" + name + "\" (" + e.Message + ")"); }
            return clip;
        }

        static float Length(byte[] d)
        {
            if (d.Length >= 12 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'A')
            {
                int byteRate = 0, i = 12;
                while (i + 8 <= d.Length)
                {
                    int size = BitConverter.ToInt32(d, i + 4);
                    if (d[i] == 'f' && d[i + 1] == 'm' && d[i + 2] == 't') byteRate = BitConverter.ToInt32(d, i + 12);
                    if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                        return byteRate > 0 ? (float)Math.Min(size, d.Length - i - 8) / byteRate : 0;
                    i += 8 + size + (size & 1);
                }
                return 0;
            }
            if (d.Length >= 4 && d[0] == 'O' && d[1] == 'g' && d[2] == 'g' && d[3] == 'S')
            {
                using var vr = new NVorbis.VorbisReader(new MemoryStream(d), true);
                return (float)vr.TotalTime.TotalSeconds;
            }
            var ms = new MemoryStream(d);
            if (d.Length >= 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                ms.Position = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            double seconds = 0;
            Mp3Frame f;
            while ((f = Mp3Frame.LoadFromStream(ms, false)) != null) seconds += (double)f.SampleCount / f.SampleRate;
            return (float)seconds;
        }
    }

    public partial class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> playing = new List<AudioSource>();
        static AudioSource() => Engine.AudioTick += Tick;
        AudioClip _clip;
        [NonSerialized] bool _playing;

        public AudioClip clip { get => _clip; set { _clip = value; time = 0; } }
        public float time { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => _playing;

        public void Play()
        {
            // An inactive or disabled source returns silently here, where Unity logs a warning
            // that it cannot play a disabled audio source.
            if (_clip == null || go is null || !isActiveAndEnabled) return;
            // A source that is already playing keeps its time here, while Unity's Play restarts
            // the clip from the beginning.
            _playing = true;
            if (!playing.Contains(this)) playing.Add(this);
        }
        public void Pause() => _playing = false;
        public void UnPause() { if (_clip != null) Play(); }
        public void Stop() { _playing = false; time = 0; }

        // Advances playing sources with real (unscaled) time times pitch; a clip that reaches its end stops.
        static void Tick(float dt)
        {
            foreach (var s in playing.ToArray())
            {
                if (s == null || !s.isActiveAndEnabled) { if (s is not null) s._playing = false; playing.Remove(s); continue; }
                if (!s._playing || s._clip == null) { s._playing = false; playing.Remove(s); continue; }
                s.time += dt * s.pitch;
                if (s.time < s._clip.length) continue;
                if (s.loop && s._clip.length > 0) s.time %= s._clip.length;
                else { s._playing = false; s.time = 0; playing.Remove(s); }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Every name is accepted and true is returned. Unity returns false for a name that is not
        /// an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }

    public partial class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; } = new AudioMixer();
    }
}
