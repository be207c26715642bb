// Stand-in for the Unity engine's WWW (not the real engine): a real HTTP GET through System.Net.Http that coroutines can yield on until it is done.
// Host mapping: the environment variable STANDIN_HOST_MAP, e.g. "feedback.example=127.0.0.1:8025" (several entries separated by ',' or ';'),
// rewrites a URL whose host (or host:port) matches the left side to the host:port on the right before the request is made,
// so that a run can point the game's fixed URLs at a server on this machine.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private string m_text = string.Empty;
        private string m_error;

        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            string target = MapHost(url);
            Task.Run(() => Fetch(target));
        }

        private async Task Fetch(string target)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(target, cancel.Token).ConfigureAwait(false))
                {
                    m_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        internal static string MapHost(string url)
        {
            string map = Environment.GetEnvironmentVariable("STANDIN_HOST_MAP");
            Uri uri;
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            foreach (string entry in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq < 0) continue;
                string from = entry.Substring(0, eq).Trim(), to = entry.Substring(eq + 1).Trim();
                if (!string.Equals(uri.Host, from, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(uri.Authority, from, StringComparison.OrdinalIgnoreCase)) continue;
                UriBuilder b = new UriBuilder(uri);
                int colon = to.LastIndexOf(':');
                int port;
                if (colon > 0 && int.TryParse(to.Substring(colon + 1), out port)) { b.Host = to.Substring(0, colon); b.Port = port; }
                else b.Host = to;
                return b.Uri.AbsoluteUri;
            }
            return url;
        }

        public bool isDone { get { return done; } }

        // The response body (empty until done).
        public string text { get { return done ? m_text : string.Empty; } }

        // Null on success; the transport error or the HTTP status otherwise.
        public string error { get { return done ? m_error : null; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public void Dispose() { if (!done) cancel.Cancel(); }
    }
}
