using System.Linq;
using CYBEVIO.VLElectricity;
using UnityEngine;
using UnityEngine.EventSystems;
using VL.Common;
using VLCommon.Scripts.MoveObject;
using VLElectricity;
using VLElectricity.Scripts.VREditor.VLElectricity;
using VLVRDevice.VRInteractive;
using Xunit;
using Mode = CYBEVIO.VLElectricity.VLElectricityMgr.RUN_MODE;
using Device = VL.Common.UserConfig.VRDevice;

namespace DevTools.Tests
{
    // The lab's manager, device and messages are process-wide: these tests run one at a time.
    public class ElectricityTests
    {
        /// <summary>
        /// Passing true also returns nodes on inactive objects.
        /// </summary>
        static ELineCtrlNode[] Nodes(Component wire) { return wire.GetComponentsInChildren<ELineCtrlNode>(true); }

        [Fact]
        public void InitGivesAWireItsLayerWidthAndNodeComponentsPerModeAndDevice()
        {
            // Each case is mode, device, expected body layer, body width and whether nodes get a
            // drag component. P69G in the game gives the same result as the editor.
            var cases = new[]
            {
                (Mode.Editor, Device.E_HTC, SE_PubDef.editLayer, 0.5f, true),
                (Mode.Game, Device.E_HTC, SE_PubDef.defaultLayer, 0.2f, false),
                (Mode.Game, Device.E_P69G, SE_PubDef.editLayer, 0.5f, true),
            };
            foreach (var (mode, device, layer, width, drag) in cases)
                using (var lab = new CircuitLab(mode, device))
                {
                    var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0));
                    wire.Init(wire.GetComponent<EleLine>());

                    var body = wire.transform.Find("body");
                    Assert.Equal(layer, body.gameObject.layer);
                    // Init sets only the width and height. The depth of 4 set by Wire is kept.
                    Assert.Equal(new Vector3(width, width, 4), body.GetComponent<BoxCollider>().size);
                    // Init leaves LineAction disabled. ProcessAfterSetProperty is what enables it.
                    Assert.False(wire.GetComponent<LineAction>().enabled);
                    foreach (ELineCtrlNode node in Nodes(wire))
                    {
                        Assert.NotNull(node.GetComponent<VLElineNode>());
                        Assert.Equal(drag, node.GetComponent<VLElineNodeDrag>() != null);
                        if (drag)
                            Assert.Same(wire.transform, node.GetComponent<VLElineNodeDrag>().parentItem);
                    }
                }

            // The end of a node's drag must broadcast the value-changed message exactly once.
            using (var lab = new CircuitLab(Mode.Editor, Device.E_NONE))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0));
                wire.Init(wire.GetComponent<EleLine>());
                int changed = 0;
                System.Action count = () => changed++;
                MessageHelper.AddListener(MessageName.MN_SFCP31_VALUED_CHANGED, count);
                Nodes(wire)[0].OnEndDrag();
                // The listener is removed before the assert, so this closure does not keep
                // counting in later tests.
                MessageHelper.RemoveListener(MessageName.MN_SFCP31_VALUED_CHANGED, count);
                Assert.Equal(1, changed);
            }
        }

        [Fact]
        public void AfterItsPropertiesAWireActsAndInTheGameOnP69GMovesOnlyWhileUnconnected()
        {
            // In the game on P69G a wire can be moved, but only while no node touches a terminal.
            using (var lab = new CircuitLab(Mode.Game, Device.E_P69G))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0));
                wire.Init(wire.GetComponent<EleLine>());
                wire.ProcessAfterSetProperty(wire.GetComponent<EleLine>());

                Assert.True(wire.GetComponent<LineAction>().enabled);
                Assert.NotNull(wire.GetComponent<MoveableObject>());
                var terminal = CircuitLab.Box("terminal", new Vector3(5, 0, 0), SE_PubDef.defaultLayer, Vector3.one);
                NDLineLeap leap = Nodes(wire)[0].GetComponent<NDLineLeap>();
                leap.OnTriggerEnter(terminal);
                // On touching the terminal, the node snaps to the terminal's position, (5, 0, 0).
                Assert.Equal(new Vector3(5, 0, 0), leap.transform.position);
                Assert.Null(wire.GetComponent<MoveableObject>());
                leap.OnTriggerExit(terminal);
                Assert.NotNull(wire.GetComponent<MoveableObject>());

                // An object that is not a wire is also made movable.
                var battery = new GameObject("Battery").AddComponent<ElectricScObject>();
                battery.ProcessAfterSetProperty(battery.gameObject.AddComponent<LabBaseObject>());
                Assert.NotNull(battery.GetComponent<MoveableObject>());
            }
            // In the editor, no MoveableObject is added even on P69G. LineAction is enabled
            // without a prior Init.
            using (var lab = new CircuitLab(Mode.Editor, Device.E_P69G))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0));
                wire.ProcessAfterSetProperty(wire.GetComponent<EleLine>());
                Assert.True(wire.GetComponent<LineAction>().enabled);
                Assert.Null(wire.GetComponent<MoveableObject>());
            }
        }

        [Fact]
        public void OnLabLoadTheMouseGoesOnTheCameraAndOnP69GALeftClickSelectsTheWireUnderIt()
        {
            // The camera gets VLElecMouse in the editor, and in the game only on P69G.
            foreach (var (mode, device, mouse) in new[] { (Mode.Editor, Device.E_HTC, true), (Mode.Game, Device.E_HTC, false), (Mode.Game, Device.E_P69G, true) })
                using (var lab = new CircuitLab(mode, device))
                {
                    MessageHelper.Broadcast(MessageName.MN_LAB_LOAD_COMPLETE);
                    Assert.Equal(mouse, lab.Camera.GetComponent<VLElecMouse>() != null);
                }

            using (var lab = new CircuitLab(Mode.Game, Device.E_P69G))
            {
                var wire = lab.Wire("Wire", Vector3.zero);
                // This moves the body onto the camera's ray at z = 10 so that a click at Centre
                // hits it.
                wire.transform.Find("body").localPosition = new Vector3(0, 0, 10);
                MessageHelper.Broadcast(MessageName.MN_LAB_LOAD_COMPLETE);
                Host.SetMouse(CircuitLab.Centre, left: true);
                Host.Frame();
                // No frame runs after the release, so the selection must already happen in the
                // frame with the button down.
                Host.SetMouse(CircuitLab.Centre);
                Assert.True(wire.GetComponent<LineAction>().Selected);
                Assert.Same(wire.GetComponent<LineAction>(), LineAction.Controlled);
            }
        }

        [Fact]
        public void HoveringANodeTurnsTheRaycasterOnAndTheCollidersInFrontOffUntilTheMouseLeaves()
        {
            // On the ray from Centre lie the wall box (z 4.5 to 5.5), the other wire's node (z =
            // 8) and the selected wire's node (z = 12).
            using (var lab = new CircuitLab(Mode.Editor, Device.E_NONE))
            {
                var selected = lab.Wire("Selected", Vector3.zero, new Vector3(0, 0, 12));
                var other = lab.Wire("Other", Vector3.zero, new Vector3(0, 0, 8));
                selected.GetComponent<LineAction>().Selected = true;
                var wall = CircuitLab.Box("wall", new Vector3(0, 0, 5), SE_PubDef.editLayer, Vector3.one);
                var mouse = lab.Camera.gameObject.AddComponent<VLElecMouse>();
                // With the mouse at the screen corner nothing is hit, so the raycaster stays off.
                Host.SetMouse(Vector3.zero);
                Host.Frame();
                var raycaster = lab.Camera.GetComponent<PhysicsRaycaster>();
                Assert.False(raycaster.enabled);

                Host.SetMouse(CircuitLab.Centre);
                Host.Frame();
                Assert.True(raycaster.enabled);
                // The far node is hit only because the colliders in front of it have been turned
                // off.
                Assert.Same(Nodes(selected)[0].transform, mouse.HitItem);
                Assert.False(wall.enabled);
                Assert.False(Nodes(other)[0].GetComponent<Collider>().enabled);
                Assert.True(Nodes(selected)[0].GetComponent<Collider>().enabled);

                Host.SetMouse(CircuitLab.Centre, left: true);
                Host.Frame();
                // Moving off the node with the button held keeps the raycaster on.
                Host.SetMouse(Vector3.zero, left: true);
                Host.Frame();
                Assert.True(raycaster.enabled);

                // Releasing away from the node turns the raycaster off and restores the colliders.
                Host.SetMouse(Vector3.zero);
                Host.Frame();
                Assert.False(raycaster.enabled);
                Assert.True(wall.enabled);
                Assert.True(Nodes(other)[0].GetComponent<Collider>().enabled);
            }
        }

        [Fact]
        public void DraggingANodeFollowsTheTerrainAndItsEndRecentresTheWireKeepingTheNodes()
        {
            using (var lab = new CircuitLab(Mode.Editor, Device.E_NONE))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(2, 0, 0), new Vector3(4, 0, 6));
                wire.Init(wire.GetComponent<EleLine>());
                Host.Frame();
                var drag = Nodes(wire)[0].GetComponent<VLElineNodeDrag>();
                // The terrain's near face is at z = 20 − 1/2 = 19.5, which is where the dragged
                // node should land.
                var terrain = CircuitLab.Box("terrain", new Vector3(0, 0, 20), SE_PubDef.terrainLayer, new Vector3(100, 100, 1));
                Host.SetMouse(CircuitLab.Centre);

                drag.OnDrag(new PointerEventData());
                Assert.Equal(new Vector3(0, 0, 19.5f), drag.transform.position);
                Object.Destroy(terrain.gameObject);
                drag.OnDrag(new PointerEventData());
                // With no terrain hit, the node is placed 300 units along the ray.
                Assert.Equal(new Vector3(0, 0, 300), drag.transform.position);

                // Skip(1) drops the wire's own transform, which GetComponentsInChildren returns
                // first.
                var placed = wire.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
                // The end of the drag moves the wire to its global centre while every child keeps
                // its world position.
                drag.OnEndDrag(new PointerEventData());
                Assert.Equal(VLCommon.display.DisplayObject.getGlobalCenter(wire.gameObject), wire.transform.position);
                Assert.NotEqual(Vector3.zero, wire.transform.position);
                Assert.Equal(placed, wire.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray());

                // A drag base that the target disabled (game mode, not P69G) passes no event on.
                UserConfig.Instance.Device = Device.E_HTC;
                VLElectricityMgr.instance.RunMode = Mode.Game;
                // Created in the game on HTC, this drag base is disabled.
                var unused = new GameObject("node").AddComponent<VLElineNodeDrag>();
                unused.gameObject.AddComponent<VLElineNode>();
                int events = 0;
                foreach (VLElineNodeDrag each in new[] { drag, unused })
                {
                    each.OnPointDownAction = each.OnPointUpAction = each.OnDragBeginAction = each.OnDragAction = each.OnDragEndAction = e => events++;
                    var e = new PointerEventData();
                    each.OnPointerDown(e); each.OnBeginDrag(e); each.OnEndDrag(e); each.OnPointerUp(e);
                }
                // The four calls on the editor wire's drag give 4 events. The disabled one adds
                // none, and OnDrag is never called.
                Assert.Equal(4, events);
            }
        }

        [Fact]
        public void PressingANodeSelectsItsWireAndItsDragReachesTheControlNode()
        {
            using (var lab = new CircuitLab(Mode.Game, Device.E_P69G))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0));
                wire.Init(wire.GetComponent<EleLine>());
                // A frame runs after Init before the node's drag components are used.
                Host.Frame();
                ELineCtrlNode node = Nodes(wire)[0];
                var drag = node.GetComponent<VLElineNodeDrag>();
                int ended = 0;
                node.GetComponent<VLElineNode>().actionDragEnd = () => ended++;
                TransformCtrl.Instance.HandleTarget = wire.transform;
                // Both targets are set so the test can show that beginning the drag clears them.
                MoveObject.Instance.Target = wire.gameObject.AddComponent<MoveableObject>();
                Host.SetMouse(CircuitLab.Centre);

                drag.OnPointerDown(new PointerEventData());
                Assert.True(wire.GetComponent<LineAction>().Selected);
                Assert.Same(wire.GetComponent<LineAction>(), LineAction.Controlled);
                drag.OnBeginDrag(new PointerEventData());
                Assert.True(node.IsDragging);
                Assert.Null(TransformCtrl.Instance.HandleTarget);
                Assert.Null(MoveObject.Instance.Target);
                drag.OnDrag(new PointerEventData());
                Assert.Equal(node.transform.position, node.LastDragPosition);
                drag.OnEndDrag(new PointerEventData());
                Assert.False(node.IsDragging);
                Assert.Equal(1, ended);
            }
            // On HTC in the game, nodes stay on the default layer and are driven through
            // VL_HTCGrabObject rather than pointer events.
            using (var lab = new CircuitLab(Mode.Game, Device.E_HTC))
            {
                var wire = lab.Wire("Wire", Vector3.zero, new Vector3(1, 0, 0));
                wire.Init(wire.GetComponent<EleLine>());
                Host.Frame();
                ELineCtrlNode node = Nodes(wire)[0];
                var grab = node.GetComponent<VL_HTCGrabObject>();
                Assert.Equal(SE_PubDef.defaultLayer, node.gameObject.layer);

                grab.HandlerEnter();
                Assert.True(wire.GetComponent<LineAction>().Hovered);
                grab.PressDown();
                Assert.True(node.IsDragging);
                // The grab position is passed straight through as the node's last drag position.
                grab.DragMove(new Vector3(3, 1, 0));
                Assert.Equal(new Vector3(3, 1, 0), node.LastDragPosition);
                grab.PressUp();
                Assert.False(node.IsDragging);
                grab.HandlerExit();
                Assert.False(wire.GetComponent<LineAction>().Hovered);
            }
        }
    }
}
