using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace DevTools.Tests
{
    /// <summary>Two file server stand-ins on this machine over one folder: one at full speed, one
    /// sending 40,000 bytes a second.</summary>
    public class FileServers : IDisposable
    {
        public readonly string Folder = ProgramRun.NewFolder();
        public readonly string Fast, Slow;
        readonly List<Process> m_Servers = new List<Process>();
        readonly List<string> m_Requests = new List<string>();

        public FileServers()
        {
            Fast = Start(0);
            Slow = Start(40000);
        }

        string Start(int rate)
        {
            // Binding port 0 finds a free port, which is then handed to the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The arguments are folder, port and rate in bytes a second, where 0 means no limit.
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{ProgramRun.Built("FileServer.exe")}\" \"{Folder}\" {port} {rate}")
            { UseShellExecute = false, RedirectStandardOutput = true });
            var serving = new System.Threading.ManualResetEvent(false);
            server.OutputDataReceived += (s, e) =>
            {
                // The "serving " line marks the server as ready. Every other line is a request log
                // entry such as "GET /path bytes=...".
                if (e.Data != null && e.Data.StartsWith("serving "))
                    serving.Set();
                else if (e.Data != null)
                    lock (m_Requests) m_Requests.Add(e.Data);
            };
            server.BeginOutputReadLine();
            // The wait lasts up to 10 s, and start-up continues even without the ready line.
            serving.WaitOne(10000);
            m_Servers.Add(server);
            return "http://127.0.0.1:" + port + "/";
        }

        public byte[] AddFile(string name, int size)
        {
            var bytes = new byte[size];
            // Seeding with the size makes the bytes repeat for a given size.
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(Folder, name), bytes);
            return bytes;
        }

        public List<string> Requests(string path)
        {
            lock (m_Requests)
                return m_Requests.FindAll(r => r.StartsWith("GET /" + path));
        }

        public void Dispose()
        {
            m_Servers.ForEach(s => s.Kill());
        }
    }
}
