// Stand-in for the download server: serves the files of one folder over HTTP on 127.0.0.1 and
// honours Range requests ("bytes=N-" and "bytes=N-M"). Each request is printed on a line.
//
//   FileServer <folder> <port> [bytes per second]
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

class FileServer
{
    static void Main(string[] args)
    {
        string root = Path.GetFullPath(args[0]);
        int rate = args.Length > 2 ? int.Parse(args[2]) : 0;
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
        listener.Start();
        Console.WriteLine("serving " + root + " on http://127.0.0.1:" + args[1] + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            new Thread(() => Serve(context, root, rate)) { IsBackground = true }.Start();
        }
    }

    static void Serve(HttpListenerContext context, string root, int rate)
    {
        HttpListenerResponse response = context.Response;
        string range = context.Request.Headers["Range"];
        string path = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
        Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + (range != null ? " " + range : ""));
        try
        {
            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            using (FileStream file = File.OpenRead(path))
            {
                long start = 0, end = file.Length - 1;
                Match match = Regex.Match(range ?? "", @"^bytes=(\d+)-(\d*)$");
                if (match.Success)
                {
                    start = long.Parse(match.Groups[1].Value);
                    if (match.Groups[2].Value != "")
                        end = Math.Min(end, long.Parse(match.Groups[2].Value));
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + file.Length);
                }
                response.ContentLength64 = end - start + 1;
                file.Position = start;
                byte[] buffer = new byte[rate > 0 ? Math.Max(1, rate / 10) : 64 * 1024];
                for (long left = end - start + 1; left > 0;)
                {
                    int read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                    if (rate > 0)
                        Thread.Sleep(100);
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error " + e.Message);
        }
        finally
        {
            response.Close();
        }
    }
}
