/*
 * Test harness for a unit's animations. Start collects every CharacterUnitAnimator under unit,
 * gives each the battle utility and resets it, builds a BattleEvent with unit acting on enemy, and
 * links enemy's AttackMarker child if one is found. Attack, Dead and WinAnim then pass the call to
 * every collected animator, and Attack needs the event built in Start.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class UnitAnimationTester : MonoBehaviour
    {
        [SerializeField]
        private UnitController unit = null;

        [SerializeField]
        private UnitController enemy = null;

        [SerializeField]
        private BattleEventUtility utility;

        private BattleEvent battleEvent;

        private List<CharacterUnitAnimator> unitAnimatorList = new List<CharacterUnitAnimator>();

        // 攻撃.
        public void Attack()
        {
            foreach (var item in this.unitAnimatorList)
            {
                item.Attack(this.battleEvent, null);
            }
        }

        // 負け.
        public void Dead()
        {
            foreach (var item in this.unitAnimatorList)
            {
                item.StartDeadAnim(null);
            }
        }

        // 勝ち.
        public void WinAnim()
        {
            foreach (var item in this.unitAnimatorList)
            {
                item.StartWinAnim();
            }
        }

        // Use this for initialization
        private void Start()
        {
            this.Initalize();
        }

        // 初期化.
        private void Initalize()
        {
            // Filling only an empty list keeps a repeated Initalize from adding the same animators
            // twice.
            if(this.unitAnimatorList.Count == 0)
            {
                CharacterUnitAnimator[] unitAnimators = this.unit.GetComponentsInChildren<CharacterUnitAnimator>();
                
                foreach (var item in unitAnimators)
                {
                    // The utility is set before ResetUnit runs.
                    item.battleUtility = this.utility;
                    item.ResetUnit();

                    this.unitAnimatorList.Add(item);
                }
            }

            // The event is built once and reused by every Attack call.
            if (this.battleEvent == null)
            {
                this.SetBattleEvent();
            }

            Transform attackMarkerTransfrom = Utility.FindDeepChild(this.enemy.transform, "AttackMarker", false);

            //攻撃マーカーセッティング
            if (attackMarkerTransfrom != null)
            {
                this.enemy.AttackMarker = attackMarkerTransfrom.GetComponent<TargetMarker>();
            }
        }

        // バトルイベントのセット.
        private void SetBattleEvent()
        {
            // A one-element array, so the event has enemy as its only target.
            UnitController[] targets = { this.enemy };

            this.battleEvent = new BattleEvent(this.unit, targets);
        }
    }
}
