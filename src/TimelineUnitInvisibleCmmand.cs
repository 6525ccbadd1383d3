/*
 * Sets renderer visibility through the root command set's enemyInvisible command at clip start and
 * at clip stop, each time from its own inspector flag.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    public class TimelineUnitInvisibleCmmand : MonoBehaviour, ITimeControl
    {
        [SerializeField]
        private UnitAnimator unitAnimator;
        /// <summary>
        /// Both flags default to false, so a clip left unconfigured hides the units at start and
        /// leaves them hidden after it stops.
        /// </summary>
        [SerializeField]
        private bool isVisibleOnStart;
        [SerializeField]
        private bool isVisibleOnStop;
        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {
            var command = unitAnimator.battleUtility.RootCommands;
            command.enemyInvisible.SetVisible(isVisibleOnStart);
        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            var command = unitAnimator.battleUtility.RootCommands;
            command.enemyInvisible.SetVisible(isVisibleOnStop);
        }

        public void SetTime(double time)
        {

        }
    }
}
