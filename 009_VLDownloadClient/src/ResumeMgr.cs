using UnityEngine;


namespace VLDownloadClient
{
    /// <summary>
    /// 断点续传储存文件
    /// </summary>
    public class ResumeData
    {
        /// <summary>
        /// Url
        /// </summary>
        public string Url;
        /// <summary>
        /// 断点
        /// </summary>
        public long BreakPoint;
        /// <summary>
        /// 已经下载文件大小
        /// </summary>
        public long FileSize;
    }

    /// <summary>
    /// Lazily created singleton holding resume records.
    /// </summary>
    public class ResumeMgr
    {
        /// <summary>
        /// 断点续传数据储存
        /// </summary>
        private static string ResumeFilePath = "ResumeFile";

        private static ResumeMgr m_Instance = null;
        /// <summary>
        /// 获取单例
        /// </summary>
        public static ResumeMgr Instance
        {
            get
            {
                // Creation is not locked, so first access is meant to come from a single thread.
                if (m_Instance == null)
                {
                    m_Instance = new ResumeMgr();
                }
                return m_Instance;
            }
        }

        public ResumeMgr()
        {

        }
    }
}
