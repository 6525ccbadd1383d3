/*
 * Fills an Image gauge with current divided by max, clamped to 0..1, so 3 of 4 gives 0.75;
 * subclasses override SetGauge to add visuals.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class GaugeSetter : MonoBehaviour
    {
        [SerializeField]
        protected Image gauge;

        public virtual void SetGauge(float max, float current)
        {
            float r = current / max;
            gauge.fillAmount = Mathf.Clamp(r, 0, 1);
        }
    }
}
