/*
 * Base for the INI reader and writer: it keeps the file path and encoding and loads the whole file
 * text into m_MainContent on first use of pMainContent, and the subclasses search and replace that
 * cached text.
 */
using System.IO;
using System.Text;

public class TelretiaIniBase
{
    protected string m_MainContent = null;
    /// <summary>
    /// Every section and key search assumes CRLF line breaks, so lines ending in a bare LF are not
    /// matched.
    /// </summary>
    protected const string c_lineSplit = "\r\n";
    protected string m_IniPath;

    protected string pMainContent
    {
        get
        {
            // An empty string counts as not loaded, so a missing or empty file is checked again on
            // every access.
            if (string.IsNullOrEmpty(m_MainContent))
            {
                m_MainContent = Read();
            }
            return m_MainContent;
        }
    }

    /// <summary>
    /// Must be set before the first pMainContent access, since the text is cached after the first
    /// read.
    /// </summary>
    protected Encoding m_Encoding = Encoding.UTF8;
    public Encoding Encoding
    {
        get
        {
            return m_Encoding;
        }
        set
        {
            m_Encoding = value;
        }
    }

    /// <summary>
    /// iniPath 绝对路径
    /// </summary>
    public TelretiaIniBase(string iniPath)
    {
        m_IniPath = iniPath;
    }

    /// <summary>
    /// 取得文件字符串
    /// </summary>
    private string Read()
    {
        if (!File.Exists(m_IniPath))
        {
            return string.Empty;
        }
        FileStream fs = new FileStream(m_IniPath, FileMode.Open, FileAccess.Read);
        StreamReader sr = new StreamReader(fs, m_Encoding);
        string value = sr.ReadToEnd();
        // Closing the reader also closes the underlying FileStream.
        sr.Close();
        sr.Dispose();
        return value;
    }
}
