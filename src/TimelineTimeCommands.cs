/*
 * Calls PauseOtherUnits on the TimeCommands component when its timeline control clip starts and
 * ResumeAllUnits when the clip stops. The battle manager is reached through the
 * BattleConditionHolder singleton.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    public class TimelineTimeCommands : MonoBehaviour, ITimeControl
    {
        [SerializeField]
        private TimeCommands command;

        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {
            if(SingletonMonoBehaviour<BattleConditionHolder>.IsNullInstance)
            {
                Utility.DebugLogAssertion("BattleConditionHolder is null.");
                return;
            }

            var manager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;

            // During fever time nothing is paused, but the stop step still calls ResumeAllUnits.
            if(!manager.IsFeverTime)
            {
                command.PauseOtherUnits();
            }
        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            command.ResumeAllUnits();
        }

        public void SetTime(double time)
        {

        }
    }
}
