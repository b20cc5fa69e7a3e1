/*
 * Edits the INI text in pMainContent and writes the whole content back to the file after each
 * change. WriteValue replaces a value in place, appends a missing key at the end of its section,
 * or appends a new section at the end of the text. The Remove methods cut out one key line or a
 * whole section. Headers, keys and section ends are matched with the same patterns
 * TelretiaIniReader uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace VR_Dallavia_Installer.Tools
{
    public class TelretiaIniWriter : TelretiaIniBase
    {
        public TelretiaIniWriter(String iniPath)
            : base(iniPath) { }

        #region Publish Method

        /// <summary>
        /// 往ini文件中写入参数(当不存在目标节或键时会自动创建).
        /// </summary>
        /// <param name="section">节名</param>
        /// <param name="key">键名</param>
        /// <param name="value">值</param>
        public void WriteValue(String section, String key, String value)
        {
            // Empty content goes straight to AddNewValue, which then starts the text with the
            // header and no leading separator.
            if (String.IsNullOrEmpty(pMainContent))
            {
                AddNewValue(section, key, value);
                return;
            }

            String secStr = String.Format("[{0}]{1}", section, c_lineSplit);
            int secStart = pMainContent.IndexOf(secStr);
            if (secStart < 0)
            {
                AddNewValue(section, key, value);
                return;
            }

            int secEnd = pMainContent.IndexOf("\r\n[", secStart + 1);
            if (secEnd < 0)
            {
                // Here the end is Length, not Length - 1, so AddValueWithSction can insert at the
                // very end when this is the last section.
                secEnd = pMainContent.Length;
            }

            String keyStr = String.Format("{0}{1}=", c_lineSplit, key);
            int keyIndexStart = pMainContent.IndexOf(keyStr, secStart + 1);
            if (keyIndexStart < 0 || keyIndexStart >= secEnd)
            {
                // A key missing from an existing section is added as a new line at that section's
                // end.
                AddValueWithSction(secEnd, key, value);
                return;
            }

            int valueEnd = pMainContent.IndexOf(c_lineSplit, keyIndexStart + 1);
            if (valueEnd < 0)
            {
                valueEnd = pMainContent.Length;
            }

            // remove old value
            m_MainContent = pMainContent.Remove(keyIndexStart + keyStr.Length, valueEnd - keyStr.Length - keyIndexStart);
            // insert new value
            m_MainContent = pMainContent.Insert(keyIndexStart + keyStr.Length, value);
            // Only the text between "=" and the line end is swapped, so "Lang=en" becomes
            // "Lang=fr" and the rest of the file keeps its layout.
            WriteToFile();
        }

        /// <summary>  
        /// 移除Ini文件中指定的节点  
        /// </summary>  
        /// <param name="section">节名</param>  
        /// <param name="key">键名</param>  
        public bool RemoveEntry(String section, String key)
        {
            // find section
            String secStr = String.Format("[{0}]{1}", section, c_lineSplit);
            int secStartIndex = pMainContent.IndexOf(secStr);
            if (secStartIndex < 0)
            {
                return false;
            }

            int secEndIndex = pMainContent.IndexOf("\r\n[", secStartIndex + 1);
            if (secEndIndex < 0)
            {
                secEndIndex = pMainContent.Length - 1;
            }

            // find key
            String keyOfSec = String.Format("{0}{1}=", c_lineSplit, key);
            int keyOfSecIndexStart = pMainContent.IndexOf(keyOfSec, secStartIndex + 1);
            if (keyOfSecIndexStart < 0 || keyOfSecIndexStart >= secEndIndex)
            {
                return false;
            }

            int lineEnd = pMainContent.IndexOf(c_lineSplit, keyOfSecIndexStart + 1);
            if (lineEnd < 0)
            {
                lineEnd = pMainContent.Length;
            }

            // The cut runs from the separator before the key up to, but not including, the
            // separator after it. Removing A from the lines A=1 and B=2 therefore leaves B=2
            // directly after the line that preceded A.
            int removeLength = Math.Min(lineEnd - keyOfSecIndexStart, pMainContent.Length - keyOfSecIndexStart);
            m_MainContent = pMainContent.Remove(keyOfSecIndexStart, removeLength);
            return WriteToFile();
        }

        /// <summary>  
        /// 移除整个section  
        /// </summary>  
        public bool RemoveSection(String section)
        {
            String str = String.Format("[{0}]{1}", section, c_lineSplit);
            int start = pMainContent.IndexOf(str);
            if (start < 0)
            {
                return false;
            }

            // Removal stops at the next line that starts with '[', or at the end of the content.
            int end = pMainContent.IndexOf("\r\n[", start + 1);
            if (end < 0)
            {
                end = pMainContent.Length;
            }
            else
            {
                // Stepping past the line break before the next '[' lets that header take the
                // removed section's place. For the last section everything to the end is cut, and
                // the line break before it stays.
                end += c_lineSplit.Length;
            }

            m_MainContent = pMainContent.Remove(start, (end - start));

            return WriteToFile();
        }


        #endregion

        #region Private Method

        /// <summary>
        /// 在存在section的情况下插入一行
        /// </summary>
        private void AddValueWithSction(int index, String key, String value)
        {
            StringBuilder sb = new StringBuilder();
            String def = String.Format("{0}={1}", key, value);
            sb.Append(c_lineSplit);
            sb.Append(def);

            // Steps back over line breaks before the section end, so the new line, which starts
            // with its own separator, follows the last written line. With "B=2", a blank line,
            // then "[Next]", the new line goes right after "B=2" and the blank line stays. The
            // header's ']' stops the loop at the latest.
            while (pMainContent[index - 1].ToString().Equals("\r") || pMainContent[index - 1].ToString().Equals("\n"))
            {
                index--;
            }

            m_MainContent = pMainContent.Insert(index, sb.ToString());
            WriteToFile();
        }

        /// <summary>
        /// 添加新值
        /// </summary>
        private void AddNewValue(String section, String key, String value)
        {
            // Starts from the current text. The separator is added only when there is text, so a
            // new header begins its own line and an empty file starts with the header.
            StringBuilder sb = new StringBuilder(m_MainContent);

            String secStr = String.Format("[{0}]", section);
            String def = String.Format("{0}={1}", key, value);

            if (!String.IsNullOrEmpty(m_MainContent))
            {
                sb.Append(c_lineSplit);
            }

            sb.Append(secStr + c_lineSplit);
            sb.Append(def);
            m_MainContent = sb.ToString();
            WriteToFile();
        }

        /// <summary>
        /// Writes with m_Encoding and overwrites the file. On an exception the change is dropped,
        /// so the content is read from the file again, and false is returned.
        /// </summary>
        private bool WriteToFile()
        {
            try
            {
                StreamWriter sw = new StreamWriter(m_IniPath, false, m_Encoding);
                sw.Write(m_MainContent);
                sw.Close();
                sw.Dispose();
            }
            catch (Exception)
            {
                m_MainContent = null;
                return false;
            }
            return true;
        }

        #endregion
    }
}
