/*
 * Base class for unit animation. It keeps an Animator that ResetUnit fetches lazily, and it pauses
 * or resumes both the Animator speed and the iTween tweens on this object. States are switched by
 * an instant crossfade by name. Attack and StartDeadAnim only store the event and callback, and
 * Appearance and PreliminaryOperation do nothing, so the actual animations are left to subclasses.
 */
using LORBEVIA;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class UnitAnimator : MonoBehaviour
    {
        [HideInInspector]
        public BattleEventUtility battleUtility;
        public BattleEvent battleEvent;
        protected Action onFinished;
        protected Animator animator;

        /// <summary>
        /// Requires ResetUnit to have run first, since that is where animator is assigned.
        /// </summary>
        public virtual void Pause()
        {
            animator.speed = 0;
            iTween.Pause(gameObject);
        }

        public virtual void Resume()
        {
            animator.speed = 1;
            iTween.Resume(gameObject);
        }

        public virtual void ResetUnit()
        {
            if (animator == null) { animator = GetComponent<Animator>(); }
            ChangeState("Wait");
        }

        public virtual void Appearance(Action onFinished)
        {
            
        }

        public virtual void PreliminaryOperation(Action onFinished)
        {

        }

        public virtual void Attack(BattleEvent battleEvent, Action onFinished)
        {
            this.battleEvent = battleEvent;
            this.onFinished = onFinished;
        }

        public virtual void StartDeadAnim(Action onDeadCallback)
        {
            this.onFinished = onDeadCallback;
        }

        public virtual void StartWinAnim()
        {
            ChangeState("Win");
        }

        protected virtual void ChangeState(string name)
        {
            // Skipped while the object is inactive in the hierarchy, so that state change is
            // dropped rather than queued; otherwise it switches instantly on layer 0 and starts
            // the state from its beginning.
            if (gameObject.activeInHierarchy) { animator.CrossFadeInFixedTime(name, 0f, 0, 0f); }
                
        }
    }
}
