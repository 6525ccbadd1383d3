/*
 * Holds the battle in the Wait condition for the length of a timeline control clip and resumes it
 * at the end. The battle manager is reached through the BattleConditionHolder singleton. If the
 * holder is missing an assertion is logged, and if the manager is null the step is skipped without
 * a log.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// ウェイトリスト登録
    /// </summary>
    public class TimelineBattleWaitCommand : MonoBehaviour, ITimeControl
    {
        public void SetTime(double time)
        {

        }

        /// <summary>
        /// タイムラインの再生開始時
        /// </summary>
        public void OnControlTimeStart()
        {
            WaitBattle();
        }

        /// <summary>
        /// タイムラインの再生が終了した時
        /// </summary>
        public void OnControlTimeStop()
        {
            ResumeBattle();
        }

        private void WaitBattle()
        {
            if(SingletonMonoBehaviour<BattleConditionHolder>.IsNullInstance)
            {
                Utility.DebugLogAssertion("BattleConditionHolder is null.");
                return;
            }

            var manager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;
            if(manager == null) { return; }

            // During fever time the condition is not changed, so the battle keeps running under
            // the clip.
            if(!manager.IsFeverTime)
            {
                // 待機開始
                manager.SetCondition(BattleManager.Condition.Wait, isJudgeCondition: false);
            }
        }

        private void ResumeBattle()
        {
            if(SingletonMonoBehaviour<BattleConditionHolder>.IsNullInstance)
            {
                Utility.DebugLogAssertion("BattleConditionHolder is null.");
                return;
            }

            var manager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;
            if(manager == null) { return; }

            // Resumes only from Wait; any other condition set in the meantime is kept.
            if(manager.CurrentCondition != BattleManager.Condition.Wait)
            {
                // 中断されていたりするのでセットしない
                return;
            }

            // While a dialogue sequence runs, BattleEventTrigger sets the condition back to Battle
            // itself when that sequence ends.
            if(manager.BattleUtility.EventTrigger.IsOnEvent)
            {
                // サーバーが返す敵攻撃順が狂うのでイベント中は再開しない
                return;
            }

            // 待機終了
            manager.SetCondition(BattleManager.Condition.Battle, isJudgeCondition: false);
        }
    }
}
