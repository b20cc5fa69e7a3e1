/*
 * Terrain resource. It adds no default components, and AssetInstance puts the loaded GameObject
 * under m_resGameObject at the local origin. The object is cloned only when the resource id's
 * string form is shorter than 16 characters; otherwise the loaded object itself is used.
 */
using UnityEngine;
using CYBEVIO.Common;
using CYBEVIO.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    public class VLTerrainBehaviour : VLEngine.VLResBehaviour
    {
        protected GameObject m_goModel;

        /// <summary>
        /// 添加脚本
        /// </summary>
        /// <param name="resNode"></param>
        public override void AddDefaultCompenent(GameObject resNode)
        {
        }

        public override VritualLife.VREditor.ResType GetResType()
        {
            // The factory also gives this class to prefab and panorama resources, which still
            // report this type.
            return VritualLife.VREditor.ResType.RT_TERRAINDATA;
        }

        public override void AssetInstance(object obj)
        {
            string strResId = m_resId.ToString();
            GameObject goObj = obj as GameObject;
            if (goObj == null) return;
            // Example: an id whose string is "12345" (5 characters) is cloned, while one of 16 or
            // more characters is used as loaded.
            if (strResId.Length < 16)
            {
                m_goModel = GameObject.Instantiate(goObj);
            }
            else
            {
                m_goModel = goObj;
            }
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
            }
        }

        private void HandleModel()
        {

        }

        /// <summary>
        /// 获取资源obj
        /// </summary>
        /// <returns></returns>
        public override object GetResObj()
        {
            return m_goModel;
        }
    }
}
