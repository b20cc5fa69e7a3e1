using UnityEngine;

namespace CYBEVIO.Common
{
    public static class BaseCode
    {
        /// <summary>
        /// Gives each of the renderer's materials the engine's shader of the same name, so that
        /// materials from downloaded assets draw with this build's shaders.
        /// </summary>
        public static void FixMaterial(Renderer renderer)
        {
            foreach (Material material in renderer.sharedMaterials)
            {
                if (material != null && material.shader != null)
                    material.shader = Shader.Find(material.shader.name);
            }
        }
    }

    /// <summary>
    /// Physics for objects the VR controllers handle.
    /// </summary>
    public static class VRPhysicsComponent
    {
        /// <summary>
        /// Gives the object a rigid body (kinematic or not, with or without gravity) and, when
        /// asked, a box collider.
        /// </summary>
        public static void AddVRPhysicsComponent(GameObject go, bool addCollider, bool isKinematic, bool useGravity)
        {
            Rigidbody body = go.GetComponent<Rigidbody>() ?? go.AddComponent<Rigidbody>();
            body.isKinematic = isKinematic;
            body.useGravity = useGravity;
            if (addCollider && go.GetComponent<Collider>() == null)
                go.AddComponent<BoxCollider>();
        }
    }
}

namespace CYBEVIO.HotFixFramework
{
}

namespace CYBEVIO.VLHotFixFramework.Common
{
}
