using System;
using CYBEVIO.VLElectricity;
using UnityEngine;
using UnityEngine.EventSystems;
using VL.Common;
using VLCommon.Scripts.MoveObject;
using VLElectricity;
using VLVRDevice.VRInteractive;

// Does the engine's part for the circuit lab: builds a camera and one wire, sets it up for the
// run mode and the VL_VR_DEVICE setting, and drags a node of it: with the mouse (editor, P69G) or
// as an HTC controller would; then, as the engine's physics, drops the node on a terminal and
// pulls it off again.
//   CircuitLabExample [Editor|Game]
class Program
{
    static void Main(string[] args)
    {
        VLElectricityMgr.instance.RunMode = args.Length > 0 && args[0] == "Game" ? VLElectricityMgr.RUN_MODE.Game : VLElectricityMgr.RUN_MODE.Editor;
        new GameObject("Main Camera").AddComponent<Camera>();
        var wire = new GameObject("Wire");
        wire.AddComponent<EleLine>();
        wire.AddComponent<LineAction>();
        var body = new GameObject("body");
        body.transform.SetParent(wire.transform);
        body.transform.position = new Vector3(50, 0, 10);
        var bodyCollider = body.AddComponent<BoxCollider>();
        bodyCollider.size = new Vector3(1, 1, 4);
        var node = new GameObject("node") { layer = SE_PubDef.editLayer };
        node.transform.SetParent(wire.transform);
        node.transform.position = new Vector3(0, 0, 10);
        node.AddComponent<SphereCollider>();
        var ctrl = node.AddComponent<ELineCtrlNode>();
        var leap = node.AddComponent<NDLineLeap>();
        var lab = wire.AddComponent<ElectricScObject>();
        lab.Init(wire.GetComponent<EleLine>());
        lab.ProcessAfterSetProperty(wire.GetComponent<EleLine>());
        MessageHelper.Broadcast(MessageName.MN_LAB_LOAD_COMPLETE);
        Host.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        Host.Frame();
        Console.WriteLine(VLElectricityMgr.instance.RunMode + " on " + UserConfig.Instance.GetDevice() + ": wire layer " + body.layer + ", size " + bodyCollider.size);

        var grab = node.GetComponent<VL_HTCGrabObject>();
        var drag = node.GetComponent<VLElineNodeDrag>();
        if (grab != null)
        {
            grab.PressDown();
            grab.DragMove(new Vector3(1, 2, 10));
            grab.PressUp();
        }
        else if (drag != null)
        {
            drag.OnPointerDown(new PointerEventData());
            drag.OnBeginDrag(new PointerEventData());
            drag.OnDrag(new PointerEventData());
            drag.OnEndDrag(new PointerEventData());
        }
        Console.WriteLine("node dragged to " + ctrl.LastDragPosition + ", wire at " + wire.transform.position + ", selected " + wire.GetComponent<LineAction>().Selected);

        var terminal = new GameObject("terminal").AddComponent<BoxCollider>();
        terminal.transform.position = new Vector3(3, 0, 10);
        leap.OnTriggerEnter(terminal);
        Console.WriteLine("node snapped to " + node.transform.position + ", wire movable " + (wire.GetComponent<MoveableObject>() != null));
        leap.OnTriggerExit(terminal);
        Console.WriteLine("node taken off, wire movable " + (wire.GetComponent<MoveableObject>() != null));
    }
}
