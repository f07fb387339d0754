// Part of the stand-in for the Unity engine (UnityEngine): WWW and WWWForm — real HTTP requests through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    /// <summary>A GET (url) or a POST of url-encoded form fields. Yielded, it holds the coroutine until the request ends.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            // Logs the url's action query value, unescaped, or an empty string when there is none;
            // Unity's WWW writes no such log.
            EngineHost.Log("[request] action=" + Action(url));
            m_Task = Send(form);
        }

        static string Action(string url)
        {
            int q = url == null ? -1 : url.IndexOf('?');
            if (q < 0) return "";
            foreach (string part in url.Substring(q + 1).Split('&'))
                if (part.StartsWith("action=", StringComparison.Ordinal)) return Uri.UnescapeDataString(part.Substring(7));
            return "";
        }

        async Task Send(WWWForm form)
        {
            try
            {
                HttpResponseMessage r = form == null
                    ? await s_Client.GetAsync(m_Url).ConfigureAwait(false)
                    : await s_Client.PostAsync(m_Url, new FormUrlEncodedContent(form.m_Fields)).ConfigureAwait(false);
                m_Bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                m_Error = "Cannot connect to destination host (" + inner.Message + ")";
            }
        }

        void Wait() { try { m_Task.Wait(); } catch (AggregateException) { } }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public string error { get { Wait(); return m_Error; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(m_Bytes); } }

        /// <summary>The engine waits here, synchronously, for the request to end.</summary>
        public override bool keepWaiting { get { Wait(); return false; } }
    }
}
