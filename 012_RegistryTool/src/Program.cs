/*
 * Runs as a command-line tool that picks one of three registry jobs by the number of arguments.
 * With three arguments it looks up an install path stored in a current-user registry value, checks
 * that a named executable sits in that folder, and prints whether it exists together with the
 * version read from a file beside it. With four or more it rebuilds a file-extension association
 * under HKEY_CLASSES_ROOT. With one it deletes the per-user Explorer keys that override that
 * extension's association. Failures are written by the logger to daily files under the local
 * application data folder, which the static constructor selects before Main runs.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace RegistryTool
{
    class RegTool
    {
        /// <summary>
        /// Looked for in the same folder as the checked executable; its trimmed text is reported as
        /// the version.
        /// </summary>
        public static readonly string VersionFileName = "version.dat";

        // 刷新桌面文件图标刷新
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Runs before Main, so every log file goes under LocalAppData\RegTool instead of the
        /// logger's default of the application base directory.
        /// </summary>
        static RegTool()
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            TelretiaLogger4Net.dirPath = Path.Combine(localAppData, "RegTool");
        }

        /*
         * 
         * [subkey] [Path] [ExeName]
         * [extension] [fileKey] [exePath] [logoPath]
         * [extension]
         * 
         * run 'ConsoleApplication2.exe .rl "VRLife.exe" "pe.ico"'
         */
        static void Main(string[] args)
        {
            string appOut = string.Empty;
            if (args != null)
            {
                // Zero or two arguments match no branch and the tool exits silently.
                if (args.Length == 3)
                {
                    string exePath;
                    bool isExist = CheckSoftwareExits(args[0], args[1], args[2], out exePath);
                    // When the check fails, exePath may be empty, and the version lookup then
                    // returns an empty string because that file cannot exist.
                    string version = GetVRLifeVersion(exePath);

                    appOut = "-isExist：" + isExist.ToString()
                        + ", -version：" + version
                        + ",path：" + exePath;
                    Console.WriteLine(appOut);
                }
                else if (args.Length > 3)
                {
                    // Arguments past the fourth are ignored, so the content type always takes the
                    // default "text/plain".
                    CreateRelevant(args[0], args[1], args[2], args[3]);
                }
                // 删除文件或者路径在OpenWith列表
                else if (args.Length == 1)
                {
                    DelOpenListRegistryKey(args[0]);
                }
            }
        }

        /*
         * 获取主程序启动的列表，查看是否已经被占用
         */
        public static bool CheckSoftwareExits(string subKey, string pathKey, string exeName, out string exePath)
        {
            RegistryKey key = null;
            try
            {
                // Opened read-only under HKEY_CURRENT_USER; if opening throws, key stays null and
                // the software is reported as absent.
                key = Registry.CurrentUser.OpenSubKey(subKey);
            }
            catch (Exception)
            {
                TelretiaLogger4Net.LogError(string.Format("CheckSoftwareExits: OpenSubKey failed! subkey : {0}", subKey));
            }

            // 判断这个key是否存在，不存在则可以退出
            if (key == null)
            {
                exePath = string.Empty;
                return false;
            }

            // 存在则通过这个路径查看软件是否已经卸载
            string path = key.GetValue(pathKey)?.ToString();
            if (string.IsNullOrEmpty(path))
            {
                key.Close();
                exePath = string.Empty;
                return false;
            }

            // Only the folder of the stored value is used, so the value may name any file in the
            // install directory.
            string dir = Path.GetDirectoryName(path);
            exePath = Path.Combine(dir, exeName);

            key.Close();

            // exePath is still returned when the file is missing, so callers get the expected
            // location either way.
            return File.Exists(exePath);
        }

        /*
         * 在 HKEY_CLASSES_ROOT 下注册文件关联
         */
        public static void CreateRelevant(string extension, string fileKey, string exePath, string logoPath, string fileContent = "text/plain")
        {
            try
            {
                // Deleting the whole tree first drops stale subkeys from an earlier association;
                // if the key does not exist this throws, which is only logged and does not stop
                // the rebuild.
                Registry.ClassesRoot.DeleteSubKeyTree(extension);
            }
            catch (Exception exp)
            {
                TelretiaLogger4Net.LogError(string.Format("CreateRelevant: DeleteSubKeyTree failed! subkey : {0}, exception : {1}", extension, exp.Message));
            }

            // 尝试创建
            RegistryKey subExample = null;
            try
            {
                // Without the extension key nothing else can be written, so the method gives up
                // here.
                subExample = Registry.ClassesRoot.CreateSubKey(extension);
            }
            catch (Exception exp)
            {
                TelretiaLogger4Net.LogError(string.Format("CreateRelevant: CreateSubKey failed! subkey : {0}, exception : {1}", extension, exp.Message));
                return;
            }

            try
            {
                // 文件类
                subExample.SetValue("", fileKey);
                // 文件内容
                subExample.SetValue("Content Type", fileContent);
                RegistryKey rgkDefaultIcon = subExample.CreateSubKey("DefaultIcon");
                string exeDir = Path.GetDirectoryName(exePath);
                // logoPath is taken relative to the executable's folder, e.g. "C:\App\app.exe"
                // with "pe.ico" gives "C:\App\pe.ico".
                rgkDefaultIcon.SetValue("", Path.Combine(exeDir, logoPath));
                rgkDefaultIcon.Close();
                RegistryKey rgkCommand = subExample.CreateSubKey("shell\\open\\command");
                // Produces "C:\App\app.exe" "FilePath=%1"; the shell replaces %1 with the opened
                // file, so the program receives one argument prefixed with FilePath=.
                rgkCommand.SetValue("", "\"" + exePath + "\" " + "\"FilePath=%1\"");
                rgkCommand.Close();
                
            }
            catch (Exception exp)
            {
                // Values written before the failure stay in the registry; nothing is rolled back.
                TelretiaLogger4Net.LogError(string.Format("CreateRelevant: exception : {0}", exp.Message));
            }

            // The extension key is closed whether or not the try block above finished.
            subExample.Close();
        }

        /*
         * 移除了 OpenWith 列表中的程序
         * 
         * [HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.zol\OpenWithList]
         * 
         * "a"="VRLife.exe"
         * "MRUList"="a"
         * 
         * [HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.zol\OpenWithProgids]
         * "ProgId"=hex(0):
         * 
         * [HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.zol\UserChoice]
         * "ProgId"="ProgId"
         * 
         */
        public static void DelOpenListRegistryKey(string extension)
        {
            // 移除UserChoice
            string regUserChoice = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\UserChoice";

            // 例如 HKEY_CURRENT_USER/Software/Microsoft/Windows/CurrentVersion/Explorer/FileExts/.zol/OpenWithList
            string openWithListKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\OpenWithList";

            // OpenWithProgids
            string openWithProgidsKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\OpenWithProgids";

            // Removing these per-user overrides lets Explorer fall back to the HKEY_CLASSES_ROOT
            // association; passing false means missing keys are not an error, but if one delete
            // throws the later ones and the notification are skipped.
            try
            {
                Registry.CurrentUser.DeleteSubKey(regUserChoice, false);
                Registry.CurrentUser.DeleteSubKey(openWithListKey, false);
                Registry.CurrentUser.DeleteSubKey(openWithProgidsKey, false);

                // 刷新图标
                SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception exp)
            {
                // The message always names the UserChoice path, even when a later delete failed.
                TelretiaLogger4Net.LogError(string.Format("DelOpenListRegistryKey failed ! subKey : {0}, exception: {1}", regUserChoice, exp.Message));
            }
        }

         /// <summary>
         /// 获取VRLife版本信息
         /// </summary>
         /// <param name="exePath">exePath的完整路径</param>
        public static string GetVRLifeVersion(string exePath)
        {
            string version = string.Empty;

            // 判断文件是否存在
            if (!File.Exists(exePath))
            {
                return version;
            }

            string dir = Path.GetDirectoryName(exePath);

            string fullVersionName = Path.Combine(dir, VersionFileName);

            if (!File.Exists(fullVersionName))
            {
                return version;
            }

            try
            {
                // Trim removes a trailing newline or spaces from the stored version.
                version = File.ReadAllText(fullVersionName).Trim();
            }
            catch (Exception exp)
            {
                TelretiaLogger4Net.LogError("exePath : " + exp.Message);
                version = string.Empty;
            }

            return version;
        }
    }

    // **********************************************************************************
    //
    // 作用是基本的Log功能，负责写日志到一个特定目录
    //
    // **********************************************************************************

    /// <summary>
    /// 基本的日志类，写日志时附带堆栈追踪
    /// </summary>
    class TelretiaLogger4Net
    {
        const string SUFFIX = ".log";//log文件的扩展名，前面加个点
        static public bool enable = true;//是否enable，可以开关
        static public int maxStackLineCount = 7;//打印堆栈追踪信息的函数个数（Line），不要太多行，不然看不到有用信息
        /// <summary>
        /// Overwritten by the RegTool static constructor; used as the folder for each daily log
        /// file.
        /// </summary>
        static public string dirPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);//需要写的路径，
        static public System.Text.Encoding encoding = System.Text.Encoding.UTF8;//默认编码方式使用UTF8

        static public void Log(string str) { HandleLog(str, LogType.Log); }
        static public void LogError(string str) { HandleLog(str, LogType.Error); }
        static public void LogWarning(string str) { HandleLog(str, LogType.Warning); }

        /// <summary>
        /// Does nothing when enable is false; otherwise the message, a timestamp and a trimmed
        /// stack trace are appended as one block to today's file.
        /// </summary>
        static private void HandleLog(string condition, LogType type)
        {
            if (!enable)
                return;
            // Skipping one frame leaves out this method, so the trace starts at the public Log,
            // LogError or LogWarning wrapper.
            var st = new System.Diagnostics.StackTrace(1, true);
            string stackTrace = st.ToString();

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            string[] lines = stackTrace.Split(new char[] { '\n' });
            // At most maxStackLineCount lines are kept; a shorter trace is copied whole.
            for (int i = 0; i < maxStackLineCount; i++)
            {
                if (i < lines.Length)
                {
                    builder.AppendLine(lines[i].TrimEnd(new char[] { '\r' }));
                }
            }
            stackTrace = builder.ToString();

            var msg = new System.Text.StringBuilder();
            msg.AppendLine("-------Log Begin-------");
            // Produces a header like "=== Error at [hh:mm:ss ffff]===: message" followed by the
            // stack lines; Trim strips the trailing newline the builder left.
            string text = string.Format("=== {0} at [{1}]===: {2}\r\n{3}", type,
                DateTime.Now.ToString("HH:mm:ss ffff"), condition, stackTrace);
            msg.AppendLine(text.Trim());

            msg.AppendLine("-------Log End-------");
            msg.AppendLine();

            // One file per day, named from a two-digit year, then month and day without zero
            // padding, plus ".log".
            WriteStringToFile(System.IO.Path.Combine(dirPath,
                string.Format("{0}{1}", DateTime.Now.ToString("yy-M-d"), SUFFIX)),
                msg.ToString());
        }

        /// <summary>
        /// Creates the folder when needed and appends; a write failure is printed to the console
        /// and returns false instead of throwing into the caller.
        /// </summary>
        static public bool WriteStringToFile(string path, string text)
        {
            string fpUsed = "";
            bool ret;
            try
            {
                fpUsed = Path.GetFullPath(path);
                string dir = Path.GetDirectoryName(fpUsed);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                using (FileStream fs = new FileStream(path, FileMode.Append))
                {
                    // Closing the writer flushes its buffered text before the using block disposes
                    // the stream.
                    StreamWriter sw = new StreamWriter(fs, encoding);
                    sw.Write(text);
                    sw.Close();
                }
                ret = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]", path, fpUsed, ex.ToString()));
                ret = false;
            }
            return ret;
        }

    } // class TelretiaLogger4Net

    /// <summary>
    /// The value's name is what appears after "===" in each log header.
    /// </summary>
    public enum LogType
    {
        Log,
        Error,
        Warning
    }
}
