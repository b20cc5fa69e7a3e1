// Part of the Unity engine stand-in: the pointer event handlers (the host plays the event
// system's part and calls them) and the UI's Text and Button.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>The camera's raycaster for pointer events; the parts only switch it on and off.</summary>
    public class PhysicsRaycaster : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> m_Listeners = new List<Action>();
            public void AddListener(Action call) { m_Listeners.Add(call); }
            public void Invoke() { m_Listeners.ToArray().ToList().ForEach(call => call()); }
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
