/*
 * Converts asset records between the NdAssetData form used by NdResourceCenter and
 * NdDownloadCenter and the AssetData form used by the editor's asset manager, and loads assets
 * through those two centers. Every id is first checked against a GUID pattern. Face skeletons are
 * looked up by skeleton and other types by guid. Both paths end in DownLoadAssetCort, which
 * downloads the asset and reports through the RequestResourceFinish callback. Skeleton listing
 * refills a static guid-to-AssetData cache, and texture lists are downloaded one valid guid at a
 * time with one Success report once the list is complete.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UCommon.Common;
using UnityEngine;
using VritualLife.VREditor;
using ResType = UCommon.Common.ResType;

namespace CYBEVIO.VREditor
{

    /// <summary>
    /// 虚拟人资源管理customize_body_part 25、table_type 0（皮肤表）
    /// </summary>
    public class RoleEditorAssetMgr : BaseAssetManager
    {
        /// <summary>
        /// Static, so all instances share it. RequestSkeletonIdList clears it and refills it on
        /// each call, and if a guid appears twice in one listing, the last record wins.
        /// </summary>
        private static Dictionary<string, AssetData> m_dictAssetData = new Dictionary<string, AssetData>();

        /// <summary>
        /// 将NdAssetData转为AssetData
        /// </summary>
        /// <param name="ndad"></param>
        /// <returns></returns>
        public static AssetData AssetData_nd2role(NdAssetData ndad)
        {
            // ndad and its cid_list must not be null, because ToArray is called on the list.
            // cid_list is copied into a new list, so later edits to either record do not affect
            // the other. The download state always starts as NotDownload and tagList starts empty,
            // whatever the source holds.
            AssetData ad = new AssetData();
            ad.add_time = ndad.add_time;
            ad.apk_file = ndad.apk_file;
            ad.asset_parts_file = ndad.asset_parts_file;
            ad.auditStatus = ndad.auditStatus;
            ad.cid_list = new List<int>(ndad.cid_list.ToArray());
            ad.description = ndad.description;
            ad.downLoadAssetState = DownLoadAssetState.NotDownload;
            ad.fixName = ndad.fixName;
            ad.guid = ndad.guid;
            ad.logo = ndad.logo;
            ad.logoSprite = ndad.logoSprite;
            ad.logoTexture2D = ndad.logoTexture2D;
            ad.name = ndad.name;
            ad.owner = ndad.owner;
            ad.tagList = new List<string>();
            // The type is mapped before anything else can fail. Any type without a counterpart
            // becomes RT_NONE and the whole conversion returns null, so every caller must check
            // for null.
            ad.type = NdAssetDataType2AssetDataType(ndad.type);
            //ad.type == ResType.RT_NONE表示发生了未知的错误
            if (ad.type == ResType.RT_NONE)
                return null;

            // body_part is copied only for AvatarPart records. For every other type it keeps
            // AssetData's default value.
            if (ad.type == ResType.AvatarPart)
                ad.body_part = ndad.AdditionalType;  //特体类型需要另外处理
                
            ad.update_time = ndad.update_time;
            ad.url = ndad.url;
            

            return ad;
        }

        /// <summary>
        /// 将VritualLife.VREditor.ResType转为ResType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static ResType NdAssetDataType2AssetDataType(VritualLife.VREditor.ResType type)
        {
            // Each of the eight listed types maps to the UCommon value with the same name. Any
            // other value, such as Apk, stays RT_NONE, which AssetData_nd2role treats as a failed
            // conversion.
            ResType ad = ResType.RT_NONE;
            switch (type)
            {
                case VritualLife.VREditor.ResType.AvatarPart:
                    ad = ResType.AvatarPart;
                    break;
                case VritualLife.VREditor.ResType.RoleSkeleton:
                    ad = ResType.RoleSkeleton;
                    break;
                case VritualLife.VREditor.ResType.FaceSkeleton:
                    ad = ResType.FaceSkeleton;
                    break;
                case VritualLife.VREditor.ResType.RoleAnimation:
                    ad = ResType.RoleAnimation;
                    break;

                case VritualLife.VREditor.ResType.Avatar:
                    ad = ResType.Avatar;
                    break;
                case VritualLife.VREditor.ResType.RoleSetting:
                    ad = ResType.RoleSetting;
                    break;
                case VritualLife.VREditor.ResType.Dress:
                    ad = ResType.Dress;
                    break;
                case VritualLife.VREditor.ResType.FunctionApk:
                    ad = ResType.FunctionApk;
                    break;
            }
            return ad;
        }

        /// <summary>
        /// The reverse of AssetData_nd2role. The logo sprite and texture, download state, body_part
        /// and tagList are not carried over, and the method returns null when the type has no
        /// counterpart.
        /// </summary>
        public static NdAssetData AssetData_role2nd(AssetData ad)
        {
            NdAssetData ar = new NdAssetData();
            ar.add_time = ad.add_time;
            ar.apk_file = ad.apk_file;
            ar.asset_parts_file = ad.asset_parts_file;
            ar.auditStatus = ad.auditStatus;
            ar.cid_list = new List<int>(ad.cid_list.ToArray());
            ar.description = ad.description;
            ar.fixName = ad.fixName;
            ar.guid = ad.guid;
            ar.logo = ad.logo;
            ar.name = ad.name;
            ar.owner = ad.owner;
            ar.type = AssetDataType2NdAssetDataType(ad.type);
            //ar.type == VritualLife.VREditor.ResType.RT_NONE表示发生了未知的错误
            if (ar.type == VritualLife.VREditor.ResType.RT_NONE)
                return null;
            ar.update_time = ad.update_time;
            ar.url = ad.url;
            return ar;
        }

        private static VritualLife.VREditor.ResType AssetDataType2NdAssetDataType(ResType type)
        {
            // Mirrors NdAssetDataType2AssetDataType. RequestResourceById and DownLoadAssetCort
            // also use it to pass the type to the centers, and there an unmapped type goes through
            // as RT_NONE.
            VritualLife.VREditor.ResType ad = VritualLife.VREditor.ResType.RT_NONE;
            switch (type)
            {
                case ResType.RoleSkeleton:
                    ad = VritualLife.VREditor.ResType.RoleSkeleton;
                    break;
                case ResType.FaceSkeleton:
                    ad = VritualLife.VREditor.ResType.FaceSkeleton;
                    break;
                case ResType.RoleAnimation:
                    ad = VritualLife.VREditor.ResType.RoleAnimation;
                    break;
                case ResType.Avatar:
                    ad = VritualLife.VREditor.ResType.Avatar;
                    break;
                case ResType.RoleSetting:
                    ad = VritualLife.VREditor.ResType.RoleSetting;
                    break;
                case ResType.Dress:
                    ad = VritualLife.VREditor.ResType.Dress;
                    break;
                case ResType.AvatarPart:
                    ad = VritualLife.VREditor.ResType.AvatarPart;
                    break;
                case ResType.FunctionApk:
                    ad = VritualLife.VREditor.ResType.FunctionApk;
                    break;
            }
            return ad;
        }

        /// <summary>
        /// 请求骨骼id，骨骼guid格式为skeletonid_舞姿guid
        /// </summary>
        /// <param name="onRequestList"></param> 
        public static void RequestSkeletonIdList(Action<List<string>> onRequestList)
        {
            // The cache is emptied before the request is made, so it holds nothing until the
            // callback below fills it.
            m_dictAssetData.Clear();
            NdResourceCenter.instance.GetAssetBySkeleton(VritualLife.VREditor.ResType.RoleSkeleton, "", (object[] objects) =>
            {
                // With a null callback the result is only logged, and the cache is not refilled.
                if (onRequestList == null)
                {
                    Debug.LogError("onRequestList为空！请检查!");
                    return;
                }
                var ndadArray = objects as NdAssetData[];
                // An empty or missing result only logs an error, and onRequestList is never
                // called.
                if (ndadArray == null || ndadArray.Length == 0)
                {
                    Debug.LogError("ndadArray数值为：" + ndadArray + "请检查");
                    return;
                }
                List<string> skeletonIdList = new List<string>();
                foreach (var ndad in ndadArray)
                {
                    AssetData data = AssetData_nd2role(ndad);
                    // The list keeps the order of the result array, and each guid also becomes a
                    // key in the cache.
                    skeletonIdList.Add(data.guid);
                    m_dictAssetData[data.guid] = data;
                }
                onRequestList(skeletonIdList);
            });

        }

        public override void RequestResourceById(string id, ResType resType, RequestResourceFinish requestResourceFinish, params object[] objParam)
        {

            // A malformed id fails at once, without any request. The reply carries an AssetData
            // that holds only that id, so the caller can tell which request failed.
            if (!IsGuid(id))
            {
                Debug.Log("Guid格式错误：" + id);
                var assetData = new AssetData();
                assetData.guid = id;
                if (requestResourceFinish != null)
                {
                    requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                }
                return;
            }

            // Face skeletons are found through the skeleton lookup with the id, and only the first
            // record returned is used.
            if (resType == ResType.FaceSkeleton)
            {
                NdResourceCenter.instance.GetAssetBySkeleton(AssetDataType2NdAssetDataType(resType), id, (object[] param) =>
                {
                    var ndadArray = param as NdAssetData[];
                    if (ndadArray == null || ndadArray.Length == 0)
                    {
                        var assetData = new AssetData();
                        assetData.guid = id;
                        if (requestResourceFinish != null)
                        {
                            requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                        }
                        return;
                    }
                    var ndad = ndadArray[0];
                    // The record's config value becomes its url before conversion. The type is
                    // then set back to the requested one, so DownLoadAssetCort downloads it as
                    // FaceSkeleton.
                    ndad.url = ndad.config;
                    var ad = AssetData_nd2role(ndad);
                    ad.type = resType;
                    DownLoadAssetCort(ad, requestResourceFinish, objParam);
                });
            }
            else
            {
                // All other types are looked up by guid with the mapped type. A missing record
                // fails with a null guid, unlike the malformed-id case, which keeps the id.
                NdAssetData ndad = new NdAssetData(id, AssetDataType2NdAssetDataType(resType));
                NdResourceCenter.instance.GetAssetByGuid_ND(ndad, (NdAssetData ndadTemp) =>
                {

                    if (ndadTemp == null)
                    {
                        Debug.LogError("ndad数据值为：" + ndadTemp + "请检查");
                        var assetData = new AssetData();
                        assetData.guid = null;
                        requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                        return;
                    }
                    AssetData data = AssetData_nd2role(ndadTemp);
                    // Conversion returns null when the record's type has no counterpart, and that
                    // is reported as Fail.
                    if (data == null)
                    {
                        Debug.LogError("data数据值为：" + data + "请检查");
                        var assetData = new AssetData();
                        assetData.guid = null;
                        if (requestResourceFinish != null)
                        {
                            requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                        }
                        return;
                    }
                    DownLoadAssetCort(data, requestResourceFinish, objParam);
                }, false, false);
            }

        }
        /// <summary>
        /// 判断是否是Guid
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        bool IsGuid(string str)
        {
            //2243f371-2ded-477b-99d1-350cce34c00c
            return Regex.Match(str, @"^[0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}$").Success;
        }
        /// <summary>
        /// 开始下载资源，如果成功则利用requestResourceFinish回调返回数据
        /// </summary>
        /// <param name="assetData"></param>
        /// <param name="requestResourceFinish"></param>
        /// <param name="objParam"></param>
        void DownLoadAssetCort(AssetData assetData, RequestResourceFinish requestResourceFinish, params object[] objParam)
        {
            // The guid is checked again here because it now comes from the record the center
            // returned, not from the caller's id.
            if (!IsGuid(assetData.guid))
            {
                Debug.Log("Guid格式错误：" + assetData.guid);
                requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                return;
            }

            // The download succeeds only when the callback brings a param with a non-null obj.
            // That obj is stored on the same AssetData instance, which is then passed back with
            // Success.
            NdDownloadCenter.instance.DownloadAssetByGuid(assetData.guid, AssetDataType2NdAssetDataType(assetData.type), (obj, err, param) =>
            {
                if (assetData == null || requestResourceFinish == null || param == null || param.obj == null)
                {
                    Debug.LogError("assetData数据值为：" + assetData + "请检查");
                    Debug.LogError("requestResourceFinish数据值为：" + requestResourceFinish + "请检查");
                    Debug.LogError("param数据值为：" + param + "请检查");
                    if (requestResourceFinish != null)
                    {
                        requestResourceFinish(ReturnCode.Fail, assetData, objParam);
                    }
                    return;
                }
                assetData.obj = param.obj;
                requestResourceFinish(ReturnCode.Success, assetData, objParam);
            }, false, false, false);
        }

        /// <summary>
        /// Every id is downloaded as an Avatar, whatever kind of texture it names, and each result
        /// is added to one shared list.
        /// </summary>
        public override void RequestBodyPartTextureByIdList(List<string> idList, RequestResourceListFinish RequestResourceListFinish, params object[] objParam)
        {
            //ResType类型为AvatarPart和ResType_Cloth，是贴图材质类型的资源，入口为GUID，下载的内容为贴图文件
            List<AssetData> dataList = new List<AssetData>();
            // Only ids that pass IsGuid are counted, and a duplicate counts twice. For example,
            // ["x", g1, g2] gives an amount of 2, so Success fires when the second download lands.
            int amount = idList.FindAll(IsGuid).Count;
            // With nothing to download, the (empty) list is complete at once.
            if (amount == 0 && RequestResourceListFinish != null)
            {
                RequestResourceListFinish(ReturnCode.Success, dataList, objParam);
            }
            foreach (var id in idList)
            {
                if (!IsGuid(id))
                {
                    Debug.Log("Guid格式错误：" + id);
                    continue;
                }
                // Malformed ids were skipped above, so each id that reaches this call makes one
                // download request.
                NdDownloadCenter.instance.DownloadAssetByGuid(id, VritualLife.VREditor.ResType.Avatar, (obj, err, param) =>
                {
                    if (RequestResourceListFinish == null || param == null || param.obj == null)
                    {
                        if (RequestResourceListFinish != null)
                        {
                            // Each failed download reports Fail right away with the partial list.
                            // If any download fails, Success never fires, because the list never
                            // holds every id.
                            RequestResourceListFinish(ReturnCode.Fail, dataList, objParam);
                        }
                        return;
                    }
                    // A new record is built for each result with only guid, obj and a Succeed
                    // state. The list follows the order in which downloads finish, not the order
                    // of idList.
                    var assetData = new AssetData();
                    assetData.guid = id;
                    assetData.obj = param.obj;
                    assetData.downLoadAssetState = DownLoadAssetState.Succeed;
                    dataList.Add(assetData);
                    // Success fires once, on the callback that completes the list.
                    if (dataList.Count == amount)
                    {
                        RequestResourceListFinish(ReturnCode.Success, dataList, objParam);
                    }
                }, false, false, false);
            }
        }

    }
}
