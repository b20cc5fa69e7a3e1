using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DevTools.Tests
{
    /// <summary>
    /// The packaging tool stand-in (stubs/ApkPackager) starting ToolTips with the tray icons it
    /// ships: a grey dl.ico and a white complete.ico.
    /// </summary>
    public class Packager : IDisposable
    {
        public readonly string ExplorerLog = Path.Combine(ProgramRun.NewFolder(), "explorer.log");
        readonly Process m_Process;
        readonly List<string> m_Lines = new List<string>();

        public Packager(XDisplay display)
        {
            // The stub takes ToolTips' path and starts it itself.
            var info = new ProcessStartInfo("mono", $"\"{ProgramRun.Built("ApkPackager.exe")}\" \"{ProgramRun.Built("ToolTips.exe")}\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            info.EnvironmentVariables["DISPLAY"] = display.Name;
            // A UTF-8 locale keeps the Chinese titles and store lines intact through mono and the
            // redirected output.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            info.EnvironmentVariables["EXPLORER_LOG"] = ExplorerLog;
            // The stubs/Explorer folder goes first on PATH, so the explorer started is the stub
            // that writes its argument to EXPLORER_LOG.
            info.EnvironmentVariables["PATH"] = Path.Combine(ProgramRun.RepositoryRoot, "stubs", "Explorer") + ":" + info.EnvironmentVariables["PATH"];
            m_Process = Process.Start(info);
            // The handler runs on another thread, so every use of m_Lines takes the lock. A null
            // line only marks the end of output.
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Lines) m_Lines.Add(e.Data); };
            m_Process.BeginOutputReadLine();
        }

        public void Write(string json)
        {
            m_Process.StandardInput.WriteLine(json);
            // Without Flush the line could stay buffered and never reach the stub.
            m_Process.StandardInput.Flush();
        }

        /// <summary>Waits until the store holds a record with these values, and gives it.</summary>
        public JObject WaitFor(string key, Func<JObject, bool> condition)
        {
            JObject found = null;
            XDisplay.Until(() =>
            {
                lock (m_Lines)
                    found = m_Lines.Where(l => l.StartsWith(key + " ")).Select(l => JObject.Parse(l.Substring(key.Length + 1))).LastOrDefault();
                return found != null && condition(found);
            }, "store record " + key);
            return found;
        }

        /// <summary>The port of the packager's store.</summary>
        public int Port()
        {
            string line = null;
            XDisplay.Until(() => { lock (m_Lines) line = m_Lines.FirstOrDefault(l => l.StartsWith("store port ")); return line != null; }, "the store");
            // The store announces its port once, in the first "store port " line.
            return int.Parse(line.Substring("store port ".Length));
        }

        public bool Said(string line)
        {
            lock (m_Lines)
                return m_Lines.Contains(line);
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                // Closing stdin is what tells the stub to stop. The process is given 10 s and
                // never killed.
                m_Process.StandardInput.Close();
                m_Process.WaitForExit(10000);
            }
        }
    }
}
