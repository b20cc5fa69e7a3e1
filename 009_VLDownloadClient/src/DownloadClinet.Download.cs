using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace VLDownloadClient
{
    /// <summary>
    /// The download worker: one thread a task.
    /// </summary>
    public partial class DownloadClinet
    {
        /// <summary>
        /// Downloads Url to LocalPath, resuming from the break point that ResumeMgr keeps, and
        /// retries until RetryTimes runs out.
        /// </summary>
        private void TDownload(object obj)
        {
            DownloadData data = (DownloadData)obj;
            lock (locker)
            {
                // Registering under the URL lets GetDownloadData and the speed sum find the task,
                // and replaces an entry with the same URL.
                AllDownloadDic[data.Url] = data;
            }
            data.Status = DownloadStatus.Downloading;
            // Each failure spends one retry, with no pause between attempts, so RetryTimes 5
            // allows six attempts in all.
            while (true)
            {
                try
                {
                    DownloadFile(data);
                    // The break point is dropped only after a full download, so a failed task
                    // keeps it for a later attempt.
                    ResumeMgr.Instance.RemoveResumeData(data.Url);
                    data.ErrorMessage = "";
                    data.Status = DownloadStatus.Success;
                    break;
                }
                catch (Exception e)
                {
                    data.ErrorMessage = e.Message;
                    if (data.RetryTimes <= 0)
                    {
                        data.Status = DownloadStatus.Failded;
                        break;
                    }
                    data.RetryTimes--;
                }
            }
            // Runs after both success and failure, freeing the slot for Update to start the next
            // queued task.
            Interlocked.Decrement(ref CurDownloadCount);
        }

        private void DownloadFile(DownloadData data)
        {
            Directory.CreateDirectory(GetFloderPath(data.LocalPath));
            // A break point counts only while the partial file still has exactly that length.
            ResumeData resume = ResumeMgr.Instance.GetResumeData(data.Url);
            long start = 0;
            if (resume != null && File.Exists(data.LocalPath) && new FileInfo(data.LocalPath).Length == resume.BreakPoint)
            {
                start = resume.BreakPoint;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(data.Url);
            if (start > 0)
            {
                request.AddRange(start);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // Any status other than PartialContent means the server sent the whole file. Start
                // is reset, so FileMode.Create truncates the partial file.
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    start = 0;
                }
                // ContentLength here is the remaining bytes, e.g. start 1,000,000 plus 4,000,000
                // remaining gives FileSize 5,000,000.
                data.FileSize = start + response.ContentLength;
                data.DownloadedSize = start;
                using (Stream body = response.GetResponseStream())
                using (FileStream file = new FileStream(data.LocalPath, start > 0 ? FileMode.Append : FileMode.Create))
                {
                    byte[] buffer = new byte[64 * 1024];
                    Stopwatch window = Stopwatch.StartNew();
                    long windowStart = start;
                    int read;
                    while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                        // Flushing before the break point is saved keeps it from exceeding the
                        // bytes on disk, which the length check on resume relies on.
                        file.Flush();
                        data.DownloadedSize += read;
                        ResumeMgr.Instance.SaveResumeData(new ResumeData { Url = data.Url, BreakPoint = data.DownloadedSize, FileSize = data.FileSize });
                        if (window.ElapsedMilliseconds >= 1000)
                        {
                            // Multiplying before dividing keeps integer precision, e.g. 2,500,000
                            // bytes in 1,250 ms gives 2,000,000 bytes per second.
                            data.DownloadSpeed = (data.DownloadedSize - windowStart) * 1000 / window.ElapsedMilliseconds;
                            windowStart = data.DownloadedSize;
                            window.Restart();
                        }
                    }
                }
            }
            // A connection cut before Content-Length has arrived is a failed attempt; the retry
            // resumes from the break point.
            if (data.DownloadedSize < data.FileSize)
            {
                throw new IOException("The connection ended at " + data.DownloadedSize + " of " + data.FileSize + " bytes.");
            }
        }
    }
}
