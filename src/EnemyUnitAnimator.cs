/*
 * Animator for enemy units that chooses, per skill, between a Timeline PlayableDirector and the
 * Animator states. Attack asks the AttackAnimationSelector for the skill's animation info. With a
 * director, it detaches the runtime controller and plays the timeline; otherwise it switches to
 * the Attack state. Signals or animation events then call OnAttackEvent for the hit and
 * OnFinishEvent to report completion, after which a director is stopped and the Animator returns
 * to Wait. Pause and Resume also freeze and restart a playing director by setting its root
 * playable's speed.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace LORBEVIA
{
    public class EnemyUnitAnimator : UnitAnimator
    {
        [SerializeField]
        private RuntimeAnimatorController animatorController = null;

        private AttackAnimationSelector animSelector;
        private IPreliminaryAnimation preliminaryAnim;

        private AttackAnimationSelector.AnimationInfo currentAnim;

        public override void Pause()
        {
            base.Pause();
            if (currentAnim != null && currentAnim.director != null)
            {
                // A director that was never played, or has been stopped, has no valid graph, so
                // there is nothing to set the speed on.
                if (currentAnim.director.playableGraph.IsValid())
                {
                    Playable root = currentAnim.director.playableGraph.GetRootPlayable(0);
                    root.SetSpeed(0d);
                }
            }
        }

        public override void Resume()
        {
            base.Resume();
            if (currentAnim != null && currentAnim.director != null)
            {
                if (currentAnim.director.playableGraph.IsValid())
                {
                    Playable root = currentAnim.director.playableGraph.GetRootPlayable(0);
                    root.SetSpeed(1d);
                }
            }
        }

        public override void ResetUnit()
        {
            base.ResetUnit();
            // ResetUnit must run before Attack or PreliminaryOperation, since both use these
            // references.
            animSelector = GetComponent<AttackAnimationSelector>();
            animSelector.Initialize();
            preliminaryAnim = GetComponentInChildren<IPreliminaryAnimation>();
        }

        public override void PreliminaryOperation(Action onFinished)
        {
            preliminaryAnim.PreliminaryOperation(onFinished);
        }

        public override void Attack(BattleEvent battleEvent, Action onFinished)
        {
            base.Attack(battleEvent, onFinished);

            // The cast requires the attacker to be an EnemyUnitController; any other
            // UnitController throws InvalidCastException here.
            EnemyUnitController enemyController = (EnemyUnitController)battleEvent.AttackUnit;
            SkillData skillData = enemyController.UseSkill;

            // A null result means the selector has no specific animation for this skill.
            currentAnim = animSelector.GetAnimationInfo(skillData);

            if (currentAnim != null)
            {
                // シグナルを利用したアニメーション再生
                if (currentAnim.director != null)
                {
                    PlayDirector();
                }
                // パラメーターを利用したアニメーション再生
                else
                {
                    ChangeState("Attack");
                }
            }
            else
            {
                // デフォルトのアニメーション再生
                ChangeState("Attack");
            }
        }

        public override void StartDeadAnim(Action onDeadCallback)
        {
            base.StartDeadAnim(onDeadCallback);
            ChangeState("EnemyEscape");
        }

        // アニメーションイベントから呼ばれる
        public void OnAttackEvent()
        {
            // An event fired while no attack is stored is ignored.
            if (battleEvent == null) { return; }
            battleEvent.AttackUnit.OnAttack();
        }

        // アニメーションイベントから呼ばれる
        public void OnFinishEvent()
        {
            if (onFinished != null)
            {
                onFinished();
            }

            // 後始末
            if (currentAnim == null) { return; }

            if (currentAnim.director != null)
            {
                StopDirector();
                // Only the director path needs this; ChangeState also restores the controller that
                // PlayDirector removed.
                ChangeState("Wait");
            }
        }

        protected override void ChangeState(string name)
        {
            // Reassigning the controller undoes PlayDirector's null. The 0 duration on layer 0
            // switches instantly to the start of the named state.
            animator.runtimeAnimatorController = animatorController;
            animator.CrossFadeInFixedTime(name, 0f, 0, 0f);
        }

        private void PlayDirector()
        {
            // Removing the controller leaves the Animator nothing to play while the timeline runs;
            // ChangeState puts it back.
            animator.runtimeAnimatorController = null;
            currentAnim.director.gameObject.SetActive(true);
            // Each attack replays the timeline from its start.
            currentAnim.director.time = 0;
            currentAnim.director.Play();
        }

        private void StopDirector()
        {
            currentAnim.director.Stop();
            // The timeline object stays hidden until the next PlayDirector.
            currentAnim.director.gameObject.SetActive(false);
        }
    }
}
