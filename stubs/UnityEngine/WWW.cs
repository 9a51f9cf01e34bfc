// Stand-in for the Unity engine (UnityEngine): WWW, an HTTP (or file://) request run in the background, and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly StringBuilder _body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_body.Length > 0)
            {
                _body.Append('&');
            }
            _body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>The fields, URL-encoded.</summary>
        internal byte[] data
        {
            get { return Encoding.UTF8.GetBytes(_body.ToString()); }
        }
    }

    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private static readonly Dictionary<string, byte[]> _cache = new Dictionary<string, byte[]>();

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private volatile float _progress;
        private string _error;
        private byte[] _bytes;
        private AssetBundle _assetBundle;
        private Texture2D _texture;

        public WWW(string url)
        {
            this.url = url;
            Start(() => new HttpRequestMessage(HttpMethod.Get, url), null);
        }

        /// <summary>POSTs the form's fields, URL-encoded.</summary>
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            byte[] body = form.data;
            Start(() =>
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                return request;
            }, null);
        }

        private WWW(string url, string cacheKey)
        {
            this.url = url;
            byte[] cached;
            lock (_cache)
            {
                _cache.TryGetValue(cacheKey, out cached);
            }
            if (cached != null)
            {
                Finish(cached, null);
            }
            else
            {
                Start(() => new HttpRequestMessage(HttpMethod.Get, url), cacheKey);
            }
        }

        /// <summary>Downloads like new WWW(url), keeping the bytes in memory by url and version.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The cache lasts only for this process here, unlike Unity, which keeps downloaded
            // bundles on disk across runs.
            return new WWW(url, url + "#" + version);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        /// <summary>
        /// Stays 0 until the request ends and then jumps to 1; Unity reports progress as data
        /// arrives.
        /// </summary>
        public float progress
        {
            get { return _progress; }
        }

        /// <summary>Null when fine; "&lt;status&gt; &lt;reason&gt;" for an HTTP error status; the failure's message otherwise.</summary>
        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone && _bytes != null ? _bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        /// <summary>A blank placeholder texture once the download is done.</summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null && _isDone)
                {
                    _texture = new Texture2D(8, 8, TextureFormat.RGB24, false);
                    _texture.name = Path.GetFileNameWithoutExtension(url);
                }
                return _texture;
            }
        }

        /// <summary>The downloaded bytes read as a bundle (see AssetBundle); null when they aren't one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _isDone && _error == null)
                {
                    _assetBundle = AssetBundle.FromBytes(_bytes, url);
                }
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        private void Start(Func<HttpRequestMessage> makeRequest, string cacheKey)
        {
            CancellationToken token = _cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        Finish(await File.ReadAllBytesAsync(uri.LocalPath, token), null);
                        return;
                    }
                    using (HttpRequestMessage request = makeRequest())
                    using (HttpResponseMessage response = await _client.SendAsync(request, token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                        if (!response.IsSuccessStatusCode)
                        {
                            Finish(body, (int)response.StatusCode + " " + response.ReasonPhrase);
                            return;
                        }
                        if (cacheKey != null)
                        {
                            lock (_cache)
                            {
                                _cache[cacheKey] = body;
                            }
                        }
                        Finish(body, null);
                    }
                }
                catch (Exception e)
                {
                    Finish(null, e is OperationCanceledException ? "Aborted" : e.Message);
                }
            });
        }

        private void Finish(byte[] body, string failure)
        {
            _bytes = body;
            _error = failure;
            _progress = 1f;
            _isDone = true;
        }
    }
}
