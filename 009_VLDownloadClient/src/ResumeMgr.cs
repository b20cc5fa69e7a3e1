/*
 * Persists resume points for partly finished downloads in a tab-separated ResumeFile, keyed by
 * Url. The record table is loaded lazily from disk on first use. Each public call takes m_Locker
 * and works on the table, and calls that change it also rewrite the whole file. ResumeData is one
 * row of that table: a Url, a break point and a size.
 */
using System.Collections.Generic;
using System.IO;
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
    /// Shared through Instance; the public constructor also allows separate instances, each with
    /// its own table but all using the same file.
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

        /// <summary>
        /// Records by Url. ResumeFile holds one line per record: Url, BreakPoint and FileSize,
        /// tab-separated.
        /// </summary>
        private Dictionary<string, ResumeData> m_Records;
        private readonly object m_Locker = new object();

        private Dictionary<string, ResumeData> Records
        {
            get
            {
                // Only the first access reads the file, and later calls use the in-memory table,
                // so changes made to the file afterwards are not seen; a missing file yields an
                // empty table.
                if (m_Records == null)
                {
                    m_Records = new Dictionary<string, ResumeData>();
                    // A relative path, resolved against the process's current directory.
                    if (File.Exists(ResumeFilePath))
                    {
                        foreach (string line in File.ReadAllLines(ResumeFilePath))
                        {
                            string[] fields = line.Split('\t');
                            // Lines without exactly three fields are skipped, a later line with
                            // the same Url replaces an earlier one, and a non-numeric size makes
                            // long.Parse throw FormatException.
                            if (fields.Length == 3)
                            {
                                m_Records[fields[0]] = new ResumeData { Url = fields[0], BreakPoint = long.Parse(fields[1]), FileSize = long.Parse(fields[2]) };
                            }
                        }
                    }
                }
                return m_Records;
            }
        }

        /// <summary>
        /// The record of a download stopped part way, or null.
        /// </summary>
        public ResumeData GetResumeData(string url)
        {
            lock (m_Locker)
            {
                ResumeData data;
                return Records.TryGetValue(url, out data) ? data : null;
            }
        }

        public void SaveResumeData(ResumeData data)
        {
            lock (m_Locker)
            {
                // Replaces any existing record for the same Url, then writes the file before the
                // lock is released.
                Records[data.Url] = data;
                Save();
            }
        }

        public void RemoveResumeData(string url)
        {
            lock (m_Locker)
            {
                // The file is rewritten only when a record was actually removed.
                if (Records.Remove(url))
                {
                    Save();
                }
            }
        }

        private void Save()
        {
            List<string> lines = new List<string>();
            // m_Records is non-null here because every caller goes through Records first, inside
            // the same lock.
            foreach (ResumeData data in m_Records.Values)
            {
                lines.Add(data.Url + "\t" + data.BreakPoint + "\t" + data.FileSize);
            }
            // WriteAllLines overwrites the whole file, so an empty table leaves an empty file.
            File.WriteAllLines(ResumeFilePath, lines);
        }
    }
}
