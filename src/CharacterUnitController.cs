/*
 * Drives a player character unit through appearance, timed attacks and death during a battle.
 * Update counts intervalTimer down while the unit waits and calls AttackOrder at zero. Attack
 * registers with the manager, then either plays the attack animation or, with no battle event,
 * finishes at once. During fever time the unit is parked in WaitAction instead of counting down,
 * and when the battle ends in a win it switches once to the win animation.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class CharacterUnitController : UnitController
    {
        public override void Initialize()
        {
            base.Initialize();
            UnityEngine.Rendering.SortingGroup sortingGroup = unitAnimator.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>();
            orderSetter.SetSortOrder(sortingGroup);
        }

        public void AttackOrder(bool isTutorial)
        {
            if (isPause) { return; }

            // Outside the Battle condition, only a tutorial call goes through to Attack.
            if ((manager.CurrentCondition != BattleManager.Condition.Battle) &&
                (isTutorial == false))
            {
                return;
            }
            Attack();
        }

        public override void Appearance()
        {
            Action finishedCallback = () =>
            {
                // The state flips only when the appearance animation reports finished, so Update
                // does not count down before then.
                currentState = UnitState.WaitInterval;
            };

            gameObject.SetActive(true);
            currentState = UnitState.OnAppearance;

            unitAnimator.Appearance(finishedCallback);
        }

        public override void Attack()
        {
            // RegisterEvent runs first; if battle is still null afterwards, the attack ends at
            // once without an animation.
            manager.RegisterEvent(this);

            if (battle == null)
            {
                OnAttackFinished();
                return;
            }

            currentState = UnitState.OnAction;
            unitAnimator.Attack(battle, OnAttackFinished);
        }

        public override void OnAttack()
        {
            base.OnAttack();
            // The interval restarts at the hit moment reached from the animation event, not when
            // the attack began.
            intervalTimer = unitParam.AttackInterval;
        }

        public override void DeadAnim()
        {
            Action finishedCallback = () =>
            {
                gameObject.SetActive(false);
                // The object is hidden first, then the manager is told of the death.
                manager.OnDead(this);
            };

            currentState = UnitState.Dead;
            unitAnimator.StartDeadAnim(finishedCallback);
        }

        private void OnAttackFinished()
        {
            // A unit that died mid-attack keeps its Dead state instead of returning to waiting.
            if (currentState == UnitState.Dead)
            {
                // 全レジスターを解除させたため無効化
                return;
            }
            currentState = UnitState.WaitInterval;
            if (manager.IsFeverTime)
            {
                // 発動中ならスキル攻撃待ち
                currentState = UnitState.WaitAction;
            }
        }

        private void Update()
        {
            if (isPause) { return; }

            if (manager.CurrentCondition != BattleManager.Condition.Battle)
            {
                // Checking Win first means StartWinAnim is triggered only once per win.
                if (currentState == UnitState.Win)
                {
                    return;
                }

                if (manager.CurrentCondition == BattleManager.Condition.Win)
                {
                    currentState = UnitState.Win;
                    unitAnimator.StartWinAnim();
                }
                return;
            }

            if (manager.IsFeverTime)
            {
                // 発動盤中なら、スキル攻撃待ち
                if (currentState == UnitState.WaitInterval)
                {
                    currentState = UnitState.WaitAction;
                }
                return;
            }

            // OnAppearance, OnAction, Dead and Win all skip the countdown.
            if ((currentState != UnitState.WaitInterval) &&
                (currentState != UnitState.WaitAction))
            {
                return;
            }

            // スキル攻撃後もintervalだけ待つ必要があるので
            // 攻撃待ち = WaitIntervalの条件に変更はしない
            intervalTimer -= Time.deltaTime;

            // With AttackInterval 1.5, the next attack comes about 1.5 s after the previous hit.
            // Only OnAttack resets the timer, so an attack that ends without a hit leaves it at or
            // below zero, and AttackOrder is tried again on the next frame.
            if (intervalTimer <= 0.0f)
            {
                AttackOrder(manager.IsTutorialBattle);
            }
        }
    }
}
