// Part of the Photon Fusion stand-in: how sessions meet across processes on this machine. An open
// session listens on a loopback port, written to a file named after the session in the folder that
// FUSION_SESSIONS_DIR names (default: the temp folder). A client sends
// "JOIN <token in base64>" and gets "OK <player id>"; closing the connection is leaving.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Fusion
{
    internal static class SessionLink
    {
        private static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FUSION_SESSIONS_DIR");
                return string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder;
            }
        }

        private static string FileOf(string sessionName) => Path.Combine(Folder, "fusion-session-" + Uri.EscapeDataString(sessionName) + ".port");

        /// <summary>
        /// Opens the session: listens on a free loopback port and writes it down.
        /// </summary>
        public static TcpListener Open(string sessionName)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FileOf(sessionName), ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            return listener;
        }

        public static void Close(string sessionName, TcpListener listener)
        {
            listener.Stop();
            try
            {
                File.Delete(FileOf(sessionName));
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Connects to the open session of that name; null when none answers.
        /// </summary>
        public static async Task<TcpClient> Connect(string sessionName)
        {
            string file = FileOf(sessionName);
            if (!File.Exists(file) || !int.TryParse(File.ReadAllText(file), out int port))
                return null;
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(IPAddress.Loopback, port);
                return client;
            }
            catch (SocketException)
            {
                client.Dispose();
                return null;
            }
        }

        public static void Send(TcpClient client, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            try
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
        }

        public static async Task<string> Receive(TcpClient client)
        {
            var line = new StringBuilder();
            var buffer = new byte[1];
            try
            {
                while (await client.GetStream().ReadAsync(buffer, 0, 1) == 1 && buffer[0] != '\n')
                    line.Append((char)buffer[0]);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                return null;
            }
            return buffer[0] == '\n' ? line.ToString() : null;
        }

        /// <summary>
        /// Waits on its own thread until the other end closes the connection, then calls closed.
        /// </summary>
        public static void WatchClosed(TcpClient client, Action closed)
        {
            new Thread(() =>
            {
                var buffer = new byte[256];
                try
                {
                    while (client.GetStream().Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
                closed();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Accepts connections on its own thread, handing each to accepted.
        /// </summary>
        public static void AcceptAll(TcpListener listener, Action<TcpClient> accepted)
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                        accepted(listener.AcceptTcpClient());
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }) { IsBackground = true }.Start();
        }
    }
}
