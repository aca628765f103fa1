// Stand-in for the Fiddler host program, which can't be had here: its proxy, for plain-HTTP
// requests, one request per connection. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Fiddler
{
    internal class Proxy
    {
        private readonly TcpListener _listener;

        public Proxy(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(state => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Relay(client);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        private void Relay(TcpClient client)
        {
            NetworkStream clientStream = client.GetStream();
            List<string> head = ReadHead(clientStream);
            string[] requestLine = head[0].Split(' ');
            byte[] body = new byte[0];
            var request = new StringBuilder();

            foreach (string header in head.GetRange(1, head.Count - 1))
            {
                string name = header.Split(':')[0].Trim();
                // Only a Content-Length body is read and forwarded; a chunked request body is left
                // unread, unlike Fiddler, which handles both.
                if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    body = ReadExactly(clientStream, int.Parse(header.Substring(name.Length + 1).Trim()));
                }
                if (!name.Equals("Connection", StringComparison.OrdinalIgnoreCase) && !name.Equals("Proxy-Connection", StringComparison.OrdinalIgnoreCase))
                {
                    request.Append(header).Append("\r\n");
                }
            }

            // A CONNECT request's target is not an absolute URL, so it fails here and is never
            // tunnelled, unlike Fiddler, which tunnels HTTPS.
            var url = new Uri(requestLine[1]);
            int clientPort = ((IPEndPoint)client.Client.RemoteEndPoint).Port;
            var session = new Session(FindProcessID(clientPort), requestLine[0], url, requestLine[2]);
            FiddlerApplication.UI.AddSession(session);
            FiddlerApplication.RaiseBeforeRequest(session);

            var response = new MemoryStream();
            try
            {
                using (var server = new TcpClient(url.Host, url.Port))
                {
                    NetworkStream serverStream = server.GetStream();
                    byte[] requestHead = Encoding.ASCII.GetBytes(string.Format("{0} {1} {2}\r\n{3}Connection: close\r\n\r\n", requestLine[0], url.PathAndQuery, requestLine[2], request));
                    serverStream.Write(requestHead, 0, requestHead.Length);
                    serverStream.Write(body, 0, body.Length);
                    serverStream.CopyTo(response);
                }
            }
            catch (SocketException)
            {
                session.ResponseCode = 502;
                session.ResponseStatusText = "Bad Gateway";
                FiddlerApplication.RaiseBeforeReturningError(session);
                byte[] error = Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                clientStream.Write(error, 0, error.Length);
                return;
            }

            // Status line: version, code, reason.
            response.Position = 0;
            string[] status = ReadHead(response)[0].Split(new[] { ' ' }, 3);
            session.ResponseCode = int.Parse(status[1]);
            session.ResponseStatusText = status.Length > 2 ? status[2] : string.Empty;
            FiddlerApplication.RaiseResponse(session);

            response.WriteTo(clientStream);
            FiddlerApplication.RaiseAfterSessionComplete(session);
        }

        /// <summary>
        /// Reads the lines up to the blank line that ends an HTTP head.
        /// </summary>
        private static List<string> ReadHead(Stream stream)
        {
            var lines = new List<string>();
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == '\n')
                {
                    if (line.Length == 0)
                    {
                        break;
                    }
                    lines.Add(line.ToString());
                    line.Clear();
                }
                else if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return lines;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Finds the local process that owns the client's end of the connection: its socket's inode
        /// from /proc/net/tcp (or tcp6), then the process whose /proc/PID/fd holds that socket.
        /// </summary>
        /// <returns>The process id, or 0 when not found.</returns>
        private static int FindProcessID(int clientPort)
        {
            string inode = FindSocketInode("/proc/net/tcp", clientPort) ?? FindSocketInode("/proc/net/tcp6", clientPort);
            if (inode == null)
            {
                return 0;
            }

            string socket = "socket:[" + inode + "]";
            byte[] link = new byte[256];
            foreach (string folder in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(folder), out pid))
                {
                    continue;
                }
                try
                {
                    foreach (string fd in Directory.GetFileSystemEntries(folder + "/fd"))
                    {
                        int length = readlink(fd, link, link.Length);
                        if (length > 0 && Encoding.ASCII.GetString(link, 0, length) == socket)
                        {
                            return pid;
                        }
                    }
                }
                catch (Exception)
                {
                    // the process ended or its folder can't be read
                }
            }
            return 0;
        }

        /// <summary>
        /// Lines read: "sl local_address rem_address st ... uid timeout inode", addresses as HEXIP:HEXPORT.
        /// </summary>
        private static string FindSocketInode(string table, int clientPort)
        {
            if (!File.Exists(table))
            {
                return null;
            }
            foreach (string line in File.ReadAllLines(table))
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 9 && fields[1].EndsWith(":" + clientPort.ToString("X4")) && fields[2].EndsWith(":" + FiddlerApplication.PROXY_PORT.ToString("X4")))
                {
                    return fields[9];
                }
            }
            return null;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);
    }
}
