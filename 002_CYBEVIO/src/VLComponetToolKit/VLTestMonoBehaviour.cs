/*
 * Engine behaviour whose eight OnVL handlers each write one fixed line to the Unity console.
 * Reading the log shows which of them ran and in what order. It also has one serialized integer.
 */
using UnityEngine;
using CYBEVIO;
using CYBEVIO.Common;
using CYBEVIO.VREditor;
using VLEngine.Attribute;
using VritualLife.VREditor;
using VLEngine;

namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// Logs each engine lifecycle callback, showing when the CYBEVIO callbacks run.
    /// </summary>
    public class VLTestMonoBehaviour : VLEngine.VLMonoBehaviour     {

        void OnVLAwake()
                {
            Debug.Log("--------VLTestMonoBehaviour::OnVLAwake()-------");
        }

        void OnVLStart()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLStart()-------");
        }

        /// <summary>
        /// The update-style handlers log on every call, so they can fill the console quickly.
        /// </summary>
        void OnVLLateUpdate()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLLateUpdate()-------");
        }

        void OnVLFixedUpdate()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLFixedUpdate()-------");
        }

        void OnVLUpdate()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLUpdate()-------");
        }

        void OnVLDestroy()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLDestroy()-------");
        }

        void OnVLEnable()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLEnable()-------");
        }

        void OnVLDisable()
        {
            Debug.Log("--------VLTestMonoBehaviour::OnVLDisable()-------");
        }


        /// <summary>
        /// Marked with VLSerializeField, so the engine's serialization sees it even though it is
        /// private.
        /// </summary>
        [VLSerializeField]
        private int m_Data = 0;





    }
}
