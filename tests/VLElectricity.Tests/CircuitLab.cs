using System;
using CYBEVIO.VLElectricity;
using UnityEngine;
using VL.Common;
using VLElectricity;

namespace DevTools.Tests
{
    /// <summary>A scene of the circuit lab: a camera at the origin looking along z, and wires.</summary>
    public class CircuitLab : IDisposable
    {
        /// <summary>
        /// The camera sits at the origin and, in Unity, looks along +z, so a click at Centre casts
        /// along the z axis through x = 0, y = 0.
        /// </summary>
        public readonly Camera Camera = new GameObject("Main Camera").AddComponent<Camera>();
        public static readonly Vector3 Centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        /// <summary>
        /// Mode and device are process-wide, so the constructor sets both. Dispose resets only the
        /// device, so each lab must set its own mode.
        /// </summary>
        public CircuitLab(VLElectricityMgr.RUN_MODE mode, UserConfig.VRDevice device)
        {
            VLElectricityMgr.instance.RunMode = mode;
            UserConfig.Instance.Device = device;
        }

        /// <summary>A wire with its ElectricScObject: a body off the camera's ray and two control nodes.</summary>
        public ElectricScObject Wire(string name, Vector3 position, params Vector3[] nodes)
        {
            var wire = new GameObject(name);
            wire.transform.position = position;
            wire.AddComponent<EleLine>();
            wire.AddComponent<LineAction>();
            var body = new GameObject("body") { layer = SE_PubDef.editLayer };
            body.transform.SetParent(wire.transform, false);
            // At x = 50 the body stays off the camera's ray, so only nodes are hit at Centre.
            // Tests that want the body hit move it back onto the axis.
            body.transform.localPosition = new Vector3(50, 0, 0);
            body.AddComponent<BoxCollider>().size = new Vector3(1, 1, 4);
            for (int i = 0; i < nodes.Length; i++)
            {
                var node = new GameObject("node" + i) { layer = SE_PubDef.editLayer };
                node.transform.SetParent(wire.transform, false);
                // Node positions are world positions, not offsets from the wire's position.
                node.transform.position = nodes[i];
                node.AddComponent<ELineCtrlNode>();
                node.AddComponent<SphereCollider>();
                node.AddComponent<NDLineLeap>();
            }
            return wire.AddComponent<ElectricScObject>();
        }

        public static BoxCollider Box(string name, Vector3 position, int layer, Vector3 size)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        public void Dispose()
        {
            Host.LoadScene();
            UserConfig.Instance.Device = UserConfig.VRDevice.E_NONE;
        }
    }
}
