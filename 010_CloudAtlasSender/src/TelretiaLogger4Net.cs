/*
 * Static logger that appends each message to a per-day file under dirPath. An entry holds the log
 * type, a time stamp, the message and up to maxStackLineCount lines of the stack trace, between
 * begin and end marker lines. Write failures are printed to the console and never thrown to the
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

public enum LogType
{
    Log,
    Error,
    Warning,
}

/// <summary>
/// 对log的一个的小小的包装
/// 只为了保存到文件
/// 可以讲到统一proc的.log目录
/// 日志文件文件夹，
/// 小心至此，可能会导致日志文件过大
/// </summary>
public static class TelretiaLogger4Net
{
    const string SUFFIX = ".log";

    public static bool enable = true;

    //栈输出的行数，前两行可能为空暂时没有影响
    public static int maxStackLineCount = 7;

    /// <summary>
    /// 统一存储的目录
    /// </summary>
    public static string dirPath;

    public static System.Text.Encoding encoding = System.Text.Encoding.UTF8;

    static TelretiaLogger4Net()
    {
        // This default applies until a caller assigns dirPath.
        dirPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
    }

    public static void Log(string str)
    {
        HandleLog(str, LogType.Log);
    }

    public static void LogError(string str)
    {
        HandleLog(str, LogType.Error);
    }

    public static void LogWarning(string str)
    {
        HandleLog(str, LogType.Warning);
    }



    static void HandleLog(string condition, LogType type)
    {
        if (!enable)
            return;
        // Skipping one frame leaves HandleLog itself out of the trace.
        StackTrace st = new StackTrace(1, true);

        string traceStr = st.ToString();
        //过滤
        StringBuilder strBuilder = new StringBuilder();
        string[] lines = traceStr.Split('\n');
        // With the default of 7, at most the first seven trace lines are kept, and fewer when the
        // trace is shorter.
        for (int i = 0; i < maxStackLineCount; i++)
        {
            if (i < lines.Length)
            {
                strBuilder.AppendLine(lines[i].TrimEnd('\r'));
            }
        }
        traceStr = strBuilder.ToString();

        StringBuilder totalBuilder = new StringBuilder();
        totalBuilder.AppendLine("-------Log Begin-------");
        string content = string.Format("=== {0} at [{1}]===: {2}\r\n{3}", type, System.DateTime.Now.ToString("HH:mm:ss ffff"), condition, traceStr);
        // Trim drops the trailing newline that AppendLine left after the last trace line.
        totalBuilder.AppendLine(content.Trim());
        totalBuilder.AppendLine("-------Log End-------");
        totalBuilder.AppendLine();

        //Begin****************写入文件**************************Begin
        string filePath = Path.Combine(dirPath, string.Format("{0}{1}", System.DateTime.Now.ToString("yy-M-d"), SUFFIX));
        WriteStringToFile(filePath, totalBuilder.ToString());
        //End****************写入文件**************************End
    }

    /// <summary>
    /// 返回是否可以写入这个路径
    /// </summary>
    public static bool WriteStringToFile(string path, string text)
    {
        string absolutePath = "";
        try
        {
            absolutePath = Path.GetFullPath(path);
            string dirPath = Path.GetDirectoryName(absolutePath);

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // FileMode.Append creates the file when it does not exist and otherwise adds to its
            // end.
            using (FileStream fileStream = new FileStream(path, FileMode.Append))
            {
                StreamWriter writer = new StreamWriter(fileStream, encoding);
                writer.Write(text);
                writer.Close();
            }
            return true;
        }
        catch (Exception e)
        {
            string info = string.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]", path, absolutePath, e.ToString());
            System.Console.WriteLine(info);
            return false;
        }
    }

}
