/*
 * Warps the characters to the gather-center alignment when its timeline control clip starts and to
 * the default alignment when it stops, using the warp commands in the shared root command set.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// キャラを中央に集めるコマンド
    /// </summary>
    public class TimelineUnitGatherCommand : MonoBehaviour, ITimeControl
    {
        /// <summary>
        /// ユニットアニメーション
        /// </summary>
        [SerializeField]
        private UnitAnimator unitAnimator;

        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {
            var command = unitAnimator.battleUtility.RootCommands;
            command.characterGatherCenter.Warp();
        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            var command = unitAnimator.battleUtility.RootCommands;
            // Stop always uses the default alignment, not the positions the units held before the
            // clip.
            command.characterDefaultAlignment.Warp();
        }

        public void SetTime(double time)
        {

        }
    }
}
