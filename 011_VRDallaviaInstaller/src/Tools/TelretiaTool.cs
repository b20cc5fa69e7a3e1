/*
 * Static helpers: a single-entry JSON read cache, a pretty-printing JSON writer, file writing with
 * folder creation, disk-space figures from Config/InstallInfo.ini and from the drives, a
 * drive-rooted folder path check, recursive folder copying and a silent process start. The only
 * shared state is s_TempPath and s_TempData, which remember the last JSON file read.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Security.AccessControl;
using System.Diagnostics;
using LitJson;

namespace VR_Dallavia_Installer.Tools
{
    public class TelretiaTool
    {
        #region Static Method

        #region json

        /// <summary>
        /// Single-entry cache holding the path and parsed data of the last JSON file ReadJson
        /// loaded.
        /// </summary>
        static String s_TempPath = String.Empty;
        static JsonData s_TempData;
        public static JsonData ReadJson(String fullPath)
        {
            // A repeated path returns the cached JsonData without reading the file again. Later
            // edits on disk are not seen, and every caller gets the same object.
            if (s_TempPath.Equals(fullPath))
            {
                return s_TempData;
            }

            // A missing file gives null and leaves the cache unchanged.
            if (!File.Exists(fullPath))
            {
                return null;
            }

            s_TempPath = fullPath;
            s_TempData = JsonMapper.ToObject(File.ReadAllText(fullPath));

            return s_TempData;
        }

        public static void WriteJson(String path, JsonData objData)
        {
            // A null object writes nothing and creates no file.
            if (null == objData)
            {
                return;
            }

            String data = objData.ToJson();
            data = JsonTree(data);
            WriteStringToFile(path, data);
        }

        /// <summary>
        /// Pretty-prints compact JSON. Outside string values it breaks the line after '{', '[' and
        /// ',' and before '}' and ']', and indents one tab per level. For example, {"a":1} becomes
        /// "{\n\t"a":1\n}".
        /// </summary>
        public static String JsonTree(String json)
        {
            int level = 0;
            bool inString = false, escaped = false;
            String result = String.Empty;

            for (int i = 0; i < json.Length; i ++)
            {
                char c = json[i];

                // Indentation is added lazily, before the first character of each new line. The
                // level check also keeps the empty starting result from being indexed.
                if (level > 0 && '\n' == result[result.Length - 1])
                {
                    result += TreeLevel(level);
                }

                // A string value is copied as it is, up to its closing quote.
                if (inString)
                {
                    result += c;
                    // A quote ends the string only if it is not escaped. In a\"b the backslash
                    // sets escaped, so the next quote keeps inString true and clears escaped.
                    inString = escaped || c != '"';
                    escaped = !escaped && c == '\\';
                    continue;
                }
                inString = c == '"';

                switch (c)
                {
                    case '{':
                    case '[':
                        result += c;
                        result += "\n";
                        level++;
                        break;
                    case ',':
                        result += c;
                        result += "\n";
                        break;
                    // A closing bracket goes on its own line at the outer level. With the lazy
                    // indent above, "{}" becomes "{", newline, tab, newline, "}".
                    case '}':
                    case ']':
                        result += "\n";
                        level--;
                        result += TreeLevel(level);
                        result += c;
                        break;
                    default:
                        result += c;
                        break;
                }
            }

            return result;
        }

        static String TreeLevel(int level)
        {
            String res = string.Empty;

            for (int i = 0; i < level; i ++)
            {
                res += "\t";
            }

            return res;
        }

        #endregion

        #region file

        public static bool WriteStringToFile(string path, string text)
        {
            string fullpath = "";
            try
            {
                // The full path is used only to find and create the parent folder. The stream
                // opens path itself, and FileMode.Create replaces any existing file.
                fullpath = Path.GetFullPath(path);

                string dir = Path.GetDirectoryName(fullpath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                {
                    StreamWriter streamWriter = new StreamWriter(fileStream);
                    streamWriter.Write(text);
                    streamWriter.Close();
                }
                return true;
            }
            catch (System.Exception e)
            {
                // Any failure, including a bad path, is printed to the console and reported as
                // false instead of being thrown.
                Console.WriteLine(String.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]", path, fullpath, e.ToString()));
                return false;
            }
        }

        public static string GetDiskRequiredStr()
        {
            // Reads the file again on each call; a missing file or key gives an empty string.
            String fullPath = PathMgr.RootPath + "Config/InstallInfo.ini";
            if (!File.Exists(fullPath))
            {
                return String.Empty;
            }

            TelretiaIniReader ini = new TelretiaIniReader(fullPath);
            return ini.ReadValue("Info", "SpaceRequiredDisplay");
        }

        public static long GetDiskRequiredLength()
        {
            String fullPath = PathMgr.RootPath + "Config/InstallInfo.ini";
            if (!File.Exists(fullPath))
            {
                return 0;
            }

            TelretiaIniReader ini = new TelretiaIniReader(fullPath);
            String ret = ini.ReadValue("Info", "SpaceRequiredLength");
            long length = 0;

            // An empty, missing or non-numeric value gives 0, the same as a missing file.
            if (!Int64.TryParse(ret, out length))
            {
                return 0;
            }
            
            return length;
        }

        public static string GetDiskFreeStr(string str_DiskName)
        {
            double DiskLast = 0;
            // A drive letter such as "d" becomes "D:\", the form DriveInfo.Name uses. An unknown
            // drive, a drive that is not ready, or a failed read leaves the size at 0.
            str_DiskName = str_DiskName.ToUpper();
            str_DiskName += ":\\";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name == str_DiskName && drive.IsReady)
                {
                    try
                    {
                        DiskLast = drive.TotalFreeSpace;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            string strUnit = string.Empty;
            double T = Math.Pow(1024, 4);
            double G = Math.Pow(1024, 3);
            double M = Math.Pow(1024, 2);
            double K = Math.Pow(1024, 1);

            // Picks the largest 1024-based unit the size reaches. For example, 1,610,612,736 bytes
            // reaches G, so it becomes 1.5 and the result is "1.5 G". A size of 0 gives "0 B".
            if (DiskLast >= T)
            {
                DiskLast /= T;
                strUnit = "T";
            }
            else if (DiskLast >= G)
            {
                DiskLast /= G;
                strUnit = "G";
            }
            else if (DiskLast >= M)
            {
                DiskLast /= M;
                strUnit = "M";
            }
            else if (DiskLast >= K)
            {
                DiskLast /= K;
                strUnit = "K";
            }
            else
            {
                strUnit = "B";
            }

            if (DiskLast != 0)
            {
                DiskLast = Math.Round(DiskLast, 1);
            }

            return String.Format("{0} {1}", DiskLast, strUnit);
        }

        public static long GetDiskFreeLength(string str_DiskName)
        {
            long DiskLast = 0;
            str_DiskName = str_DiskName.ToUpper();
            str_DiskName += ":\\";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name == str_DiskName && drive.IsReady)
                {
                    try
                    {
                        DiskLast = drive.TotalFreeSpace;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return DiskLast;
        }

        public static bool CheckFolderPathVaild(string fullPath)
        {
            // Only drive-rooted paths pass: the first three characters must be a letter, ":" and
            // "\", so "D:/Games" and relative paths return false.
            if (fullPath.Length < 3)
            {
                return false;
            }
            System.Text.RegularExpressions.Regex ocheckRegex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z]:\\$");
            if (!ocheckRegex.IsMatch(fullPath.Substring(0, 3)))
            {
                return false;
            }
            string strFolder = fullPath.Substring(3, fullPath.Length - 3);
            // An empty segment such as "D:\a\\b" is rejected.
            if (strFolder.Contains("\\\\"))
            {
                return false;
            }
            // Besides the system's invalid path characters, ':', '/', '?', '*' and '"' are refused
            // after the root, so "D:\a:b" fails.
            String invalidChars = new String(Path.GetInvalidPathChars());
            invalidChars += @":/?*""";
            Regex reg = new Regex("[" + Regex.Escape(invalidChars) + "]");
            if (reg.IsMatch(strFolder))
            {
                return false;
            }
            // An existing folder passes. Otherwise the path passes if Path.GetFullPath accepts it,
            // so the folder need not exist yet.
            if (Directory.Exists(fullPath))
            {
                return true;
            }

            try
            {
                Path.GetFullPath(fullPath);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Copies into tarPath\&lt;source folder name&gt;. Files from subfolders keep their place
        /// below it.
        /// </summary>
        public static void CopyFolder(String srcPath, String tarPath)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(srcPath);
            if (!sourceDir.Exists)
            {
                return;
            }

            String dirName = sourceDir.Name;
            String targetDir = Path.Combine(tarPath, dirName);
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            FileInfo[] files = sourceDir.GetFiles("*", SearchOption.AllDirectories);
            foreach (FileInfo info in files)
            {
                // The relative part is the file's full name minus the source folder and one
                // separator; TrimEnd keeps this right when srcPath ends with a separator. For
                // example, with source C:\A\Src, target D:\T and file C:\A\Src\sub\f.txt, the copy
                // goes to D:\T\Src\sub\f.txt.
                String targetFilePath = Path.Combine(targetDir, info.FullName.Substring(sourceDir.FullName.TrimEnd(Path.DirectorySeparatorChar).Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                // Existing files are overwritten. Empty subfolders are not recreated, since only
                // files are listed.
                info.CopyTo(targetFilePath, true);
            }
        }

        public static Process RunExeSilent(string exePath, string args = "")
        {
            ProcessStartInfo proInfo = new ProcessStartInfo(exePath, args);
            // The program starts directly, with no shell and no window, and the returned Process
            // is left to the caller.
            proInfo.UseShellExecute = false;
            proInfo.CreateNoWindow = true;

            return Process.Start(proInfo);
        }

        #endregion
    }
}
