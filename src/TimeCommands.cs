/*
 * Animation-event wrappers that forward pause and resume requests to the battle pause manager,
 * which is reached through this unit's animator.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class TimeCommands : CommandBase
    {
        /// <summary>
        /// 全ユニットのアニメーションをポーズ
        /// </summary>
        public void PauseAllUnits()
        {
            var manager = Animator.battleUtility.PauseManager;
            manager.PauseAllUnits();
        }

        /// <summary>
        /// 自身以外のアニメーションをポーズ
        /// </summary>
        public void PauseOtherUnits()
        {
            // PauseCharacter receives null and PauseEnemy receives this unit's animator; how each
            // argument is handled is decided inside the pause manager.
            var manager = Animator.battleUtility.PauseManager;
            manager.PauseCharacter(null);
            manager.PauseEnemy(Animator);
        }

        /// <summary>
        /// 全ユニットのアニメーションをポーズ解除
        /// </summary>
        public void ResumeAllUnits()
        {
            var manager = Animator.battleUtility.PauseManager;
            manager.ResumeAllUnits();
        }
    }
}
