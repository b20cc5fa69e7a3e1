using System.Collections;
using UnityEngine;

namespace VL.Common
{
    /// <summary>
    /// Runs coroutines for code that has no MonoBehaviour of its own, on one object kept across
    /// scene loads.
    /// </summary>
    public class CoroutineMgr : MonoBehaviour
    {
        private static CoroutineMgr s_Instance;

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!s_Instance)
            {
                s_Instance = new GameObject("CoroutineMgr").AddComponent<CoroutineMgr>();
                DontDestroyOnLoad(s_Instance.gameObject);
            }
            return ((MonoBehaviour)s_Instance).StartCoroutine(routine);
        }
    }
}
