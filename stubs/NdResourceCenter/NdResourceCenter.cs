// Stand-in for the resource center server and its SDK (VritualLife.VREditor): the records and
// files are served from a local folder, NdResourceCenter.ResourceFolder (the ND_RESOURCE_FOLDER
// setting, else ResourceCenter beside the program). The folder holds records.xml, a list of
// NdAssetData, and the files that the records' url fields name; a download copies the file into
// the cache folder and hands back the object loaded from it.
// Callbacks are made at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace VritualLife.VREditor
{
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
        Apk,
        RT_MODEL,
        RT_MODEL_WITH_BONES,
        RT_HUMAN,
        RT_HUMANBASE,
        RT_SOUND,
        RT_MOVIE,
        RT_PICTURE,
        RT_PANORAMA,
        RT_PPT,
        RT_SKYBOX,
        RT_TERRAINDATA,
        RT_TERRAINPREFAB,
        RT_ANIMATION,
    }

    public class NdAssetData
    {
        public string guid;
        public string name;
        public string fixName;
        public string description;
        public string owner;
        public string logo;
        [XmlIgnore] public Sprite logoSprite;
        [XmlIgnore] public Texture2D logoTexture2D;
        public string url;
        public string config;
        public string apk_file;
        public string asset_parts_file;
        public string add_time;
        public string update_time;
        public int auditStatus;
        public List<int> cid_list = new List<int>();
        public ResType type;
        public int AdditionalType;
        /// <summary>The id of the asset this record belongs to (a skeleton's face, a model's action).</summary>
        public string skeleton;

        public NdAssetData() { }
        public NdAssetData(string guid) { this.guid = guid; }
        public NdAssetData(string guid, ResType type) { this.guid = guid; this.type = type; }
    }

    public class NdResourceCenter
    {
        public static string ResourceFolder = Environment.GetEnvironmentVariable("ND_RESOURCE_FOLDER")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResourceCenter");

        public static readonly NdResourceCenter instance = new NdResourceCenter();

        internal static List<NdAssetData> Records()
        {
            string path = Path.Combine(ResourceFolder, "records.xml");
            if (!File.Exists(path))
                return new List<NdAssetData>();
            using (var reader = File.OpenRead(path))
                return (List<NdAssetData>)new XmlSerializer(typeof(List<NdAssetData>)).Deserialize(reader);
        }

        /// <summary>The record with the asked guid, or null.</summary>
        public void GetAssetByGuid_ND(NdAssetData asked, Action<NdAssetData> onResult, bool useCache, bool showWaiting)
        {
            onResult(Records().FirstOrDefault(r => r.guid == asked.guid));
        }

        /// <summary>The records of a type, in the center's order; with a skeleton id, only those
        /// that belong to it.</summary>
        public void GetAssetBySkeleton(ResType type, string skeletonId, Action<object[]> onResult)
        {
            onResult(Records().Where(r => r.type == type && (string.IsNullOrEmpty(skeletonId) || r.skeleton == skeletonId)).ToArray());
        }

        /// <summary>The actions (RoleAnimation records) that belong to an asset.</summary>
        public void GetActionListbyAssetId_ND(string assetId, Action<string, object[]> onResult, bool useCache)
        {
            onResult(assetId, Records().Where(r => r.type == ResType.RoleAnimation && r.skeleton == assetId).ToArray());
        }
    }

    public class NdDownloadParam
    {
        public UnityEngine.Object obj;
        public string downFileName;
        public ResType resType;
    }

    public class NdDownloadCenter
    {
        public static readonly NdDownloadCenter instance = new NdDownloadCenter();

        public string GetCacheFilePath()
        {
            return Path.Combine(NdResourceCenter.ResourceFolder, "cache") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Copies the record's file into the cache and loads it as the engine imports assets. A
        /// missing record or file gives an error and no result.
        /// </summary>
        public void DownloadAssetByGuid(string guid, ResType type, Action<object, string, NdDownloadParam> onResult, bool a, bool b, bool c)
        {
            NdAssetData record = NdResourceCenter.Records().FirstOrDefault(r => r.guid == guid);
            // The address is the record's url, or its config for records that have none (face skeletons).
            string address = string.IsNullOrEmpty(record?.url) ? record?.config : record.url;
            string source = address == null ? null : Path.Combine(NdResourceCenter.ResourceFolder, address);
            if (source == null || !File.Exists(source))
            {
                onResult(null, "no file for " + guid, null);
                return;
            }
            string name = Path.GetFileName(source);
            Directory.CreateDirectory(GetCacheFilePath());
            File.Copy(source, GetCacheFilePath() + name, true);
            var param = new NdDownloadParam { downFileName = name, resType = record.type, obj = Host.LoadAsset(GetCacheFilePath() + name) };
            onResult(param.obj, null, param);
        }

    }
}
