/*
 * Each test gets its own listener and request log. DorteTiaApiManager.Instance is shared static
 * state, and InstallWith replaces the Synchro client with one for this test's address, so a token
 * from another test does not carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DorteTia.Api.SharedInfo;
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using DorteTia.Toolkit.Standard.Data;
using Xunit;

namespace DorteTia.Tests
{
    /// <summary>
    /// The setup's API client against a small API on this machine's loopback.
    /// </summary>
    public class ApiClientTests : IDisposable
    {
        private readonly HttpListener _api = new HttpListener();
        private readonly List<string> _requests = new List<string>();
        private readonly string _baseUrl;

        public ApiClientTests()
        {
            // Binding a TcpListener to port 0 makes the system pick a free port. The port is read
            // back and released so that HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/setup/";
            probe.Stop();
            _api.Prefixes.Add(_baseUrl);
            _api.Start();
            _ = Serve();
        }

        public void Dispose() => _api.Close();

        /// <summary>
        /// Accepts the licence key "GOOD" only, with the token "t0k"; answers true to the calls that carry it.
        /// </summary>
        private async Task Serve()
        {
            while (_api.IsListening)
            {
                var context = await _api.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (_requests) _requests.Add($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Request.Headers["Authorization"]}");
                // A request passes if its body carries the key GOOD or its header carries the
                // token. A passing request with a body gets the token as a JSON string, and one
                // without a body, such as the GET state report, gets true. A refused request gets
                // 401 with no body.
                var accepted = body.Contains("\"LicenseKey\":\"GOOD\"") || context.Request.Headers["Authorization"] == "Bearer t0k";
                context.Response.StatusCode = accepted ? 200 : 401;
                var answer = Encoding.UTF8.GetBytes(body.Length > 0 ? "\"t0k\"" : "true");
                if (accepted) context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Authenticates with the key as the landing screen does, then reports the install as the finish screen does.
        /// </summary>
        private async Task<(bool Accepted, RepositoryStatus Status, bool Done)> InstallWith(string licenseKey)
        {
            await DorteTiaApiManager.Instance.RegisterApi(DorteTiaApiType.Synchro, _baseUrl);
            var api = DorteTiaApiManager.Instance[DorteTiaApiType.Synchro];
            var accepted = api.AuthenticateInstaller(licenseKey, "fingerprint");
            // Done is put into {state} through Convert.ToString, which gives its name, so the path
            // ends in /Done.
            var (status, done) = await api.GetDataAsync<bool>("api/installkey/saveinstallkeyinstallstate/{state}", CloudInstallState.Done);
            return (accepted, status, done);
        }

        [Fact]
        public async Task AKeyTheApiRefusesDoesNotPass()
        {
            var (accepted, status, done) = await InstallWith("BAD");

            Assert.False(accepted);
            Assert.False(done);
            // Without a token the report gets 401. EnsureSuccessStatusCode turns that into an
            // HttpRequestException held in the status, and the data stays at its default, false.
            Assert.IsType<System.Net.Http.HttpRequestException>(status.InternalException);
        }

        [Fact]
        public async Task AnAcceptedKeyCarriesTheApiTokenIntoTheLaterCalls()
        {
            var (accepted, status, done) = await InstallWith("GOOD");

            Assert.True(accepted);
            Assert.Null(status);
            Assert.True(done);
            // The base URL's /setup/ prefix is kept because the route is relative and has no
            // leading slash.
            Assert.Contains("GET /setup/api/installkey/saveinstallkeyinstallstate/Done Bearer t0k", _requests);
        }
    }
}
