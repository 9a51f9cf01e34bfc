namespace Game.Core.WebApi
{
    /// <summary>
    /// Error numbers of the web API requests. 1 to 31 belong to the base request; the modules
    /// number their own from 32 on.
    /// </summary>
    public class WebApiExceptionNo
    {
        /// <summary>
        /// The request timed out.
        /// </summary>
        public const int WEB_API_TIMEOUT = 1;
        /// <summary>
        /// The request failed inside the client; the first argument is the failure text.
        /// </summary>
        public const int WEB_API_ASYNC_OP_ERROR = 2;
        /// <summary>
        /// The server answered with an errno of its own; the first argument is that errno.
        /// </summary>
        public const int WEB_API_ERRNO = 16;
        /// <summary>
        /// The HTTP request failed; the first argument is the error text.
        /// </summary>
        public const int WEB_API_HTTP_ERROR = 17;
        /// <summary>
        /// The reply is not the JSON envelope.
        /// </summary>
        public const int WEB_API_BAD_REPLY = 18;
        /// <summary>
        /// The reply data lacks a required key.
        /// </summary>
        public const int WEB_API_MISSING_KEY = 19;
        /// <summary>
        /// The web server is in maintenance (HTTP 503).
        /// </summary>
        public const int WEB_API_MAINTENANCE = 20;
    }
}
