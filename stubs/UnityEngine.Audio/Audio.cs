// Stand-in for the Unity engine (AudioSource, AudioClip, WWW): plain replacement so the project's code runs outside Unity.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loaded,
        Failed
    }

    // Plays nothing. While playing, time advances with the frames and stops (or wraps, when
    // looping) at the clip's length, when the file's header gives one.
    public class AudioSource : Behaviour
    {
        private float vol = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return vol; }
            set { vol = Math.Max(0f, Math.Min(1f, value)); }
        }

        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        // Resumes from the current time; no clip, no playback.
        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            float length = clip == null ? 0f : clip.length;
            if (length > 0f && time >= length)
            {
                if (loop)
                {
                    time %= length;
                }
                else
                {
                    isPlaying = false;
                    time = 0f;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip(byte[] data)
        {
            loadState = data == null ? AudioDataLoadState.Failed : AudioDataLoadState.Loaded;
            length = data == null ? 0f : AudioLength.Read(data);
        }

        public AudioDataLoadState loadState { get; private set; }

        // Seconds from a WAV or MP3 header; 0 when unknown.
        public float length { get; private set; }
    }

    // Reads a file:/// URL (or a plain path) on a worker thread; isDone turns true when it is read.
    public class WWW : IDisposable
    {
        private volatile bool done;
        private byte[] data;

        public WWW(string url)
        {
            this.url = url;
            string path = LocalUrl.ToPath(url);
            Task.Run(() =>
            {
                try
                {
                    data = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public string error { get; private set; }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return new AudioClip(done ? data : null);
        }

        public void Dispose()
        {
        }
    }

    internal static class AudioLength
    {
        private static readonly int[] Mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        private static readonly int[] Mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };

        public static float Read(byte[] d)
        {
            if (d.Length >= 12 && Text(d, 0) == "RIFF" && Text(d, 8) == "WAVE")
            {
                return Wav(d);
            }
            return Mp3(d);
        }

        // RIFF chunks: "fmt " gives the byte rate, "data" the size of the samples.
        private static float Wav(byte[] d)
        {
            int byteRate = 0;
            int i = 12;
            while (i + 8 <= d.Length)
            {
                string id = Text(d, i);
                int size = BitConverter.ToInt32(d, i + 4);
                if (id == "fmt " && i + 16 <= d.Length)
                {
                    byteRate = BitConverter.ToInt32(d, i + 16);
                }
                else if (id == "data" && byteRate > 0)
                {
                    return (float)Math.Min(size, d.Length - i - 8) / byteRate;
                }
                i += 8 + size + (size & 1);
            }
            return 0f;
        }

        // Constant bit rate estimate from the first Layer III frame header, after any ID3v2 tag.
        private static float Mp3(byte[] d)
        {
            int i = 0;
            if (d.Length >= 10 && Text(d, 0).StartsWith("ID3"))
            {
                i = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            }
            for (; i + 4 <= d.Length; i++)
            {
                if (d[i] != 0xFF || (d[i + 1] & 0xE0) != 0xE0 || ((d[i + 1] >> 1) & 3) != 1)
                {
                    continue;
                }
                bool mpeg1 = ((d[i + 1] >> 3) & 3) == 3;
                int index = d[i + 2] >> 4;
                if (index == 0 || index == 15)
                {
                    continue;
                }
                int kbps = mpeg1 ? Mpeg1Layer3[index] : Mpeg2Layer3[index];
                return (d.Length - i) * 8f / (kbps * 1000f);
            }
            return 0f;
        }

        private static string Text(byte[] d, int at)
        {
            return at + 4 <= d.Length ? System.Text.Encoding.ASCII.GetString(d, at, 4) : "";
        }
    }
}
