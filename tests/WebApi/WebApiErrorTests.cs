/*
 * Tests run the account, token and version requests against an HttpListener that answers every
 * request with the status and body the test last set. A background thread serves the replies until
 * Dispose closes the listener. The configs point both the version ask URI and the web API roots at
 * the listener.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Game.Conf;
using Game.Conf.Setup;
using Game.Core.Conf;
using Game.Core.WebApi;
using Game.Play.Acc;
using Xunit;

namespace Tests
{
    // The error paths the web requests check, against a server that gives one canned reply.
    public class WebApiErrorTests : FreshEngine
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// A free loopback port is picked at construction; the listener binds it just below.
        /// </summary>
        private readonly string _root = string.Format("http://127.0.0.1:{0}/", GameConfigs.FreePort());
        private int _status = 200;
        private string _body;

        public WebApiErrorTests()
        {
            _listener.Prefixes.Add(_root);
            _listener.Start();
            // The thread is a background thread, so a blocked GetContext cannot keep the process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
            GameConfigs.Install(_root + "version", _root);
        }

        public override void Dispose()
        {
            // Closing the listener makes the blocked GetContext throw; the empty catch in Serve
            // then ends the loop.
            _listener.Close();
            GameConfigs.Uninstall();
            base.Dispose();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // The reply reads _status and _body at request time, so a test sets them
                    // before sending its request.
                    HttpListenerContext context = _listener.GetContext();
                    context.Response.StatusCode = _status;
                    byte[] body = Encoding.UTF8.GetBytes(_body);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        [Theory]
        // A success reply without auid is error 19; any server errno is 16 with the errno kept.
        [InlineData("{\"errno\":0,\"data\":{}}", WebApiExceptionNo.WEB_API_MISSING_KEY)]
        [InlineData("{\"errno\":5,\"data\":{}}", WebApiExceptionNo.WEB_API_ERRNO)]
        public void AccountCreateReply(string reply, int expected)
        {
            _body = reply;
            // The reply has no auid, so the error is an AccException and Auid stays empty rather
            // than null.
            var req = Done(new PlayerAcc().AskLoginAcc(1, "device"));

            Assert.IsType<AccException>(req.Error);
            Assert.Equal(expected, req.Error.No);
            Assert.Equal(string.Empty, req.Auid);
        }

        [Theory]
        // Errno 17 (account not found) is the code on which the login asks for a new auid.
        [InlineData("{\"errno\":17,\"data\":{}}", AccExceptionNo.WEB_API_ACC_NOT_FOUND)]
        [InlineData("{\"errno\":0,\"data\":{\"acc\":\"a1\"}}", WebApiExceptionNo.WEB_API_MISSING_KEY)]
        public void TokenCreateReply(string reply, int expected)
        {
            _body = reply;
            var req = Done(new PlayerAcc().AskLoginToken(1, "auid", "device"));

            Assert.Equal(expected, req.Error.No);
            Assert.Equal(string.Empty, req.Token);
        }

        [Fact]
        public void VersionServerInMaintenanceSetsMaintenanceModeWithoutError()
        {
            // A 503 with an empty body puts setup into maintenance mode instead of failing the
            // request.
            _status = 503;
            _body = string.Empty;
            var req = Done(ConfigSetupAgent.Instance.RequestInfo());

            Assert.Null(req.Error);
            Assert.True(ConfigManager.Instance.GetConfig<ConfigSetup>().Runtime.InMaintenanceMode);
        }
    }
}
