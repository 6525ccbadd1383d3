/*
 * Counts nested pause requests. The first Pause stops the game through TimeScaleManager's
 * additional time scale. The game resumes only when every Pause is matched by an UnPause, or on a
 * forced UnPause.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 外部からゲームを一時停止させるためのクラス
    /// </summary>
    public class PauseManager : SingletonMonoBehaviour<PauseManager>
    {
        // ポーズ合成カウンタ
        private int pauseCount = 0;

        public void SetupParam()
        {
            pauseCount = 0;
        }

        /// <summary>
        /// ゲームを一時停止する
        /// </summary>
        public void Pause()
        {
            if (pauseCount == 0)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale(0.0f);
            }
            pauseCount++;
        }

        /// <summary>
        /// ポーズを解除する
        /// </summary>
        /// <param name="isForce">カウンタに関わらず解除するか</param>
        public void UnPause(bool isForce = false)
        {
            if (pauseCount == 0)
            {
                return;
            }

            pauseCount--;

            // Example: two Pause calls give 2; one UnPause leaves 1 and the game stays paused; the
            // next UnPause removes the time scale.
            if (isForce || pauseCount <= 0)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
                pauseCount = 0;
            }
        }

        public bool IsPause()
        {
            return (pauseCount > 0);
        }
    }
}
