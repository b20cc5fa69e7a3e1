/*
 * Reads values and section names from the INI text in the inherited pMainContent, using plain
 * string searches rather than line parsing. A header matches only as "[name]" followed by
 * c_lineSplit, and a key only as c_lineSplit, the key and "=". A section runs until the next
 * "\r\n[". A missing section or key gives an empty result.
 */
using System;
using System.Collections.Generic;

namespace VR_Dallavia_Installer.Tools
{
    public class TelretiaIniReader : TelretiaIniBase
    {
        public TelretiaIniReader(String iniPath)
            : base(iniPath) { }

        /// <summary>  
        /// 返回指定节点下指定参数的值  
        /// </summary>  
        /// <param name="section">节名</param>  
        /// <param name="key">键名</param>  
        /// <returns>如没有创建, 则返回"空"</returns>  
        public string ReadValue(String section, String key)
        {
            // Find section
            String secStr = String.Format("[{0}]{1}", section, c_lineSplit);
            // IndexOf finds the first such header, so a duplicate section later in the text is
            // never read, and a header with no separator after it is not found.
            int secStart = pMainContent.IndexOf(secStr);
            if (secStart < 0)
            {
                return String.Empty;
            }

            int secEnd = pMainContent.IndexOf("\r\n[", secStart + 1);
            if (secEnd < 0)
            {
                secEnd = pMainContent.Length - 1;
            }

            // Find key
            String keyOfSec = String.Format("{0}{1}=", c_lineSplit, key);
            // The search starts inside the header, so the header's own trailing separator can
            // serve as the first key's leading one. Spaces are not trimmed, so a line "Key = 1"
            // does not match the key "Key".
            int keyOfSecIndexStart = pMainContent.IndexOf(keyOfSec, secStart + 1);
            if (keyOfSecIndexStart < 0 || keyOfSecIndexStart >= secEnd)
            {
                return String.Empty;
            }

            int lineEnd = pMainContent.IndexOf(c_lineSplit, keyOfSecIndexStart + 1);
            if (lineEnd < 0)
            {
                lineEnd = pMainContent.Length;
            }

            // The value runs from just after "=" to the next separator, untrimmed: for the line
            // Lang=en the start is keyOfSecIndexStart + keyOfSec.Length and the length is lineEnd
            // minus that start, which gives "en".
            return pMainContent.Substring(keyOfSecIndexStart + keyOfSec.Length, lineEnd - keyOfSec.Length - keyOfSecIndexStart);
        }

        /// <summary>  
        /// 读取ini文件中所有Section节点
        /// </summary>  
        /// <returns>Section列表</returns>  
        public List<String> GetAllSections()
        {
            // A "]" followed by the separator on a line that starts with '[' marks a header end.
            // The name is the text between the two.
            List<String> list = new List<string>();
            String sectionTag = String.Format("]{0}", c_lineSplit);
            int indexStart = 0;

            while (true)
            {
                int index = pMainContent.IndexOf(sectionTag, indexStart + 1);
                if (index < 0)
                {
                    break;
                }

                // A match counts only if its line starts with '['; the name is the text between
                // that '[' and the ']', so "[Info]" yields "Info".
                int start = pMainContent.LastIndexOf('\n', index) + 1;
                if (pMainContent[start].Equals('['))
                {
                    String tempString = pMainContent.Substring(start + 1, index - start - 1);
                    list.Add(tempString);
                }

                indexStart = index + 1;
            }

            return list;
        }
    }
}
