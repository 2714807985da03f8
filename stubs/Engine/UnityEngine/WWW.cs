// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm: a real HTTP request on a background task,
// GET, or POST of the form's fields as application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        static int s_Pending;
        // requests still on their way; the frame loop keeps game time to real time while any is
        internal static bool Pending { get { return Volatile.Read(ref s_Pending) > 0; } }
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Interlocked.Increment(ref s_Pending);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = form == null
                        ? await s_Client.GetAsync(url)
                        : await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields));
                    m_Bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
                m_Done = true;
                Interlocked.Decrement(ref s_Pending);
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        /// <summary>
        /// Before the request ends, this stub gives an empty array here, or an empty string from
        /// text, and logs nothing; Unity's WWW gives the same values but logs an error.
        /// </summary>
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public override bool keepWaiting { get { return !m_Done; } }
        /// <summary>
        /// The body is empty, so a running request goes on to the end; Unity's Dispose aborts a
        /// download that is still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
