// Stands in for Unity's WWW download: an HTTP GET that runs in the background while the caller polls isDone and
// progress (file:// URLs are read the same way); error, bytes and size are set once it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        long m_Received;
        long m_Length = -1;

        public WWW(string url)
        {
            m_Task = Task.Run(() => Get(url));
        }

        async Task Get(string url)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                using (HttpResponseMessage response = await s_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
                {
                    // An unsuccessful status leaves bytes empty here, while Unity's WWW still
                    // hands back the response body alongside the error.
                    if (!response.IsSuccessStatusCode) throw new IOException((int)response.StatusCode + " " + response.ReasonPhrase);
                    m_Length = response.Content.Headers.ContentLength ?? -1;
                    using (Stream body = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
                    using (MemoryStream received = new MemoryStream())
                    {
                        byte[] buffer = new byte[8192];
                        int read;
                        while ((read = await body.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                        {
                            received.Write(buffer, 0, read);
                            Interlocked.Add(ref m_Received, read);
                        }
                        m_Bytes = received.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
        public string error { get { return isDone ? m_Error : null; } }
        public int size { get { return bytes.Length; } }

        public float progress
        {
            get
            {
                if (isDone) return 1f;
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? (float)Interlocked.Read(ref m_Received) / length : 0f;
            }
        }

        /// <summary>Stops a download still running.</summary>
        public void Dispose() { m_Cancel.Cancel(); }
    }
}
