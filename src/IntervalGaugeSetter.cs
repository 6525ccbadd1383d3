/*
 * Adds a hook image that rotates clockwise around Z with the fill ratio, making a full turn at 1;
 * a ratio of 0.25 gives -90 degrees.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class IntervalGaugeSetter : GaugeSetter
    {
        [SerializeField]
        private Image hook;

        public override void SetGauge(float max, float current)
        {
            float r = current / max;
            gauge.fillAmount = Mathf.Clamp(r, 0, 1);
            hook.transform.localRotation = Quaternion.Euler(0f, 0f, -360 * r);
        }
    }
}
