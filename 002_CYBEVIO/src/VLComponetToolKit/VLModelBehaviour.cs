/*
 * Model resource. AssetInstance clones the loaded GameObject, puts the clone under m_resGameObject
 * at the local origin and calls HandleModel, then the ModelCreated hook that subclasses override.
 * HandleModel moves the model onto the edit layer, fixes each renderer's material through BaseCode
 * and adds the VR physics component.
 */
using UnityEngine;
using CYBEVIO.Common;
using CYBEVIO.VREditor;
using VritualLife.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    public class VLModelBehaviour : VLEngine.VLResBehaviour
    {
        protected GameObject m_goModel;

        /// <summary>
        /// 添加脚本
        /// </summary>
        /// <param name="resNode"></param>
        public override void AddDefaultCompenent(GameObject resNode)
        {
            if (resNode != null)
            {
                resNode.AddComponent<CYBEVIO.VREditor.HightlightEffect>();
            }
        }

        public override ResType GetResType()
        {
            return ResType.RT_MODEL;
        }

        public override void AssetInstance(object obj)
        {
            GameObject goObj = obj as GameObject;
            if (goObj == null) return;
            // The loaded object is treated as a template and cloned. The clone is what GetResObj
            // returns.
            m_goModel = GameObject.Instantiate(goObj);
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

        /// <summary>
        /// 模型加载时候重写该方法
        /// </summary>
        protected virtual void ModelCreated()
        {

        }

        /// <summary>
        /// 模型处理
        /// </summary>
        protected void HandleModel()
        {
            // The root is set to the edit layer before the loop, so it changes even if it was on
            // the terrain layer. Descendants on the terrain layer keep that layer.
            m_goModel.layer = SE_PubDef.editLayer;
            // GetComponentsInChildren without includeInactive skips inactive children, so their
            // layers stay as loaded and their materials are not fixed.
            Transform[] trans = m_goModel.GetComponentsInChildren<Transform>();
            foreach (var tran in trans)
            {
                if (tran.gameObject.layer != SE_PubDef.terrainLayer)
                {
                    tran.gameObject.layer = SE_PubDef.editLayer;
                }
            }
            var rens = m_goModel.GetComponentsInChildren<Renderer>();
            if(rens != null)
            {
                foreach (var item in rens)
                {
                    BaseCode.FixMaterial(item);
                }
            }
            

            // Runs after the layer and material changes, so the physics component is added to a
            // model already on the edit layer.
            VRPhysicsComponent.AddVRPhysicsComponent(m_goModel, true, true, false);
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
