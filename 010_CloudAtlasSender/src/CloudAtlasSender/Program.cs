/*
 * Records one statistics event given on the command line: it reads channel settings from
 * Channel.ini, initializes StatisticManager with them, sends the event id with an optional
 * attribute, pauses, releases the SDK and exits. Without arguments it returns before any setup.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace CloudAtlasSender
{
    class Program
    {
        static void Main(string[] args)
        {
            // The static constructor of TelretiaLogger4Net has already run by this assignment, so
            // the temp-folder path replaces its base-directory default for every later log line.
            TelretiaLogger4Net.dirPath = Path.Combine(Path.GetTempPath(), "CloudAtlasSender\\Log");

            if (args == null || args.Length == 0)
            {
                return;
            }

            Init();

            string eventID = args[0];
            if (args.Length >= 2)
            {
                string eventAttribute = args[1];
                StatisticManager.Instance.StatisticEvent(eventID, eventAttribute);
                TelretiaLogger4Net.Log(string.Format("StatisticManager.Instance.StatisticEvent(eventID, eventAttribute)~~~~~~~~~ eventId : {0}  EventAttribute : {1}", eventID, eventAttribute));
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(eventID);
                TelretiaLogger4Net.Log("StatisticManager.Instance.StatisticEvent(eventID)~~~~~~~~~  : eventId : " + eventID);
            }
            // Release and exit follow a fixed 7000 ms pause, and the exit code is 0 whether or not
            // the event was sent.
            Thread.Sleep(7000);
            StatisticManager.Instance.DoRelease();
            TelretiaLogger4Net.LogError("StatisticManager.Instance.DoRelease()");
            Environment.Exit(0);
        }

        private static void Init()
        {
            VL_Channel vl_channel = new VL_Channel();
            // When Channel.ini gives no name or id, StatisticManager is never initialized, and the
            // StatisticEvent calls below return without sending anything.
            if (!vl_channel.ReadChannelInfo())
            {
                TelretiaLogger4Net.LogError("Channel config can't find ! Please make sure Channel.ini exists !");
                return;
            }
            VL_Channel.channelInfo tGameInfo = vl_channel.GetChannelInfo();

            // 推荐，key由应用粒度变为渠道粒度，数据由渠道隔
            string str = tGameInfo.name;
            // The UTF-8 bytes of the name are decoded as GB2312, so ASCII names pass through
            // unchanged while other characters come out as different text.
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            byte[] bytes_UTF8 = Encoding.UTF8.GetBytes(str);
            string newResult = gb2312.GetString(bytes_UTF8);

            //初始化游戏统计模块
            StatisticManager.Instance?.Initialize(tGameInfo.sdkDir, tGameInfo.appKey, tGameInfo.version, newResult,
                                     tGameInfo.isDebug, tGameInfo.evnType);
        }
    }
}
