/*
 * Manages the player's server session: connecting, logging in, watching the link with heartbeats,
 * and reporting changes as SessionEvent codes. It registers itself with StackCore to receive
 * connection callbacks. It keeps at most one EstablishRequest as the current attempt and forwards
 * each callback only while that request is in the matching phase. Once the server reports the
 * session established, a coroutine sends heartbeats until logout or disconnect stops it.
 */
using System.Collections;
using System.Collections.Generic;

using Game.Core.Async;
using Game.Core.Event;
using Game.Core.Common;

using TitanUtil;
using SolbeNix;

namespace Game.Play.Session
{
	public sealed class PlayerSession : ClientEvent
	{
		private EstablishRequest _sessionEstablishReq;
		private IEnumerator _heartbeatCoroutine;

		public PlayerSession()
		{
			_sessionEstablishReq = null;
            _heartbeatCoroutine = null;

            Event = new EventDispatcher<SessionEvent>();
            StackCore.Instance.RegisterClientEventHandler(this);
		}
		
		public EventDispatcher<SessionEvent> Event { get; private set; }

        /// <summary>
        /// True from Establish until the request finishes, whatever the outcome.
        /// </summary>
        public bool IsSessionEstablishing
        {
            get
            {
            	EstablishRequest req = _sessionEstablishReq;
                return req != null && !req.IsDone;
            }
        }

        /// <summary>
        /// True only after a finished request that both connected and logged in; a failed attempt
        /// leaves this false.
        /// </summary>
        public bool IsSessionEstablished
        {
            get
            {
            	EstablishRequest req = _sessionEstablishReq;
                return req != null && req.IsConnected && req.IsLoggedIn && req.IsDone;
            }
        }

        private bool IsSessionConnecting
        {
            get
            {
            	EstablishRequest req = _sessionEstablishReq;
                return req != null && !req.IsDone && req.IsConnecting;
            }
        }

        private bool IsSessionLoggingIn
        {
            get
            {
            	EstablishRequest req = _sessionEstablishReq;
                return req != null && !req.IsDone && req.IsLoggingIn;
            }
        }

        /// <summary>
        /// Refuses a second attempt with code 3 while one is running, and with code 4 when a
        /// session already exists. A refused request is returned already done and does not replace
        /// the current one. A request that the manager returns with an Error is returned without
        /// being executed.
        /// </summary>
        public EstablishRequest Establish( string host, int port, string username, string password, float timeout = 30.0f )
        {
			EstablishRequest req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<EstablishRequest>(timeout);
            if(req.Error == null)
            {
                if (IsSessionEstablishing)
                {
                	req.Done(new SessionException(3));
                }
                else if (IsSessionEstablished)
                {
                    req.Done(new SessionException(4));
                }
                else {
                    _sessionEstablishReq = req;
					req.Execute(host, port, username, password);
                }
            }

            return req;
        }
		
		/// <summary>
		/// Callbacks that arrive when no request is in the connecting phase are ignored.
		/// </summary>
		public void OnConnected( string addr )
		{
            if (IsSessionConnecting) {
            	EstablishRequest req = _sessionEstablishReq;
                req.OnConnected(addr);
            }
		}

        public void OnConnectTimeout(string addr) {
            if (IsSessionConnecting) {
            	EstablishRequest req = _sessionEstablishReq;
                req.OnConnectTimeout(addr);
            }
        }

        public void OnConnectError(string addr, int errno, string errmsg) {
            if (IsSessionConnecting) {
                EstablishRequest req = _sessionEstablishReq;
                req.OnConnectError(addr, errno, errmsg);
            }
        }

        /// <summary>
        /// The request sees the reply only while it is logging in, but a failed login with errno 4
        /// dispatches event 4 in any phase.
        /// </summary>
        public void OnLoginReply(bool success, uint errno) {
        	EstablishRequest req = _sessionEstablishReq;
            if (IsSessionLoggingIn) {
                req.OnLoginReply(success, errno);
            }

            if ( !success && errno == 4)
            {
				Event.Dispatch(4, new SessionEvent(null));
            }
        }

        /// <summary>
        /// A disconnect fails any unfinished attempt with code 5, forgets the request so Establish
        /// can run again, dispatches event 1 and stops the heartbeat.
        /// </summary>
        public void OnDisconnected(string addr) {
        	EstablishRequest req = _sessionEstablishReq;
            if (req != null && !req.IsDone)
            {
                req.Done(new SessionException(5));
            }

            _sessionEstablishReq = null;
			Event.Dispatch(1, new SessionEvent(null));
			StopHeartbeatCoroutine();
        }

        /// <summary>
        /// Creates the enumerator only if none is stored, then runs it through the Player
        /// singleton's StartCoroutine.
        /// </summary>
        private void StartHeartbeatCoroutine() {
            if (_heartbeatCoroutine == null) {
                _heartbeatCoroutine = HeartbeatCoroutine();
            }

            SingletonBase<Player>.Instance.StartCoroutine(_heartbeatCoroutine);
        }

        private void StopHeartbeatCoroutine() {
            if (_heartbeatCoroutine != null) {
            	SingletonBase<Player>.Instance.StopCoroutine(_heartbeatCoroutine);
                _heartbeatCoroutine = null;
            }
        }

        /// <summary>
        /// Sends a heartbeat with a 3 second timeout, waits one frame at a time until it finishes,
        /// then waits 5.1 seconds. Failures are counted in a row, and any success resets the count.
        /// On the tenth consecutive failure, event 5 is dispatched and counting starts over, so it
        /// fires again after ten more failures.
        /// </summary>
        private IEnumerator HeartbeatCoroutine()
        {
			int successiveLostCounter = 0;
			while (true)
			{
				HeartbeatRpcRequest req = SendHeartbeatRpcRequest(3.0f);
                while( !req.IsDone )
                {
                    yield return null;
                }
                if (req.Error != null)
                {
                    Log.Error("Failed to send heartbeat: {0}", req.Error.ToString());
                    ++successiveLostCounter;
                }
                else
                {
                    successiveLostCounter = 0;
                }

                if (successiveLostCounter >= 10)
                {
                    successiveLostCounter = 0;
                    Event.Dispatch(5, new SessionEvent(null));
                }

				yield return new UnityEngine.WaitForSeconds(5.1f);
			}
        }

        private HeartbeatRpcRequest SendHeartbeatRpcRequest(float timeout)
        {
			HeartbeatRpcRequest req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<HeartbeatRpcRequest>(timeout);
            if(req.Error == null) req.Execute();

            return req;
        }

		/// <summary>
		/// Entry point for session commands pushed by the server, reached through
		/// PlayerSessionClientCmd.
		/// </summary>
		public void OnClientCmdReceived(SessionRpcCmd cmd, ulong id, List<uint> intargs)
        {
            switch ((SessionRpcCmd)cmd)
            {
                case SessionRpcCmd.NotifySessionEstablished:
                    HandleNotifyLoggedIn(id, intargs);
                    break;

                case SessionRpcCmd.NotifySessionClosed:
                    HandleNotifyLoggedOut(id, intargs);
                    break;

                case SessionRpcCmd.HeartbeatReply:
                    HandleHeartbeatReply(id, intargs);
                    break;

                default:
                    Log.Warn("Unknown cmd '{0}' received", cmd);
                    break;
            }
        }

        /// <summary>
        /// Ignores the notice unless the establish request finished successfully; otherwise fires
        /// event 2 and starts the heartbeat.
        /// </summary>
        private void HandleNotifyLoggedIn(ulong id, List<uint> intargs)
        {
            if (!IsSessionEstablished)
            {
                return;
            }
            Event.Dispatch(2, new SessionEvent(null));
            StartHeartbeatCoroutine();
        }

        /// <summary>
        /// Acts only on an established session: drops the request, fires event 3 with the logout
        /// reason from intargs[0], and stops the heartbeat.
        /// </summary>
        private void HandleNotifyLoggedOut(ulong id, List<uint> intargs)
        {
            if (!IsSessionEstablished)
            {
                return;
            }

            _sessionEstablishReq = null;
            SessionLoggedOutEventArgs eventArgs = new SessionLoggedOutEventArgs();
            eventArgs.Reason = (LogoutReason)intargs[0];
            Event.Dispatch(3, new SessionEvent(eventArgs));
            StopHeartbeatCoroutine();
        }

        /// <summary>
        /// Completes the heartbeat request with the reply's id, if the manager still holds it.
        /// </summary>
        private void HandleHeartbeatReply(ulong id, List<uint> intargs)
        {
            HeartbeatRpcRequest req = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<HeartbeatRpcRequest>(id);
            if(req != null) req.Done(null);
        }
	}
}
