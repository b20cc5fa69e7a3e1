/*
 * Queues download requests and starts at most MaxDownloadCount of them from Unity's Update, one
 * per frame, each on its own background thread that runs TDownload. AddDownloadTask only fills
 * DownloadQuene; Update takes the head of the queue, and Download raises CurDownloadCount before
 * the thread starts. AllDownloadDic is keyed by Url and is read under locker when summing
 * DownloadedSize for the overall speed and when removing finished entries. Awake must run before
 * any task is added, since it creates both collections and sets Instance.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace VLDownloadClient
{
    /// <summary>
    /// 下载状态
    /// </summary>
    public enum DownloadStatus
    {
        Waiting,
        Downloading,
        Success,
        Failded
    }

    public partial class DownloadClinet : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the last instance that woke, and null until then.
        /// </summary>
        public static DownloadClinet Instance;

        /// <summary>
        /// Guards AllDownloadDic in the speed pass of Update and in RemoveDownloadData.
        /// </summary>
        object locker = new object();

        /// <summary>
        /// 下载链接Dic
        /// </summary>
        private Dictionary<string, DownloadData> AllDownloadDic;
        /// <summary>
        /// 等待下载队列
        /// </summary>
        List<DownloadData> DownloadQuene;
        /// <summary>
        /// 最大下载个数 
        /// </summary>
        int MaxDownloadCount = 3;
        /// <summary>
        /// 当前下载个数
        /// </summary>
        int CurDownloadCount;

        /// <summary>
        /// Moment of the last speed sample; Awake and enabling OpenSpeedCalculate reset it.
        /// </summary>
        System.DateTime time;
        /// <summary>
        /// 上一秒下载大小
        /// </summary>
        long prevSumSize;
        bool isOpenSpeed;
        /// <summary>
        /// 下载速度
        /// </summary>
        public long AllDownloadSpeed;
        /// <summary>
        /// Write-only switch; turning it on restarts the sampling interval from now, so time spent
        /// disabled doesn't count toward the first sample.
        /// </summary>
        public bool OpenSpeedCalculate
        {
            set
            {
                isOpenSpeed = value;
                if (isOpenSpeed)
                {
                    time = DateTime.Now;
                }
            }
        }

        private void Awake()
        {
            Instance = this;
            AllDownloadDic = new Dictionary<string, DownloadData>();
            DownloadQuene = new List<DownloadData>();
            time = System.DateTime.Now;
        }

        private void Update()
        {
            if (isOpenSpeed)
            {
                DateTime now = DateTime.Now;
                // Whole-second part of the elapsed time, e.g. 2.4 s gives 2, so a sample runs only
                // once at least one second has passed.
                int timeSpace = (now - time).Seconds;
                if (timeSpace >= 1)
                {
                    lock (locker)
                    {
                        long sumSize = 0;
                        // Sums DownloadedSize over every registered entry, skipping null values.
                        foreach (string url in AllDownloadDic.Keys)
                        {
                            if (AllDownloadDic[url] != null)
                            {
                                sumSize += AllDownloadDic[url].DownloadedSize;
                            }
                        }
                        // Example: sums of 2000 and then 8000 over 2 seconds give (8000 - 2000) /
                        // 2 = 3000 per second.
                        AllDownloadSpeed = (sumSize - prevSumSize) / timeSpace;
                        prevSumSize = sumSize;
                        time = now;
                    }
                }
            }
            // Starts at most one queued task per frame, first in first out; with three free slots
            // and five tasks waiting, three frames start three tasks and the other two wait until
            // CurDownloadCount drops below MaxDownloadCount.
            if (CurDownloadCount < MaxDownloadCount && DownloadQuene.Count > 0)
            {
                DownloadData downloadData = DownloadQuene[0];
                DownloadQuene.RemoveAt(0);
                Download(downloadData);
            }
        }

        /// <summary>
        /// 添加下载任务到下载队列
        /// </summary>
        /// <param name="downloadData"></param>
        public void AddDownloadTask(DownloadData downloadData)
        {
            if (downloadData == null)
            {
                return;
            }
            // A URL already in the dictionary or still waiting in the queue is ignored.
            if (AllDownloadDic.ContainsKey(downloadData.Url) || DownloadQuene.Exists(d => d.Url == downloadData.Url))
            {
                return;
            }
            // Every accepted task starts as Waiting, with an empty error and five retries,
            // whatever values it carried in.
            downloadData.Status = DownloadStatus.Waiting;
            downloadData.ErrorMessage = "";
            downloadData.RetryTimes = 5;
            DownloadQuene.Add(downloadData);
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="data"></param>
        private void Download(DownloadData data)
        {
            // Counted before the thread starts, so the next Update already sees the slot as taken.
            CurDownloadCount++;
            Thread thread = new Thread(new ParameterizedThreadStart(TDownload));
            // A background thread doesn't keep the process alive on exit.
            thread.IsBackground = true;
            thread.Name = "Download_" + data.Url;
            thread.Start(data);
        }

        /// <summary>
        /// 获取DownloadData
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DownloadData GetDownloadData(string key)
        {
            // Returns null for an unknown key; a null key makes ContainsKey throw
            // ArgumentNullException.
            if (AllDownloadDic.ContainsKey(key))
            {
                return AllDownloadDic[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 移除DownloadData
        /// </summary>
        /// <param name="key"></param>
        public void RemoveDownloadData(string key)
        {
            DownloadData data = GetDownloadData(key);
            if (data != null)
            {
                // Only entries in the Success or Failded state are removed; Waiting and
                // Downloading entries stay, and the call then does nothing.
                if (data.Status == DownloadStatus.Success || data.Status == DownloadStatus.Failded)
                {
                    lock (locker)
                    {
                        AllDownloadDic.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// 获取下载文件的文件夹
        /// </summary>
        /// <returns></returns>
        private string GetFloderPath(string filePath)
        {
            // DirectoryName is the full path of the folder that holds the file, e.g. the folder b
            // for a path ending in b/c.zip.
            return new FileInfo(filePath).DirectoryName;
        }
    }
}
