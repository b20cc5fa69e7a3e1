/*
 * Provides a base for drag nodes: it holds callback slots for pointer and drag events plus an
 * enabled flag that subclasses check before invoking them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLElectricity
{
    public class ElectriDragNode : MonoBehaviour
    {
        public Action<PointerEventData> OnDragEndAction;
        public Action<PointerEventData> OnDragBeginAction;
        public Action<PointerEventData> OnDragAction;
        public Action<PointerEventData> OnPointUpAction;
        public Action<PointerEventData> OnPointDownAction;

        internal void SetEnabled(bool v)
        {
            _bEnabled = v;
        }

        /// <summary>
        /// Defaults to true, so callbacks run until VLElecticTarget turns the node off.
        /// </summary>
        protected bool _bEnabled = true;
    }
}
