/*
 * Spawns a gauge prefab at the unit's position plus an offset. Each frame it shows the gauge only
 * while the unit is in WaitInterval. The fill is the attack interval minus the unit's interval
 * timer, measured against the attack interval.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class IntervalGauge : MonoBehaviour
    {
        [SerializeField]
        private RectTransform parent;
        [SerializeField]
        private UnitController unit;
        [SerializeField]
        private GameObject gaugePrefab;
        [SerializeField]
        private Vector3 offset = Vector3.zero;
        //=====================
        private GaugeSetter gaugeSetter;

        private void Start()
        {
            GameObject obj = Instantiate(gaugePrefab, parent, false);
            Vector3 pos = unit.transform.position;
            obj.transform.position = pos;
            // The offset is added in the parent's local space after the world position has been
            // copied.
            obj.transform.localPosition += offset;
            gaugeSetter = obj.GetComponent<GaugeSetter>();
        }

        private void Update()
        {
            bool isOnGauge = unit.CurrentState == UnitController.UnitState.WaitInterval;
            // Compared first, so SetActive runs only when the visibility actually changes.
            if (gaugeSetter.gameObject.activeInHierarchy != isOnGauge)
            {
                gaugeSetter.gameObject.SetActive(isOnGauge);
            }
            if ( !isOnGauge) { return; }
            float max = unit.UnitParam.AttackInterval;
            // Timer 0.5 with interval 2 gives 1.5, which is a 75% fill; the value is clamped to
            // 0..max.
            float current = Mathf.Clamp(max - unit.IntervalTimer, 0, max);
            gaugeSetter.SetGauge(max, current);
        }
    }
}
