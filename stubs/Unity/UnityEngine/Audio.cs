// Stand-in for the Unity engine's audio: AudioClip holds its samples, AudioSource plays by the
// clock of the frame loop (nothing is heard), Microphone records silence.
using System;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = start + i < data.Length ? data[start + i] : 0f;
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length && start + i < data.Length; i++) data[start + i] = buffer[i];
            return true;
        }

        /// <summary>A WAV file's samples and format; other formats are a silent clip of one second.</summary>
        internal static AudioClip FromFile(string file) => FromBytes(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        internal static AudioClip FromBytes(string name, byte[] b)
        {
            if (b.Length > 44 && b[0] == 'R' && b[1] == 'I' && b[8] == 'W')
            {
                int ch = BitConverter.ToInt16(b, 22), freq = BitConverter.ToInt32(b, 24), bits = BitConverter.ToInt16(b, 34);
                for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
                {
                    if (b[i] != 'd' || b[i + 1] != 'a' || b[i + 2] != 't' || b[i + 3] != 'a') continue;
                    int n = Math.Min(BitConverter.ToInt32(b, i + 4), b.Length - i - 8) / Math.Max(1, bits / 8);
                    var clip = Create(name, n / Math.Max(1, ch), Math.Max(1, ch), freq, false);
                    for (int k = 0; k < n && bits == 16; k++) clip.data[k] = BitConverter.ToInt16(b, i + 8 + 2 * k) / 32768f;
                    return clip;
                }
            }
            return Create(name, 44100, 1, 44100, false);
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt, pausedTime;
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>True after Play until Stop/Pause or until the clip's length has passed (unless looping).</summary>
        public bool isPlaying => playing && !paused && clip != null && (loop || Time.time - startedAt < clip.length);
        public float time
        {
            // Pitch is not applied, so the position moves one second per second of Time.time,
            // unlike Unity, where a higher pitch plays faster.
            get => clip == null ? 0 : paused ? pausedTime : playing ? (loop && clip.length > 0 ? (Time.time - startedAt) % clip.length : Math.Min(Time.time - startedAt, clip.length)) : 0;
            set => startedAt = Time.time - value;
        }
        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        /// <summary>
        /// Does nothing, unlike Unity, which plays the clip once alongside whatever is already
        /// playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { pausedTime = time; paused = true; } }
        public void UnPause() { if (paused) { paused = false; startedAt = Time.time - pausedTime; } }
    }

    public static class Microphone
    {
        static string recording;
        static AudioClip clip;
        /// <summary>Set by the host: the microphones the device has.</summary>
        public static string[] devices { get; set; } = { "Microphone" };
        /// <summary>Records into a clip of silence of the given length.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = deviceName ?? "";
            return clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
        }
        public static void End(string deviceName) => recording = null;
        public static bool IsRecording(string deviceName) => recording != null && (string.IsNullOrEmpty(deviceName) || recording == deviceName || recording == "");
    }
}
