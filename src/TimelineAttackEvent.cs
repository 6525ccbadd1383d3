/*
 * Timeline control hook whose only effect is to call the enemy animator's OnAttackEvent when the
 * control clip stops; clip start and per-frame time updates do nothing.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// 敵の攻撃シグナル
    /// </summary>
    public class TimelineAttackEvent : MonoBehaviour, ITimeControl
    {
        /// <summary>
        /// 敵ユニットアニメ
        /// </summary>
        [SerializeField]
        private EnemyUnitAnimator enemyUnitAnimator;

        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {

        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            // Runs at the clip's end, so the end point of the clip on the timeline sets when the
            // attack happens.
            enemyUnitAnimator.OnAttackEvent();
        }

        public void SetTime(double time)
        {

        }
    }
}
