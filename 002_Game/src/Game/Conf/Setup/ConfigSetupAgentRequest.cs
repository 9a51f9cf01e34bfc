/*
 * Carries the outcome of the startup setup as an async operation whose Error is a
 * ConfigSetupAgentException, and defines that exception's numbers and messages.
 */
using Game.Core;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.WebApi;

namespace Game.Conf.Setup
{
    public class ConfigSetupAgentRequest : AsyncOpBase
    {
        ConfigSetupAgentException _exception;

        public ConfigSetupAgentRequest(ulong id, float timeout) : base(id, timeout)
        {
            _exception = null;
        }

        /// <summary>
        /// Prefers an exception handed to Done. Otherwise it converts the base InternalError once
        /// and caches it: number 4 becomes exception number 1, and anything else becomes a
        /// WEB_API_BAES_ERROR carrying the error text.
        /// </summary>
        ConfigSetupAgentException ConfigSetupAgentException
        {
            get
            {
                if (_exception == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            _exception = new ConfigSetupAgentException(1);
                            break;
                        default:
                            _exception = new ConfigSetupAgentException(ConfigSetupAgentExceptionNo.WEB_API_BAES_ERROR, InternalError.ToString());
                            break;
                    }
                }
        
                return _exception;
            }
        }

        public override ExceptionBase Error
        {
            get { return ConfigSetupAgentException; }
        }

        /// <summary>
        /// Completes the base with no internal error, so Error reports the given exception. Passing
        /// null leaves Error to the InternalError conversion above.
        /// </summary>
        public void Done(ConfigSetupAgentException ConfigSetupAgentException)
        {
            _exception = ConfigSetupAgentException;
            base.Done(null);
        }
    }

    public sealed class ConfigSetupAgentException : WebApiException
    {
        public ConfigSetupAgentException(int no, params object[] args) : base(no, args) { }

        /// <summary>
        /// WEB_API_BAES_ERROR expects its message text as the first argument; other numbers fall
        /// back to the base messages.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case ConfigSetupAgentExceptionNo.WEB_API_BAES_ERROR:
                    return args[0].ToString();
                case ConfigSetupAgentExceptionNo.WEB_API_VERSION_NOT_FOUND:
                    return "Version not found";
                default:
                    return base.ToMessage(no, args);
            }
        }
    }

    public class ConfigSetupAgentExceptionNo : WebApiExceptionNo
    {
        public const int WEB_API_BAES_ERROR = 32;
        public const int WEB_API_VERSION_NOT_FOUND = 33;
    }
}
