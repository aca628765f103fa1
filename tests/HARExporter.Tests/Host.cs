/*
 * Test helpers that run the host process. The fixture starts the host through
 * FiddlerExporterClient, waits until the client reports it running, and runs a local web server.
 * Fetch sends raw GETs to that server through the host's proxy. WaitUntil polls checks such as the
 * client's running check, or ProcessRunning, which scans /proc for a command line naming
 * Fiddler.exe. Parallel tests are turned off for the whole assembly because the tests share one
 * host and one proxy port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Fiddler;
using HAR.Exporter.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HAR.Exporter.Tests
{
    /// <summary>
    /// Drives the host process, started from its build by FiddlerExporterClient as its callers start it.
    /// </summary>
    internal static class Host
    {
        public const string SERVER = "http://127.0.0.1:8734/";

        /// <summary>
        /// Sends a GET through the host's proxy and reads the answer to its end.
        /// </summary>
        public static void Fetch(string url)
        {
            using (var client = new TcpClient("127.0.0.1", FiddlerApplication.PROXY_PORT) { ReceiveTimeout = 10000 })
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes(string.Format("GET {0} HTTP/1.1\r\nHost: {1}\r\n\r\n", url, new Uri(url).Authority));
                stream.Write(request, 0, request.Length);
                // Reading to the end waits until the connection closes. If nothing arrives for 10
                // seconds, ReceiveTimeout makes the read throw instead of hanging.
                new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Checks the condition before each 200 ms sleep, so a condition that is already true
        /// returns at once. Returns false if it is still false after 30 seconds.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(30))
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        public static bool ProcessRunning()
        {
            // Matches any process whose command line contains Fiddler.exe, not only the one the
            // client started.
            return Directory.GetDirectories("/proc").Any(folder => ReadCmdline(folder).Contains("Fiddler.exe"));
        }

        private static string ReadCmdline(string folder)
        {
            try
            {
                return File.ReadAllText(folder + "/cmdline");
            }
            catch (IOException)
            {
                return string.Empty; // not a process, or it ended
            }
        }
    }

    /// <summary>
    /// The host, started once for a test class, with a web server on 127.0.0.1 to send requests to.
    /// </summary>
    public class HostFixture : IDisposable
    {
        private readonly HttpListener _server = new HttpListener();

        public HostFixture()
        {
            Client = new FiddlerExporterClient();
            Assert.Equal(FiddlerOperationStatus.Success, Client.FiddlerStart().Status);
            Assert.True(Host.WaitUntil(Client.FiddlerIsRunning));

            _server.Prefixes.Add(Host.SERVER);
            _server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public FiddlerExporterClient Client { get; private set; }

        private void Serve()
        {
            while (_server.IsListening)
            {
                try
                {
                    // Answers each request by closing its response without writing a body.
                    _server.GetContext().Response.Close();
                }
                catch (HttpListenerException)
                {
                    return; // stopped
                }
            }
        }

        public void Dispose()
        {
            Client.FiddlerStop();
            // Waits for the process to end, so the host is gone before another class's fixture
            // starts a new one.
            Host.WaitUntil(() => !Host.ProcessRunning());
            _server.Close();
        }
    }
}
