using CYBEVIO.Common;
using UnityEngine;
using VritualLife.VREditor;

namespace VLEngine
{
    /// <summary>
    /// A resource of the editor on an object: LoadRes loads the asset of m_resId under a holder
    /// object (m_resGameObject) and reports the end through resLoadFinish.
    /// </summary>
    public class VLResBehaviour : VLMonoBehaviour
    {
        public delegate void ResLoadFinish(VLResBehaviour behaviour);

        public string m_resId;
        public GameObject m_resGameObject;
        public ResLoadFinish resLoadFinish;

        /// <summary>
        /// Makes the holder under this object, reset to identity, and loads the asset into it;
        /// resLoadFinish is called when the load ends, whether or not it succeeded.
        /// </summary>
        public virtual NdAssetData LoadRes()
        {
            m_resGameObject = new GameObject("ResGameObject");
            m_resGameObject.transform.parent = this.transform;
            m_resGameObject.transform.localPosition = Vector3.zero;
            m_resGameObject.transform.localRotation = Quaternion.identity;
            m_resGameObject.transform.localScale = Vector3.one;

            NdAssetData ndAssetData = new NdAssetData(m_resId, GetResType());
            ResourceManager.Instance.LoadAssetById(m_resId, GetResType(), delegate (object obj, DownLoadAssetCallBackInfo info, int err)
            {
                if (obj != null)
                {
                    AddDefaultCompenent(m_resGameObject);
                    AssetInstance(obj);
                }
                if (resLoadFinish != null)
                {
                    resLoadFinish(this);
                }
            });
            return ndAssetData;
        }

        /// <summary>Adds the components the resource needs on its holder.</summary>
        public virtual void AddDefaultCompenent(GameObject resNode)
        {
        }

        public virtual ResType GetResType()
        {
            return ResType.RT_NONE;
        }

        /// <summary>Puts the loaded asset to use.</summary>
        public virtual void AssetInstance(object obj)
        {
        }

        public virtual object GetResObj()
        {
            return null;
        }
    }
}
