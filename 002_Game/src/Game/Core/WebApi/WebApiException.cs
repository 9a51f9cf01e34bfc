/*
 * Maps a WebApiExceptionNo number and its arguments to message text through the ToMessage
 * override.
 */
using Game.Core.Common;

namespace Game.Core.WebApi
{
    /// <summary>
    /// Error of a web API request; the numbers are those of WebApiExceptionNo.
    /// </summary>
    public class WebApiException : ExceptionBase
    {
        public WebApiException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case WebApiExceptionNo.WEB_API_TIMEOUT:
                    return "Web API request timeout";
                case WebApiExceptionNo.WEB_API_ASYNC_OP_ERROR:
                    // These cases read args[0], so they need at least one argument. For example,
                    // WEB_API_ERRNO with 7 gives "Web API error number 7".
                    return string.Format("Web API request error: {0}", args[0]);
                case WebApiExceptionNo.WEB_API_ERRNO:
                    return string.Format("Web API error number {0}", args[0]);
                case WebApiExceptionNo.WEB_API_HTTP_ERROR:
                    return string.Format("Web API HTTP error: {0}", args[0]);
                case WebApiExceptionNo.WEB_API_BAD_REPLY:
                    return "Web API reply is not readable";
                case WebApiExceptionNo.WEB_API_MISSING_KEY:
                    return "Web API reply lacks a required key";
                case WebApiExceptionNo.WEB_API_MAINTENANCE:
                    return "Web API server in maintenance";
                // Any unlisted number, such as a module's own from 32 on, gives an empty message
                // here.
                default:
                    return string.Empty;
            }
        }
    }
}
