/*
 * Skybox resource. AssetInstance clones the loaded GameObject, puts it under m_resGameObject at
 * the local origin and moves it onto the edit layer. It then re-resolves the skybox material's
 * shader by name. The scene's RenderSettings skybox takes priority, and the clone's own Skybox
 * component is touched only when the scene has none.
 */
using UnityEngine;
using CYBEVIO.Common;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// 天空盒对象
    /// </summary>
    public class VLSkyBoxBehaviour : VLEngine.VLResBehaviour
    {
        GameObject m_goModel;

        public override VritualLife.VREditor.ResType GetResType()
        {
            return VritualLife.VREditor.ResType.RT_SKYBOX;
        }

        public override void AssetInstance(object obj)
        {
            GameObject goObj = obj as GameObject;
            if (goObj == null) return;
            // The loaded object is cloned, and GetResObj returns the clone.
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
                HandleSkybox();
            }
        }

        /// <summary>
        /// 对模型进行处理
        /// </summary>
        private void HandleSkybox()
        {
            // Same layer rule as the model class: the root always goes to the edit layer, and
            // active descendants do too unless they are on the terrain layer.
            m_goModel.layer = SE_PubDef.editLayer;
            Transform[] trans = m_goModel.GetComponentsInChildren<Transform>();
            foreach (var tran in trans)
            {
                if (tran.gameObject.layer != SE_PubDef.terrainLayer)
                {
                    tran.gameObject.layer = SE_PubDef.editLayer;
                }
            }
            FixSkybox();
        }

        /// <summary>
        /// 修正场内的天空盒问题
        /// </summary>
        private void FixSkybox()
        {
            // With a scene skybox material set, only that material is processed. The model's
            // Skybox component is left alone.
            if (RenderSettings.skybox)
            {
                Material material = RenderSettings.skybox;
                // Sets the shader to whatever Shader.Find returns for the same name, then assigns
                // the material back.
                material.shader = Shader.Find(RenderSettings.skybox.shader.name);
                RenderSettings.skybox = material;
            }
            else
            {
                // Searches the clone and its active children, so a Skybox component on an inactive
                // child is not found.
                Skybox skybox = m_goModel.GetComponentInChildren<Skybox>();
                if (skybox == null)
                {
                    return;
                }

                Material material = skybox.material;
                if (material)
                {
                    material.shader = Shader.Find(material.shader.name);
                    skybox.material = material;
                }
            }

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
