/*
 * Hides the damage and gauge UI canvases while its timeline control clip plays and shows them
 * again when the clip stops, provided isDynamicUI is set.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    public class TimelineBattleUtilityCommand : MonoBehaviour, ITimeControl
    {
        [SerializeField]
        private UnitAnimator unitAnimator;
        [SerializeField]
        private bool isDynamicUI = true;
        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {
            var util = unitAnimator.battleUtility;
            // Start and stop check the same flag, so a clip either hides and then restores both
            // canvases or leaves them untouched.
            if (isDynamicUI)
            {
                util.DamageUICanvas.SetActive(false);
                util.GaugeUICanvas.SetActive(false);
            }
        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            var util = unitAnimator.battleUtility;
            if (isDynamicUI)
            {
                util.DamageUICanvas.SetActive(true);
                util.GaugeUICanvas.SetActive(true);
            }
        }

        public void SetTime(double time)
        {

        }
    }
}
