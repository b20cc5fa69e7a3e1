/*
 * Sets up the character editor and creates characters from downloaded avatar XML files, all
 * through static state. Init instantiates the Director prefab and starts InitProc, which polls for
 * the AvatarEditor script player, adds VLDontDestroy to its Model object and only then creates the
 * asset manager and CharacterEditor; the public calls return early until these are set.
 * CreatebyAvatarConfigXmlID looks up and downloads an avatar XML, builds the character from it and
 * registers the load in loadingList, which repeated PlayLoadingAnimation calls read to drive the
 * loading items. OnExitCopyMap resets this state.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UCommon.Common;
using UModule.CharacterEditor;
using UnityEngine;
using VL.Common;
using VritualLife.VREditor;
using ResType = UCommon.Common.ResType;

#endregion

namespace CYBEVIO.VREditor
{
    /// <summary>
    /// 虚拟人捏色发型等编辑器外部Wrap类
    /// </summary>
    public class RoleEditorWrap
    {
        #region Members

        private static CreateObjectResultDelegate s_onCreateBySkeletonFinish;

        public static string DefXml = "Role.xml";
        public static bool IsStarted { get; set; }

        public static uint LastRoleId = 0;
        public static string LastRoleName = string.Empty;
        /// <summary>
        /// OnExitCopyMap resets LastRoleId and LastRoleName but leaves this value, which
        /// CurSkeletonID returns.
        /// </summary>
        public static string LastSkeletonID = "";
        public static CharacterEditor theCharacterEditor { get; private set; }     
        /// <summary>
        /// Null until InitProc finishes and again after OnExitCopyMap. ChangeAvatarPart and
        /// CreatebyAvatarConfigXmlID do nothing while it is null.
        /// </summary>
        public static BaseAssetManager theAssetManager = null;
        public static ScriptPlayer theAvatarEditor { get; private set; }

        public static string CurSkeletonID => LastSkeletonID;
        #endregion


        /// <summary>
        /// Step 1 : 1 ScriptPlayer（AvatarEditor, 全局唯一）；2 Editor组件（全局唯一）
        /// 详见dll注释
        /// </summary>
        public static IEnumerator InitProc()
        {

            // The first yield puts off the lookup by one frame after Init starts the coroutine.
            yield return null;
            theAvatarEditor = ProcessHandle.Singleton.GetScriptPlayer("AvatarEditor");

            // Polls every 0.1 s with no time limit until the script player exists.
            while (!theAvatarEditor)
            {
                yield return new WaitForSeconds(0.1f);
                theAvatarEditor = ProcessHandle.Singleton.GetScriptPlayer("AvatarEditor");
            }

            var model = theAvatarEditor.GetObjectByMap<GameObject>("Model");
            // Without a Model object the coroutine ends before the managers are created, so calls
            // that depend on them keep returning early.
            if (!model)
            {
                yield break;
            }

            model.AddComponent<VLDontDestroy>();
            

            theAssetManager = new RoleEditorAssetMgr();
            theCharacterEditor = new CharacterEditor(theAssetManager);
        }

        /// <summary>
        /// 初始化Editor 
        /// </summary> 
        public static void Init()
        {
            //Step : 传入Editor制作的Director预制体（详见dll注释）
            var editor = Resources.Load<GameObject>("VLPlay/CharacterEditor/Director");

            // If the prefab is missing, InitProc never starts and the editor stays uninitialised.
            if (!editor)
            {
                return;
            }

            GameObject.Instantiate(editor).AddComponent<VLDontDestroy>(); 

            CoroutineMgr.StartCoroutine(InitProc());

        }

        /// <summary>
        /// 修改特体
        /// </summary>
        private static void _ChangeAvatarPart(ReturnCode returnCode, AssetData assetData, params object[] objParam)
        {
            // Used as the callback of RequestResourceById. It ignores null data, a missing editor
            // and any result other than Success.
            if (assetData == null)
                return;

            if (theAvatarEditor == null)
                return;
            if (returnCode != ReturnCode.Success)
                return;
            // Animations have no body part, so they use 0 as their item type.
            if (assetData.type == ResType.RoleAnimation)
                assetData.body_part = 0;

            Inventory.ITEMTYPE itemType = (Inventory.ITEMTYPE)assetData.body_part;
            var go = theAvatarEditor.GetObjectByMap<GameObject>("Model");

            var parm = "";
            // The item gets a fresh AssetData that holds only the body part and guid, and the
            // result reported by UseItem is ignored.
            var item = ItemFactory.Build(ItemFactory.IItemType.Asset, new AssetData { body_part = (int)itemType, guid = assetData.guid }, parm);
            item.UseItem(go, (target, item1, bSucc) => { return; });
        }

        /// <summary>
        /// 修改特体
        /// </summary>
        public static void ChangeAvatarPart(NdAssetData nddata)
        {
            if (nddata == null)
                return;
            if (theAssetManager == null)
                return;
            // An unmapped type gives null here, so no request is made.
            var ad =   RoleEditorAssetMgr.AssetData_nd2role(nddata);
            if(ad == null)
                return;
            theAssetManager.RequestResourceById(ad.guid, ad.type, _ChangeAvatarPart);
        }

        #region Loading
        /// <summary>
        /// Pairs a loading item with a flag that LoadingClamp sets while it runs, so
        /// PlayLoadingAnimation does not start a second tween for the same load.
        /// </summary>
        public class LodingStruct
        {
            public VL_LoadingItem loading;
            public bool isAnimaing;
        }

        /// <summary>
        /// Filled by CreatebyAvatarConfigXmlID for each load that has a loading item. An entry is
        /// removed once its progress reaches full.
        /// </summary>
        private static Dictionary<LoadPlayer, LodingStruct> loadingList = new Dictionary<LoadPlayer, LodingStruct>();
        /// <summary>
        /// Holds at most one hidden character per loading item, until LoadingEnd shows that
        /// character and removes the entry.
        /// </summary>
        private static Dictionary<VL_LoadingItem, GameObject> characterList = new Dictionary<VL_LoadingItem, GameObject>();

        public static void PlayLoadingAnimation()
        {
            if (loadingList != null && loadingList.Count > 0)
            {
                // The loop walks a copy of the dictionary because finished entries are removed
                // inside it, and changing a Dictionary while enumerating it throws.
                foreach (KeyValuePair<LoadPlayer, LodingStruct> item in new List<KeyValuePair<LoadPlayer, LodingStruct>>(loadingList))
                {
                    if (item.Key != null && item.Value.loading != null)
                    {
                        // Maps download progress onto 0.3 to 1.0: progress 0 gives 0.3, 0.5 gives
                        // 0.65, and 1 gives 1.0.
                        float plan = item.Key.currentDownloadProgress.GetProgress() * 0.7f + 0.3f;
                        if (plan == 1)
                        {
                            item.Value.loading.IsAutoPlaying = true;
                            item.Value.loading.LoadingEnd();
                            // Clearing loading stops a running LoadingClamp from drawing; the
                            // finished entry is dropped.
                            item.Value.loading = null;
                            loadingList.Remove(item.Key);
                        }
                        else if (!item.Value.isAnimaing && plan != 0 && item.Value.loading.loadIngValue != plan)
                        {
                            // Tweens from the shown value to the new target over 3 s, and new
                            // targets are skipped while a tween is still running.
                            CoroutineMgr.StartCoroutine(LoadingClamp(item.Value, item.Value.loading.loadIngValue, plan, 3f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The timer advances a fixed 0.02 per step, so a duration of 3 means about 150 steps. For
        /// example, going from 0.3 to 0.65, the value at a timer of 1.5 is 0.3 + 0.5 × 0.35 =
        /// 0.475. After the duration, one more wait clears isAnimaing, so the next target can start
        /// a new tween.
        /// </summary>
        static IEnumerator LoadingClamp(LodingStruct item, float from, float to, float duration)
        {
            float timer = 0f;
            float value = 0f;
            item.isAnimaing = true;
            while (item.isAnimaing)
            {
                if (timer <= duration)
                {
                    value = from + Mathf.Lerp(0, 1, timer / duration) * (to - from);
                    timer += 0.02f;
                    if (item.loading != null)
                    {
                        item.loading.SetDirection();
                        item.loading.SetPercentageValue(value);
                    }
                    yield return new WaitForSeconds(0.02f);
                }
                else
                {
                    yield return new WaitForSeconds(0.02f);
                    timer = 0f;
                    value = to;
                    item.isAnimaing = false;
                }
            }
            yield break;
        }

        static IEnumerator LoadingEnd(GameObject obj, VL_LoadingItem loadingItem)
        {
            // Keeps the character hidden for 1.5 s, then shows it and frees the loading item for
            // the next character.
            yield return new WaitForSeconds(1.5f);
            obj.SetActive(true);
            characterList.Remove(loadingItem);
            yield break;
        }

        #endregion

        /// <summary>
        /// Returns without calling onCreateFinish when the editor is not initialised. The same is
        /// true when any lookup, download, file check or type check below fails.
        /// </summary>
        public static void CreatebyAvatarConfigXmlID(
            string guid,
            CreateObjectResultDelegate onCreateFinish,
            Transform parent = null, VL_LoadingItem loadingItem = null )
        {
            if (!theAvatarEditor || theCharacterEditor == null || theAssetManager == null)
            {
                return;
            }
            LodingStruct loadingStruct = new LodingStruct();
            var ndad = new NdAssetData(guid);
            NdResourceCenter.instance.GetAssetByGuid_ND(ndad, (ndadTemp) =>
            {
                if (ndadTemp == null)
                {
                    return;
                }
                // The type is forced to Avatar before conversion, so the record converts whatever
                // type the center reported.
                ndadTemp.type = VritualLife.VREditor.ResType.Avatar;
                AssetData data = RoleEditorAssetMgr.AssetData_nd2role(ndadTemp);
                if (data == null)
                {
                    return;
                }
                NdDownloadCenter.instance.DownloadAssetByGuid(data.guid, VritualLife.VREditor.ResType.Avatar, (obj, err, param) =>
                {
                    if (data == null || param == null)
                    {
                        return;
                    }
                    else
                    {
                        if (!theAvatarEditor || theCharacterEditor == null)
                        {
                            return;
                        }
                        // The downloaded XML is read from the download center's cache folder plus
                        // the file name. If the file is missing or the result is an Apk, the
                        // method returns silently.
                        string cacheFilePath = NdDownloadCenter.instance.GetCacheFilePath() + param.downFileName;
                        if (!System.IO.File.Exists(cacheFilePath))
                            return;
                        if (param.resType == VritualLife.VREditor.ResType.Apk)
                            return;

                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.Load(cacheFilePath);

                        var loadPlayer = CharacterEditor.CreateObjectByXmlFile(xmldoc, (goRole, bSuccess) =>
                        {
                            // The editor is turned off on the created object before it is checked
                            // for null.
                            CharacterEditor.EditorEnable(goRole, false);
                            if (goRole)
                            {
                                // A loading item hides one character at a time; one created while
                                // it is still hidden shows at once.
                                if (loadingItem != null && !characterList.ContainsKey(loadingItem))
                                {
                                    goRole.SetActive(false);
                                    characterList.Add(loadingItem, goRole);
                                    CoroutineMgr.StartCoroutine(LoadingEnd(goRole, loadingItem));
                                }

                                //创建模型过后，统一执行材质的处理逻辑
                                goRole.FixMaterial();
                            }
                            // Before onCreateFinish runs, each OwnItemID child under
                            // CharacterEditorPersonData adds its ItemModelID with its ItemType
                            // parsed as an int. This happens only when a callback was given.
                            if (onCreateFinish != null)
                            {
                                XmlNodeList ownItemList = xmldoc.SelectSingleNode("CharacterEditorPersonData")
                                                         .SelectSingleNode("OwnItemID").ChildNodes;
                                for (int i = 0; i < ownItemList.Count; i++)
                                {
                                    XmlNode ownItemXmlNode = ownItemList[i].SelectSingleNode("ItemModelID");
                                    XmlNode ownItemTypeXmlNode = ownItemList[i].SelectSingleNode("ItemType");
                                    CharacterEditor.AddAttribute(goRole, ownItemXmlNode.InnerXml, int.Parse(ownItemTypeXmlNode.InnerText), 0);
                                }
                                onCreateFinish(goRole, bSuccess);
                            }
                        }, parent);

                        // The load player is registered once, so that later PlayLoadingAnimation
                        // calls can track its progress.
                        if (loadingItem != null && !loadingList.ContainsKey(loadPlayer))
                        {
                            loadingStruct.isAnimaing = false;
                            loadingStruct.loading = loadingItem;
                            loadingList.Add(loadPlayer, loadingStruct);
                        }
                    }
                }, false, false, false);
            }, false, false);
        }

        public static void SaveRoleData(string roleName)
        {

        }

        public static void OnExitCopyMap()
        {
            // Role data and the started flag are reset before the editor check, so they clear even
            // when the editor is already gone.
            LastRoleId = 0;
            LastRoleName = string.Empty;
            IsStarted = false;

            if (!theAvatarEditor)
            {
                return;
            }
            // After the editor is cleared and all three references are set to null, the other
            // calls return early until InitProc runs again.
            theAvatarEditor.Clear();
            theAvatarEditor = null;

            theCharacterEditor = null;
            theAssetManager = null;
        }
    }
}
