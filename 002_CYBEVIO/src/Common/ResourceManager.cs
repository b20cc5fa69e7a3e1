using VritualLife.VREditor;

namespace CYBEVIO.Common
{
    /// <summary>
    /// What a finished load tells about the asset.
    /// </summary>
    public class DownLoadAssetCallBackInfo
    {
        public string guid;
        public ResType resType;
        public string fileName;
    }

    public delegate void DownLoadAssetCallBack(object obj, DownLoadAssetCallBackInfo info, int err);

    /// <summary>
    /// Loads the editor's assets by id through the resource center and the download center.
    /// </summary>
    public class ResourceManager
    {
        public static readonly ResourceManager Instance = new ResourceManager();

        /// <summary>
        /// Calls back with the loaded object, or with null and err 1 when the record or its
        /// download is missing.
        /// </summary>
        public void LoadAssetById(string guid, ResType type, DownLoadAssetCallBack callback)
        {
            var info = new DownLoadAssetCallBackInfo { guid = guid, resType = type };
            NdResourceCenter.instance.GetAssetByGuid_ND(new NdAssetData(guid, type), delegate (NdAssetData record)
            {
                if (record == null)
                {
                    callback(null, info, 1);
                    return;
                }
                NdDownloadCenter.instance.DownloadAssetByGuid(guid, type, delegate (object obj, string err, NdDownloadParam param)
                {
                    info.fileName = param?.downFileName;
                    callback(param?.obj, info, param?.obj == null ? 1 : 0);
                }, false, false, false);
            }, false, false);
        }
    }
}
