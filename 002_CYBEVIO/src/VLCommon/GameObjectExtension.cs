using UnityEngine;

namespace VL.Common
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// Gives every material under the object the engine's shader of the same name, so that
        /// materials loaded from downloaded assets draw with this build's shaders.
        /// </summary>
        public static void FixMaterial(this GameObject go)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    if (material != null && material.shader != null)
                        material.shader = Shader.Find(material.shader.name);
                }
            }
        }
    }
}
