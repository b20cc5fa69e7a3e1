using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLElectricity
{
    /// <summary>
    /// An object of the circuit lab.
    /// </summary>
    public class LabBaseObject : MonoBehaviour
    {
    }

    /// <summary>
    /// A wire: its ends are control nodes, and each terminal it is snapped to is a link.
    /// </summary>
    public class EleLine : LabBaseObject
    {
        public List<Transform> connectLinks = new List<Transform>();

        public bool NoneConnectLink
        {
            get { return connectLinks.Count == 0; }
        }
    }

    /// <summary>
    /// A node of the circuit that wires connect to.
    /// </summary>
    public interface IVlElectricNode
    {
    }

    /// <summary>
    /// How a wire is handled: the layer and width of its body colliders, whether it is selected,
    /// and which wire holds the line control.
    /// </summary>
    public class LineAction : MonoBehaviour
    {
        public static LineAction Controlled { get; private set; }

        public bool Selected { get; set; }
        public bool Hovered { get; private set; }

        /// <summary>The colliders of the wire's body, its control nodes left out.</summary>
        private IEnumerable<Collider> BodyColliders()
        {
            return GetComponentsInChildren<Collider>(true).Where(c => c.GetComponent<ELineCtrlNode>() == null);
        }

        public void SetLineColliderLayerAndWidth(int layer, float width)
        {
            foreach (Collider collider in BodyColliders())
            {
                collider.gameObject.layer = layer;
                if (collider is BoxCollider box)
                    box.size = new Vector3(width, width, box.size.z);
                else if (collider is SphereCollider sphere)
                    sphere.radius = width / 2;
            }
        }

        /// <summary>Gives this wire the line control, taking it and the selection from the last one.</summary>
        public void SetLineControl()
        {
            if (Controlled && Controlled != this)
                Controlled.Selected = false;
            Controlled = this;
        }

        public void SetLineColloderActive(bool active)
        {
            foreach (Collider collider in BodyColliders())
                collider.enabled = active;
        }

        public void OnModelHanlderEnter() { Hovered = true; }

        public void OnModelHanlderExit() { Hovered = false; }
    }

    /// <summary>
    /// A control node of a wire, dragged by the mouse or a controller.
    /// </summary>
    public class ELineCtrlNode : MonoBehaviour
    {
        public Action OnDragEndAction;

        public bool IsDragging { get; private set; }

        /// <summary>Where the node was at its last drag step, for the wire to follow.</summary>
        public Vector3 LastDragPosition { get; private set; }

        public void OnBeginDrag(PointerEventData eventData) { OnBeginDrag(); }
        public void OnDrag(PointerEventData eventData) { OnDrag(); }
        public void OnEndDrag(PointerEventData eventData) { OnEndDrag(); }

        public void OnBeginDrag()
        {
            IsDragging = true;
        }

        public void OnDrag()
        {
            LastDragPosition = transform.position;
        }

        public void OnEndDrag()
        {
            IsDragging = false;
            if (OnDragEndAction != null)
                OnDragEndAction();
        }
    }

    /// <summary>
    /// Snaps a wire's node onto a terminal when its collider meets the terminal's, linking the
    /// wire to it, and takes it off again when they part.
    /// </summary>
    public class NDLineLeap : MonoBehaviour
    {
        public Action<EleLine> LeapAbsorbAction;

        public void OnTriggerEnter(Collider other)
        {
            EleLine line = GetComponentInParent<EleLine>();
            transform.position = other.transform.position;
            line.connectLinks.Add(other.transform);
            LeapAbsorbAction?.Invoke(line);
        }

        public void OnTriggerExit(Collider other)
        {
            EleLine line = GetComponentInParent<EleLine>();
            line.connectLinks.Remove(other.transform);
            LeapAbsorbAction?.Invoke(line);
        }
    }
}

namespace Nd.Lab.Circuit
{
    /// <summary>
    /// Holds the circuit objects of the lab.
    /// </summary>
    public class CircuitObjectManager : MonoBehaviour
    {
    }
}
