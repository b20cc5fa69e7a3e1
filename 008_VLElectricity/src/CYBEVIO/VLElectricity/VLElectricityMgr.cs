/*
 * Serves as a lazily created, persistent singleton that holds the run mode and the
 * CircuitObjectManager. When the lab-load-complete message arrives, it attaches mouse handling to
 * the main camera according to run mode and device. Callers set RunMode before loading finishes,
 * and SceneLoadFinish reads it at that moment.
 */
using Nd.Lab.Circuit;
using VL.Common;
using VLElectricity;
using VLElectricity.Scripts.VREditor.VLElectricity;
using UnityEngine;

namespace CYBEVIO.VLElectricity
{
    /// <summary>
    /// vlEletric 管理类，电路板的
    /// 写成单例
    /// </summary>
    public class VLElectricityMgr :MonoBehaviour
    {
        public enum RUN_MODE
        {
            None = 0,
            Editor = 1 , //关卡编辑器
            Game = 2    //游戏
        };
        public static VLElectricityMgr instance
        {
            get
            {
                // The first access creates the host object. DontDestroyOnLoad keeps it across
                // scene loads, and Awake runs inside AddComponent, so circuitObjectManager is set
                // before the getter returns.
                if (s_instance == null)
                {
                    s_instance = new GameObject("VLElectricityMgr").AddComponent<VLElectricityMgr>();
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Starts as None, the enum's zero value. In None, SceneLoadFinish only removes the click
        /// delegate and adds nothing.
        /// </summary>
        public RUN_MODE RunMode { get => m_eRunMode; set => m_eRunMode = value; }

        /// <summary>
        /// 由该类来管理所有的电路对象
        /// </summary>
        public CircuitObjectManager circuitObjectManager;
        public void Init()
        {

        }

        void Awake()
        {
            circuitObjectManager = gameObject.AddComponent<CircuitObjectManager>();

            MessageHelper.AddListener(MessageName.MN_LAB_LOAD_COMPLETE, SceneLoadFinish);
        }


        private static VLElectricityMgr s_instance;
        private RUN_MODE m_eRunMode;

        private void SceneLoadFinish()
        {
            // Removing the delegate first means only the P69G game branch below re-adds it, so
            // other modes lose a delegate left over from an earlier load.
            SE_MouseEventListener.GetInstance().DelLButtonDownDelegate(OnLButtonDown);

            if (RUN_MODE.Editor == RunMode)
            {
                // Editor mode adds VLElecMouse without subscribing to its pointer changes.
                if (Camera.main.GetComponent<VLElecMouse>()==null)
                {
                    Camera.main.gameObject.AddComponent<VLElecMouse>();
                }
            }
            else if (RUN_MODE.Game == RunMode)
            {
                if (UserConfig.Instance.GetDevice() == UserConfig.VRDevice.E_P69G)
                {
                    VLElecMouse tMouse = Camera.main.gameObject.GetComponent<VLElecMouse>();
                    if (tMouse == null)
                        tMouse = Camera.main.gameObject.AddComponent<VLElecMouse>();

                    tMouse.OnValueChange += PointOnElineNode;
                    SE_MouseEventListener.GetInstance().AddLButtonDownDelegate(OnLButtonDown);
                }
            }

        }


        private void OnLButtonDown()
        {
			GameObject hitobj = null;
			// Clicks are ray-cast against the edit layer. On a hit, the nearest LineAction among
			// the hit object's parents is given control and marked selected, the same steps
			// VLElineNode.OnPointDown takes.
			if(SE_BaseFunction.CamareMouseRaycast (SE_BaseFunction._main, ref hitobj, SE_PubDef.EditLayerMask, false) && hitobj)
			{
                LineAction tLineAction= hitobj.GetComponentInParent<LineAction>();
                if (tLineAction!=null)
                {
                    tLineAction.SetLineControl();
                    tLineAction.Selected = true;
                }
			}
        }

        private void PointOnElineNode(bool _bPointIn, Transform hitItem)
        {
        
        }
    }
}
