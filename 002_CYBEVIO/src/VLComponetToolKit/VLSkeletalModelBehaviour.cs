/*
 * Model with bones that starts an animation once the model exists. ModelCreated makes sure the
 * clone has a PlayAnimation component. If startAnimation is empty, it asks NdResourceCenter for
 * the asset's action list and picks the first action whose name ends with the same five characters
 * as the fixed code. Otherwise it uses the first action. The chosen GUID is stored in both start
 * fields and loaded as the default clip.
 */
using System.Collections.Generic;
using UnityEngine;
using CYBEVIO.Common;
using CYBEVIO.VLHotFixFramework.Common;
using CYBEVIO.HotFixFramework;
using CYBEVIO.VREditor;
using VLEngine;
using VLEngine.Attribute;
using VritualLife.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// 有骨骼动画的模型对象
    /// </summary>
    public class VLSkeletalModelBehaviour : VLModelBehaviour
    {
        [VLSerializeField]
        [VLParameterItem]
        public string startAnimation = "";

        [VLSerializeField]
        [VLParameterItem]
        public string startAnimGUID = "";

        [VLSerializeField]
        [VLParameterItem]
        public bool isLoop = false;

        [VLSerializeField]
        [VLParameterItem]
        public List<string> listGuid = new List<string>();

        /// <summary>
        /// Length that the trimmed code must have for IsContainCode to compare anything.
        /// </summary>
        public static readonly int CodeLen = 14;

        public override ResType GetResType()
        {
            return ResType.RT_MODEL_WITH_BONES;
        }

        /// <summary>
        /// Compares only the last five characters of each string. Example: a name ending "XYZ12"
        /// matches any 14-character code ending "XYZ12". A name shorter than five characters gives
        /// false.
        /// </summary>
        public bool IsContainCode(string name, string code)
        {
            if (name.Length < 5 || code.Trim().Length != CodeLen)
            {
                return false;
            }
            return (name.Substring(name.Length - 5) == code.Substring(code.Length - 5));
        }

        protected override void ModelCreated()
        {
            if (m_goModel)
            {
                PlayAnimation playAni = m_goModel.GetComponent<PlayAnimation>();
                if (playAni == null)
                {
                    playAni = m_goModel.AddComponent<PlayAnimation>();
                }
                // An empty startAnimation means no start clip has been chosen yet. Once one is
                // picked it is stored, so later calls take the else branch.
                if (string.IsNullOrEmpty(startAnimation))
                {
                    NdResourceCenter.instance.GetActionListbyAssetId_ND(m_resId, delegate (string assetGuid, object[] asParam)
                    {
                        if (asParam == null)
                        {
                            return;
                        }
                        string code = "00000000001100";
                        NdAssetData[] arrAssetList = asParam as NdAssetData[];

                        foreach (NdAssetData item in arrAssetList)
                        {
                            // The first matching action wins. Setting defaultAnimGuid here also
                            // tells the fallback below that a match was found.
                            if (IsContainCode(item.name, code))
                            {
                                startAnimation = item.guid;
                                startAnimGUID = item.guid;
                                playAni.defaultAnimGuid = item.guid;
                                playAni.FirstPlayDefaultAnimationClip(item.guid, isLoop);
                                break;
                            }
                        }
                        // With no match, the first action in the list becomes the start clip.
                        if (arrAssetList != null && arrAssetList.Length != 0 && string.IsNullOrEmpty(playAni.defaultAnimGuid))
                        {
                            startAnimation = arrAssetList[0].guid;
                            startAnimGUID = arrAssetList[0].guid;
                            playAni.defaultAnimGuid = arrAssetList[0].guid;
                            playAni.FirstPlayDefaultAnimationClip(arrAssetList[0].guid, isLoop);
                        }
                    }, false);
                }
                else
                {
                    // With a start clip already chosen, the stored startAnimGUID is what gets
                    // loaded.
                    playAni.defaultAnimGuid = startAnimGUID;
                    playAni.FirstPlayDefaultAnimationClip(startAnimGUID, isLoop);
                }
            }
        }
    }
}
