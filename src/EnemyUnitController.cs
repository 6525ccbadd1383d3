/*
 * Drives an enemy unit's attack cycle. Update counts intervalTimer down only while the unit is in
 * WaitInterval and no enemy attack, fever time or settlement is under way, with the condition at
 * Battle. An attack registers with the manager and may play a cut-in when the chosen skill is the
 * last of several. It then shows the skill name, runs the preliminary animation and then the
 * attack animation. The unit returns to WaitInterval when the animator reports the end. Attack
 * reads useSkill, which is set from outside through UseSkill.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class EnemyUnitController : UnitController
    {
        private SkillData useSkill;
        private TargetMarker damageMarker;

        public Vector3 DamageCenter
        {
            get
            {
                // Falls back to the root position when no DamageMarker child was found.
                if (damageMarker == null) { return transform.position; }
                return damageMarker.Position;
            }
        }
        public SkillData UseSkill
        {
            get { return useSkill; }
            set { useSkill = value; }
        }

        public override void Initialize()
        {
            base.Initialize();
            orderSetter.SetRenderer(unitRenderer);
            orderSetter.SetSortOrder();

            Transform tf = Utility.FindDeepChild(unitObject.transform, "DamageMarker", false);
            if (tf != null)
            {
                damageMarker = tf.GetComponent<TargetMarker>();
            }
        }

        public override void Attack()
        {
            currentState = UnitState.OnAction;
            manager.RegisterEvent(this);

            if (battle == null)
            {
                // With no battle event, the unit goes straight back to WaitInterval with its timer
                // unchanged, so Update tries again on the next frame.
                OnAttackFinished();
                return;
            }

            int lastSkillIndex = unitParam.Skills.Length - 1;
            // The cut-in plays only when the enemy has more than one skill and uses its last one.
            // With 3 skills, lastSkillIndex is 2, so only the third skill triggers it; a
            // single-skill enemy never does.
            bool isLastSkill = (useSkill == unitParam.Skills[lastSkillIndex].skill);

            if ((lastSkillIndex > 0) && isLastSkill)
            {
                CutinCreator cutinCreator = manager.BattleUtility.Cutin;
                // The handler is attached before StartCutin and detaches itself after one call, so
                // later cut-ins do not start this attack again.
                cutinCreator.OnFinished += StartPreliminaryOperationOnCutin;
                cutinCreator.StartCutin(unitParam.UnitType);
            }
            else
            {
                StartPreliminaryOperation();
            }
        }

        public override void OnAttack()
        {
            base.OnAttack();
            intervalTimer = unitParam.AttackInterval;
        }

        public override void DeadAnim()
        {
            if (currentState != UnitState.Dead)
            {
                // The guard keeps the escape animation from restarting; the null callback means
                // nothing is reported back.
                unitAnimator.StartDeadAnim(null);
                currentState = UnitState.Dead;
            }
        }

        private void StartPreliminaryOperationOnCutin()
        {
            CutinCreator cutinCreator = manager.BattleUtility.Cutin;
            StartPreliminaryOperation();
            cutinCreator.OnFinished -= StartPreliminaryOperationOnCutin;
        }

        private void StartPreliminaryOperation()
        {
            manager.BattleUtility.Flame.SetText(useSkill.skillName, 1.5f, TextAnchor.MiddleCenter);
            // 点滅なしで前兆処理スタート
            unitAnimator.PreliminaryOperation(StartAttack);
        }

        private void StartAttack()
        {
            // If the unit died during the cut-in or the preliminary animation, the attack is
            // skipped and the state stays Dead.
            if (currentState != UnitState.Dead)
            {
                unitAnimator.Attack(battle, OnAttackFinished);
            }
        }

        private void OnAttackFinished()
        {
            currentState = UnitState.WaitInterval;
        }

        private void Update()
        {
            if (isPause) { return; }

            // 攻撃中は以下無視
            if (manager.IsEnemyOnAttack()) { return; }
            if (manager.IsFeverTime) { return; }
            if (manager.IsSettled) { return; }

            if (manager.CurrentCondition != BattleManager.Condition.Battle)
            {
                return;
            }

            if (currentState != UnitState.WaitInterval)
            {
                return;
            }

            intervalTimer -= Time.deltaTime;

            // The timer is refilled from AttackInterval only in OnAttack, at the hit.
            if (intervalTimer <= 0.0f)
            {
                Attack();
            }
        }
    }
}
