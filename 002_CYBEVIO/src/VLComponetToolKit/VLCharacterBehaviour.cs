/*
 * Character resource. Instead of cloning a prefab, LoadRes creates a child ResGameObject container
 * and asks RoleEditorWrap to build a role from the avatar configuration with id m_resId. The
 * callback adds the default components to the container and places the built role under it through
 * AssetInstance. Unlike the base model class, AssetInstance uses the returned object as is and
 * does not clone it.
 */
using UnityEngine;
using CYBEVIO.Common;
using CYBEVIO.VLHotFixFramework.Common;
using CYBEVIO.HotFixFramework;
using CYBEVIO.VREditor;
using UModule.CharacterEditor;
using VritualLife.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// 人类
    /// </summary>

    public class VLCharacterBehaviour : VLModelBehaviour
    {
        public override ResType GetResType()
        {
            return ResType.RT_HUMAN;
        }

        public override void AssetInstance(object obj)
        {
            // The role arrives already built, so it is adopted directly. GetResObj returns this
            // same object.
            m_goModel = obj as GameObject;
            if (m_goModel != null)
            {
                if (m_resGameObject)
                {
                    m_goModel.transform.SetParent(m_resGameObject.transform);
                }
                m_goModel.transform.localPosition = Vector3.zero;
                m_goModel.transform.localRotation = Quaternion.identity;
                m_goModel.transform.localScale = Vector3.one;
                HandleModel();
                ModelCreated();
            }
        }

        public override VritualLife.VREditor.NdAssetData LoadRes()
        {
            // The container sits at this object's origin with identity rotation and unit scale, so
            // the role placed under it lines up with the behaviour.
            m_resGameObject = new GameObject("ResGameObject");
            m_resGameObject.transform.parent = this.transform;
            m_resGameObject.transform.localPosition=Vector3.zero;
            m_resGameObject.transform.localRotation=Quaternion.identity;
            m_resGameObject.transform.localScale=Vector3.one;

            VritualLife.VREditor.NdAssetData nadAssetData = new VritualLife.VREditor.NdAssetData(m_resId, VritualLife.VREditor.ResType.RT_HUMAN);
            CYBEVIO.VREditor.RoleEditorWrap.CreatebyAvatarConfigXmlID(m_resId, delegate (GameObject goRole, bool bSucess)
            {
                // resLoadFinish fires on failure as well, so listeners are not left waiting. The
                // container then stays empty.
                if (goRole == null || !bSucess)
                {
                    if (resLoadFinish!=null)
                    {
                        resLoadFinish(this);
                    }
                    return;
                }
                AddDefaultCompenent(m_resGameObject);
                AssetInstance(goRole);
                if (resLoadFinish != null)
                {
                    resLoadFinish(this);
                }
            }, null, null);
            // Returned at once, before the role has been built.
            return nadAssetData;
        }
    }
}
