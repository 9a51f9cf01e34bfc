// The envelope of the web APIs.
// Request:  GET  <uri>?id=<apiId>&data=<json>&checksum=<hex>   (values URL-escaped)
//           POST <uri> with the same three fields as a form (application/x-www-form-urlencoded).
//           id is left out when the call has no api id, checksum when it has no checksum key;
//           data is "{}" when the call sends none.
//           checksum = lower-case hex MD5 of the UTF-8 bytes of <json> followed by <key>.
// Reply:    {"errno":0,"data":{...}} or {"errno":0,"data":[...]} on success,
//           {"errno":<n>,"data":{...}} when the API reports an error; HTTP 503 means maintenance.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Core.WebApi
{
    /// <summary>
    /// One call of a web API over HTTP; it is done when the reply has been read.
    /// </summary>
    public abstract class WebApiRequest : AsyncOpBase
    {
        private const string _REQUEST_KEY_ID = "id";
        private const string _REQUEST_KEY_DATA = "data";
        private const string _REQUEST_KEY_CHECKSUM = "checksum";

        private const string _REPLY_KEY_ERRNO = "errno";
        private const string _REPLY_KEY_DATA = "data";

        private WWW _www;
        private WebApiException _exception;

        public WebApiRequest(ulong id, float timeout) : base(id, timeout)
        {
        }

        /// <summary>
        /// The error of the call; a timeout or a failure inside the client is turned into one on
        /// first read.
        /// </summary>
        public WebApiException Exception
        {
            get
            {
                if (_exception == null && InternalError != null)
                {
                    if (InternalError.No == AsyncOpException.TIMEOUT)
                        _exception = new WebApiException(WebApiExceptionNo.WEB_API_TIMEOUT);
                    else
                        _exception = new WebApiException(WebApiExceptionNo.WEB_API_ASYNC_OP_ERROR, InternalError.ToString());
                }
                return _exception;
            }
        }

        public override ExceptionBase Error
        {
            get { return Exception; }
        }

        protected void Send(WebApiMethod method, string uri, int? apiId, string checksumKey, JObject data)
        {
            string json = (data ?? new JObject()).ToString(Formatting.None);
            string checksum = checksumKey != null ? Checksum(json, checksumKey) : null;

            if (method == WebApiMethod.POST)
            {
                WWWForm form = new WWWForm();
                if (apiId.HasValue)
                    form.AddField(_REQUEST_KEY_ID, apiId.Value);
                form.AddField(_REQUEST_KEY_DATA, json);
                if (checksum != null)
                    form.AddField(_REQUEST_KEY_CHECKSUM, checksum);
                _www = new WWW(uri, form);
            }
            else
            {
                StringBuilder url = new StringBuilder(uri).Append('?');
                if (apiId.HasValue)
                    url.Append(_REQUEST_KEY_ID).Append('=').Append(apiId.Value).Append('&');
                url.Append(_REQUEST_KEY_DATA).Append('=').Append(Uri.EscapeDataString(json));
                if (checksum != null)
                    url.Append('&').Append(_REQUEST_KEY_CHECKSUM).Append('=').Append(checksum);
                _www = new WWW(url.ToString());
            }
        }

        protected virtual WebApiException OnApiOk(JObject data)
        {
            return null;
        }

        protected virtual WebApiException OnApiOk(JArray data)
        {
            return null;
        }

        /// <summary>
        /// Returning null leaves the errno to the base, which reports it as WEB_API_ERRNO.
        /// </summary>
        protected virtual WebApiException OnApiError(int errno, JObject data)
        {
            return null;
        }

        protected override void OnTick()
        {
            if (_www == null || !_www.isDone)
                return;

            WWW www = _www;
            _www = null;
            _exception = ReadReply(www);
            Done();
        }

        private WebApiException ReadReply(WWW www)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                if (www.error.StartsWith("503"))
                    return new WebApiException(WebApiExceptionNo.WEB_API_MAINTENANCE);
                return new WebApiException(WebApiExceptionNo.WEB_API_HTTP_ERROR, www.error);
            }

            JObject reply;
            try
            {
                reply = JObject.Parse(www.text);
            }
            catch (JsonException)
            {
                return new WebApiException(WebApiExceptionNo.WEB_API_BAD_REPLY);
            }

            JToken errno = reply[_REPLY_KEY_ERRNO];
            if (errno == null || errno.Type != JTokenType.Integer)
                return new WebApiException(WebApiExceptionNo.WEB_API_BAD_REPLY);

            JToken data = reply[_REPLY_KEY_DATA];
            int no = (int)errno;
            if (no != 0)
                return OnApiError(no, data as JObject) ?? new WebApiException(WebApiExceptionNo.WEB_API_ERRNO, no);

            JArray array = data as JArray;
            if (array != null)
                return OnApiOk(array);
            return OnApiOk(data as JObject ?? new JObject());
        }

        private static string Checksum(string json, string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(json + key));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
