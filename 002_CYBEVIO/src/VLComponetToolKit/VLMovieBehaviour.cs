using UnityEngine;
using CYBEVIO.Common;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// 视屏对象
    /// </summary>
    public class VLMovieBehaviour : VLEngine.VLResBehaviour
    {
    }
}
