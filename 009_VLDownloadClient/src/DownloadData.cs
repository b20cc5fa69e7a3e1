using UnityEngine;

namespace VLDownloadClient
{
    /// <summary>
    /// Shared between the main thread and the download thread; DownloadedSize is read by Update
    /// without a per-task lock.
    /// </summary>
    public class DownloadData
    {
        public DownloadData()
        {
        }

        public DownloadData(string url)
        {
            this.Url = url;
        }
        /// <summary>
        /// Url is the key the client uses to tell tasks apart, so it must be set before the task is
        /// queued.
        /// </summary>
        public DownloadData(string url, string localPath)
        {
            this.Url = url;
            this.LocalPath = localPath;
        }
        /// <summary>
        /// 下载链接
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 本地文件链接
        /// </summary>
        public string LocalPath { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 下载大小
        /// </summary>
        public long DownloadedSize { get; set; }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 重试次数
        /// </summary>
        public int RetryTimes { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public DownloadStatus Status { get; set; }

        /// <summary>
        /// 实时更新
        /// </summary>
        public long DownloadSpeed { get; set; }

    }
}
