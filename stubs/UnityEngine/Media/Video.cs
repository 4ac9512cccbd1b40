// Stand-in for Unity's UnityEngine.Video.VideoPlayer and UnityEngine.AudioSource: playback state only, nothing decoded (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { RenderTexture = 2, MaterialOverride = 3 }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }

    // Prepare() completes on the next frame (size, length and frame rate read from an MP4/MOV header when the url
    // is such a file); while playing, time advances by Time.deltaTime each frame.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        static readonly List<VideoPlayer> busy = new List<VideoPlayer>();
        static VideoPlayer() => Engine.LateFrame += Tick;

        string u;
        bool preparing;
        [NonSerialized] bool awaiting;
        double length;
        RenderTexture frameTexture;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public string url { get => u; set { u = value; Stop(); } }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public float frameRate { get; private set; }
        public ulong frameCount { get; private set; }
        public long frame { get => isPrepared ? (long)Math.Round(time * frameRate) : -1; set { if (frameRate > 0) time = value / (double)frameRate; } }
        public Texture texture => !isPrepared ? null : renderMode == VideoRenderMode.RenderTexture ? targetTexture : frameTexture;

        // As Unity on enable: a playOnAwake player starts once it is enabled and has a url.
        internal override void OnAdded()
        {
            if (gameObject.m_IsAsset) return;
            awaiting = true;
            busy.Add(this);
        }

        public void Prepare()
        {
            preparing = !isPrepared;
            if (!busy.Contains(this)) busy.Add(this);
        }

        public void Play()
        {
            isPlaying = true;
            Prepare();
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = isPrepared = preparing = false;
            time = 0;
        }

        /// <summary>
        /// These do nothing here, so audio tracks and the AudioSource target are ignored; Unity's
        /// player enables the track and routes its sound to that source.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        internal override string DumpInfo() => string.IsNullOrEmpty(u) ? null : "video " + Path.GetFileName(u) + (isPlaying ? " (playing)" : "");

        static void Tick()
        {
            foreach (var p in busy.ToArray())
            {
                if (p == null || !p.preparing && !p.isPlaying && !p.awaiting) { busy.Remove(p); continue; }
                if (!p.enabled || !p.gameObject.activeInHierarchy) continue;
                try
                {
                    if (p.awaiting && (!p.playOnAwake || !string.IsNullOrEmpty(p.u)))
                    {
                        p.awaiting = false;
                        if (p.playOnAwake) p.Play();
                    }
                    if (p.preparing) p.FinishPrepare();
                    else if (p.isPlaying) p.Advance();
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // At the end a looping video starts over; otherwise it stays on its last frame, still "playing" as in Unity.
        void Advance()
        {
            if (length > 0 && time >= length && !isLooping) return;
            time += Time.deltaTime;
            if (length <= 0 || time < length) return;
            time = isLooping ? time - length : length;
            loopPointReached?.Invoke(this);
        }

        void FinishPrepare()
        {
            preparing = false;
            length = frameRate = frameCount = 0;
            // A url that is not a local file counts as playable without being fetched, so length
            // stays 0 and Advance never ends or loops it; Unity loads the stream and reports a bad
            // url through errorReceived.
            string path = u == null ? null : Networking.UnityWebRequest.LocalPath(u);
            if (u == null || path != null && !File.Exists(path))
            {
                isPlaying = false;
                // As Unity: reported to the errorReceived handlers, or logged when there is none.
                if (errorReceived != null) errorReceived(this, "VideoPlayer cannot play url : " + u);
                else Debug.LogError("VideoPlayer cannot play url : " + u);
                return;
            }
            int w = 0, h = 0;
            if (path != null)
                try { ReadMp4(path, out w, out h); }
                catch (IOException) { }
            // This texture never receives frames, and its size is 0 by 0 unless an MP4 or MOV
            // header was read; Unity fills it with decoded frames at the video's real size.
            frameTexture = new RenderTexture(w, h, 0);
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        // Reads the video track's size, duration and sample count from the 'moov' box of an ISO media file.
        void ReadMp4(string path, out int w, out int h)
        {
            w = h = 0;
            using var f = File.OpenRead(path);
            var hd = new byte[8];
            while (f.Length - f.Position >= 8)
            {
                f.ReadExactly(hd);
                long size = BE(hd, 0), body = size - 8;
                if (size > 1 && size < 8) return;
                if (size == 1) { f.ReadExactly(hd); body = ((long)BE(hd, 0) << 32 | BE(hd, 4)) - 16; }
                else if (size == 0) body = f.Length - f.Position;
                if (Encoding.ASCII.GetString(hd, 4, 4) != "moov" || size == 1) { f.Position += body; continue; }
                var m = new byte[body];
                f.ReadExactly(m);
                foreach (var trak in Boxes(m, 0, m.Length).Where(b => b.type == "trak"))
                {
                    var mdia = Child(m, trak, "mdia");
                    var hdlr = Child(m, mdia, "hdlr");
                    if (hdlr.type == null || Encoding.ASCII.GetString(m, hdlr.start + 8, 4) != "vide") continue;
                    var mdhd = Child(m, mdia, "mdhd");
                    bool v1 = m[mdhd.start] == 1;
                    double scale = BE(m, mdhd.start + (v1 ? 20 : 12)), dur = v1 ? (double)((long)BE(m, mdhd.start + 24) << 32 | BE(m, mdhd.start + 28)) : BE(m, mdhd.start + 16);
                    var stts = Child(m, Child(m, Child(m, mdia, "minf"), "stbl"), "stts");
                    ulong count = 0;
                    for (uint i = 0, n = BE(m, stts.start + 4); i < n; i++) count += BE(m, stts.start + 8 + (int)i * 8);
                    var tkhd = Child(m, trak, "tkhd");
                    w = (int)(BE(m, tkhd.end - 8) >> 16);
                    h = (int)(BE(m, tkhd.end - 4) >> 16);
                    length = dur / scale;
                    frameCount = count;
                    frameRate = (float)(count / length);
                    return;
                }
                return;
            }
        }

        static uint BE(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);

        static (string type, int start, int end) Child(byte[] b, (string type, int start, int end) parent, string type) =>
            parent.type == null ? default : Boxes(b, parent.start, parent.end).FirstOrDefault(x => x.type == type);

        static IEnumerable<(string type, int start, int end)> Boxes(byte[] b, int start, int end)
        {
            for (int i = start; i + 8 <= end;)
            {
                int size = (int)BE(b, i);
                if (size < 8 || i + size > end) yield break;
                yield return (Encoding.ASCII.GetString(b, i + 4, 4), i + 8, i + size);
                i += size;
            }
        }
    }
}
