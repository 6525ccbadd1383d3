/*
 * During fever time in the Battle condition, each tap collects the characters that are in the
 * WaitAction state and orders one of them, picked at random, to attack, passing false to
 * AttackOrder.
 */
using LORBEVIA;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class FeverTimeTapReciver : MonoBehaviour
    {
        [SerializeField]
        private BattleManager battleManager;
        [SerializeField]
        private bool isAutoTap;
        [SerializeField]
        private float autoTapInterval = 0.16f;
        //============================
        private float timer;
        /// <summary>
        /// Cleared and refilled on every tap, so it holds only the characters waiting at that
        /// moment.
        /// </summary>
        private List<UnitController> waitUnitList = new List<UnitController>();

        public void OnTap()
        {
            AttackOrder();
        }

        void AttackOrder()
        {
            if (!battleManager.IsFeverTime) { return; }
            if (battleManager.CurrentCondition != BattleManager.Condition.Battle) { return; }
            UnitController[] characters = battleManager.Characters;
            if (characters.Length <= 0) { return; }
            waitUnitList.Clear();
            foreach (UnitController uctrl in characters)
            {
                if (uctrl.CurrentState != UnitController.UnitState.WaitAction) { continue; }
                waitUnitList.Add(uctrl);
            }
            if (waitUnitList.Count <= 0) { return; }
            // The int overload excludes the upper bound, so idx stays within the list; three
            // waiting units give 0, 1 or 2.
            int idx = UnityEngine.Random.Range(0, waitUnitList.Count);
            // Requires every entry of Characters to be a CharacterUnitController; any other
            // subclass would make this cast throw InvalidCastException.
            CharacterUnitController charaCtrl = (CharacterUnitController)waitUnitList[idx];
            charaCtrl.AttackOrder(false);
        }
    }
}
