/*
 * Keeps the old-to-new name pairs that drive every rename. Read fills the list from a
 * '|'-separated config file, resolved against the current directory. One lookup returns the new
 * name for an exact match, and the other rewrites a name that contains an old one. Both return an
 * empty string when nothing matches, which callers treat as "leave unchanged".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FileEncoding;
namespace UpdateShortcutName.Shortcut
{
    public class ShortcutManager : Singleton<ShortcutManager>
    {
        private List<ShortcutInfo> m_ShortcutInfos = new List<ShortcutInfo>();
        private string m_NameTitle = "ProjectWindowTitle";
        private string m_FileName = "ShortcutNameConfig.txt";
        private string m_FilePath = "VR_Data\\StreamingAssets\\Config\\";
        public string GetNewNameByOldName(string oldName)
        {
            if (m_ShortcutInfos.Count <= 0)
                return string.Empty;
            // Case-sensitive; when an old name appears twice, the first pair wins.
            ShortcutInfo info = m_ShortcutInfos.Find(m => m.oldName.Equals(oldName));
            if (info != null)
                return info.newName;
            return string.Empty;
        }
        /// <summary>
        /// 获取新文件名(带可能带其他点DallaVia-文件名)
        /// </summary>
        /// <param name="oldName"></param>
        /// <returns></returns>
        public string GetNewNameByContainOldName(string oldName)
        {
            if (m_ShortcutInfos.Count <= 0)
                return string.Empty;
            ShortcutInfo info = m_ShortcutInfos.Find(m => oldName.Contains(m.oldName));
            if (info != null)
            {
                if(oldName.Equals(info.oldName))
                    return info.newName;
                else
                {
                    // Replaces every occurrence: "X-Old" under the pair Old to New becomes
                    // "X-New".
                    return oldName.Replace(info.oldName, info.newName);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 兼容了UTF-8 和GB2312和UNICODE08
        /// </summary>
        public void Read()
        {
            string shortcutpath = Path.Combine(m_FilePath, m_FileName);
            // Cleared before reading, so a missing or malformed file leaves no pairs and every
            // lookup returns empty.
            m_ShortcutInfos.Clear();
            try
            {
                string[] contents = File.ReadAllLines(shortcutpath, EncodingType.GetType(shortcutpath));
                string[] oldArray= null;
                string[] newArray = null;
                foreach (string content in contents)
                {
                    string[] valuearray = content.Split('|');
                    if (valuearray[0].Equals("OldProjectWindowTitle"))
                        oldArray = valuearray;
                    if (valuearray[0].Equals("NewProjectWindowTitle"))
                        newArray = valuearray;
                }
                // Fields pair up by position: "OldProjectWindowTitle|A|B" and
                // "NewProjectWindowTitle|C|D" give A to C and B to D. Unequal field counts load
                // nothing, and a repeated key line replaces the earlier one.
                if (oldArray == null || oldArray.Length == 0 || newArray == null || newArray.Length == 0 || oldArray.Length!= newArray.Length)
                    return;
                for (int i=1;i<oldArray.Length;i++)
                {
                    ShortcutInfo info = new ShortcutInfo(oldArray[i],newArray[i]);
                    m_ShortcutInfos.Add(info);
                }
            }
            catch (Exception ex)
            {
               
            }
        }
    }
}
