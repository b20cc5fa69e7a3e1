/*
 * Finds the ElectriDragNode on the same object during Awake. In editor mode, or in game on a P69G
 * device, it enables that node and routes its five pointer and drag callbacks to this class's
 * handlers. Other game devices get the node disabled. Subclasses override the virtual handlers,
 * and OnDragEnd raises actionDragEnd.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using VL.Common;
using CYBEVIO.VLElectricity;

namespace VLElectricity.Scripts.VREditor.VLElectricity
{
    public class VLElecticTarget : MonoBehaviour
    {
        protected ElectriDragNode _vlItem;
        public Action actionDragEnd;

        protected virtual void Awake()
        {
            // Awake runs once, so a drag node added after this component is never hooked up.
            _vlItem = GetComponent<ElectriDragNode>();
            if (_vlItem == null)
                return;

            // If nothing has touched the manager yet, reading it here creates the singleton.
            if(VLElectricityMgr.instance.RunMode== VLElectricityMgr.RUN_MODE.Editor)
            {
                _vlItem.SetEnabled(true);
                _vlItem.OnDragBeginAction = OnDragBegin;
                _vlItem.OnDragEndAction = OnDragEnd;
                _vlItem.OnDragAction = OnDrag;
                _vlItem.OnPointDownAction = OnPointDown;
                _vlItem.OnPointUpAction = OnPointUp;
            }
            else
            {
                if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_P69G)
                {
                    _vlItem.SetEnabled(true);
                    _vlItem.OnDragBeginAction = OnDragBegin;
                    _vlItem.OnDragEndAction = OnDragEnd;
                    _vlItem.OnDragAction = OnDrag;
                    _vlItem.OnPointDownAction = OnPointDown;
                    _vlItem.OnPointUpAction = OnPointUp;
                }
                else
                {
                    _vlItem.SetEnabled(false);
                }

            }
        
        }

        protected virtual void Start()
        {
           
        }

        protected virtual void Update()
        { }

        public virtual void OnPointDown(PointerEventData obj)
        {
           
        }

        void OnPointUp(PointerEventData eventData)
        { }


        public virtual void OnDragBegin(PointerEventData eventData)
        { }

        public virtual void OnDrag(PointerEventData eventData)
        { }

        /// <summary>
        /// Overrides that call base keep actionDragEnd firing.
        /// </summary>
        public virtual void OnDragEnd(PointerEventData eventData)
        {
            if (actionDragEnd != null)
                actionDragEnd();
        }

        public virtual void AdsorbentLeap()
        {
           
        }



    }
}
