using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using API;
using API.Endpoints;
using Services.Password;
using Xunit;

// The app's settings and the API client are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Starts the built server stand-in (stubs/ApiServer) on a free loopback port with the tests'
    /// own accounts (accounts.json here: the plans and balances the tests need), points the API
    /// client at it and keeps the lines it prints, one per request.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process server;
        public ConcurrentQueue<string> Lines { get; } = new();
        public string Host { get; }

        public ServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Host = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            var dll = Path.Combine(bin.FullName, "../../../../../stubs/ApiServer/bin", bin.Parent.Name, "net10.0/ApiServer.dll");
            var accounts = Path.GetFullPath(Path.Combine(bin.FullName, "../../../accounts.json"));
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.GetFullPath(dll)}\" --urls {Host} --accounts \"{accounts}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            server.OutputDataReceived += (sender, e) => { if (e.Data != null) Lines.Enqueue(e.Data); };
            server.BeginOutputReadLine();
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", new Uri(Host).Port)) break; }
                catch (SocketException) when (i < 100) { Thread.Sleep(200); }
            }
            Connect(Host);
        }

        public static void Connect(string host)
        {
            Environment.SetEnvironmentVariable("DALTARIA_API_HOST", host);
            DaltariaClient.Initialize("1.0.0.0");
        }

        /// <summary>
        /// Signs in with the seeded password (accounts.json), as LoginModel does.
        /// </summary>
        public API.Responses.APIAuthResponse SignIn(string email, string password) =>
            AuthenticationEndpoint.PostAsync(email, PasswordService.HashForLogin(email, password), Environment.MachineName).Result;

        public bool Printed(string text) => Lines.Any(line => line.Contains(text));

        public void Dispose()
        {
            DaltariaClient.Deinitialize();
            server.Kill();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
