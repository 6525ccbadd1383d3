/*
 * Timeline control hook that calls the enemy animator's OnFinishEvent when its control clip stops;
 * clip start and per-frame time updates do nothing.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// 敵の演出終了シグナル
    /// </summary>
    public class TimelineFinishEvent : MonoBehaviour, ITimeControl
    {
        /// <summary>
        /// 敵ユニットアニメ
        /// </summary>
        [SerializeField]
        private EnemyUnitAnimator enemyUnitAnimator;

        /// <summary>
        /// タイムラインの再生が開始した時
        /// </summary>
        public void OnControlTimeStart()
        {

        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            // The end point of the clip on the timeline decides when OnFinishEvent runs.
            enemyUnitAnimator.OnFinishEvent();
        }

        public void SetTime(double time)
        {

        }
    }
}
