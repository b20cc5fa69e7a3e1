/*
 * Implements an EventSystem handler for a wire control node, receiving events through the camera
 * PhysicsRaycaster that VLElecMouse enables. Each handler returns early when _bEnabled is false,
 * and otherwise forwards to the matching callback. During a drag in terrain mode, the node follows
 * the mouse onto terrain. At drag end, parentItem is moved to the global center of its object, and
 * the node's siblings are shifted back by the same offset.
 */
using VLCommon.display;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VLElectricity;

public class VLElineNodeDrag : ElectriDragNode,IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public enum DragMode
    {
        DRAG_IN_XZ,
        DRAG_IN_YZ,
        DRAG_IN_XY,
        DRAG_IN_TERRAIN

    }
    /// <summary>
    /// Only DRAG_IN_TERRAIN moves the node, and the other modes just forward events.
    /// </summary>
    public DragMode Mode = DragMode.DRAG_IN_TERRAIN;

    //--------------
    //  字段定义

    public Transform parentItem;

    //-------------------------------------


    public float _maxDistance = 300;
    Vector3 _parentBeginPos;
    public void SetParentItem(Transform tf)
    {
        parentItem = tf;
    }

    void Start()
    {
    }
    void Update()
    {
    }
    List<Transform> LevelNodes = new List<Transform>();
    public void OnDrag(PointerEventData eventData)
    {
        if (!_bEnabled)
            return;

        if (parentItem != null)
        {
            // Recorded on every drag step, so OnEndDrag compares against the position from the
            // last step.
            _parentBeginPos = parentItem.transform.position;
        }

        if (Mode == DragMode.DRAG_IN_TERRAIN)
        {
            MoveInTerrain();
        }

        if (OnDragAction != null)
            OnDragAction(eventData);



    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_bEnabled)
            return;

        if (parentItem != null)
        {
            Vector3 parentBeginPos,movePos;

            // Siblings under the node's parent, including this node, are collected once on the
            // first drag end and then reused.
            if (LevelNodes.Count == 0)
            {
                foreach (Transform child in transform.parent)
                {
                    if (!LevelNodes.Contains(child))
                    {
                        LevelNodes.Add(child);
                    }
                }
            }
            parentBeginPos = VLCommon.display.DisplayObject.getGlobalCenter(parentItem.gameObject);
            parentItem.transform.position = parentBeginPos;
            // For example, if the parent was at (0,0,0) and its center is (2,0,1), each sibling
            // moves by (-2,0,-1). When the siblings sit under parentItem, this cancels the
            // parent's shift in world space.
            movePos= parentBeginPos - _parentBeginPos;
            for (int i=0;i< LevelNodes.Count;i++)
            {
                LevelNodes[i].transform.position -= movePos;
            }
        }
        if (OnDragEndAction != null)
            OnDragEndAction(eventData);

    }

    //开始拖拽
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!_bEnabled)
            return;

        if (OnDragBeginAction != null)
            OnDragBeginAction(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        if (!_bEnabled)
            return;
        if (OnPointDownAction != null)
            OnPointDownAction(eventData);

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_bEnabled)
            return;

        if (OnPointUpAction != null)
            OnPointUpAction(eventData);
    }
    private void MoveInTerrain()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        Vector3 movePos;
        // A terrain hit within _maxDistance gives the hit point. Otherwise the node is placed 300
        // units, the default, along the mouse ray.
        if (Physics.Raycast(ray, out hit, _maxDistance, SE_PubDef.terrainLayerMask))
        {
            movePos = hit.point;
        }
        else
        {
            movePos = ray.GetPoint(_maxDistance);
        }

        transform.position = movePos;
    }
    /// <summary>
    /// Moves parentItem and this node each by half of delta, and shifts every cached sibling back
    /// by half.
    /// </summary>
    private void PosChangeOperate(Vector3 delta)
    {
        {
            parentItem.transform.position += delta/2;
        }

        transform.position += delta / 2;

        for (int i = 0; i < LevelNodes.Count; i++)
        {
            LevelNodes[i].transform.position -= delta / 2;
        }
    }
}
