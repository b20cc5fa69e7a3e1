/*
 * Chooses the resource behaviour class for a resource type, adds that component to the given
 * VLGameObject and returns it as a VLResBehaviour. Only a null object returns null. Every other
 * call adds some component, because unmatched types fall back to the plain model behaviour.
 */
using UnityEngine;

namespace CYBEVIO.VLComponetToolKit
{
    public class VLResComponentFactory
    { 
        /// <summary>
        /// 添加资源组件脚本
        /// </summary>
        /// <param name="go"></param>
        /// <param name="resType"></param>
        /// <returns></returns>
        public static VLEngine.VLResBehaviour AddResComponent(VLEngine.VLGameObject go, VritualLife.VREditor.ResType resType)
        {
            if (go == null)
                return null;
            VLEngine.VLResBehaviour retComp;
            switch (resType)
            {
                case VritualLife.VREditor.ResType.RT_MODEL:
                    retComp=go.AddComponent<VLModelBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_SOUND:
                    retComp = go.AddComponent<VLAudioBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_PPT:
                    retComp = go.AddComponent<VLPPTBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_MOVIE:
                    retComp = go.AddComponent<VLMovieBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_SKYBOX:
                    retComp = go.AddComponent<VLSkyBoxBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_TERRAINDATA:
                // Three types share the terrain behaviour, which reports RT_TERRAINDATA from
                // GetResType. For example, an RT_PANORAMA resource gets a component that reports
                // RT_TERRAINDATA.
                case VritualLife.VREditor.ResType.RT_TERRAINPREFAB:
                case VritualLife.VREditor.ResType.RT_PANORAMA:
                    retComp = go.AddComponent<VLTerrainBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_PICTURE:
                    retComp = go.AddComponent<VLTextureBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_HUMAN:
                // RT_HUMANBASE also builds a character, whose GetResType returns RT_HUMAN.
                case VritualLife.VREditor.ResType.RT_HUMANBASE:
                    retComp = go.AddComponent<VLCharacterBehaviour>();
                    break;
                case VritualLife.VREditor.ResType.RT_MODEL_WITH_BONES:
                    retComp = go.AddComponent<VLSkeletalModelBehaviour>();
                    break;
                // Any type not listed above gets VLModelBehaviour, which reports RT_MODEL.
                default:
                    retComp = go.AddComponent<VLModelBehaviour>();
                    break;
            }
            return retComp;
        }
    }
}
