/*
 * Lets the mouse reach wire control nodes hidden behind other colliders on the edit layer. Each
 * frame while the left button is up, a ray from the mouse looks for an ELineCtrlNode. On a hit,
 * colliders of every other hit object are disabled and recorded, and one node is chosen as the
 * target. The _bPointIn setter drives the rest: a change toggles the camera's PhysicsRaycaster and
 * fires OnValueChange. ChangePointRay, always subscribed first, disables touched colliders on
 * entry and restores recorded ones on exit. Holding the button freezes the state so a drag is not
 * disturbed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using VL.Common;

namespace VLElectricity.Scripts.VREditor.VLElectricity
{
    /// <summary>
    /// 鼠标指向电线节点时，临时关闭遮挡在前面的碰撞体
    /// </summary>
    public class VLElecMouse : MonoBehaviour
    {
        /// <summary>
        /// The main camera's PhysicsRaycaster, enabled only while the pointer is over a control
        /// node.
        /// </summary>
        PhysicsRaycaster rayCaster;
        Transform hitItem;
        public Action<bool, Transform> OnValueChange;
        bool _bIn;

        public Transform HitItem
        {
            get { return hitItem; }
        }

        /// <summary>
        /// Acts only on a change. For example, false to true enables the raycaster and then calls
        /// OnValueChange(true, hitItem), while repeated true values do nothing.
        /// </summary>
        bool _bPointIn
        {
            get { return _bIn; }
            set
            {
                if (value == _bIn)
                    return;
                _bIn = value;
                SetRayCaster(_bIn);
                if (OnValueChange != null)
                    OnValueChange(_bIn, hitItem);
            }
        }

        /// <summary>
        /// lstPreHit and lstCurHit serve only the obsolete methods. listPointTouch holds this
        /// frame's non-target hits, and listPointPreviours gathers colliders turned off so they can
        /// be turned back on when the pointer leaves.
        /// </summary>
        List<ELineCtrlNode> lstPreHit = new List<ELineCtrlNode>();
        List<ELineCtrlNode> lstCurHit = new List<ELineCtrlNode>();
        List<Transform> listPointTouch = new List<Transform>();
        List<Transform> listPointPreviours = new List<Transform>();
        /// <summary>
        /// Cleared while the left button is held, which keeps pointer state fixed during a drag.
        /// </summary>
        bool _bStartCheckIn = true;

        void Start()
        {
            lstPreHit.Clear();
            lstCurHit.Clear();
            rayCaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
            if (rayCaster == null)
                rayCaster = Camera.main.gameObject.AddComponent<PhysicsRaycaster>();

            // ChangePointRay is subscribed before any state change, and the raycaster starts
            // disabled to match _bIn being false.
            OnValueChange += ChangePointRay;
            SetRayCaster(false);
        }

        void Update()
        {
            // rayCaster is still null until Start has run.
            if (rayCaster == null)
                return;

            UpdateClick();
            if (_bStartCheckIn)
            {
                _bPointIn = CheckPointIn();
            }
        }

        /// <summary>
        /// On entry, this disables colliders in the current touch list and makes listPointPreviours
        /// refer to that same list object. On exit, it re-enables every recorded collider, skipping
        /// destroyed ones, and does nothing if no node was ever targeted.
        /// </summary>
        void ChangePointRay(bool pointIn, Transform hitItem)
        {
            if (pointIn)
            {
                for (int i = 0; i < listPointTouch.Count; i++)
                {
                    Collider col = listPointTouch[i].GetComponent<Collider>();
                    if (col)
                        col.enabled = false;
                }
                listPointPreviours = listPointTouch;
                return;
            }

            if (hitItem == null)
                return;

            for (int i = 0; i < listPointPreviours.Count; i++)
            {
                Transform item = listPointPreviours[i];
                if (item == null)
                    continue;
                Collider col = item.GetComponent<Collider>();
                if (col)
                    col.enabled = true;
            }
        }

        /// <summary>
        /// Returns true if any hit carries an ELineCtrlNode. The target is the first node hit in
        /// array order, replaced by a later node whose parent LineAction is selected. For hits A
        /// unselected, B selected and C unselected, the target is B.
        /// </summary>
        bool CheckPointIn()
        {
            bool bIn = false;
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), SE_PubDef.raycastDistance, SE_PubDef.EditLayerMask);
            if (hits == null || hits.Length == 0)
                return false;

            List<Transform> listHits = new List<Transform>();
            Transform target = null;
            for (int i = 0; i < hits.Length; i++)
            {
                Transform hitTrans = hits[i].transform;
                ELineCtrlNode ctrlNode = hitTrans.GetComponent<ELineCtrlNode>();
                if (ctrlNode != null)
                {
                    bIn = true;
                    LineAction tLineAction = ctrlNode.GetComponentInParent<LineAction>();
                    //优先选中已选择的电线上的节点
                    if (target == null || (tLineAction != null && tLineAction.Selected))
                        target = ctrlNode.transform;
                }
                // Transforms are de-duplicated, since several colliders can share one transform.
                if (!listHits.Contains(hitTrans))
                    listHits.Add(hitTrans);
            }

            // The target is taken out of the list so its collider stays enabled. When no node is
            // hit, listPointTouch and hitItem keep their last values.
            if (bIn)
            {
                if (target != null && listHits.Contains(target))
                    listHits.Remove(target);

                CheckListDiff(listHits);
                listPointTouch = listHits;
                hitItem = target;
            }
            return bIn;
        }

        void CheckHitsChange()
        {
            if (!_bPointIn)
                return;

            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), SE_PubDef.raycastDistance, SE_PubDef.EditLayerMask);
            if (hits == null || hits.Length == 0)
                return;

            List<Transform> listHits = new List<Transform>();
            Transform target = null;
            for (int i = 0; i < hits.Length; i++)
            {
                ELineCtrlNode ctrlNode = hits[i].transform.GetComponent<ELineCtrlNode>();
                if (ctrlNode != null)
                {
                    LineAction tLineAction = ctrlNode.GetComponentInParent<LineAction>();
                    if (target == null || tLineAction.Selected)
                        target = ctrlNode.transform;
                }
                listHits.Add(hits[i].transform);
            }

            if (target != null)
                listHits.Remove(target);

            CheckListDiff(listHits);
            listPointTouch = listHits;
        }

        /// <summary>
        /// For each new hit not already in listPointTouch, disables its collider and records it for
        /// restoring. Passing the same list object does nothing.
        /// </summary>
        void CheckListDiff(List<Transform> listHits)
        {
            if (listPointTouch == listHits)
                return;

            for (int i = 0; i < listHits.Count; i++)
            {
                Transform item = listHits[i];
                if (item == null || listPointTouch.Contains(item))
                    continue;

                Collider col = item.GetComponent<Collider>();
                if (col != null)
                    col.enabled = false;
                listPointPreviours.Add(item);
            }
        }

        /// <summary>
        /// If press and release fall in the same frame, release wins and checking continues.
        /// </summary>
        void UpdateClick()
        {
            if (Input.GetMouseButtonDown(0))
                _bStartCheckIn = false;
            if (Input.GetMouseButtonUp(0))
                _bStartCheckIn = true;
        }

        /// <summary>
        /// For false, re-enables line colliders and, on unselected lines, the node sphere colliders
        /// for lstPreHit. For true, disables them for lstCurHit and keeps that list as lstPreHit.
        /// </summary>
        [Obsolete]
        void ChangeRayCaster(bool obj)
        {
            SetRayCaster(obj);
            if (!obj)
            {
                for (int i = 0; i < lstPreHit.Count; i++)
                {
                    ELineCtrlNode node = lstPreHit[i];
                    if (node == null)
                        continue;
                    LineAction tLineAction = node.GetComponentInParent<LineAction>();
                    tLineAction.SetLineColloderActive(true);
                    if (!tLineAction.Selected)
                    {
                        SphereCollider col = node.GetComponent<SphereCollider>();
                        if (col)
                            col.enabled = true;
                    }
                }
                return;
            }

            for (int i = 0; i < lstCurHit.Count; i++)
            {
                ELineCtrlNode node = lstCurHit[i];
                if (node == null)
                    continue;
                LineAction tLineAction = node.GetComponentInParent<LineAction>();
                tLineAction.SetLineColloderActive(false);
                if (!tLineAction.Selected)
                {
                    SphereCollider col = node.GetComponent<SphereCollider>();
                    if (col)
                        col.enabled = false;
                }
            }
            lstPreHit = lstCurHit;
        }

        [Obsolete]
        bool CheckPointInElinNode()
        {
            bool bIn = false;
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), SE_PubDef.raycastDistance, SE_PubDef.EditLayerMask);
            if (hits == null || hits.Length == 0)
                return false;

            List<ELineCtrlNode> listNodes = new List<ELineCtrlNode>();
            for (int i = 0; i < hits.Length; i++)
            {
                ELineCtrlNode ctrlNode = hits[i].transform.GetComponent<ELineCtrlNode>();
                if (ctrlNode != null)
                {
                    bIn = true;
                    listNodes.Add(ctrlNode);
                }
            }
            lstCurHit = listNodes;
            return bIn;
        }

        /// <summary>
        /// The raycaster must exist, which Start ensures before Update calls any path that reaches
        /// here.
        /// </summary>
        void SetRayCaster(bool active)
        {
            rayCaster.enabled = active;
        }
    }
}
