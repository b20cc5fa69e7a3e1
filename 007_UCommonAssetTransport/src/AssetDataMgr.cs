/*
 * Keeps one shared registry that maps string ids to AssetData objects, creating the registry on
 * the first GetInstance call. GetAssetDataById returns the stored object for an id, or creates an
 * empty one, stores it and returns it, so every caller asking for the same id gets the same
 * object.
 */
using System.Collections.Generic;
using UCommon.Common;

namespace UCommon.AssetTransport
{
    public class AssetDataMgr
    {
        private static AssetDataMgr Instance;

        private Dictionary<string, AssetData> AllAssetDataMap =
            new Dictionary<string, AssetData>();

        /// <summary>
        /// Private so that instances can only come from GetInstance.
        /// </summary>
        private AssetDataMgr()
        {
        }

        public static AssetDataMgr GetInstance()
        {
            if (Instance == null)
            {
                Instance = new AssetDataMgr();
            }
            return Instance;
        }

        /// <summary>根据模型的Id 自动判断，如无则，注册。</summary>
        public AssetData GetAssetDataById(string id)
        {
            AssetData _assetData = null;

            // A null id makes the dictionary throw ArgumentNullException here.
            if (AllAssetDataMap.ContainsKey(id))
            {
                if (AllAssetDataMap.TryGetValue(id, out _assetData))
                {
                    return _assetData;
                }
                else
                {
                    _assetData = new AssetData();

                    AllAssetDataMap[id] = _assetData;

                    return _assetData;
                }
            }
            else
            {
                // An unknown id is registered on first request, so a second call with the same id
                // returns this same object.
                _assetData = new AssetData();

                AllAssetDataMap.Add(id, _assetData);

                return _assetData;
            }
        }
    }
}
