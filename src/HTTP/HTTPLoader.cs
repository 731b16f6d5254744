using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Unity.Components.Logs;
using UnityEngine;

namespace HTTP
{
    /// <summary>
    /// Fetches texts over HTTP without blocking the frame loop: each request runs on the thread pool, and
    /// Update hands its text or its failure to the caller's callback on the main thread.
    /// </summary>
    public class HTTPLoader : MonoBehaviour
    {
        private static readonly HttpClient _client = new HttpClient();

        private class Request
        {
            public string Url;
            public Task<string> Task;
            public Action<string, string> Done;
        }

        private readonly List<Request> _requests = new List<Request>();

        public static HTTPLoader Create(GameObject host)
        {
            return host.AddComponent<HTTPLoader>();
        }

        /// <summary>
        /// Starts a GET of the url. Calls done(text, null) on success, done(null, error) when there is no
        /// answer or the status is not a success.
        /// </summary>
        public void Get(string url, Action<string, string> done)
        {
            Log.Debug("http: GET {0}", url);
            _requests.Add(new Request { Url = url, Task = Fetch(url), Done = done });
        }

        private static async Task<string> Fetch(string url)
        {
            using (var response = await _client.GetAsync(url).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
                return text;
            }
        }

        private void Update()
        {
            if (_requests.Count == 0)
                return;

            // A callback may start new requests or destroy this object, so the finished ones are taken first.
            var finished = _requests.FindAll(r => r.Task.IsCompleted);
            foreach (var r in finished)
            {
                _requests.Remove(r);
                if (r.Task.Status == TaskStatus.RanToCompletion)
                {
                    Log.Debug("http: GET {0}...ok", r.Url);
                    r.Done(r.Task.Result, null);
                }
                else
                {
                    var error = r.Task.Exception != null ? r.Task.Exception.GetBaseException().Message : "canceled";
                    Log.Debug("http: GET {0}...fail: {1}", r.Url, error);
                    r.Done(null, error);
                }

                if (this == null)
                    return;
            }
        }
    }
}
