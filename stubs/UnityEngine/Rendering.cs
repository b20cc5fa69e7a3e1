// Part of the Unity engine stand-in: cameras, renderers, materials and shaders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The engine's shader of that name (one object a name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material material
        {
            get { return sharedMaterials.FirstOrDefault(); }
            set { sharedMaterials = new[] { value }; }
        }
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    /// <summary>A perspective camera looking along its forward axis, seeing the whole screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        /// <summary>The ray from the camera through a screen point (pixels from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360);
            float x = (2 * position.x / Screen.width - 1) * tan * Screen.width / Screen.height, y = (2 * position.y / Screen.height - 1) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        /// <summary>The first enabled camera in the scene.</summary>
        public static Camera main
        {
            get { return GameObject.scene.SelectMany(root => root.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.enabled); }
        }
    }
}
