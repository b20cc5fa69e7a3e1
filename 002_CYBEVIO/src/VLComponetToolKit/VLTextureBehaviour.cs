using UnityEngine;
using CYBEVIO.Common;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    ///VLTextureBehaviour对象
    /// </summary>
    public class VLTextureBehaviour : VLEngine.VLResBehaviour
    {

    }
}
