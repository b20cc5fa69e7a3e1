/*
 * Marks a middle node of a wire that forwards pointer drags and HTC controller grabs to the
 * ELineCtrlNode on the same object. Pointer drags arrive through the callbacks VLElecticTarget
 * wires in Awake. On HTC devices, Start adds a VL_HTCGrabObject, moves the node to the default
 * layer, and ties grab hover and press events to the parent LineAction and to this node's HTC
 * handlers. OnDisable removes those subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VL.Common;
using VLVRDevice.VRInteractive;

namespace VLElectricity.Scripts.VREditor.VLElectricity
{
    /// <summary>
    /// 电线中间节点
    /// </summary>
    [RequireComponent(typeof(ELineCtrlNode))]
    public class VLElineNode : VLElecticTarget, IVlElectricNode
    {
        ELineCtrlNode _elineCtrlNode;
        VL_HTCGrabObject _moveNode;

        protected override void Start()
        {
            base.Start();
            _elineCtrlNode = GetComponent<ELineCtrlNode>();
            if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_HTC)
            {
                // Start runs once per component, so one grab object is added per node.
                _moveNode = gameObject.AddComponent<VL_HTCGrabObject>();

                // This matches the default layer that ElectricScObject.Init gives HTC wire
                // colliders.
                gameObject.layer =SE_PubDef.defaultLayer;

                LineAction tLineAction = gameObject.GetComponentInParent<LineAction>();
                // Without a parent LineAction, no grab events are connected, including the drag
                // handlers.
                if (tLineAction != null)
                {
                    _moveNode.OnHandlerEnter += tLineAction.OnModelHanlderEnter;
                    _moveNode.OnHandlerExit += tLineAction.OnModelHanlderExit;
                    _moveNode.OnDragObjMove += OnHTCDrag;
                    _moveNode.OnPressDown += OnHTCBeginDrag;
                    _moveNode.OnPressUp += OnHTCEndDrag;
                }
            }
        }

        void OnDisable()
        {
            if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_HTC)
            {
                LineAction tLineAction = gameObject.GetComponentInParent<LineAction>();
                if (tLineAction != null && _moveNode != null)
                {
                    _moveNode.OnHandlerEnter -= tLineAction.OnModelHanlderEnter;
                    _moveNode.OnHandlerExit -= tLineAction.OnModelHanlderExit;
                    _moveNode.OnDragObjMove -= OnHTCDrag;
                    _moveNode.OnPressDown -= OnHTCBeginDrag;
                    _moveNode.OnPressUp -= OnHTCEndDrag;
                }
            }
        }

        /// <summary>
        /// Pressing a node selects its parent wire and gives it control.
        /// </summary>
        public override void OnPointDown(PointerEventData obj)
        {
            base.OnPointDown(obj);
            LineAction tLineAction = _elineCtrlNode.GetComponentInParent<LineAction>();
            if (tLineAction)
            {
                tLineAction.Selected = true;
                tLineAction.SetLineControl();
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            _elineCtrlNode.OnDrag(eventData);
           
        }

        public override void OnDragBegin(PointerEventData eventData)
        {
            base.OnDragBegin(eventData);
            _elineCtrlNode.OnBeginDrag(eventData);
            // In game mode, ElectricScObject listeners react by releasing the transform handle and
            // dropping any moved target.
            MessageHelper.Broadcast(MessageName.MN_LINE_CLICK);
        }
        public override void OnDragEnd(PointerEventData eventData)
        {
            base.OnDragEnd(eventData);
            _elineCtrlNode.OnEndDrag(eventData);
        }

        /// <summary>
        /// The HTC handlers call the parameterless ELineCtrlNode overloads, since a grab provides
        /// no PointerEventData.
        /// </summary>
        public void OnHTCDrag()
        {
            _elineCtrlNode.OnDrag();
           
        }
        public void OnHTCBeginDrag()
        {
            _elineCtrlNode.OnBeginDrag();
        }
        public void OnHTCEndDrag()
        {
            _elineCtrlNode.OnEndDrag();
        }
    }
}
