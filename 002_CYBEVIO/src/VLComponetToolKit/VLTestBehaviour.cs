/*
 * Resource behaviour whose only member is a private integer marked for the engine's serialization.
 */
using CYBEVIO;
using CYBEVIO.Common;
using CYBEVIO.VREditor;
using VLEngine.Attribute;
using VritualLife.VREditor;

namespace CYBEVIO.VLComponetToolKit
{
    public class VLTestBehaviour : VLEngine.VLResBehaviour
    {
        [VLSerializeField]
        private int m_Data = 0;
    }
}
