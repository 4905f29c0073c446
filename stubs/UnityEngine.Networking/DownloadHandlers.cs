// Stand-in for the Unity engine (UnityEngine.Networking upload and download handlers): plain replacement so the project's code runs outside Unity.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    // Receives the body on the request's worker thread.
    public abstract class DownloadHandler : IDisposable
    {
        public virtual byte[] data
        {
            get { return null; }
        }

        public virtual string text
        {
            get
            {
                var bytes = data;
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        internal virtual void Begin()
        {
        }

        internal abstract void Receive(byte[] buffer, int count);

        internal virtual void Complete()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    // Keeps the body in memory (also the body of an HTTP error).
    public class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream body = new MemoryStream();

        public override byte[] data
        {
            get
            {
                lock (body)
                {
                    return body.ToArray();
                }
            }
        }

        internal override void Receive(byte[] buffer, int count)
        {
            lock (body)
            {
                body.Write(buffer, 0, count);
            }
        }
    }

    // Writes the body to a file, creating its folder; the file is closed when the request ends.
    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;
        private FileStream file;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        internal override void Begin()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            file = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        internal override void Receive(byte[] buffer, int count)
        {
            file.Write(buffer, 0, count);
        }

        internal override void Complete()
        {
            if (file != null)
            {
                file.Dispose();
                file = null;
            }
        }
    }
}

namespace UnityEngine
{
    internal static class LocalUrl
    {
        // "file:///tmp/a b.mp3" and "file:////tmp/a.mp3" → "/tmp/a b.mp3"; a plain path is kept.
        public static string ToPath(string url)
        {
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            string path = url.Substring("file://".Length);
            while (path.StartsWith("//"))
            {
                path = path.Substring(1);
            }
            return Uri.UnescapeDataString(path);
        }
    }
}
