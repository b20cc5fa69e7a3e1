/*
 * Prepares circuit lab objects for the current run mode and VR device. For wire objects, Init sets
 * the line collider layer and width, disables LineAction and adds drag and node components to
 * every control node. ProcessAfterSetProperty then turns LineAction back on and hooks snap
 * callbacks, or gives other objects a MoveableObject in game mode. A wire therefore stays inactive
 * between the two calls, so Init must come first. From Start until OnDestroy the component listens
 * for the line-click message, and in game mode that message releases any held transform handle and
 * drops any moved target.
 */
using UnityEngine;
using VLCommon.Scripts.MoveObject;
using VLElectricity;
using VLElectricity.Scripts.VREditor.VLElectricity;
using VLVRDevice.VRInteractive;
using VL.Common;

namespace CYBEVIO.VLElectricity
{
    /// <summary>
    /// 用来管理电路相关的场景数对象
    /// </summary>
    public class ElectricScObject : MonoBehaviour
    {
        /// <summary>
        /// Only EleLine items are handled here, and any other object is left unchanged. Editor mode
        /// and non-HTC devices in game get editLayer with width 0.5, while HTC in game gets
        /// defaultLayer with width 0.2.
        /// </summary>
        public void Init(LabBaseObject item)
        {
            if (item is EleLine)
            {
                LineAction tLineAction = item.GetComponent<LineAction>();
                if (VLElectricityMgr.instance.RunMode == VLElectricityMgr.RUN_MODE.Editor)
                {
                    tLineAction.SetLineColliderLayerAndWidth(SE_PubDef.editLayer, 0.5f);
                }
                else
                {
                    if (UserConfig.Instance.GetDevice()== UserConfig.VRDevice.E_HTC)
                    {
                        tLineAction.SetLineColliderLayerAndWidth(SE_PubDef.defaultLayer, 0.2f);
                    }
                    else
                    {
                        tLineAction.SetLineColliderLayerAndWidth(SE_PubDef.editLayer, 0.5f);
                    }
                }
                // LineAction stays off from here until ProcessAfterSetProperty enables it again.
                tLineAction.enabled = false;
                AddElineCtrlNode(item);
            }
        }

        void AddElineCtrlNode(LabBaseObject labObject)
        {
            // Passing true also collects control nodes on inactive children.
            ELineCtrlNode[] dragNodes = labObject.GetComponentsInChildren<ELineCtrlNode>(true);
            if (dragNodes.Length == 0)
                return;
            // Each node's components depend on mode. Editor gets VLElineNodeDrag, which is tied to
            // this transform, plus VLElineNode and a drag-end hook. HTC in game gets only
            // VLElineNode. P69G in game gets both without the hook, and any other device gets
            // nothing. Components that already exist are reused rather than added again.
            // VLElineNodeDrag is added before VLElineNode, so VLElecticTarget.Awake can find it.
            for (int i = 0; i < dragNodes.Length; i++)
            {
                if (VLElectricityMgr.RUN_MODE.Editor == VLElectricityMgr.instance.RunMode)
                {
                    VLElineNodeDrag tDrag = dragNodes[i].GetComponent<VLElineNodeDrag>();
                    if (tDrag == null)
                        tDrag = dragNodes[i].gameObject.AddComponent<VLElineNodeDrag>();
                    tDrag.SetParentItem(transform);

                    if (dragNodes[i].GetComponent<VLElineNode>() == null)
                        dragNodes[i].gameObject.AddComponent<VLElineNode>();
                    // Plain assignment replaces any earlier drag-end handler, so each drag end in
                    // the editor broadcasts the value-changed message.
                    dragNodes[i].OnDragEndAction = NodeDragEndAction;
                }
                else
                {
                    if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_HTC)
                    {
                        if (dragNodes[i].GetComponent<VLElineNode>() == null)
                            dragNodes[i].gameObject.AddComponent<VLElineNode>();
                    }
                    else if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_P69G)
                    {
                        VLElineNodeDrag tDrag = dragNodes[i].GetComponent<VLElineNodeDrag>();
                        if (tDrag == null)
                            tDrag = dragNodes[i].gameObject.AddComponent<VLElineNodeDrag>();
                        tDrag.SetParentItem(transform);

                        if (dragNodes[i].GetComponent<VLElineNode>() == null)
                            dragNodes[i].gameObject.AddComponent<VLElineNode>();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after properties are applied and reverses the LineAction disabling done in Init for
        /// wires.
        /// </summary>
        public void ProcessAfterSetProperty(LabBaseObject labobj)
        {
            if (labobj is EleLine)
            {
                labobj.GetComponent<LineAction>().enabled = true;
                AddElineDragAction(labobj);
            }
            else
            {
                // Only non-wire objects in game mode get a MoveableObject, added once. Editor mode
                // adds none.
                if (VLElectricityMgr.instance.RunMode == VLElectricityMgr.RUN_MODE.Game)
                {
                    //line 有自己的连线吸附逻辑，故不需要移动组件
                    if (GetComponent<MoveableObject>() == null)
                        gameObject.AddComponent<MoveableObject>();
                }
            }
        }

        /// <summary>
        /// 有连线的具备 关联组件
        /// </summary>
        /// <param name="labobj"></param>
        public void AddElineDragAction(LabBaseObject labobj)
        {
            // Acts only in game mode on a P69G device, and does nothing otherwise.
            if (VLElectricityMgr.instance.RunMode == VLElectricityMgr.RUN_MODE.Game 
                && UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_P69G)
            {
                // Callers pass an EleLine, as ProcessAfterSetProperty does after its type check.
                EleLine eleLine = (labobj as EleLine);
                if (eleLine.NoneConnectLink && GetComponent<MoveableObject>() == null)
                {
                    //没有连线的线可以拖拽
                    gameObject.AddComponent<MoveableObject>();
                }

                ELineCtrlNode[] dragNodes = labobj.GetComponentsInChildren<ELineCtrlNode>(true);
                if (dragNodes.Length == 0)
                    return;
                for (int i = 0; i < dragNodes.Length; i++)
                {
                    // Nodes without NDLineLeap keep no absorb callback.
                    NDLineLeap dNodeLeap = dragNodes[i].GetComponent<NDLineLeap>();
                    if (dNodeLeap != null)
                    {
                        dNodeLeap.LeapAbsorbAction = LeapAbsorbAction;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps MoveableObject in step with the wire's links. A wire with no connections gets one
        /// so it can be dragged whole, and a connected wire has it removed.
        /// </summary>
        void LeapAbsorbAction(EleLine obj)
        {
            MoveableObject tmoveable = GetComponent<MoveableObject>();
            if (obj.NoneConnectLink)
            {
                //没有连线的线可以拖拽
                if (tmoveable == null)
                {
                    tmoveable = gameObject.AddComponent<MoveableObject>();
                }
            }
            else
            {
                if (tmoveable != null)
                {
                    // Unity destroys the component at the end of the frame, so GetComponent may
                    // still return it until then.
                    Destroy(tmoveable);
                }
            }
        }

        void NodeDragEndAction()
        {
            MessageHelper.Broadcast(MessageName.MN_SFCP31_VALUED_CHANGED);
        }

        /// <summary>
        /// This registration is paired with the removal in OnDestroy, so no listener outlives the
        /// object.
        /// </summary>
        private void Start()
        {
            MessageHelper.AddListener(MessageName.MN_LINE_CLICK, ElectricNodeClick);
        }

        private void OnDestroy()
        {
            MessageHelper.RemoveListener(MessageName.MN_LINE_CLICK, ElectricNodeClick);
        }

        /// <summary>
        /// Has no effect in editor mode.
        /// </summary>
        void ElectricNodeClick()
        {
            if (VLElectricityMgr.instance.RunMode == VLElectricityMgr.RUN_MODE.Game)
            {
                TransformCtrl.Instance.ReleaseHandle();
                MoveObject.Instance.DropTarget();
            }
        }


        void Update()
        {
        }
    }
}
