using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DevTools.Tests
{
    public class RegistryToolTests
    {
        static readonly string Exe = ProgramRun.Built("RegistryTool.exe");
        const string FileExts = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\";

        static string Check(string subKey, string pathKey, string exeName)
        {
            return new ProgramRun().Run(Exe, subKey, pathKey, exeName).Output.Trim();
        }

        [Fact]
        public void ThreeArgumentsReportTheInstalledExeAndItsVersion()
        {
            string dir = ProgramRun.NewFolder();
            File.WriteAllText(Path.Combine(dir, "VRLife.exe"), "");
            // Surrounding whitespace and the CRLF are trimmed: " 1.2.3\r\n" gives "1.2.3".
            File.WriteAllText(Path.Combine(dir, "version.dat"), " 1.2.3\r\n");
            string subKey = @"Software\DevToolsTest\" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
                key.SetValue("Path", Path.Combine(dir, "Launcher.exe"));

            string exePath = Path.Combine(dir, "VRLife.exe");
            // The separators are full-width colons and must match exactly.
            Assert.Equal("-isExist：True, -version：1.2.3,path：" + exePath, Check(subKey, "Path", "VRLife.exe"));
        }

        [Fact]
        public void ThreeArgumentsReportFalseForAMissingKeyAnEmptyValueOrAMissingExe()
        {
            string dir = ProgramRun.NewFolder();
            string subKey = @"Software\DevToolsTest\" + Guid.NewGuid().ToString("N");
            // A missing key gives False with an empty version and path.
            Assert.Equal("-isExist：False, -version：,path：", Check(subKey, "Path", "VRLife.exe"));

            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                key.SetValue("Empty", "");
                key.SetValue("Path", Path.Combine(dir, "Launcher.exe"));
            }
            // An empty value counts as missing.
            Assert.Equal("-isExist：False, -version：,path：", Check(subKey, "Empty", "VRLife.exe"));
            // When the exe is absent its path is still reported, but without a version.
            Assert.Equal("-isExist：False, -version：,path：" + Path.Combine(dir, "VRLife.exe"), Check(subKey, "Path", "VRLife.exe"));
        }

        [Fact]
        public void FourArgumentsRegisterTheAssociationAndReplaceAnEarlierOne()
        {
            string ext = ".t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string dir = ProgramRun.NewFolder();
            // An extra fifth argument doesn't stop the registration; this run creates the key the
            // next one replaces.
            new ProgramRun().Run(Exe, ext, "Old.File", Path.Combine(dir, "Old.exe"), "old.ico", "extra");
            using (var stale = Registry.ClassesRoot.OpenSubKey(ext, true))
                stale.CreateSubKey("Stale").Close();

            string exe = Path.Combine(dir, "VRLife.exe");
            new ProgramRun().Run(Exe, ext, "RL.File", exe, "pe.ico");

            using (var key = Registry.ClassesRoot.OpenSubKey(ext))
            {
                Assert.Equal("RL.File", key.GetValue(""));
                // The extension is also given a text/plain content type.
                Assert.Equal("text/plain", key.GetValue("Content Type"));
                Assert.Null(key.OpenSubKey("Stale"));
                // The icon name is taken relative to the exe's folder.
                Assert.Equal(Path.Combine(dir, "pe.ico"), key.OpenSubKey("DefaultIcon").GetValue(""));
                Assert.Equal("\"" + exe + "\" \"FilePath=%1\"", key.OpenSubKey(@"shell\open\command").GetValue(""));
            }
            // The first registration found no earlier key: that is logged under LocalApplicationData.
            string logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RegTool");
            Assert.Contains(Directory.GetFiles(logDir), log => File.ReadAllText(log).Contains("DeleteSubKeyTree failed! subkey : " + ext));
        }

        [Fact]
        public void OneArgumentClearsTheOpenWithChoicesAndNotifiesTheShell()
        {
            string ext = ".t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string sub in new[] { "UserChoice", "OpenWithList", "OpenWithProgids" })
                using (var key = Registry.CurrentUser.CreateSubKey(FileExts + ext + @"\" + sub))
                    key.SetValue("ProgId", "RL.File");

            var run = new ProgramRun().Run(Exe, ext);

            using (var key = Registry.CurrentUser.OpenSubKey(FileExts + ext))
                Assert.Empty(key.GetSubKeyNames());
            Assert.Contains("SHChangeNotify: event 0x08000000", run.Error);
        }
    }
}
