using System;
using System.Collections.Generic;

public class TelretiaIniReader : TelretiaIniBase
{
    public TelretiaIniReader(string iniPath) : base(iniPath)
    {
    }

    public string ReadValue(string section, string key)
    {   
        // The header must be exactly "[section]" followed by CRLF. Matching is case-sensitive and
        // uses the first occurrence.
        string node = string.Format("[{0}]{1}", section, c_lineSplit);
        int node_StartIndex = pMainContent.IndexOf(node);
        if (node_StartIndex < 0)
        {
            return string.Empty;
        }

        // The section ends at the next line that starts with '['.
        int sectionEnd = pMainContent.IndexOf("\r\n[", node_StartIndex + 1);
        if (sectionEnd < 0)
        {
            sectionEnd = pMainContent.Length - 1;
        }

        // A key must begin a line, as "\r\nKey=". Spaces around '=' count as part of the key or
        // value.
        string keyStr = string.Format("{0}{1}=", c_lineSplit, key);
        int startIndex = pMainContent.IndexOf(keyStr, node_StartIndex + 1);
        if (startIndex < 0 || startIndex >= sectionEnd)
        {
            return string.Empty;
        }

        int endIndex = pMainContent.IndexOf(c_lineSplit, startIndex + 1);
        if (endIndex < 0)
        {
            endIndex = pMainContent.Length;
        }
        // Example: for "\r\nId=7\r\n" found at 20, keyStr is 5 characters long, so the value starts
        // at 25 and runs endIndex-25 characters.
        string value = pMainContent.Substring(startIndex + keyStr.Length, endIndex - keyStr.Length - startIndex);
        return value;
    }

    public List<string> GetAllSections()
    {
        List<string> sections = new List<string>();
        string s = string.Format("]{0}", c_lineSplit);
        int start = 0; 
        while(true)
        {
            // Each "]\r\n" on a line that starts with '[' ends a header, and the text between the
            // two is the section name.
            int end = pMainContent.IndexOf(s, start + 1);
            if (end < 0)
            {
                break;
            }
            int dividerIndex = pMainContent.LastIndexOf('\n', end) + 1;
            if (pMainContent[dividerIndex].Equals('['))
            {
                string tempStr = pMainContent.Substring(dividerIndex + 1, end - dividerIndex - 1);
                sections.Add(tempStr);
            }
            //查找下一个section
            start = end + 1;
        }
        return sections;
    }
}
