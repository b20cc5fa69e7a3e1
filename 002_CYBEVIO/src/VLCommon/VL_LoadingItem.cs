using UnityEngine;

namespace VL.Common
{
    /// <summary>
    /// The loading bar shown while a role is built: a value from 0 to 1 that faces the main camera.
    /// </summary>
    public class VL_LoadingItem : MonoBehaviour
    {
        /// <summary>Whether the bar's end plays by itself.</summary>
        public bool IsAutoPlaying;

        public float loadIngValue;

        public void SetPercentageValue(float value)
        {
            loadIngValue = Mathf.Clamp01(value);
        }

        public void SetDirection()
        {
            if (Camera.main)
                transform.rotation = Camera.main.transform.rotation;
        }

        /// <summary>Fills the bar and takes it away.</summary>
        public void LoadingEnd()
        {
            SetPercentageValue(1);
            gameObject.SetActive(false);
        }
    }
}
