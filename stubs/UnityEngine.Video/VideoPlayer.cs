// Stand-in for the Unity engine (UnityEngine.Video): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    /// <summary>
    /// Only VideoClip is defined here, while Unity's VideoSource also has Url; this player is
    /// driven only through url.
    /// </summary>
    public enum VideoSource
    {
        VideoClip
    }

    public class VideoClip : Object
    {
    }

    // Decodes nothing. Prepare reads the MP4 header (size, duration) and reports prepared a frame
    // later; while playing, time advances with the frames and loopPointReached fires at the end.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>
        /// The frame property converts through this fixed 30 frames per second, whereas Unity uses
        /// the frame rate of the video itself.
        /// </summary>
        private const double FrameRate = 30.0;

        private string urlField;
        // Playback state is not copied by Instantiate.
        [NonSerialized] private int preparedFrame = -1;
        [NonSerialized] private double length;
        [NonSerialized] private double now;
        [NonSerialized] private RenderTexture tex;
        [NonSerialized] private bool playing;
        [NonSerialized] private Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();

        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        public string url
        {
            get { return urlField; }
            set
            {
                urlField = value;
                preparedFrame = -1;
                playing = false;
            }
        }

        public bool isLooping { get; set; }

        public bool isPrepared
        {
            // This turns true only on a frame after Prepare ran, and no prepareCompleted event is
            // raised here, unlike Unity.
            get { return preparedFrame >= 0 && Time.frameCount > preparedFrame; }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        // The video's size once prepared (1920x1080 when the header has none).
        public Texture texture
        {
            get { return isPrepared ? tex : null; }
        }

        // Setting it seeks at once and raises seekCompleted.
        public double time
        {
            get { return now; }
            set
            {
                now = Math.Max(0.0, value);
                // In Unity a seek finishes later, and seekCompleted is raised then.
                seekCompleted?.Invoke(this);
            }
        }

        public long frame
        {
            get { return (long)(now * FrameRate); }
            set { time = value / FrameRate; }
        }

        public void Prepare()
        {
            if (preparedFrame >= 0)
            {
                return;
            }
            string path = LocalUrl.ToPath(urlField ?? "");
            if (!File.Exists(path))
            {
                string message = "VideoPlayer cannot play url: " + urlField;
                Debug.LogError(message);
                Host.Post(() => errorReceived?.Invoke(this, message));
                return;
            }
            int w = 0, h = 0;
            length = 0;
            try
            {
                using (var s = File.OpenRead(path))
                {
                    Mp4Header.Read(s, 0, s.Length, ref length, ref w, ref h);
                }
            }
            catch (Exception)
            {
                // Not an MP4 we can read: default size, unknown length.
            }
            tex = new RenderTexture(w > 0 ? w : 1920, h > 0 ? h : 1080, 0);
            preparedFrame = Time.frameCount;
        }

        // Raises started (and sets isPlaying) at once; prepares first when needed.
        public void Play()
        {
            if (preparedFrame < 0)
            {
                Prepare();
                if (preparedFrame < 0)
                {
                    return;
                }
            }
            if (playing)
            {
                return;
            }
            playing = true;
            // Unity raises started only when playback actually begins, after any preparation.
            started?.Invoke(this);
        }

        public void Pause()
        {
            playing = false;
        }

        public void StepForward()
        {
            now += 1.0 / FrameRate;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
            // The volume is only stored and no audio is played in this stub, whereas Unity applies
            // it to that track's direct audio output.
            volumes[trackIndex] = volume;
        }

        void Update()
        {
            if (!playing)
            {
                return;
            }
            now += Time.deltaTime;
            if (length > 0 && now >= length)
            {
                if (isLooping)
                {
                    now %= length;
                }
                else
                {
                    now = length;
                    playing = false;
                }
                loopPointReached?.Invoke(this);
            }
        }
    }

    // Walks MP4 boxes: 'mvhd' gives the duration, the first 'tkhd' with a size the picture size.
    internal static class Mp4Header
    {
        public static void Read(Stream s, long start, long end, ref double seconds, ref int width, ref int height)
        {
            long pos = start;
            while (pos + 8 <= end)
            {
                s.Position = pos;
                long size = (long)ReadUInt(s, 4);
                string type = Encoding.ASCII.GetString(ReadBytes(s, 4));
                int header = 8;
                if (size == 1)
                {
                    size = (long)ReadUInt(s, 8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - pos;
                }
                if (size < header)
                {
                    return;
                }
                if (type == "moov" || type == "trak")
                {
                    Read(s, pos + header, pos + size, ref seconds, ref width, ref height);
                }
                else if (type == "mvhd")
                {
                    int version = s.ReadByte();
                    ReadBytes(s, 3 + (version == 1 ? 16 : 8));
                    ulong timescale = ReadUInt(s, 4);
                    ulong duration = ReadUInt(s, version == 1 ? 8 : 4);
                    if (timescale > 0)
                    {
                        seconds = (double)duration / timescale;
                    }
                }
                else if (type == "tkhd" && width == 0)
                {
                    int version = s.ReadByte();
                    ReadBytes(s, 3 + (version == 1 ? 32 : 20) + 16 + 36);
                    width = (int)(ReadUInt(s, 4) >> 16);
                    height = (int)(ReadUInt(s, 4) >> 16);
                    if (height == 0)
                    {
                        width = 0;
                    }
                }
                pos += size;
            }
        }

        private static byte[] ReadBytes(Stream s, int n)
        {
            var b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0)
                {
                    throw new EndOfStreamException();
                }
                got += r;
            }
            return b;
        }

        private static ulong ReadUInt(Stream s, int n)
        {
            ulong v = 0;
            foreach (byte b in ReadBytes(s, n))
            {
                v = (v << 8) | b;
            }
            return v;
        }
    }
}
