/*
 * Engine behaviour with three lists, of behaviours, strings and VLTransform objects, each marked
 * as a serialized parameter item. Its start handler does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

using CYBEVIO;
using CYBEVIO.VREditor;
using CYBEVIO.Common;
using VLEngine;
using VritualLife.VREditor;
using VLEngine.Attribute;

namespace CYBEVIO.VLComponetToolKit
{
    public class VLBehaviacComp : VLEngine.VLMonoBehaviour
    {
        void OnVLStart()
        {
        }

        [VLParameterItem]
        [VLSerializeField]
        List<VLMonoBehaviour> lstTreeName1 = new List<VLMonoBehaviour>();

        [VLParameterItem]
        [VLSerializeField]
        List<string> lstTreeName2 = new List<string>();

        [VLParameterItem]
        [VLSerializeField]
        List<VLTransform> lstTreeName3 = new List<VLTransform>();
        
    }
}
