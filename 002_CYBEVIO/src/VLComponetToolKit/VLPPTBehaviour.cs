using UnityEngine;
using CYBEVIO.Common;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// PPT对象
    /// </summary>
    public class VLPPTBehaviour : VLEngine.VLResBehaviour
    {
    }
}
