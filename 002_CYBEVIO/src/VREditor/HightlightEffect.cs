using UnityEngine;

namespace CYBEVIO.VREditor
{
    /// <summary>
    /// Marks a resource's holder as one the editor highlights when it is pointed at.
    /// </summary>
    public class HightlightEffect : MonoBehaviour
    {
    }
}
