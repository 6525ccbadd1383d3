/*
 * Entrance animation: the unit snaps to standbyPos in world space, then slides linearly to its
 * local origin over 0.4 seconds. When the tween ends, OnAppearanceFinished hands completion to the
 * base class, which holds the stored onFinished callback.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class NormalAppearance : AnimationBase, IAppearanceAnimation
    {
        [SerializeField]
        private Vector3 standbyPos = new Vector3(2f, 0f, 0f);

        public void Appearance(Action onFinished)
        {
            // 進行中の移動を消す
            iTween.Stop(gameObject, "move");

            animationCallback = onFinished;

            transform.position = standbyPos;

            MoveTo(transform.localPosition, Vector3.zero, 0.4f, true, iTween.EaseType.linear, false, "OnAppearanceFinished");
        }

        private void OnAppearanceFinished()
        {
            OnAnimationComplete();
        }
    }
}
