using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DevTools.Tests
{
    public class RegToolTests
    {
        const string FileExts = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\";

        [Fact]
        public void TheExampleChecksTheInstallRegistersTheExtensionAndClearsItsOpenWithLists()
        {
            string dir = ProgramRun.NewFolder();
            string exe = Path.Combine(dir, "VRLife.exe");
            File.WriteAllText(exe, "");
            File.WriteAllText(Path.Combine(dir, "version.dat"), "2.0.1\n");
            // Unique key and extension names keep runs apart in the shared registry.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string subKey = @"Software\DevToolsTest\" + id, ext = ".e" + id;
            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
                key.SetValue("InstallPath", exe);
            // No UserChoice: nobody ever picked a default program for the extension.
            Registry.CurrentUser.CreateSubKey(FileExts + ext + @"\OpenWithList").Close();

            var run = new ProgramRun().Run(ProgramRun.Built("RegToolExample.exe"), subKey, "InstallPath", exe, ext);

            // The version is read from version.dat with its line break trimmed.
            Assert.StartsWith("installed: True, path: " + exe + ", version: 2.0.1", run.Output);
            using (var key = Registry.ClassesRoot.OpenSubKey(ext))
            {
                Assert.Equal("DevTools.File", key.GetValue(""));
                // The icon is expected as logo.ico beside the exe.
                Assert.Equal(Path.Combine(dir, "logo.ico"), key.OpenSubKey("DefaultIcon").GetValue(""));
                Assert.Equal("\"" + exe + "\" \"FilePath=%1\"", key.OpenSubKey(@"shell\open\command").GetValue(""));
            }
            using (var key = Registry.CurrentUser.OpenSubKey(FileExts + ext))
                Assert.Empty(key.GetSubKeyNames());
            // The shell is notified after the change.
            Assert.Contains("SHChangeNotify: event 0x08000000", run.Error);
        }
    }
}
