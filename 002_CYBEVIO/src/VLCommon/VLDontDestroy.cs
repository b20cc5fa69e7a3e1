using UnityEngine;

namespace VL.Common
{
    /// <summary>
    /// Keeps its object alive across scene loads.
    /// </summary>
    public class VLDontDestroy : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
