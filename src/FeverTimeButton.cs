/*
 * Handles taps on the fever gauge. A tap is accepted once per enable, plays the gauge tap
 * animation if an animator is assigned, and starts fever time through FeverPointCondition. Only
 * tutorial battles pass BattleManager's fever start and finish callbacks; other battles pass null
 * for both.
 */
using LORBEVIA;
using UnityEngine;

namespace LORBEVIA
{
    public class FeverTimeButton : MonoBehaviour
    {
        [SerializeField]
        private BattleManager battleManager;
        [SerializeField]
        private FeverPointCondition feverPointCondition;
        [SerializeField]
        private Animator animator;
        //==========================================
        private bool isOnTap;

        private void OnEnable()
        {
            isOnTap = false;
        }

        public void OnClicked()
        {
            if (isOnTap) { return; }
            // Rejects the tap only when all three checks fail: it is accepted if the condition is
            // Battle, if this is a tutorial battle, or if an enemy is attacking.
            if (battleManager.CurrentCondition != BattleManager.Condition.Battle &&
                !battleManager.IsTutorialBattle &&
                !battleManager.IsEnemyOnAttack())
            {
                return;
            }
            isOnTap = true;
            StartFevetAnim();
            StartFeverTime();
        }

        void StartFevetAnim()
        {
            if (animator == null) { return; }
            animator.CrossFadeInFixedTime("OnGaugeTap", 0f);
        }

        void StartFeverTime()
        {
            if (battleManager.IsTutorialBattle)
            {
                feverPointCondition.StartFeverTime(battleManager.OnFeverStart, battleManager.OnFeverFinish);
            }
            else
            {
                feverPointCondition.StartFeverTime(null, null);
            }
        }
    }
}
