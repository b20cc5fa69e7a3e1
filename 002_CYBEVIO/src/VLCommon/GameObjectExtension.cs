using UnityEngine;

namespace VL.Common
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// Fixes the materials of every renderer under the object (BaseCode.FixMaterial).
        /// </summary>
        public static void FixMaterial(this GameObject go)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
                CYBEVIO.Common.BaseCode.FixMaterial(renderer);
        }
    }
}
