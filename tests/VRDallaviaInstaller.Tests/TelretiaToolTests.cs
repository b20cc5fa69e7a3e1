using System.IO;
using System.Text;
using LitJson;
using VR_Dallavia_Installer;
using VR_Dallavia_Installer.Tools;
using Xunit;

namespace DevTools.Tests
{
    /// <summary>
    /// Shares the collection with LocalizationTests because a test here moves
    /// Config/InstallInfo.ini away.
    /// </summary>
    [Collection("Installer Config")]
    public class TelretiaToolTests
    {
        /// <summary>
        /// With null content no file is written, so the path points to a file that does not exist.
        /// </summary>
        static string NewFile(string content = null)
        {
            string path = Path.Combine(ProgramRun.NewFolder(), "test.ini");
            if (content != null)
                File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void TheIniReaderFindsValuesAndSections()
        {
            var reader = new TelretiaIniReader(NewFile("[A]\r\nPort=80\r\nMaxPort=90\r\n[B]\r\nPort= 81\r\n"));

            Assert.Equal("80", reader.ReadValue("A", "Port"));
            // Values are returned raw after '=', including the leading space.
            Assert.Equal(" 81", reader.ReadValue("B", "Port"));
            // A key that exists only in another section, or a section that does not exist, both
            // give "".
            Assert.Equal("", reader.ReadValue("B", "MaxPort"));
            Assert.Equal("", reader.ReadValue("C", "Port"));
            Assert.Equal(new[] { "A", "B" }, reader.GetAllSections());
        }

        [Fact]
        public void TheIniWriterAddsChangesAndRemovesEntriesInTheFile()
        {
            string path = NewFile();
            // The first write creates the file. Lines end in CRLF with no newline at the end.
            new TelretiaIniWriter(path).WriteValue("A", "Port", "80");
            Assert.Equal("[A]\r\nPort=80", File.ReadAllText(path));

            var writer = new TelretiaIniWriter(path);
            writer.WriteValue("B", "Name", "x");
            writer.WriteValue("A", "Host", "h");
            writer.WriteValue("A", "Port", "8080");
            // A changed value stays in place, a new key goes at the end of its section, and a new
            // section goes at the end of the file.
            Assert.Equal("[A]\r\nPort=8080\r\nHost=h\r\n[B]\r\nName=x", File.ReadAllText(path));
            Assert.Equal("h", new TelretiaIniReader(path).ReadValue("A", "Host"));

            // Both removals return false when nothing was removed.
            Assert.True(writer.RemoveEntry("A", "Port"));
            Assert.False(writer.RemoveEntry("A", "Missing"));
            Assert.Equal("[A]\r\nHost=h\r\n[B]\r\nName=x", File.ReadAllText(path));
            Assert.True(writer.RemoveSection("A"));
            Assert.False(writer.RemoveSection("C"));
            Assert.Equal("[B]\r\nName=x", File.ReadAllText(path));
        }

        [Fact]
        public void JsonIsReadOncePerPathAndWrittenAsATree()
        {
            string path = Path.Combine(ProgramRun.NewFolder(), "a.json");
            File.WriteAllText(path, "{\"a\":[1,2],\"b\":{\"c\":\"d, {e}\"}}");
            JsonData first = TelretiaTool.ReadJson(path);
            File.WriteAllText(path, "{}");
            // ReadJson caches by path, so rewriting the file does not change what is returned.
            Assert.Same(first, TelretiaTool.ReadJson(path));
            Assert.Null(TelretiaTool.ReadJson(path + ".missing"));

            TelretiaTool.WriteJson(path, first);
            // Written with tab indents and no space after ':'. Commas and braces inside strings
            // are left as they are.
            Assert.Equal("{\n\t\"a\":[\n\t\t1,\n\t\t2\n\t],\n\t\"b\":{\n\t\t\"c\":\"d, {e}\"\n\t}\n}", File.ReadAllText(path));
        }

        [Fact]
        public void DiskSpaceComesFromInstallInfoAndTheDrive()
        {
            Assert.Equal("1.5 G", TelretiaTool.GetDiskRequiredStr());
            // 1.5 G = 1.5 × 1024³ = 1610612736 bytes.
            Assert.Equal(1610612736, TelretiaTool.GetDiskRequiredLength());
            // "q" names no drive, which gives "0 B" and 0.
            Assert.Equal("0 B", TelretiaTool.GetDiskFreeStr("q"));
            Assert.Equal(0, TelretiaTool.GetDiskFreeLength("q"));

            string info = PathMgr.RootPath + "Config/InstallInfo.ini";
            // The file is moved back in finally, since the installer tests share it.
            File.Move(info, info + ".away");
            try
            {
                Assert.Equal("", TelretiaTool.GetDiskRequiredStr());
                Assert.Equal(0, TelretiaTool.GetDiskRequiredLength());
            }
            finally { File.Move(info + ".away", info); }
        }

        [Fact]
        public void FolderPathsMustBeDriveRootedAndClean()
        {
            Assert.True(TelretiaTool.CheckFolderPathVaild(@"D:\Games\VR"));
            // A path must have a drive, a root and a folder, with no empty segment, no '?' and no
            // '/'.
            Assert.False(TelretiaTool.CheckFolderPathVaild("D:"));
            Assert.False(TelretiaTool.CheckFolderPathVaild(@"/Games/VR"));
            Assert.False(TelretiaTool.CheckFolderPathVaild(@"D:\a\\b"));
            Assert.False(TelretiaTool.CheckFolderPathVaild(@"D:\a?b"));
            Assert.False(TelretiaTool.CheckFolderPathVaild(@"D:\a/b"));
        }

        [Fact]
        public void CopyFolderCopiesTheTreeIntoTargetAndName()
        {
            string src = Path.Combine(ProgramRun.NewFolder(), "Res"), target = ProgramRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "a.txt"), "b");

            // The source folder's own name is kept under the target: target/Res/….
            TelretiaTool.CopyFolder(src, target);

            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "Res", "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "Res", "sub", "a.txt")));
        }

        [Fact]
        public void RunExeSilentStartsTheProgram()
        {
            // The process is returned without waiting. The caller waits and disposes it.
            using (var process = TelretiaTool.RunExeSilent("/bin/sh", "-c \"exit 3\""))
            {
                process.WaitForExit();
                Assert.Equal(3, process.ExitCode);
            }
        }
    }
}
