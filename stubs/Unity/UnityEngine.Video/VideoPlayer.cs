// Stand-in for UnityEngine.Video: VideoClip and VideoPlayer. The player reads the size and length
// of an MP4 from its header, prepares in a later frame and keeps time by the frame loop's clock;
// no picture is decoded.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        internal string originalPath;
        public uint width, height;
        /// <summary>
        /// frameRate stays at this default, because ReadHeader doesn't read it from the file as
        /// Unity does.
        /// </summary>
        public double length, frameRate = 25;
        internal static VideoClip FromFile(string f) { ReadHeader(f, out var w, out var h, out var l); return new VideoClip { originalPath = f, width = w, height = h, length = l }; }
        internal static void ReadHeader(string file, out uint w, out uint h, out double length)
        {
            w = h = 0; length = 0;
            byte[] b;
            try { b = File.ReadAllBytes(file); } catch (Exception) { return; }
            var s = Encoding.ASCII.GetString(b);
            int i = s.IndexOf("mvhd", StringComparison.Ordinal);
            if (i >= 0 && i + 32 < b.Length)
            {
                bool v1 = b[i + 4] == 1;
                int o = i + 8 + (v1 ? 16 : 8);
                uint scale = BE(b, o);
                double dur = v1 ? BE(b, o + 4) * 4294967296.0 + BE(b, o + 8) : BE(b, o + 4);
                if (scale > 0) length = dur / scale;
            }
            for (i = s.IndexOf("tkhd", StringComparison.Ordinal); i >= 4; i = s.IndexOf("tkhd", i + 4, StringComparison.Ordinal))
            {
                int end = i - 4 + (int)BE(b, i - 4);
                if (end > b.Length || end < i + 8) break;
                w = BE(b, end - 8) >> 16; h = BE(b, end - 4) >> 16;
                if (w > 0 && h > 0) return;
            }
        }
        static uint BE(byte[] d, int i) => (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]);
    }

    public enum VideoSource { VideoClip, Url }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        VideoClip mClip;
        string mUrl;
        bool prepared, playing, paused;
        float startedAt, pausedAt;
        public VideoSource source { get; set; }
        public VideoClip clip { get => mClip; set { mClip = value; source = VideoSource.VideoClip; prepared = false; } }
        /// <summary>A player that plays on awake prepares and plays once it has its url.</summary>
        public string url { get => mUrl; set { mUrl = value; source = VideoSource.Url; prepared = false; if (playOnAwake) Play(); } }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPrepared => prepared;
        public uint width { get; private set; }
        public uint height { get; private set; }
        public double length { get; private set; }
        public float frameRate { get; private set; } = 25;
        public bool isPaused => paused;
        public bool isPlaying => playing && !paused && (isLooping || Time.time - startedAt < length);
        public double time
        {
            get
            {
                if (!playing) return 0;
                double t = paused ? pausedAt : Time.time - startedAt;
                return isLooping && length > 0 ? t % length : Math.Min(t, length);
            }
            set { if (paused) pausedAt = (float)value; else startedAt = Time.time - (float)value; }
        }
        public long frame => (long)(time * frameRate);
        public ulong frameCount => (ulong)(length * frameRate);

        /// <summary>Reads the clip's or file's size and length and completes in a later frame.</summary>
        public void Prepare()
        {
            if (prepared) return;
            if (source == VideoSource.Url)
            {
                // An unreadable or unparsable file leaves size and length at 0 and still completes
                // preparation, whereas Unity reports it through errorReceived instead.
                VideoClip.ReadHeader(mUrl, out var w, out var h, out var l);
                width = w; height = h; length = l;
            }
            else if (mClip != null) { width = mClip.width; height = mClip.height; length = mClip.length; frameRate = (float)mClip.frameRate; }
            UnityStub.Host.Post(() => { if (this && !prepared) { prepared = true; prepareCompleted?.Invoke(this); } });
        }
        public void Play()
        {
            if (!prepared) Prepare();
            if (paused) { paused = false; startedAt = Time.time - pausedAt; return; }
            // The clock starts at once, even before prepareCompleted fires, whereas Unity begins
            // playing only after preparation completes.
            playing = true; startedAt = Time.time;
        }
        public void Pause() { if (!playing || paused) return; pausedAt = (float)time; paused = true; }
        public void Stop() { playing = paused = false; prepared = false; }
    }
}
