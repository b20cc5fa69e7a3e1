/*
 * Edits INI text by searching and splicing the string held in pMainContent, then rewrites the
 * whole file. A section is found by "[name]\r\n" and ends at the next "\r\n["; a key is found by
 * "\r\nkey=" inside that range. WriteValue picks one of three paths: append a new section, add a
 * key at the end of an existing section, or replace a value in place.
 */
using System.IO;
using System.Text;

public class TelretiaIniWriter : TelretiaIniBase
{
    public TelretiaIniWriter(string iniPath) : base(iniPath)
    {
    }

    /// <summary>
    /// 移除某个字段
    /// </summary>
    public bool RemoveEntry(string section, string key)
    {
        string node = string.Format("[{0}]{1}", section, c_lineSplit);
        int node_StartIndex = pMainContent.IndexOf(node);
        if (node_StartIndex < 0)
        {
            return false;
        }
        int sectionEnd = pMainContent.IndexOf("\r\n[", node_StartIndex + 1);
        if (sectionEnd < 0)
        {
            sectionEnd = pMainContent.Length - 1;
        }
        string keyStr = string.Format("{0}{1}=", c_lineSplit, key);
        // Starting just after the header, keyStr's leading CRLF lets a key on the line right below
        // the header match through the header's own line break.
        int startIndex = pMainContent.IndexOf(keyStr, node_StartIndex + 1);
        if (startIndex < 0 || startIndex >= sectionEnd)
        {
            return false;
        }
        int endIndex = pMainContent.IndexOf(c_lineSplit, startIndex + 1);
        if (endIndex < 0)
        {
            endIndex = pMainContent.Length;
        }
        // Example: in "[a]\r\nk=1\r\nz=2", startIndex is 3 and endIndex is 8, so Remove(3,5)
        // leaves "[a]\r\nz=2" with the following line break kept.
        m_MainContent = pMainContent.Remove(startIndex, endIndex - startIndex);
        return WriteToFile();
    }

    /// <summary>
    /// 移除某个section
    /// </summary>
    public bool RemoveSection(string section)
    {
        string node = string.Format("[{0}]{1}", section, c_lineSplit);
        int node_StartIndex = pMainContent.IndexOf(node);
        if (node_StartIndex < 0)
        {
            return false;
        }
        // The section runs up to the next line that starts with '['.
        int end = pMainContent.IndexOf("\r\n[", node_StartIndex + 1);
        if (end < 0)
        {
            end = pMainContent.Length;
        }
        else
        {
            // Moving past the CRLF makes the removal stop at the next header's '[', so that header
            // stays intact.
            end += c_lineSplit.Length;
        }
        m_MainContent = pMainContent.Remove(node_StartIndex, end - node_StartIndex);
        return WriteToFile();
    }

    public void WriteValue(string section, string key, string value)
    {
        // A missing or empty file always gets a new section appended.
        if (string.IsNullOrEmpty(pMainContent))
        {
            AddNewValue(section, key, value);
            return;
        }
        string node = string.Format("[{0}]{1}", section, c_lineSplit);
        int node_StartIndex = pMainContent.IndexOf(node);
        if (node_StartIndex < 0)
        {
            AddNewValue(section, key, value);
            return;
        }
        int sectionEnd = pMainContent.IndexOf("\r\n[", node_StartIndex + 1);
        if (sectionEnd < 0)
        {
            sectionEnd = pMainContent.Length;
        }

        
        string keyStr = string.Format("{0}{1}=", c_lineSplit, key);
        int startIndex = pMainContent.IndexOf(keyStr, node_StartIndex + 1);
        if (startIndex < 0 || startIndex >= sectionEnd)
        {
            // sectionEnd is where the next "\r\n[" starts, or the end of the text when no section
            // follows.
            AddValueWithSction(sectionEnd, key, value);
        }
        else
        {
            int endIndex = pMainContent.IndexOf(c_lineSplit, startIndex + 1);
            if (endIndex < 0)
            {
                endIndex = pMainContent.Length;
            }
            m_MainContent = pMainContent.Remove(startIndex + keyStr.Length, endIndex - keyStr.Length - startIndex);
            // pMainContent now returns the content with the old value removed, so the new value is
            // inserted where it stood.
            m_MainContent = pMainContent.Insert(startIndex + keyStr.Length, value);
            WriteToFile();
        }
    }

    private void AddValueWithSction(int index, string key, string value)
    {
        StringBuilder sb = new StringBuilder();
        string s = string.Format("{0}={1}", key, value);
        sb.Append(c_lineSplit);
        sb.Append(s);
        // Steps back over trailing line breaks so the new line follows the section's last text;
        // for "x=1\r\n\r\n[b]" it lands after "1", giving "x=1\r\ny=2\r\n\r\n[b]".
        while (pMainContent[index - 1].ToString().Equals("\r") || pMainContent[index - 1].ToString().Equals("\n"))
        {
            index--;
        }
        m_MainContent = pMainContent.Insert(index, sb.ToString());
        WriteToFile();
    }

    private void AddNewValue(string section, string key, string value)
    {
        StringBuilder strBuilder = new StringBuilder(m_MainContent);
        string node = string.Format("[{0}]", section);
        string str = string.Format("{0}={1}", key, value);
        // The separator is added only after existing text, so a new file starts with the header.
        if (!string.IsNullOrEmpty(m_MainContent))
        {
            strBuilder.Append(c_lineSplit);
        }
        strBuilder.Append(node + c_lineSplit);
        strBuilder.Append(str);
        m_MainContent = strBuilder.ToString();
        WriteToFile();
    }

    private bool WriteToFile()
    {
        // On a write error the change is dropped, so the content is read from the file again.
        try
        {
            // false overwrites the file, which is correct because m_MainContent holds the complete
            // text.
            StreamWriter sw = new StreamWriter(m_IniPath, false, m_Encoding);
            sw.Write(m_MainContent);
            sw.Close();
            sw.Dispose();
        }
        catch (System.Exception)
        {
            m_MainContent = null;
            return false;
        }
        return true;
    }

}
