using UnityEngine;

namespace VLEngine
{
    /// <summary>
    /// An object of the editor's scene.
    /// </summary>
    public class VLGameObject
    {
        public readonly GameObject gameObject;

        public VLGameObject(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return gameObject.AddComponent<T>();
        }
    }

    /// <summary>
    /// The placement of an object of the editor's scene.
    /// </summary>
    public class VLTransform
    {
        public Transform transform;
    }
}

namespace VLEngine.Attribute
{
    /// <summary>A field the editor shows as a parameter of the component.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class VLParameterItem : System.Attribute
    {
    }

    /// <summary>A field the editor saves with the scene.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class VLSerializeField : System.Attribute
    {
    }
}
