/*
 * Appends formatted log entries to one file per day inside dirPath. Log, LogError and LogWarning
 * all pass through HandleLog, which captures the caller's stack and trims it to maxStackLineCount
 * lines. It then wraps the trace and the message between begin and end markers and hands the text
 * to WriteStringToFile. The public static fields can be changed at any time and take effect on the
 * next call.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;


public enum LogType
{
    Log,
    Error,
    Warning,
}

public static class TelretiaLogger4Net
{
    private const string SUFFIX = ".log";

    public static bool enable = true;
    public static int maxStackLineCount = 7;
    public static string dirPath;
    public static Encoding encoding = Encoding.UTF8;
    static TelretiaLogger4Net()
    {
        // Default folder is the application base directory; callers such as RegTool may overwrite
        // dirPath afterwards.
        dirPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
    }

    #region public methods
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

    #endregion
    #region private methods

    static void HandleLog(String condition, LogType type)
    {
        // With enable false nothing is built or written.
        if (!enable)
        {
            return;
        }
        //parameters:skipFrames; fNeedFileInfo 
        String stackTrace = new StackTrace(1, true).ToString();

        StringBuilder sbStackRead = new StringBuilder();
        string[] arrStack = stackTrace.Split('\n');
        // Skipping one frame drops HandleLog itself, so the trace starts at the public Log method;
        // the first seven lines are kept by default, and a shorter trace is used whole.
        for (int i = 0; i < maxStackLineCount; i++)
        {
            if (i < arrStack.Length)
            {
                sbStackRead.AppendLine(arrStack[i].TrimEnd('\r'));
            }
        }
        stackTrace = sbStackRead.ToString();


        StringBuilder sb = new StringBuilder();
        sb.AppendLine("-------Log Begin-------");
        var str = $"=== {type} at [{DateTime.Now.ToString("HH:mm:ss ffff")}]===: {condition}\r\n{stackTrace}";
        sb.AppendLine(str.Trim());
        sb.AppendLine("-------Log End-------");
        sb.AppendLine();
        // The name uses a two-digit year with unpadded month and day plus .log, so each day gets a
        // new file and every call that day appends to it.
        WriteStringToFile(Path.Combine(dirPath, $"{DateTime.Now.ToString("yy-M-d")}{SUFFIX}"), sb.ToString());
    }

    public static bool WriteStringToFile(string path, string text)
    {
        string fullPath = "";
        try
        {
            fullPath = Path.GetFullPath(path);

            var parentDir = Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }

            // Append creates the file if absent and otherwise adds to its end; closing the writer
            // flushes the text before the stream is disposed.
            using (FileStream stream = new FileStream(path, FileMode.Append))
            {
                StreamWriter writer = new StreamWriter(stream, encoding);
                writer.Write(text);
                writer.Close();
            }
            return true;
        }
        catch(Exception e)
        {
            // Failures go to the console and return false; HandleLog ignores the result.
            Console.WriteLine($"WriteStringToFile fail, file=[{path}]->[{fullPath}], Exception msg:[{e.ToString()}]");
            return false;
        }
    }

    #endregion
}
