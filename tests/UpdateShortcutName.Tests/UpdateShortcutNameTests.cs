using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace DevTools.Tests
{
    public class UpdateShortcutNameTests
    {
        const string UserKey = @"Software\PriviZo\VRlife";
        const string MachineKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\VR dallavia_is1";

        /// <summary>
        /// Lays out an old install: desktop shortcut, start-menu folder with program and uninstall
        /// shortcuts, config, version and registry values.
        /// </summary>
        static ProgramRun Prepare(out string desktop, out string startMenu)
        {
            var run = new ProgramRun();
            string root = run.WorkingDirectory;
            desktop = Path.Combine(root, "Desktop", "旧名.lnk");
            startMenu = Path.Combine(root, "Programs", "旧名");
            Directory.CreateDirectory(Path.GetDirectoryName(desktop));
            File.WriteAllText(desktop, "");
            Directory.CreateDirectory(startMenu);
            File.WriteAllText(Path.Combine(startMenu, "旧名.lnk"), "");
            File.WriteAllText(Path.Combine(startMenu, "卸载旧名.lnk"), "");
            string config = Path.Combine(root, "VR_Data", "StreamingAssets", "Config");
            Directory.CreateDirectory(config);
            // Each line reads window title|shortcut name|publisher|version|display name. The first
            // line holds the old names, the second the new ones.
            File.WriteAllText(Path.Combine(config, "ShortcutNameConfig.txt"),
                "OldProjectWindowTitle|旧名|OldPub|1.0|VR 旧名\r\nNewProjectWindowTitle|新名|NewPub|2.0|VR 新名\r\n", Encoding.UTF8);
            // The version in DisplayName comes from here, as "V 3.1" with the CRLF dropped, while
            // DisplayVersion takes the config's 2.0.
            File.WriteAllText(Path.Combine(root, "version.dat"), "3.1\r\n");
            using (var key = Registry.CurrentUser.CreateSubKey(UserKey))
                key.SetValue("valname", "旧名");
            using (var key = Registry.LocalMachine.CreateSubKey(MachineKey))
            {
                key.SetValue("DisplayName", "VR 旧名 V 1.0");
                key.SetValue("DisplayVersion", "1.0");
                key.SetValue("Publisher", "OldPub");
            }
            return run;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RenamesTheShortcutsAndRewritesDeleteInfoAndTheRegistry(bool utf16)
        {
            var run = Prepare(out string desktop, out string startMenu);
            string root = run.WorkingDirectory, deleteInfo = Path.Combine(root, "DeleteInfo.db");
            // DeleteInfo.db must be written back in the encoding it was read in. UTF-16 carries a
            // byte order mark, while this UTF-8 encoding has none to check.
            Encoding encoding = utf16 ? Encoding.Unicode : new UTF8Encoding(false);
            File.WriteAllText(deleteInfo, "Desktop=" + desktop + "\r\nStartmenu=" + startMenu + "\r\n", encoding);

            run.Run(ProgramRun.Built("UpdateShortcutName.exe"));

            string newDesktop = Path.Combine(root, "Desktop", "新名.lnk"), newStartMenu = Path.Combine(root, "Programs", "新名");
            Assert.True(File.Exists(newDesktop));
            Assert.False(File.Exists(desktop));
            Assert.True(File.Exists(Path.Combine(newStartMenu, "新名.lnk")));
            // The uninstall shortcut keeps its "卸载" prefix; only the name after it changes.
            Assert.True(File.Exists(Path.Combine(newStartMenu, "卸载新名.lnk")));
            // Both paths are rewritten, with the CRLF line ends kept.
            Assert.Equal("Desktop=" + newDesktop + "\r\nStartmenu=" + newStartMenu + "\r\n", File.ReadAllText(deleteInfo, encoding));
            Assert.Equal(encoding.GetPreamble(), File.ReadAllBytes(deleteInfo).Take(encoding.GetPreamble().Length));
            using (var key = Registry.CurrentUser.OpenSubKey(UserKey))
                Assert.Equal("新名", key.GetValue("valname"));
            using (var key = Registry.LocalMachine.OpenSubKey(MachineKey))
            {
                Assert.Equal("VR 新名 V 3.1", key.GetValue("DisplayName"));
                Assert.Equal("2.0", key.GetValue("DisplayVersion"));
                Assert.Equal("NewPub", key.GetValue("Publisher"));
            }
        }

        [Fact]
        public void WithoutDeleteInfoNothingIsTouched()
        {
            // Without DeleteInfo.db neither the shortcuts nor the registry may change.
            var run = Prepare(out string desktop, out string startMenu);

            run.Run(ProgramRun.Built("UpdateShortcutName.exe"));

            Assert.True(File.Exists(desktop));
            Assert.True(File.Exists(Path.Combine(startMenu, "旧名.lnk")));
            using (var key = Registry.CurrentUser.OpenSubKey(UserKey))
                Assert.Equal("旧名", key.GetValue("valname"));
            using (var key = Registry.LocalMachine.OpenSubKey(MachineKey))
                Assert.Equal("VR 旧名 V 1.0", key.GetValue("DisplayName"));
        }
    }
}
