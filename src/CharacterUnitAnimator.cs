/*
 * Animator for player character units that adds, on top of UnitAnimator, an appearance animation,
 * an effect created on reset, and the Attack and Dead animator states. The attack clip calls back
 * through OnAttackEvent and OnFinishEvent, which use the battleEvent and onFinished stored by the
 * base Attack.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class CharacterUnitAnimator : UnitAnimator
    {
        private IAppearanceAnimation appearanceAnim;

        public override void ResetUnit()
        {
            base.ResetUnit();
            // Appearance relies on this lookup, so ResetUnit must run before Appearance is called.
            appearanceAnim = GetComponentInChildren<IAppearanceAnimation>();

            UnitEffectCreator effectCreator = GetComponent<UnitEffectCreator>();
            if (effectCreator != null)
            {
                effectCreator.CreateEffect();
            }
        }

        public override void Appearance(Action onFinished)
        {
            appearanceAnim.Appearance(onFinished);
        }

        public override void Attack(BattleEvent battleEvent, Action onFinished)
        {
            base.Attack(battleEvent, onFinished);
            ChangeState("Attack");
        }

        public override void StartDeadAnim(Action onDeadCallback)
        {
            base.StartDeadAnim(onDeadCallback);
            ChangeState("Dead");
        }

        public void OnAttackEvent()
        {
            // Fires the hit on the attacking unit at the frame the clip marks.
            battleEvent.AttackUnit.OnAttack();
        }

        public void OnFinishEvent()
        {
            if (onFinished != null)
            {
                onFinished();
            }
        }

    }
}
