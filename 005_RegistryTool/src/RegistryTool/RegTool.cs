/*
 * Wraps Windows registry tasks for a desktop client: finding an installed executable through a
 * value under the current user hive, and registering a file extension under the classes root so it
 * opens in that executable with an icon. It also clears a user's per-extension open-with choices
 * and tells the shell, and reads a version string from a file beside the executable. Every method
 * is static and catches its own exceptions. Errors are reported through TelretiaLogger4Net, and
 * the method returns an empty or false result instead of throwing. The static constructor points
 * the logger at a folder under local application data before any method runs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// 注册表工具
/// </summary>
namespace RegistryTool
{
    /// <summary>
    /// Holds no instance state; callers use the static members directly.
    /// </summary>
    public class RegTool
    {
        /// <summary>
        /// flags for SHChangeNotify
        /// 定义在shlobj.h头文件
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
        public extern static void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        // 版本文件
        public static readonly string VersionFileName = "version.dat";

        static RegTool()
        {
            // Runs before the first use of any RegTool member, so errors logged by these methods
            // land in a RegTool folder under local application data instead of the logger's
            // default base directory.
            TelretiaLogger4Net.dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RegTool");
        }

        /// <summary>
        /// 检查软件是否存在
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="pathKey"></param>
        /// <param name="exeName"></param>
        /// <param name="exePath"></param>
        /// <returns></returns>
        public static bool CheckSoftwareExits(string subKey, string pathKey, string exeName, out string exePath)
        {
            //判断注册表项是否存在  
            RegistryKey _regKey = null;
            try
            {
                // OpenSubKey returns null for a missing key; an exception is logged and also
                // leaves the key null, so both cases return false below.
                _regKey = Registry.CurrentUser.OpenSubKey(subKey);
            }
            catch (Exception)
            {
                TelretiaLogger4Net.LogError($"CheckSoftwareExits: OpenSubKey failed! subkey : {subKey}");
            }

            if (_regKey == null)
            {
                exePath = string.Empty;
                return false;
            }

            string _pathValue = _regKey.GetValue(pathKey)?.ToString();
            if (string.IsNullOrEmpty(_pathValue))
            {
                _regKey.Close();
                exePath = string.Empty;
                return false;
            }

            // The stored value is treated as a file path and only its folder is kept: a value
            // C:\App\old.exe with exeName new.exe gives C:\App\new.exe, and the result is true
            // only if that file exists.
            string _dir = Path.GetDirectoryName(_pathValue);
            exePath = Path.Combine(_dir, exeName);
            _regKey.Close();
            return File.Exists(exePath);
        }

        /// <summary>
        /// 创建关联
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="fileKey"></param>
        /// <param name="exePath"></param>
        /// <param name="logoPath"></param>
        /// <param name="fileContent"></param>
        public static void CreateRelevant(string extension, string fileKey, string exePath, string logoPath, string fileContent = "text/plain")
        {
            try
            {
                // Clears any earlier registration so stale subkeys do not survive; a missing key
                // throws, is logged, and creation still goes ahead.
                Registry.ClassesRoot.DeleteSubKeyTree(extension);
            }
            catch (Exception e)
            {
                TelretiaLogger4Net.LogError($"CreateRelevant: DeleteSubKeyTree failed! subkey : {extension}, exception : {e.Message}");
            }

            RegistryKey rKey = null;
            try
            {
                rKey = Registry.ClassesRoot.CreateSubKey(extension);
            }
            catch (Exception e)
            {
                TelretiaLogger4Net.LogError($"CreateRelevant: CreateSubKey failed! subkey : {extension}, exception : {e.Message}");
                // Without the key nothing else can be written, so the method stops here.
                return;
            }
            try
            {
                // The default value names the fileKey that the extension maps to.
                rKey.SetValue("", fileKey);
                rKey.SetValue("Content Type", fileContent);

                // 设置后缀的缩略图icon
                RegistryKey dKey = rKey.CreateSubKey("DefaultIcon");
                string dir = Path.GetDirectoryName(exePath);
                // logoPath is resolved relative to the executable's folder, not the current
                // directory.
                dKey.SetValue("", Path.Combine(dir, logoPath));
                dKey.Close();

                RegistryKey cKey = rKey.CreateSubKey("shell\\open\\command"); // 打开方式
                // The shell substitutes the opened file for %1, so for C:\App\app.exe opening
                // D:\doc.x runs "C:\App\app.exe" "FilePath=D:\doc.x" and the executable receives
                // the path as a FilePath= argument.
                cKey.SetValue("", "\"" + exePath + "\" \"FilePath=%1\"");
                cKey.Close();
            }
            catch (Exception e)
            {
                // A failure part way leaves the values already written in place; rKey is still
                // closed after the catch.
                TelretiaLogger4Net.LogError($"CreateRelevant: exception : {e.Message}");
            }
            rKey.Close();
        }

        /// <summary>
        /// 删除某个后缀的"打开方式"列表
        /// </summary>
        /// <param name="extension"></param>
        public static void DelOpenListRegistryKey(string extension)
        {
            //默认打开方式  
            string userChoiceKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\UserChoice";
            //“打开方式”列表：  
            string openWithListKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\OpenWithList";
            //“打开方式”列表：  
            string openWithProgidsKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension + @"\OpenWithProgids";

            try
            {
                // A missing key is skipped, so the other lists and the shell notification still run.
                Registry.CurrentUser.DeleteSubKey(userChoiceKey, false);
                Registry.CurrentUser.DeleteSubKey(openWithListKey, false);
                Registry.CurrentUser.DeleteSubKey(openWithProgidsKey, false);

                // Passes no item pointers, only the event flag, so the shell refreshes its view of
                // the extensions after the removals above.
                SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception e)
            {
                // An exception, such as from a key that still has subkeys, skips the remaining
                // deletes and the notification; only the UserChoice path is logged.
                TelretiaLogger4Net.LogError($"DelOpenListRegistryKey failed ! subKey : {userChoiceKey}, exception: {e.Message}");
            }
        }

        /// <summary>
        /// 通过VR客户端exe路径获取其版本号
        /// </summary>
        /// <param name="exePath">VR客户端exe绝对路径</param>
        /// <returns></returns>
        public static string GetLanbeTecVersion(string exePath)
        {
            string version = string.Empty;

            // 若client exe文件不存在直接返回
            if (!File.Exists(exePath)) return version;

            // 定义version文件的绝对路径
            string versionFilePath = Path.Combine(Path.GetDirectoryName(exePath), VersionFileName);
            // 若version.dat文件不存在直接返回
            if (!File.Exists(versionFilePath))
            {
                return version;
            }

            try
            {
                // Trim drops surrounding whitespace and line breaks, so a file holding 1.2.3 and a
                // newline returns 1.2.3; a missing exe, a missing file or a failed read all give
                // an empty string.
                version = File.ReadAllText(versionFilePath).Trim();
            }
            catch (Exception e)
            {
                TelretiaLogger4Net.LogError("exePath : " + e.Message);
                version = string.Empty;
            }

            return version;
        }
    }
}
