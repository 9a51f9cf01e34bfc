/*
 * Async operation that opens a connection and logs in as one step. PlayerSession runs it with
 * Execute, which starts the connect, and then forwards the connection and login callbacks here.
 * The IsConnecting, IsConnected, IsLoggingIn and IsLoggedIn flags record the current phase so
 * PlayerSession can route those callbacks. The operation finishes on login success with no error,
 * or on a connect or login failure with a SessionException.
 */
using Game.Core.Async;
using Game.Core.Common;

using SolbeNix;

using Game.Common;

namespace Game.Play.Session
{
    public sealed class EstablishRequest : AsyncOpBase
    {
		public EstablishRequest(ulong id, float timeout)
          : base(id, timeout)
        {
            _timeout = timeout;
            _sessionException = null;
            IsConnecting = false;
            IsConnected = false;
            IsLoggingIn = false;
            IsLoggedIn = false;
        }

        public bool IsConnecting { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsLoggingIn { get; private set; }
        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Lazily converts the base InternalError into a cached SessionException: number 4 becomes
        /// code 1, and anything else becomes code 2 with the error text.
        /// </summary>
        public SessionException SessionException
        {
            get
            {
                if (_sessionException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            _sessionException = new SessionException(1);
                            break;
                        default:
                            _sessionException = new SessionException(2, InternalError.ToString());
                            break;
                    }
                }

                return _sessionException;
            }
        }

        public override ExceptionBase Error
        {
            get
            {
                return SessionException;
            }
        }

        /// <summary>
        /// Completing the base with null means errors surface only through this class's Error
        /// override.
        /// </summary>
        public void Done(SessionException exception)
        {
            _sessionException = exception;
            base.Done(null);
        }

        /// <summary>
        /// The connection is up, so login is sent at once with the credentials stored by OnExecute;
        /// IsConnected stays true even if the login later fails.
        /// </summary>
        public void OnConnected(string addr)
        {
            IsConnecting = false;
            IsConnected = true;
            IsLoggingIn = true;
            StackCore.Instance.SendLogin(_username, _password, string.Empty);
        }

        public void OnConnectTimeout(string addr)
        {
            IsConnecting = false;
            Done(new SessionException(18));
        }

        public void OnConnectError(string addr, int errno, string errmsg)
        {
            IsConnecting = false;
            Done(new SessionException(19, errno, errmsg));
        }

        /// <summary>
        /// Success completes the base directly with no exception; a failure code is mapped by
        /// ToSessionException.
        /// </summary>
        public void OnLoginReply(bool success, uint errno)
        {
            IsLoggingIn = false;
            if (success)
            {
                IsLoggedIn = true;
                base.Done(null);
            }
            else
            {
                Done(ToSessionException((LoginErrno)errno));
            }
        }

        protected override void OnExecute(params object[] args)
        {
            _host = (string)args[ 0 ];
			_port = (int)args[ 1 ];
			_username = (string)args[ 2 ];
			_password = (string)args[ 3 ];
			IsConnecting = true;

            // The timeout is in seconds, but Connect takes milliseconds: 30 becomes 30000.
            int tmp = (int)(_timeout * 1000.0f);
            StackCore.Instance.Connect(_host, _port, tmp);
        }
		
		/// <summary>
		/// Maps the three listed login errors to codes 35, 36 and 37, and any other to 38 carrying
		/// the raw number.
		/// </summary>
		private static SessionException ToSessionException(LoginErrno errno, params object[] args)
        {
            switch (errno)
            {
                case LoginErrno.LoginTimeout:
                    return new SessionException( 35 );
                
                case LoginErrno.LoginLimitReached:
                    return new SessionException( 36 );

                case LoginErrno.LoginAuthError:
                    return new SessionException( 37 );

                default:
                    return new SessionException( 38, (int)errno );
            }
        }

        private string _host;
        private int _port;
        private string _username;
        private string _password;
        private float _timeout;
        private SessionException _sessionException;
    }
}
