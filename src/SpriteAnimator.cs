/*
 * Cycles a SpriteRenderer through a sprite list at a fixed interval using one coroutine; starting
 * again restarts it, and destroying the object stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class SpriteAnimator : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer cutinRenderer;
        [SerializeField]
        private Sprite[] spriteList;
        [SerializeField]
        private float changeTime = 0.2f;
        private Coroutine animationCoroutine;

        public void StartAnimation()
        {
            // Stops any running instance first, so only one coroutine changes the sprite at a
            // time.
            StopAnimation();
            animationCoroutine = StartCoroutine(SpriteAnimation());
        }

        public void StopAnimation()
        {
            if (animationCoroutine == null) { return; }
            StopCoroutine(animationCoroutine);
            animationCoroutine = null;
        }

        IEnumerator SpriteAnimation()
        {
            int idx = 0;
            // A single WaitForSeconds is reused for every step, so a change to changeTime takes
            // effect only on the next StartAnimation.
            WaitForSeconds wait = new WaitForSeconds(changeTime);
            while(true)
            {
                yield return wait;
                // The first change shows index 1, so with three sprites the order is 1, 2, 0, 1
                // and so on; an empty list makes the modulo throw DivideByZeroException.
                idx = (idx + 1 + spriteList.Length) % spriteList.Length;
                cutinRenderer.sprite = spriteList[idx];
            }
        }

        private void OnDestroy()
        {
            StopAnimation();
        }
    }
}
