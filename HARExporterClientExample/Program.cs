using System;
using System.Diagnostics;
using System.Net;
using System.Threading;

namespace HAR.Exporter.Client.Example
{
    /// <summary>
    /// Starts the host, fetches a URL through its proxy, finds this process by a marker that the URL
    /// holds, exports its requests as HAR, then clears and stops the host.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: HARExporterClientExample.exe URL MARKER EXPORT_PATH");
                return 2;
            }

            using (var client = new FiddlerExporterClient())
            {
                Print("FiddlerStart", client.FiddlerStart());

                bool running = false;
                for (int i = 0; i < 60 && !running; i++)
                {
                    Thread.Sleep(500);
                    running = client.FiddlerIsRunning();
                }
                Console.WriteLine("FiddlerIsRunning: {0}", running);

                using (var web = new WebClient { Proxy = new HostProxy() })
                {
                    try
                    {
                        web.DownloadString(args[0]);
                    }
                    catch (WebException ex)
                    {
                        // An error status still passed the proxy, and so was captured.
                        Console.WriteLine("Fetch: {0}", ex.Message);
                    }
                }

                int processID;
                Print("FiddlerGetProcessByString", client.FiddlerGetProcessByString(args[1], out processID));
                Console.WriteLine("Process id: {0} (this process: {1})", processID, Process.GetCurrentProcess().Id);

                Print("FiddlerExportHar", client.FiddlerExportHar(processID, null, args[2], false, false));
                Print("FiddlerClear", client.FiddlerClear());
                Print("FiddlerStop", client.FiddlerStop());
            }
            return 0;
        }

        private static void Print(string operation, FiddlerOperationResult result)
        {
            Console.WriteLine("{0}: {1} {2}", operation, result.Status, result.StatusMessage);
        }

        /// <summary>
        /// The host's proxy, for every address: WebProxy skips it for loopback addresses.
        /// </summary>
        private class HostProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                return new Uri("http://127.0.0.1:8888/");
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }
    }
}
