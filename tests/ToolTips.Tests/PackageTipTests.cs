using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DevTools.Tests
{
    // ToolTips run as the packaging tool starts it, each test on an X display of its own.
    public class PackageTipTests
    {
        /// <summary>
        /// Status codes as the store's JSON carries them. A package sent with status 0 is stored as
        /// Building with Progress 0.
        /// </summary>
        const int Building = 1, Finished = 2, Fail = 3, Aborting = 4, ToBeRebuild = 5;
        /// <summary>
        /// Store records arrive as "PackageData &lt;guid&gt; &lt;json&gt;". WaitFor adds the space
        /// that ends the guid, so "g1" never matches "g10".
        /// </summary>
        const string Packages = "PackageData ";

        static string Package(string guid, string name, int status, bool changed = false)
        {
            // Every package carries Path /tmp/out. The open-folder test expects the Explorer
            // argument built from this path and the package name.
            return "{\"Guid\":\"" + guid + "\",\"Name\":\"" + name + "\",\"Status\":" + status + ",\"IsStatusChange\":" + (changed ? "true" : "false") + ",\"Path\":\"/tmp/out\",\"Progress\":0.5}";
        }

        static int FormHeight(XDisplay x)
        {
            // The form is the set of depth-1 windows placed beyond (300, 300), which leaves out
            // the 60x24 tray at the top left. Its height is the tallest of them. Max throws if no
            // such window is mapped yet.
            return x.Windows("", 1).Where(w => w[0] > 300 && w[1] > 300).Max(w => w[3]);
        }

        [Fact]
        public void RowsShowEachStatusNewestOnTopAndTheWindowAndTrayIconFollow()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                packager.Write(Package("g1", "Alpha", 0));
                packager.WaitFor(Packages + "g1", r => (int)r["Status"] == Building && (double)r["Progress"] == 0 && !(bool)r["IsStatusChange"]);
                // Alpha's row is the reference: later rows are measured in 32 px steps above it.
                int alphaY = x.Window("【Alpha】生成中……")[1];
                x.Window("取消");
                int oneRow = FormHeight(x);
                // (8, 12) lies on the tray icon. It is the grey dl.ico while any package is still
                // building.
                Assert.Equal("#808080", x.Pixel(8, 12));

                // The window grows upwards from the bottom of the screen, a row of 32 px at a time.
                packager.Write(Package("g2", "BetaGammaDelta", Finished));
                // "BetaGammaDelta" is cut to "BetaGa..." in the row title, while a five-letter
                // name like "Alpha" shows whole.
                Assert.Equal(alphaY - 32, x.Window("【BetaGa...】生成成功")[1]);
                x.Window("打开文件位置");
                // The success row also shows the full, uncut name.
                x.Window("BetaGammaDeltaAPK生成成功");
                packager.Write(Package("g3", "Gamma", Fail));
                Assert.Equal(alphaY - 64, x.Window("【Gamma】生成失败")[1]);
                x.Window("重新生成");
                // Existing rows keep their place: each new row goes above them.
                Assert.Equal(alphaY, x.Window("【Alpha】生成中……")[1]);
                // Three rows make the form 64 px taller than one row.
                Assert.Equal(oneRow + 64, FormHeight(x));

                // Aborting with IsStatusChange removes the row, and the rows above it move down by
                // one row: Gamma goes from -64 to -32.
                packager.Write(Package("g2", "BetaGammaDelta", Aborting, true));
                XDisplay.Until(() => x.Windows("【BetaGa...】生成成功").Count == 0, "the row to go");
                Assert.Equal(alphaY - 32, x.Window("【Gamma】生成失败")[1]);
                Assert.Equal(oneRow + 32, FormHeight(x));

                // Only once all three packages are Finished does the icon turn to the white
                // complete.ico.
                packager.Write(Package("g2", "BetaGammaDelta", Finished, true));
                packager.Write(Package("g1", "Alpha", Finished, true));
                packager.Write(Package("g3", "Gamma", Finished, true));
                XDisplay.Until(() => x.Pixel(8, 12) == "#FFFFFF", "the complete icon");
            }
        }

        [Fact]
        public void ARowShownAndHiddenLeavesTheNextRowTheSameHeight()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                packager.Write(Package("g1", "Alpha", Finished));
                x.Window("【Alpha】生成成功");
                int oneRow = FormHeight(x);

                // Without the row's 32 px given back on removal, Beta's form would come out one
                // row taller than Alpha's did.
                packager.Write(Package("g1", "Alpha", Aborting, true));
                XDisplay.Until(() => x.Windows("【Alpha】生成成功").Count == 0, "the row to go");
                packager.Write(Package("g2", "Beta", Finished));
                x.Window("【Beta】生成成功");
                Assert.Equal(oneRow, FormHeight(x));
            }
        }

        [Fact]
        public void EachRowButtonWritesItsRequest()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                packager.Write(Package("g1", "Alpha", 0));
                packager.Write(Package("g2", "Beta", Fail));
                packager.Write(Package("g3", "Apk1", Finished));

                int[] open = x.Window("打开文件位置");
                // The click lands 8, 12 px inside the button's upper-left corner.
                x.Click(open[0] + 8, open[1] + 12);
                XDisplay.Until(() => File.Exists(packager.ExplorerLog), "Explorer");
                // The stub explorer logs its argument: "/select," followed by Path/Name.apk.
                Assert.Equal("/select,/tmp/out/Apk1.apk\n", File.ReadAllText(packager.ExplorerLog));

                int[] rebuild = x.Window("重新生成");
                x.Click(rebuild[0] + 8, rebuild[1] + 12);
                // Rebuild resets Progress to 0, marks the change and then drops the failed row.
                packager.WaitFor(Packages + "g2", r => (int)r["Status"] == ToBeRebuild && (double)r["Progress"] == 0 && (bool)r["IsStatusChange"]);
                XDisplay.Until(() => x.Windows("重新生成").Count == 0, "the rebuilt row to go");

                int[] cancel = x.Window("取消");
                x.Click(cancel[0] + 8, cancel[1] + 12);
                packager.WaitFor(Packages + "g1", r => (int)r["Status"] == Aborting && (bool)r["IsStatusChange"]);
            }
        }

        [Fact]
        public void AFolderRequestOpensTheDialogAndWritesTheAnswerBack()
        {
            string start = ProgramRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(start, "chosen"));
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                string request = "{\"LastestPath\":\"" + start + "\",\"Path\":null,\"RequestStatus\":1}";
                packager.Write(request);
                x.Run("xdotool", "key --window " + x.Window("Browse For Folder", 1)[4] + " Escape");
                // WaitFor takes the newest record, so this answer comes from the Escape press and
                // not from an earlier record.
                var answer = packager.WaitFor("Floder", r => (int)r["RequestStatus"] == 2);
                // A cancelled dialog answers with an empty Path and leaves LastestPath at the
                // start folder.
                Assert.Equal("", (string)answer["Path"]);
                Assert.Equal(start, (string)answer["LastestPath"]);

                // The second request waits for the first dialog to be gone, so Window cannot pick
                // up the old one.
                XDisplay.Until(() => x.Windows("Browse For Folder", 1).Count == 0, "the dialog to close");
                packager.Write(request);
                int dialog = x.Window("Browse For Folder", 1)[4];
                x.Run("xdotool", "key --window " + dialog + " Return");
                // Without Path != "" the cancelled answer, still the newest record, would satisfy
                // the wait.
                answer = packager.WaitFor("Floder", r => (int)r["RequestStatus"] == 2 && (string)r["Path"] != "");
                // Return accepts the folder the dialog opened on, which is the LastestPath sent.
                Assert.Equal(start, (string)answer["Path"]);
                Assert.Equal(start, (string)answer["LastestPath"]);
            }
        }

        [Fact]
        public void AClickOutsideHidesTheWindowAndADoubleClickOnTheTrayIconShowsIt()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                packager.Write(Package("g1", "Alpha", 0));
                x.Window("【Alpha】生成中……");

                // (300, 300) is just outside the form, so this click counts as a click elsewhere.
                x.Click(300, 300);
                XDisplay.Until(() => x.Windows("【Alpha】生成中……").Count == 0, "the window to hide");
                x.DoubleClick(8, 12);
                x.Window("【Alpha】生成中……");
            }
        }

        [Fact]
        public void TheTrayMenusExitAbortsEveryPackageAndEndsToolTips()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                packager.Write(Package("g1", "Alpha", 0));
                packager.Write(Package("g2", "Beta", Finished));
                x.Window("【Alpha】生成中……");
                x.Click(300, 300);
                XDisplay.Until(() => x.Windows("【Alpha】生成中……").Count == 0, "the window to hide");

                // Button 3 opens the tray menu. The pauses and the pointer move let it appear and
                // follow the pointer before its entry is clicked.
                x.Click(8, 12, 3);
                Thread.Sleep(500);
                x.Run("xdotool", "mousemove 40 18");
                Thread.Sleep(300);
                x.Click(60, 18);
                // Exit aborts every package, the finished one as well as the one building.
                packager.WaitFor(Packages + "g1", r => (int)r["Status"] == Aborting && (bool)r["IsStatusChange"]);
                packager.WaitFor(Packages + "g2", r => (int)r["Status"] == Aborting && (bool)r["IsStatusChange"]);
                XDisplay.Until(() => packager.Said("ToolTips exited"), "ToolTips to end");
            }
        }
    }
}
