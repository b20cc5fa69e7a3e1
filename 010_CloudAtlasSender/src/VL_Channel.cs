/*
 * Loads the Channel section of Channel.ini, found in the application base directory, into one
 * cached channelInfo. ReadChannelInfo has to run before GetChannelInfo returns filled values; it
 * reads the file only while the name is empty or the id is -1, and reports success only when both
 * are set.
 */
using System;
using System.IO;

public class VL_Channel
{
    /// <summary>
    /// Plain concatenation relies on BaseDirectory ending with a path separator.
    /// </summary>
    static readonly string s_ChannelConfigPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory) + "Channel.ini";
    #region nested type

    public class channelInfo
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string version = string.Empty;

        /// <summary>
        /// 游戏渠道名
        /// </summary>
        public string name = string.Empty;

        /// <summary>
        /// 云图appkey
        /// </summary>
        public string appKey = string.Empty;

        /// <summary>
        /// 渠道号
        /// </summary>
        public int id = -1;

        /// <summary>
        /// 是否为Debug
        /// </summary>
        public bool isDebug = false;

        /// <summary>
        /// 数据发送环境
        /// </summary>
        public StatisticEnvType evnType = StatisticEnvType.Produce;

        /// <summary>
        /// sdk的文件目录
        /// </summary>
        public string sdkDir = string.Empty;
    }

    #endregion
    /// <summary>
    /// 渠道信息
    /// </summary>
    private channelInfo chaInfo = new channelInfo();

    private string ReadVersion()
    {
        return "0.0.0.0";
    }

    /// <summary>
    /// 读取渠道配置信息
    /// </summary>
    public bool ReadChannelInfo()
    {
        //重复读取，不如缓存下来好
        if (string.IsNullOrEmpty(chaInfo.name) || chaInfo.id == -1)
        {
            TelretiaIniReader reader = new TelretiaIniReader(s_ChannelConfigPath);
            // A missing or unparsable ChannelId leaves the id at -1, so the id check below fails.
            if (!int.TryParse(reader.ReadValue("Channel", "ChannelId"), out chaInfo.id))
                chaInfo.id = -1;
            chaInfo.name = reader.ReadValue("Channel", "ChannelName");
            chaInfo.appKey = reader.ReadValue("Channel", "ChannelAppKey");
            // A missing or unparsable value leaves isDebug false.
            bool.TryParse(reader.ReadValue("Channel", "ChannelIsDebug"), out chaInfo.isDebug);
            int tmp;
            // A failed parse gives 0, which is Produce; any other number is cast without a range
            // check.
            int.TryParse(reader.ReadValue("Channel", "ChannelEvnType"), out tmp);
            chaInfo.evnType = (StatisticEnvType)tmp;
            chaInfo.version = ReadVersion();
            chaInfo.sdkDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
        }
        else
        {
            // Values are already cached, so the file is not read again.
            return true;
        }

        return !(string.IsNullOrEmpty(chaInfo.name) || chaInfo.id == -1);
    }

    public channelInfo GetChannelInfo()
    {
        return chaInfo;
    }
}
