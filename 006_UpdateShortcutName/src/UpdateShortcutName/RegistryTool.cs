/*
 * Renames registry values to match the rename pairs loaded by ShortcutManager. UpdateCurrentUser
 * swaps one value under a current-user key for its mapped new name. UpdateLocalMachine rewrites
 * the uninstall entry's DisplayName, DisplayVersion and Publisher, and appends the version read
 * from version.dat to the display name. Each value is looked up by exact match, and a value with
 * no mapping is left as it is. Registry and file failures are swallowed, so callers get no error.
 */
using System;
using System.IO;
using Microsoft.Win32;
using UpdateShortcutName.Shortcut;
namespace UpdateShortcutName
{
    public class RegistryTool
    {
        public static readonly string VersionFileName = "version.dat";
        public static readonly string UserSubKey = @"Software\PriviZo\VRlife";
        public static readonly string Valname = "valname";
        public static readonly string MachineSubKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\VR dallavia_is1";
        public static readonly string DisplayName = "DisplayName";
        public static readonly string DisplayVersion = "DisplayVersion";
        public static readonly string Publisher = "Publisher";
        /// <summary>
        /// 快捷方式生成的时候保存到user的键 用于覆盖安装时恢复路径
        /// </summary>
        public static void UpdateCurrentUser()
        {
            RegistryKey userRegistryKey = null;
            try
            {
                // Opens for writing; a missing key gives null and nothing is changed, while an
                // access failure throws into the catch below.
                userRegistryKey = Registry.CurrentUser.OpenSubKey(UserSubKey, true);
                if(userRegistryKey == null)
                    return;
                // Throws when the value is missing; the catch below then skips the rewrite.
                string oldValue = userRegistryKey.GetValue(Valname).ToString();
                string newValue = ShortcutManager.Instance.GetNewNameByOldName(oldValue);
                if (!string.IsNullOrWhiteSpace(newValue))
                {
                    userRegistryKey.SetValue(Valname, newValue);
                }
            }
            catch (Exception ex)
            {             
            }
            finally
            {
                userRegistryKey?.Close();
            }
        }
        /// <summary>
        ///  快捷方式生成的时候保存到localmachine的键 用于覆盖安装， 软件名字和版本需要修改
        /// </summary>
        public static void UpdateLocalMachine()
        {
            RegistryKey machineRegistryKey = null;
            try
            {
                  // Opening a local-machine key for writing can throw without sufficient rights;
                  // that case, like a missing key, leaves the entry untouched.
                  machineRegistryKey = Registry.LocalMachine.OpenSubKey(MachineSubKey, true);
            }
            catch (Exception ex)
            {
                return;
            }
            if (machineRegistryKey == null)
                return;
            // Any exception in this block ends it, so a missing DisplayName value also leaves
            // DisplayVersion and Publisher unchanged.
            try
            {
                //修改DisplayName
                string version = GetVRLifeVersion();
                string oldDisplayName = machineRegistryKey.GetValue(DisplayName).ToString();
                // Keeps the text before the last " V ", e.g. "VR Foo V 1.2" becomes "VR Foo";
                // without it, the text before the first 'V'; with no 'V' Substring throws and no
                // value is changed.
                int versionAt = oldDisplayName.LastIndexOf(" V ");
                oldDisplayName = oldDisplayName.Substring(0, versionAt >= 0 ? versionAt : oldDisplayName.IndexOf('V')).Trim();
                string newDisplayName = ShortcutManager.Instance.GetNewNameByOldName(oldDisplayName);
                // Worked case: "Old V 1.0" trims to "Old"; with the pair Old to New and
                // version.dat holding 2.0, the value becomes "New V 2.0".
                if (!string.IsNullOrWhiteSpace(version) && !string.IsNullOrWhiteSpace(newDisplayName))
                {
                    newDisplayName = newDisplayName + " V "+ version;
                    machineRegistryKey.SetValue(DisplayName, newDisplayName);
                }
                //修改DisplayVersion
                string oldDisplayVersion = machineRegistryKey.GetValue(DisplayVersion).ToString();
                //直接替换了
                string newDisplayVersion = ShortcutManager.Instance.GetNewNameByOldName(oldDisplayVersion);
                if (!string.IsNullOrWhiteSpace(newDisplayVersion))
                {
                    machineRegistryKey.SetValue(DisplayVersion, newDisplayVersion);
                }
                //修改Publisher
                string oldPublisher = machineRegistryKey.GetValue(Publisher).ToString();
                string newPublisher = ShortcutManager.Instance.GetNewNameByOldName(oldPublisher);
                if (!string.IsNullOrWhiteSpace(newPublisher))
                {
                    machineRegistryKey.SetValue(Publisher, newPublisher);
                }
            }
            catch (Exception ex)
            {
                
            }
            // Reached with a held key only, since both early returns above happen before a key is
            // open.
            machineRegistryKey.Close();
        }
        /// <summary>
        /// 程序根目录下，应该存在version.dat
        /// </summary>
        /// <returns></returns>
        public static string GetVRLifeVersion()
        {
            string version = string.Empty;
            // The relative name resolves against the process's current directory; a missing or
            // unreadable file yields an empty version.
            if (!File.Exists(VersionFileName))
                return version;
            try
            {
                version = File.ReadAllText(VersionFileName).Trim();
            }
            catch (Exception ex)
            {
                version = string.Empty;
            }
            return version;
        }
    }
}
