using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using VLDownloadClient;
using Xunit;

namespace DevTools.Tests
{
    /// <summary>
    /// One pair of servers and one file folder serve every test in the class, so each test uses
    /// file names of its own.
    /// </summary>
    public class DownloadClinetTests : IClassFixture<FileServers>
    {
        readonly FileServers m_Servers;
        /// <summary>
        /// Each test gets a fresh folder, since xUnit builds a new instance per test.
        /// </summary>
        readonly string m_Local = ProgramRun.NewFolder();

        public DownloadClinetTests(FileServers servers)
        {
            m_Servers = servers;
        }

        static DownloadClinet NewClient()
        {
            return new GameObject("DownloadClient").AddComponent<DownloadClinet>();
        }

        DownloadData Task(string server, string file)
        {
            // The "sub" folder is never created here, so the client has to create it.
            return new DownloadData(server + file, Path.Combine(m_Local, "sub", file));
        }

        static void FramesUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                // Exceeding 30 s fails the test instead of hanging it.
                Assert.True(watch.Elapsed.TotalSeconds < 30, "the downloads did not end");
                Host.Frame();
                Thread.Sleep(20);
            }
        }

        static bool Ended(DownloadData data)
        {
            return data.Status == DownloadStatus.Success || data.Status == DownloadStatus.Failded;
        }

        [Fact]
        public void QueuedTasksStartInOrderAtMostThreeAtOnceAndOneAFrame()
        {
            // 40,000 bytes at the slow server's 40,000 bytes a second keeps each task downloading
            // over the first frames.
            m_Servers.AddFile("queued.bin", 40000);
            var client = NewClient();
            // The query makes five distinct URLs for the one file.
            var tasks = Enumerable.Range(0, 5).Select(i => Task(m_Servers.Slow, "queued.bin?" + i)).ToList();
            tasks.ForEach(client.AddDownloadTask);
            var waiting = new DownloadData(tasks[4].Url, Path.Combine(m_Local, "waiting.bin"));
            client.AddDownloadTask(waiting);
            // A second task for a URL already queued is accepted without an error, but its file is
            // never written.
            Assert.Null(waiting.ErrorMessage);

            for (int frame = 1; frame <= 4; frame++)
            {
                Host.Frame();
                Thread.Sleep(150);
                // After frame n, exactly the first min(n, 3) tasks are downloading: one starts per
                // frame, at most three at once.
                Assert.Equal(Enumerable.Range(0, 5).Select(i => i < Math.Min(frame, 3)), tasks.Select(t => t.Status == DownloadStatus.Downloading));
            }
            var again = new DownloadData(tasks[0].Url, Path.Combine(m_Local, "again.bin"));
            client.AddDownloadTask(again);
            Assert.Null(again.ErrorMessage);
            // The client keeps the first task for a URL, not a later duplicate.
            Assert.Same(tasks[0], client.GetDownloadData(tasks[0].Url));

            FramesUntil(() => tasks.All(Ended));
            Assert.All(tasks, t => Assert.Equal(DownloadStatus.Success, t.Status));
            Assert.False(File.Exists(again.LocalPath));
            Assert.False(File.Exists(waiting.LocalPath));
        }

        [Fact]
        public void ACutTransferIsRetriedFromItsBreakPoint()
        {
            // Sends at most 400 bytes of a 1,000-byte file a connection, then closes it.
            var bytes = new byte[1000];
            new Random(1).NextBytes(bytes);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var ranges = new List<string>();
            new Thread(() =>
            {
                // Three connections carry 400, 400 and 200 bytes, and the listener stops after the
                // third.
                for (int i = 0; i < 3; i++)
                {
                    using (TcpClient peer = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(peer.GetStream()))
                    {
                        int start = 0;
                        // The request headers are read up to the blank line, and the start is
                        // taken from the Range header.
                        for (string line; (line = reader.ReadLine()) != ""; )
                        {
                            if (line.StartsWith("Range: bytes="))
                                start = int.Parse(line.Substring(13).TrimEnd('-'));
                        }
                        ranges.Add(start + "-");
                        // Content-Length announces the whole rest, but at most 400 bytes are sent
                        // before the close.
                        string head = (start > 0 ? "HTTP/1.1 206 Partial Content\r\n" : "HTTP/1.1 200 OK\r\n")
                            + "Content-Length: " + (bytes.Length - start) + "\r\nConnection: close\r\n\r\n";
                        peer.GetStream().Write(System.Text.Encoding.ASCII.GetBytes(head), 0, head.Length);
                        peer.GetStream().Write(bytes, start, Math.Min(400, bytes.Length - start));
                    }
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            var client = NewClient();
            var task = Task("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/", "cut.bin");
            client.AddDownloadTask(task);

            FramesUntil(() => Ended(task));

            Assert.Equal(DownloadStatus.Success, task.Status);
            // Each retry asks from the bytes already on disk: 0, 400, then 800.
            Assert.Equal(new[] { "0-", "400-", "800-" }, ranges);
            Assert.Equal(bytes, File.ReadAllBytes(task.LocalPath));
        }

        [Fact]
        public void ADownloadCompletesWithTheServersBytes()
        {
            byte[] bytes = m_Servers.AddFile("whole.bin", 300000);
            var client = NewClient();
            var task = Task(m_Servers.Fast, "whole.bin");
            client.AddDownloadTask(task);

            FramesUntil(() => Ended(task));

            Assert.Equal(DownloadStatus.Success, task.Status);
            Assert.Equal(bytes, File.ReadAllBytes(task.LocalPath));
            Assert.Equal(300000, task.FileSize);
            Assert.Equal(300000, task.DownloadedSize);
        }

        [Fact]
        public void APartialFileResumesFromItsBreakPointAfterARestart()
        {
            byte[] bytes = m_Servers.AddFile("resumed.bin", 200000);
            var run = new ProgramRun();
            Directory.CreateDirectory(Path.Combine(run.WorkingDirectory, "dl"));
            File.WriteAllBytes(Path.Combine(run.WorkingDirectory, "dl", "resumed.bin"), bytes.Take(120000).ToArray());
            // A ResumeFile line reads url, bytes done and total, separated by tabs. It matches the
            // 120,000 bytes already on disk.
            File.WriteAllText(Path.Combine(run.WorkingDirectory, "ResumeFile"), m_Servers.Fast + "resumed.bin\t120000\t200000\n");

            run.Run(ProgramRun.Built("DownloadClientExample.exe"), "dl", m_Servers.Fast + "resumed.bin");

            // The example prints "url: Status done/total " with a space before the newline.
            Assert.Equal(m_Servers.Fast + "resumed.bin: Success 200000/200000 \n", run.Output);
            // A single ranged request from byte 120000 proves the download resumed rather than
            // restarted.
            Assert.Equal(new[] { "GET /resumed.bin bytes=120000-" }, m_Servers.Requests("resumed.bin"));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(run.WorkingDirectory, "dl", "resumed.bin")));
            // The entry is cleared once the file completes.
            Assert.Equal("", File.ReadAllText(Path.Combine(run.WorkingDirectory, "ResumeFile")));
        }

        [Fact]
        public void AUrlThatKeepsFailingEndsFaildedAfterItsRetries()
        {
            var client = NewClient();
            var task = Task(m_Servers.Fast, "missing.bin");
            client.AddDownloadTask(task);

            FramesUntil(() => Ended(task));

            Assert.Equal(DownloadStatus.Failded, task.Status);
            Assert.Contains("404", task.ErrorMessage);
            // The 404 is requested six times in all before the task ends Failded.
            Assert.Equal(6, m_Servers.Requests("missing.bin").Count);
        }

        [Fact]
        public void TheSpeedIsTheBytesPerSecondOfTheLastWindow()
        {
            m_Servers.AddFile("speed.bin", 120000);
            var client = NewClient();
            var task = Task(m_Servers.Slow, "speed.bin");
            client.AddDownloadTask(task);
            // Speed is only calculated once this flag is on.
            client.OpenSpeedCalculate = true;

            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < 2.2)
            {
                Host.Frame();
                Thread.Sleep(20);
            }

            // The slow server's 40,000 bytes a second must show, within 25,000 to 55,000 to allow
            // for frame timing.
            Assert.InRange(client.AllDownloadSpeed, 25000, 55000);
            Assert.InRange(task.DownloadSpeed, 25000, 55000);
        }

        [Fact]
        public void OnlyAFinishedTaskIsRemoved()
        {
            m_Servers.AddFile("removed.bin", 60000);
            var client = NewClient();
            var task = Task(m_Servers.Slow, "removed.bin");
            client.AddDownloadTask(task);
            Host.Frame();
            // The task only becomes known to the client after a frame starts it.
            FramesUntil(() => client.GetDownloadData(task.Url) != null);

            client.RemoveDownloadData(task.Url);
            // Removing a task that is still downloading leaves it in place.
            Assert.Same(task, client.GetDownloadData(task.Url));

            FramesUntil(() => Ended(task));
            client.RemoveDownloadData(task.Url);
            Assert.Null(client.GetDownloadData(task.Url));
        }
    }
}
