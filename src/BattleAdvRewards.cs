/*
 * Grants ad rewards in battle: filling the fever gauge, reviving units through the unit holder, or
 * one of those two picked at random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 報酬制御
    /// </summary>
    public class BattleAdvRewards : MonoBehaviour
    {
        [SerializeField]
        private BattleManager battleManager;
        [SerializeField]
        private BattleUnitHolder unitHolder;
        [SerializeField]
        private FeverPointCondition feverPointCondition;

        public void RewardMaxFeverGauge()
        {
            feverPointCondition.SetPointMax();
        }
        public void RewardResurrectionAllUnits()
        {
            // Units in the Dead state are left out. The conditions of the remaining units go to
            // ResurrectionAllUnits, and then the manager's FillInEmpty runs.
            UnitController[] activeUnits = battleManager.Characters;
            List<CharacterUnitCondition> reserve = new List<CharacterUnitCondition>();
            foreach (UnitController unit in activeUnits)
            {
                if (unit.CurrentState == UnitController.UnitState.Dead) continue;
                reserve.Add(unit.UnitParam.UnitCondition);
            }
            unitHolder.ResurrectionAllUnits(reserve.ToArray());
            battleManager.FillInEmpty();
        }

        /// <summary>
        /// ランダムで報酬付与する
        /// </summary>
        public void RewardRandom()
        {

            // The integer overload excludes its maximum, so the result is 2 or 3 with equal
            // chance, and both cases are handled.
            switch (Random.Range(2,4))
            {
                case 2:
                    RewardMaxFeverGauge();
                    break;
                case 3:
                    RewardResurrectionAllUnits();
                    break;
            }
        }
    }
}
