/*
 * Handles sound assets. AddDefaultCompenent puts an AudioSource on the resource node, and
 * AssetInstance later gives it the loaded AudioClip. GetResObj and GetAudioSource return the clip
 * and the source.
 */
using UnityEngine;
using CYBEVIO.Common;
using VritualLife.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    ///   音频源对象，播放人物对话等无需用户交互操作的音频
    /// </summary>  
    public class VLAudioBehaviour : VLEngine.VLResBehaviour
    {
        AudioSource m_AudioSource;
        AudioClip m_AudioClip;

        public override VritualLife.VREditor.NdAssetData LoadRes()
        {
            return base.LoadRes();
        }

        /// <summary>
        /// 添加挂载脚本
        /// </summary>
        /// <param name="resNode"></param>
        public override void AddDefaultCompenent(GameObject resNode)
        {
            m_AudioSource = resNode.AddComponent<UnityEngine.AudioSource>();
        }

        /// <summary>
        /// 获取资源类型
        /// </summary>
        /// <returns></returns>
        public override ResType GetResType()
        {
            // RT_SOUND is also the type VLResComponentFactory maps to this class.
            return ResType.RT_SOUND;
        }
        //创建资源实例
        public override void AssetInstance(object obj)
        {
            // Order matters. If AddDefaultCompenent has not run, or the object is not an
            // AudioClip, the asset is ignored and GetResObj keeps returning null.
            if (m_AudioSource == null || (obj as AudioClip) == null)
            {
                return;
            }
            m_AudioClip = obj as AudioClip;
            m_AudioSource.clip = m_AudioClip;
        }

        /// <summary>
        /// 获取资源obj
        /// </summary>
        /// <returns></returns>
        public override object GetResObj()
        {
            return m_AudioClip;
        }

        /// <summary>
        /// Get the component.
        /// </summary>
        /// <returns></returns>
        public AudioSource GetAudioSource()
        {
            return m_AudioSource;
        }
    }
}
