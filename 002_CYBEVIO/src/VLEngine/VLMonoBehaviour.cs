using System;
using System.Reflection;
using UnityEngine;

namespace VLEngine
{
    /// <summary>
    /// Base of the editor's scripts: the engine's messages reach a subclass as OnVLAwake,
    /// OnVLStart, OnVLUpdate, OnVLLateUpdate, OnVLFixedUpdate, OnVLEnable, OnVLDisable and
    /// OnVLDestroy, when it declares them.
    /// </summary>
    public class VLMonoBehaviour : MonoBehaviour
    {
        private void Awake() { CallVL("OnVLAwake"); }
        private void Start() { CallVL("OnVLStart"); }
        private void Update() { CallVL("OnVLUpdate"); }
        private void LateUpdate() { CallVL("OnVLLateUpdate"); }
        private void FixedUpdate() { CallVL("OnVLFixedUpdate"); }
        private void OnEnable() { CallVL("OnVLEnable"); }
        private void OnDisable() { CallVL("OnVLDisable"); }
        private void OnDestroy() { CallVL("OnVLDestroy"); }

        private void CallVL(string name)
        {
            for (Type type = GetType(); type != typeof(VLMonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }
    }
}
