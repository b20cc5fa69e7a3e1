using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Runtime.Remoting.MetadataServices;
using System.Runtime.Remoting.Lifetime;

/// <summary>
/// 基于.NET Remoting的进程间数据存储类。
/// </summary>
public static class SIPCDataStorage
{
    /// <summary>
    /// 存储服务类对象
    /// </summary>
    private static DataStorage g_serverObj;
    private static bool g_isOwner = false;
    private static List<int> UnabledPorts = new List<int>();//不可用的端口数组 
    public static int InitializeServertDataStorage()
    {
        int port = DataStorage.InitializeDataStorage();
        g_serverObj = DataStorage.GetDataStorage(port);
        g_isOwner = true;
        return port;
    }
    /// <summary>
    /// 初始化客户端读值
    /// </summary>
    public static void InitializeClientDataStorage(int port)
    {
        g_serverObj = DataStorage.GetDataStorage(port);
    }
    public static void DisposeDataStorgae(int port)
    {
        if (g_isOwner)
        {
            DataStorage.DisposeDataStorgae(port);
        }
    }
    /// <summary>
    /// 保存值
    /// </summary>
    public static void SetValue<T>(object p_key, object p_value)
    {
        g_serverObj.SetValue(GetKey<T>(p_key), p_value);
    }
    /// <summary>
    /// 获取列表
    /// </summary>
    public static List<T> GetList<T>() where T : class
    {
        List<T> items = new List<T>();
        if (g_serverObj == null)
        {
            return items;
        }
        Hashtable[] objs = g_serverObj.GetList();
        Type type = typeof(T);
        if (objs != null)
        {
            foreach (Hashtable table in objs)
            {
                if (table == null)
                    continue;
                foreach (var key in table.Keys)
                {
                    if (key == null || !key.ToString().StartsWith(type.FullName))
                    {
                        continue;
                    }
                    var value = g_serverObj.GetValue(key);
                    if (value != null)
                    {
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(value));
                        items.Add(result);
                    }
                }
            }
        }
        return items;
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static T GetValue<T>(object key) where T : class
    {
        Object obj = g_serverObj.GetValue(GetKey<T>(key));
        if (obj != null)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }
        return null;
    }
    /// <summary>
    /// 判断是否存在
    /// </summary>
    public static bool IsExist<T>(object p_key)
    {
        return g_serverObj.IsExist(GetKey<T>(p_key));
    }
    /// <summary>
    /// 删除指定的数据
    /// </summary>
    public static void Remove<T>(object p_key)
    {
        g_serverObj.Remove(GetKey<T>(p_key));
    }
    private static string GetKey<T>(object key)
    {
        return typeof(T).FullName + "_" + key;
    }

    class DataStorage : MarshalByRefObject
    {
        private const string DATA_STORAGE_CHANNEL_NAME = "Northwind.Utilities.MemStorage.DataStorage";//通讯频道名称
        private const int DATASTORAGE_HASHTABLE_COUNT = 100;
        private static Hashtable[] m_dataStorageHashTable;
        public static DataStorage g_serverObj;
        static DataStorage()
        {
            m_dataStorageHashTable = new Hashtable[DATASTORAGE_HASHTABLE_COUNT];
            for (int i = 0; i < m_dataStorageHashTable.Length; i++)
            {
                m_dataStorageHashTable[i] = Hashtable.Synchronized(new Hashtable());
            }
        }

        /// <summary>
        /// 获取可用端口  
        /// </summary>   
        private static int GetAvailablePort()
        {
            int max = 65535;
            for (int port = 5000; port < max; port++)
            {
                if (PortIsAvailable(port))
                {
                    return port;
                }
            }
            return -1;
        }
        /// <summary>   
        /// 检测端口是否可用  
        /// </summary>     
        private static bool PortIsAvailable(int port)
        {
            bool isAvailable = true;
            foreach (int p in PortIsUsed())
            {
                if (p == port)
                {
                    isAvailable = false;
                    break;
                }
            }
            return isAvailable;
        }
        #region 端口是否被暂用
        /// <summary>
        /// 获取当前系统已经使用的所有端口号
        /// </summary>
        /// <returns></returns>
        public static IList PortIsUsed()
        {
            IPGlobalProperties iproperties = IPGlobalProperties.GetIPGlobalProperties();

            //获取本地计算机上的所有Tcp监听程序   
            IPEndPoint[] ipEndPointsTCP = iproperties.GetActiveTcpListeners();

            //返回本地计算机上的所有UDP监听程序   
            IPEndPoint[] ipsEndPointUPD = iproperties.GetActiveUdpListeners();

            //返回本地计算机上的Internet协议版本4(IPV4 传输控制协议(TCP)连接的信息。   
            System.Net.NetworkInformation.TcpConnectionInformation[] tcpConnections = iproperties.GetActiveTcpConnections();

            IList allPorts = new System.Collections.ArrayList();
            foreach (IPEndPoint ep in ipEndPointsTCP)
            {
                allPorts.Add(ep.Port);
            }
            foreach (IPEndPoint ep in ipsEndPointUPD)
            {
                allPorts.Add(ep.Port);
            }
            foreach (System.Net.NetworkInformation.TcpConnectionInformation conn in tcpConnections)
            {
                allPorts.Add(conn.LocalEndPoint.Port);
            }
            foreach (int p in UnabledPorts)
            {
                allPorts.Add(p);
            }
            return allPorts;
        }
        #endregion
        /// <summary>  
        /// 初始化通讯对象  
        /// </summary>
        /// <returns>端口号</returns>
        public static int InitializeDataStorage()
        {
            int port = GetAvailablePort();
            string objectName = "DataStorage" + port;
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
            IDictionary props = new Hashtable();
            props["name"] = DATA_STORAGE_CHANNEL_NAME + port;
            props["port"] = port;
            props["rejectRemoteRequests"] = true;
            //定义频道对象
            try
            {
                ChannelServices.RegisterChannel(new TcpChannel(props, clientProvider, serverProvider), false);
                //注册提供远程访问的对象  
                g_serverObj = new DataStorage();
                RemotingServices.Marshal(g_serverObj, objectName);
            }
            catch (Exception)
            {
                UnabledPorts.Add(port);
                return InitializeDataStorage();
            }
            return port;
        }

        /// <summary>
        /// 初始化客户端通讯对象
        /// </summary>
        /// <returns></returns>
        public static DataStorage GetDataStorage(int port)
        {
            if (g_isOwner)
                return g_serverObj;
            string url = String.Format("tcp://localhost:{0}/DataStorage{1}", port, port);
            return Activator.GetObject(typeof(DataStorage), url) as DataStorage; //准备远程调用对象
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="port"></param>
        public static void DisposeDataStorgae(int port)
        {
            // Run through all registered channels and determine which one we're looking for.
            foreach (IChannel currChan in ChannelServices.RegisteredChannels)
            {
                // Found it?
                if (currChan.ChannelName == DATA_STORAGE_CHANNEL_NAME + port)
                {
                    // Retire the specified channel.
                    ((TcpChannel)currChan).StopListening(null);
                    RemotingServices.Disconnect(g_serverObj);
                    ChannelServices.UnregisterChannel(currChan);
                    break;
                }
            }
        }
        #region 隐藏构造函数
        private DataStorage()
        {

        }
        #endregion
        /// <summary>
        /// 获取指定的对象
        /// </summary>
        public object GetValue(object p_key)
        {
            Hashtable currentHashTable = m_dataStorageHashTable[Math.Abs(p_key.GetHashCode()) % DATASTORAGE_HASHTABLE_COUNT];
            if (currentHashTable != null && currentHashTable.ContainsKey(p_key))
            {
                return currentHashTable[p_key];
            }
            return null;
        }

        public Hashtable[] GetList()
        {
            // Plain copies: Mono cannot serialize a synchronized Hashtable to a remote caller.
            return Array.ConvertAll(m_dataStorageHashTable, table => { lock (table.SyncRoot) return new Hashtable(table); });
        }
        /// <summary>
        /// 保存值
        /// </summary>
        public void SetValue(object p_key, object p_value)
        {
            Hashtable currentHashTable = m_dataStorageHashTable[Math.Abs(p_key.GetHashCode()) % DATASTORAGE_HASHTABLE_COUNT];
            if (currentHashTable != null)
            {
                if (currentHashTable.ContainsKey(p_key))
                {
                    currentHashTable[p_key] = p_value;
                }
                else
                {
                    // Set, not Add: another caller may have stored the same new key meanwhile.
                    currentHashTable[p_key] = p_value;
                }
            }
        }
        /// <summary>
        /// 判断是否存在
        /// </summary>
        public bool IsExist(object p_key)
        {
            return m_dataStorageHashTable[Math.Abs(p_key.GetHashCode()) % DATASTORAGE_HASHTABLE_COUNT].ContainsKey(p_key);
        }
        /// <summary>
        /// 删除指定的数据
        /// </summary>
        public void Remove(object p_key)
        {
            m_dataStorageHashTable[Math.Abs(p_key.GetHashCode()) % DATASTORAGE_HASHTABLE_COUNT].Remove(p_key);
        }
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
[Serializable]
public class PackageData
{
    public string Guid;//本安装包Guid
    public string Name;//Apk名字
    public double Progress;//进度
    public string Path;//Apk路径
    public string DownloadUrl;//下载Url
    public PackageStatus Status;//状态
    public bool IsStatusChange;//状态改变
    public string ApkLocalGuid;//该安装包使用到的Apk的本地Guid
    public string ConfigPath;//该安装包Config路径
    public bool IsWhole;//是否是打整包
    public bool IsGoogleVR;//是否是Google VR版的整包，用于记住上次打的Google VR配置
    public string LogoPath;//当前应用的logo
    public DateTime PackageTime;//打包时间
}
[Serializable]
public class Folder
{
    public string LastestPath;
    public string Path;
    public int RequestStatus;
}
[Serializable]
public class ServertInfo
{
    public long LastestServertTimeTicks;
}
public enum PackageStatus
{
    Waiting,//等待中
    Packing,//打包中
    Success,//成功
    Failded,//失败
    Cancel,//取消
    ReBuild,//重新打包
    // The names the tray window (ToolTips) reads, in the same order.
    Pending = Waiting, Building = Packing, Finished = Success, Fail = Failded, Aborting = Cancel, ToBeRebuild = ReBuild
}
