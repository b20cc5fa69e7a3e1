using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using VLDownloadClient;

// Does the engine's part for the download client: puts it on an object, queues the downloads and
// runs frames until every one has ended. Each URL is handed on once.
//   DownloadClientExample <folder> <url> [url ...]
class Program
{
    static void Main(string[] args)
    {
        var client = new GameObject("DownloadClient").AddComponent<DownloadClinet>();
        client.OpenSpeedCalculate = true;
        var tasks = args.Skip(1).Distinct().Select(url => new DownloadData(url, System.IO.Path.Combine(args[0], System.IO.Path.GetFileName(new Uri(url).AbsolutePath)))).ToList();
        tasks.ForEach(client.AddDownloadTask);

        while (tasks.Any(t => t.Status == DownloadStatus.Waiting || t.Status == DownloadStatus.Downloading))
        {
            Host.Frame();
            Thread.Sleep(20);
        }
        foreach (DownloadData task in tasks)
            Console.WriteLine(task.Url + ": " + task.Status + " " + task.DownloadedSize + "/" + task.FileSize + " " + task.ErrorMessage);
    }
}
