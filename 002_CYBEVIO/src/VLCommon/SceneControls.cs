using System;
using UnityEngine;
using VLCommon.Scripts.MoveObject;

namespace VL.Common
{
    /// <summary>
    /// The editor's transform handle: the object whose handle is held.
    /// </summary>
    public class TransformCtrl
    {
        public static readonly TransformCtrl Instance = new TransformCtrl();

        public Transform HandleTarget;

        public void ReleaseHandle()
        {
            HandleTarget = null;
        }
    }

    /// <summary>
    /// Calls its delegates on each press of the left mouse button.
    /// </summary>
    public class SE_MouseEventListener : MonoBehaviour
    {
        private static SE_MouseEventListener s_Instance;
        private Action m_LButtonDown;

        public static SE_MouseEventListener GetInstance()
        {
            if (!s_Instance)
            {
                s_Instance = new GameObject("SE_MouseEventListener").AddComponent<SE_MouseEventListener>();
                DontDestroyOnLoad(s_Instance.gameObject);
            }
            return s_Instance;
        }

        public void AddLButtonDownDelegate(Action action) { m_LButtonDown += action; }

        public void DelLButtonDownDelegate(Action action) { m_LButtonDown -= action; }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0) && m_LButtonDown != null)
                m_LButtonDown();
        }
    }

    public static class SE_BaseFunction
    {
        /// <summary>The main camera.</summary>
        public static Camera _main { get { return Camera.main; } }

        /// <summary>
        /// Casts from the camera through the mouse onto the mask's layers and gives the nearest
        /// object hit.
        /// </summary>
        public static bool CamareMouseRaycast(Camera camera, ref GameObject hitObj, int layerMask, bool includeTriggers)
        {
            RaycastHit hit;
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, SE_PubDef.raycastDistance, layerMask)
                || (hit.collider.isTrigger && !includeTriggers))
                return false;
            hitObj = hit.collider.gameObject;
            return true;
        }
    }
}

namespace VLCommon.Scripts.MoveObject
{
    /// <summary>Marks an object the player may pick up and move.</summary>
    public class MoveableObject : MonoBehaviour
    {
    }

    /// <summary>Moves the picked up object.</summary>
    public class MoveObject
    {
        public static readonly MoveObject Instance = new MoveObject();

        public MoveableObject Target;

        /// <summary>Lets go of the object being moved.</summary>
        public void DropTarget()
        {
            Target = null;
        }
    }
}

namespace VLCommon.display
{
    public static class DisplayObject
    {
        /// <summary>
        /// The centre of the box around the positions of everything under the object, or its own
        /// position when it holds nothing.
        /// </summary>
        public static Vector3 getGlobalCenter(GameObject go)
        {
            Transform[] all = go.GetComponentsInChildren<Transform>(true);
            if (all.Length < 2)
                return go.transform.position;
            Vector3 min = all[1].position, max = all[1].position;
            for (int i = 2; i < all.Length; i++)
            {
                Vector3 p = all[i].position;
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min + max) / 2;
        }
    }
}

namespace VLVRDevice.VRInteractive
{
    /// <summary>
    /// What an HTC controller does to an object it points at: it enters and leaves it, presses
    /// on it, drags it along, and lets go.
    /// </summary>
    public class VL_HTCGrabObject : MonoBehaviour
    {
        public event Action OnHandlerEnter;
        public event Action OnHandlerExit;
        public event Action OnPressDown;
        public event Action OnDragObjMove;
        public event Action OnPressUp;

        public bool IsGrabbed { get; private set; }

        public void HandlerEnter() { OnHandlerEnter?.Invoke(); }

        public void HandlerExit() { OnHandlerExit?.Invoke(); }

        public void PressDown()
        {
            IsGrabbed = true;
            OnPressDown?.Invoke();
        }

        /// <summary>Moves the grabbed object to where the controller holds it.</summary>
        public void DragMove(Vector3 position)
        {
            if (!IsGrabbed)
                return;
            transform.position = position;
            OnDragObjMove?.Invoke();
        }

        public void PressUp()
        {
            IsGrabbed = false;
            OnPressUp?.Invoke();
        }
    }
}
