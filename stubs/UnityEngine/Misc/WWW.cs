// Stands in for Unity's WWW download: reads file:// URLs at once; any other URL ends with an error (no network here).
using System;
using System.IO;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        public WWW(string url)
        {
            bytes = new byte[0];
            try
            {
                if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) throw new IOException("Cannot resolve destination host");
                bytes = File.ReadAllBytes(new Uri(url).LocalPath);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int size { get { return bytes.Length; } }

        public void Dispose() { }
    }
}
