/*
 * Renames the installed shortcuts recorded in DeleteInfo.db. GetShortcutPath reads that file's
 * Desktop= and Startmenu= lines into static fields, which UpdateShortcutName then uses. It renames
 * the desktop shortcut and the start-menu folder by exact lookup, and the files inside that folder
 * by substring lookup. After a desktop or folder rename succeeds, WriteDeleteInfo swaps the old
 * path for the new one inside DeleteInfo.db, so later reads of it see the renamed items. Each
 * file-system failure is swallowed and that rename is skipped.
 */
using System;
using System.Text;
using System.IO;
using Microsoft.Win32;
using UpdateShortcutName.Shortcut;
namespace UpdateShortcutName
{
    public class Util
    {
        static string deleteInfo = "DeleteInfo.db";//保存着shortcut存储的路径
        private static string desktop;
        private static string startmenu;
      
        /// <summary>
        /// 获取shortcutpath
        /// </summary>
        public static bool GetShortcutPath()
        {
            // Returns false only when the file is missing or unreadable; it returns true even if
            // neither key was found.
            if (!File.Exists(deleteInfo))
                return false;
            try
            {
                string[] paths = File.ReadAllLines(deleteInfo, FileEncoding.EncodingType.GetType(deleteInfo));
                foreach (string path in paths)
                {
                    // "Desktop=C:\x\Old.lnk" yields the path; text after a second '=' is dropped,
                    // and a later line with the same key overwrites an earlier one.
                    string[] info = path.Split('=');
                    if (info.Length > 1)
                    {
                        if (info[0].Equals("Desktop"))
                        {
                            desktop = info[1];
                        }
                        else if(info[0].Equals("Startmenu"))
                        {
                            startmenu = info[1];
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        public static void UpdateShortcutName()
        {
            if (!string.IsNullOrWhiteSpace(desktop) && File.Exists(desktop))
            {
                string oldName = Path.GetFileNameWithoutExtension(desktop);
                string newName = ShortcutManager.Instance.GetNewNameByOldName(oldName);
                if (!string.IsNullOrWhiteSpace(newName))
                {
                    // Only the file name changes; a parent folder sharing the old name keeps it.
                    string newDesktopPath = Path.Combine(Path.GetDirectoryName(desktop), newName + Path.GetExtension(desktop));
                    try
                    {
                        // File.Move throws when the target exists, so an existing file with the
                        // new name is removed first.
                        if (File.Exists(newDesktopPath))
                        {
                            File.Delete(newDesktopPath);
                        }
                        File.Move(desktop, newDesktopPath);
                        WriteDeleteInfo(desktop, newDesktopPath);

                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(startmenu) && Directory.Exists(startmenu))
            {
                DirectoryInfo dir = new DirectoryInfo(startmenu);
                string oldStartMenuFolderName = dir.Name;
                string newStartMenuFolderName = ShortcutManager.Instance.GetNewNameByOldName(oldStartMenuFolderName);
                if (!string.IsNullOrWhiteSpace(newStartMenuFolderName))
                {
                    string newFolderPath = Path.Combine(dir.Parent.FullName, newStartMenuFolderName);
                    try {
                        if (Directory.Exists(newFolderPath))
                        {
                            Directory.Delete(newFolderPath, true);
                        }
                        // MoveTo points dir at the new location, so the file loop below lists the
                        // renamed folder; if the move failed, it lists the old one.
                        dir.MoveTo(newFolderPath);
                        WriteDeleteInfo(startmenu, newFolderPath);
                        }
                    catch (Exception ex)
                    {
                         
                    }
                }
                // Only files directly inside the folder are checked, and their renames are not
                // written back to DeleteInfo.db.
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string shortcutName = Path.GetFileNameWithoutExtension(file.FullName);
                    // Prefixed shortcut names also match here, unlike the exact lookup used for
                    // the folder itself.
                    string newShortcutName = ShortcutManager.Instance.GetNewNameByContainOldName(shortcutName);
                    if (!string.IsNullOrWhiteSpace(newShortcutName))
                    {
                        string newStartMenuPath = Path.Combine(file.DirectoryName, newShortcutName + file.Extension);
                        try
                        {
                            if (File.Exists(newStartMenuPath))
                            {
                                File.Delete(newStartMenuPath);
                            }
                            file.MoveTo(newStartMenuPath);
                        }
                        catch (Exception ex)
                        {
                           
                        }
                    }
                }
            }
        }
        private static void WriteDeleteInfo(string oldPath, string newPath)
        {
            if (!File.Exists(deleteInfo))
                return;
            try
            {
                System.Text.Encoding encoding = FileEncoding.EncodingType.GetType(deleteInfo);
                string content = File.ReadAllText(deleteInfo,encoding);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    // Plain text replace of every occurrence, including where the old path is a
                    // prefix of a longer one; the file is rewritten in the encoding it was
                    // detected with.
                    content = content.Replace(oldPath, newPath);
                    File.WriteAllText(deleteInfo, content,encoding);
                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
