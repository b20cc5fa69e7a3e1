using System.Collections.Generic;

namespace UCommon.Common
{
    /// <summary>
    /// Resource types of the avatar editor's assets.
    /// </summary>
    public enum ResType
    {
        RT_NONE,
        AvatarPart,
        RoleSkeleton,
        FaceSkeleton,
        RoleAnimation,
        Avatar,
        RoleSetting,
        Dress,
        FunctionApk,
    }

    public enum DownLoadAssetState
    {
        NotDownload,
        Downloading,
        Succeed,
        Failed,
    }

    public enum ReturnCode
    {
        Success,
        Fail,
    }

    public delegate void RequestResourceFinish(ReturnCode returnCode, AssetData assetData, params object[] objParam);

    public delegate void RequestResourceListFinish(ReturnCode returnCode, List<AssetData> assetDataList, params object[] objParam);

    /// <summary>
    /// One asset of the avatar editor, as the resource center describes it, with the object it
    /// loaded to.
    /// </summary>
    public class AssetData
    {
        public string guid;
        public string name;
        public string fixName;
        public string description;
        public string owner;
        public string logo;
        public UnityEngine.Sprite logoSprite;
        public UnityEngine.Texture2D logoTexture2D;
        public string url;
        public string apk_file;
        public string asset_parts_file;
        public string add_time;
        public string update_time;
        public int auditStatus;
        public List<int> cid_list = new List<int>();
        public List<string> tagList = new List<string>();
        public ResType type;
        public int body_part;
        public DownLoadAssetState downLoadAssetState;
        public UnityEngine.Object obj;
    }

    /// <summary>
    /// What the avatar editor module asks of its host for resources.
    /// </summary>
    public abstract class BaseAssetManager
    {
        public abstract void RequestResourceById(string id, ResType resType, RequestResourceFinish requestResourceFinish, params object[] objParam);

        public abstract void RequestBodyPartTextureByIdList(List<string> idList, RequestResourceListFinish RequestResourceListFinish, params object[] objParam);
    }
}
