using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace DevTools.Tests
{
    /// <summary>An Xvfb display of the test's own, with a tray (trayer) and xdotool to act on it.</summary>
    public class XDisplay : IDisposable
    {
        public readonly string Name;
        readonly Process m_Xvfb, m_Tray;

        public XDisplay()
        {
            // -displayfd 1 lets Xvfb pick a free display number and write it to stdout, so
            // parallel tests never share a display.
            m_Xvfb = Start("Xvfb", "-displayfd 1 -screen 0 1024x768x24 -nolisten tcp", null, true);
            Name = ":" + m_Xvfb.StandardOutput.ReadLine().Trim();
            // The tray takes the top-left 60x24 px, where the tests click and read the icon at (8,
            // 12).
            m_Tray = Start("trayer", "--edge top --align left --widthtype pixel --width 60 --heighttype pixel --height 24", Name, false);
            // There is no readiness signal from trayer, only this fixed wait.
            Thread.Sleep(1000);
        }

        static Process Start(string file, string args, string display, bool output)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = output };
            if (display != null)
                info.EnvironmentVariables["DISPLAY"] = display;
            return Process.Start(info);
        }

        public string Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            info.EnvironmentVariables["DISPLAY"] = Name;
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>A press and release held as long as a person's.</summary>
        public void Click(int x, int y, int button = 1)
        {
            Run("xdotool", $"mousemove {x} {y}");
            // The pauses keep press and release apart, as a person's would be.
            Thread.Sleep(100);
            Run("xdotool", $"mousedown {button}");
            Thread.Sleep(100);
            Run("xdotool", $"mouseup {button}");
        }

        public void DoubleClick(int x, int y)
        {
            Click(x, y);
            Click(x, y);
        }

        /// <summary>The visible windows whose title (a control's text under Mono) is exactly this:
        /// x, y, width, height and id of each.</summary>
        public List<int[]> Windows(string title, int depth = 0)
        {
            var found = new List<int[]>();
            // An empty --name matches every window. Each line reads "<id> <xwininfo on one
            // line>|<name>". A depth of 1 keeps to the root's direct children.
            string list = Run("sh", "-c 'for w in $(xdotool search --onlyvisible " + (depth > 0 ? "--maxdepth " + depth : "")
                + " --name \"\"); do echo \"$w $(xwininfo -id $w | tr \"\\n\" \" \")|$(xdotool getwindowname $w)\"; done'");
            foreach (string line in list.Split('\n'))
            {
                int bar = line.IndexOf('|');
                // The title must equal the whole text after the first '|'. Empty and unmatched
                // lines are skipped.
                if (bar < 0 || line.Substring(bar + 1) != title)
                    continue;
                var info = Regex.Match(line, @"^(\d+) .*Absolute upper-left X: +(-?\d+) .*Absolute upper-left Y: +(-?\d+) .*Width: (\d+) .*Height: (\d+)");
                // Groups are reordered so the array reads x, y, width, height, id.
                found.Add(new[] { 2, 3, 4, 5, 1 }.Select(i => int.Parse(info.Groups[i].Value)).ToArray());
            }
            return found;
        }

        /// <summary>The one visible window with this title: x, y, width, height and id.</summary>
        public int[] Window(string title, int depth = 0)
        {
            int[] window = null;
            // With several matches, the first one listed is taken.
            Until(() => { var all = Windows(title, depth); window = all.Count > 0 ? all[0] : null; return window != null; }, "window " + title);
            return window;
        }

        public string Pixel(int x, int y)
        {
            // The colour comes back as #RRGGBB. It is empty if ImageMagick's output holds no such
            // value.
            return Regex.Match(Run("import", $"-display {Name} -window root -crop 1x1+{x}+{y} -depth 8 txt:-"), "#[0-9A-F]{6}").Value;
        }

        public static void Until(Func<bool> condition, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            // The condition is tried before any wait. It is polled every 100 ms, and the
            // TimeoutException names what was awaited.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited for " + what);
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The tray goes before the display it runs on.
            foreach (var process in new[] { m_Tray, m_Xvfb })
                if (!process.HasExited)
                    process.Kill();
        }
    }
}
