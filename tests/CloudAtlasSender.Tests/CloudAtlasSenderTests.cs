using System.IO;
using System.Text;
using Xunit;

namespace DevTools.Tests
{
    public class CloudAtlasSenderTests
    {
        /// <summary>
        /// A non-ASCII channel name checks how the name's bytes reach the SDK.
        /// </summary>
        const string ChannelName = "测试渠道";

        // The sender's own folder (exe, SDK and Channel.ini) and a temp folder for its log.
        static ProgramRun Send(string channelIni, out string exeDir, out string logDir, params string[] args)
        {
            // Each run gets a fresh folder, since Channel.ini and the SDK's record file sit beside
            // the exe.
            exeDir = ProgramRun.NewFolder();
            foreach (string file in new[] { "CloudAtlasSender.exe", "libNDDataSdkEx.so" })
                File.Copy(ProgramRun.Built(file), Path.Combine(exeDir, file));
            if (channelIni != null)
                File.WriteAllText(Path.Combine(exeDir, "Channel.ini"), channelIni, Encoding.UTF8);
            var run = new ProgramRun();
            string temp = ProgramRun.NewFolder();
            // Mono takes the temp path from TMPDIR, so each run's log folder is separate and can
            // be checked for absence.
            run.Environment["TMPDIR"] = temp;
            logDir = Path.Combine(temp, "CloudAtlasSender", "Log");
            return run.Run(Path.Combine(exeDir, "CloudAtlasSender.exe"), args);
        }

        static string Ini(string name)
        {
            // CRLF line endings, with a numeric ChannelId.
            return "[Channel]\r\nChannelId=3\r\nChannelName=" + name + "\r\nChannelAppKey=key-3\r\nChannelIsDebug=true\r\nChannelEvnType=2\r\n";
        }

        static string Record(string exeDir)
        {
            return File.ReadAllText(Path.Combine(exeDir, "NDDataSdk.log"));
        }

        static string Log(string logDir)
        {
            // Takes the first file in the log folder; each run writes to a folder of its own.
            return File.ReadAllText(Directory.GetFiles(logDir)[0]);
        }

        [Fact]
        public void AnEventWithAnAttributeIsSentBetweenInitAndRelease()
        {
            var run = Send(Ini(ChannelName), out string exeDir, out string logDir, "E1001", "clicked");

            // The SDK receives the UTF-8 bytes of the name read as GB2312, so the expected text is
            // built the same way.
            string channel = Encoding.GetEncoding("GB2312").GetString(Encoding.UTF8.GetBytes(ChannelName));
            Assert.Equal("Init appKey=key-3 version=0.0.0.0 channel=" + channel + " envType=2 -> true\n"
                + "SetDebugMode true\nAddEventAttribute eventId=E1001 attribute=clicked\nRelease\n", Record(exeDir));
            Assert.Contains("eventId : E1001  EventAttribute : clicked", Log(logDir));
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void AnEventAloneIsSentBare()
        {
            Send(Ini("Store"), out string exeDir, out string logDir, "E2002");

            Assert.Equal("Init appKey=key-3 version=0.0.0.0 channel=Store envType=2 -> true\n"
                + "SetDebugMode true\nAddEvent eventId=E2002\nRelease\n", Record(exeDir));
            Assert.Contains("eventId : E2002", Log(logDir));
        }

        [Fact]
        public void NoArgumentExitsWithoutLogOrSdkCall()
        {
            // With no arguments nothing is logged and the SDK is never touched, not even Release,
            // and the exit code is still 0.
            var run = Send(Ini("Store"), out string exeDir, out string logDir);

            Assert.False(File.Exists(Path.Combine(exeDir, "NDDataSdk.log")));
            Assert.False(Directory.Exists(logDir));
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void WithoutAChannelNoEventReachesTheSdkButReleaseRuns()
        {
            // A missing file, an empty name and a non-numeric id all count as no channel.
            foreach (string ini in new[] { null, Ini(""), Ini("Store").Replace("ChannelId=3", "ChannelId=x") })
            {
                var run = Send(ini, out string exeDir, out string logDir, "E3003", "x");

                Assert.Equal("Release\n", Record(exeDir));
                Assert.Contains("Channel config can't find", Log(logDir));
                Assert.Equal(0, run.ExitCode);
            }
        }

        [Fact]
        public void TheIniWriterAddsLinesTheReaderFindsAgain()
        {
            string path = Path.Combine(ProgramRun.NewFolder(), "Channel.ini");
            var writer = new TelretiaIniWriter(path);
            writer.WriteValue("Channel", "ChannelId", "3");
            writer.WriteValue("Channel", "ChannelName", "Store");

            // The section header is written once, and the file has no trailing line break.
            Assert.Equal("[Channel]\r\nChannelId=3\r\nChannelName=Store", File.ReadAllText(path));
            Assert.Equal("Store", new TelretiaIniReader(path).ReadValue("Channel", "ChannelName"));
        }
    }
}
