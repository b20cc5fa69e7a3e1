/*
 * Wraps the native libNDDataSdkEx statistics library through P/Invoke behind a lazily created
 * singleton. Initialize must succeed first: it sets _initDone, and the event, map, exception and
 * debug-mode methods return without calling the library until then, while LogIn, LogOut and
 * DoRelease call through regardless. The map methods copy each dictionary pair into a fixed-size
 * native struct, pass an array of pointers to those blocks, and free them once the call returns.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// 统计信息的环境类型
/// </summary>
public enum StatisticEnvType
{
    Produce = 0,        //生产环境
    Integration = 1,    //集成环境
    PreProduce = 2      //预生产环境
}

/// <summary>
/// 游戏统计信息管理器
/// </summary>
public class StatisticManager
{

    #region private members

    private static StatisticManager _instance = null;
    private static readonly object _locker = new object();

    /// <summary>
    /// Set only by a successful native Init and never reset, so a later failed Initialize still
    /// leaves it true.
    /// </summary>
    private bool _initDone = false;

    #endregion

    #region P/Invoke

    /// <summary>
    /// Only sdkDirectory is marshalled as a wide string; the other string parameters use the
    /// DllImport default character set, which is ANSI.
    /// </summary>
    [DllImport("libNDDataSdkEx")]
    private static extern bool Init([MarshalAs(UnmanagedType.LPWStr)]string sdkDirectory, string appKey, string lpszAppVer,
        string lpszChannel, int envType = (int)StatisticEnvType.Produce);

    [DllImport("libNDDataSdkEx")]
    private static extern void Release();

    [DllImport("libNDDataSdkEx")]
    private static extern void Login(long userId, string accountId);

    [DllImport("libNDDataSdkEx")]
    private static extern void Logout();

    [DllImport("libNDDataSdkEx")]
    private static extern void AddEvent(string eventId);

    [DllImport("libNDDataSdkEx")]
    private static extern void AddEventAttribute(string eventId, string attribute);

    [DllImport("libNDDataSdkEx")]
    private static extern void AddEventMap(string eventId, System.IntPtr[] mapAttributes, int count);

    [DllImport("libNDDataSdkEx")]
    private static extern void AddEventMapValue(string eventId, System.IntPtr[] mapAttributes, int count, int value);

    [DllImport("libNDDataSdkEx")]
    private static extern bool AddException(string exceptionType, int level, string exceptionDescription);

    [DllImport("libNDDataSdkEx")]
    private static extern void SetDebugMode(bool isDebugMode);

    #endregion

    #region Public Interface

    /// <summary>
    /// 获取游戏统计管理器的单例实例
    /// </summary>
    public static StatisticManager Instance
    {
        get
        {
            // The unlocked check skips the lock once the instance exists; the second check under
            // the lock stops two threads that both saw null from each creating an instance.
            if (_instance == null)
            {
                lock (_locker)
                {
                    if (_instance == null)
                        _instance = new StatisticManager();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// 私有构造函数
    /// </summary>
    private StatisticManager()
    {

    }

    /// <summary>
    /// 初始化游戏统计模块
    /// </summary>
    /// <param name="sdkDirectory">SDK文件夹的绝对路径</param>
    /// <param name="appKey">游戏的appkey</param>
    /// <param name="appVersion">游戏的版本号</param>
    /// <param name="channel">游戏的渠道</param>
    /// <param name="debugMode">是否是调试模式(请在release版中关闭，否则将影响SDK性能)</param>
    /// <param name="envType">统计信息的环境类型</param>
    public bool Initialize(string sdkDirectory, string appKey, string appVersion, string channel, bool debugMode = false,
        StatisticEnvType envType = StatisticEnvType.Produce)
    {
        string macAddress = string.Empty;
        System.Net.NetworkInformation.NetworkInterface[] nis = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        if (nis != null && nis.Length > 0)
            macAddress = nis[0].GetPhysicalAddress().ToString();

        // Only a true result from the native Init marks the manager ready.
        if (Init(sdkDirectory, appKey, appVersion, channel, (int)envType))
        {
            TelretiaLogger4Net.Log("StatisticManager init success");
            _initDone = true;

            // Called after _initDone is set, because DebugMode returns early while it is false.
            DebugMode(debugMode);
        }
        else
        {
            TelretiaLogger4Net.LogError("StatisticManager init error");
        }
        return _initDone;
    }

    /// <summary>
    /// 释放统计模块
    /// </summary>
    public void DoRelease()
    {
        Release();
    }

    /// <summary>
    /// 登录统计模块，统计用户活跃度
    /// </summary>
    /// <param name="userId">用户的userid</param>
    /// <param name="accountId">用户的账户账户，也即openid，用户身份唯一标识</param>
    public void LogIn(long userId, string accountId = "")
    {
        Login(userId, accountId);
    }

    /// <summary>
    /// 退出统计模块
    /// </summary>
    public void LogOut()
    {
        Logout();
    }

    public void StatisticEvent(string eventId)
    {
        // Before a successful Initialize the event is dropped silently.
        if (!_initDone) return;

        AddEvent(eventId);
    }

    public void StatisticEvent(string eventId, string eventAttribute)
    {
        if (!_initDone) return;

        AddEventAttribute(eventId, eventAttribute);
    }

    /// <summary>
    /// 统计event-字典
    /// </summary>
    public void StatisticEventMap(string eventId, Dictionary<string, string> dicAttributes)
    {
        // Nothing is sent for an empty id, before init, or for a null or empty dictionary.
        if (string.IsNullOrEmpty(eventId) || _initDone == false || dicAttributes == null || dicAttributes.Count <= 0)
            return;

        MapNode[] sttrs = new MapNode[dicAttributes.Count];
        int index = 0;
        // Pairs are copied in the dictionary's enumeration order, and index ends equal to Count.
        foreach (string key in dicAttributes.Keys)
        {
            sttrs[index] = new MapNode { Key = key, Value = dicAttributes[key] };
            index++;
        }
        int count = dicAttributes.Count;
        // Each MapNode holds two 260-character ANSI buffers inline, so size is 520 bytes and
        // longer keys or values are cut to fit.
        int size = Marshal.SizeOf(typeof(MapNode));
        System.IntPtr[] arrays = new System.IntPtr[count];
        for (int i = 0; i < count; i++)
        {
            arrays[i] = Marshal.AllocHGlobal(size);
            // false is passed because each block is freshly allocated and holds no earlier
            // structure to clean up; the strings are stored inline, so freeing the block releases
            // everything.
            Marshal.StructureToPtr(sttrs[i], arrays[i], false);
        }
        AddEventMap(eventId, arrays, count);
        // The SDK has read the pairs when the call returns, so each block is freed.
        for (int i = 0; i < count; i++)
        {
            Marshal.FreeHGlobal(arrays[i]);
        }
    }

    /// <summary>
    /// 统计event-字典 
    /// </summary>
    public void StatisticEventMap(string eventId, Dictionary<string, string> dicAttributes, int value)
    {
        // Same guards and marshalling as the overload above; value is passed through unchanged
        // with the pairs.
        if (string.IsNullOrEmpty(eventId) || _initDone == false || dicAttributes == null || dicAttributes.Count <= 0)
            return;

        MapNode[] sttrs = new MapNode[dicAttributes.Count];
        int index = 0;
        foreach (string key in dicAttributes.Keys)
        {
            sttrs[index] = new MapNode { Key = key, Value = dicAttributes[key] };
            index++;
        }
        int count = dicAttributes.Count;
        int size = Marshal.SizeOf(typeof(MapNode));
        System.IntPtr[] arrays = new System.IntPtr[count];
        for (int i = 0; i < count; i++)
        {
            arrays[i] = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(sttrs[i], arrays[i], false);
        }
        AddEventMapValue(eventId, arrays, count, value);
        for (int i = 0; i < count; i++)
        {
            Marshal.FreeHGlobal(arrays[i]);
        }
    }

    /// <summary>
    /// 记录异常信息
    /// </summary>
    /// <param name="exceptionType">异常的类型</param>
    /// <param name="level">异常的级别</param>
    /// <param name="exceptionDescription">异常的描述信息</param>
    public void StatisticException(string exceptionType, int level, string exceptionDescription)
    {
        if (!_initDone) return;

        AddException(exceptionType, level, exceptionDescription);
    }

    /// <summary>
    /// 调试模式切换，开发环境推荐开启调试模式(true为开启调试模式，false为关闭调试模式)
    /// </summary>
    public void DebugMode(bool isDebugMode)
    {
        // Also reached from Initialize, where _initDone has just been set.
        if (!_initDone) return;

        SetDebugMode(isDebugMode);
    }

    /// <summary>
    /// event的 public 属性映射结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MapNode
    {
        /// <summary>
        /// event key
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Key;
        /// <summary>
        /// event value
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Value;
    }
    #endregion
}
