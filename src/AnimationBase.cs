/*
 * Base for behaviours whose motion is built in code rather than fixed in assets. Each protected
 * helper packs its settings into a Hashtable and passes it to iTween on this component's own
 * GameObject. iTween reports progress and completion by sending method names as strings, so any
 * callback name passed in must exist on this GameObject.
 */
using UnityEngine;
using System.Collections;

namespace LORBEVIA
{
    /// <summary>
    /// アニメーション（アセットで固定されるものでなく、処理で生成するもの）の雛形
    /// </summary>
    public class AnimationBase : MonoBehaviour
    {
        /// <summary>
        /// Run by OnAnimationComplete only when set; if it is null, nothing happens.
        /// </summary>
        protected System.Action animationCallback;
        

        /// <summary>
        /// Only x and y of the target are tweened. When callback is non-empty, iTween sends that
        /// method name to this GameObject when the move ends.
        /// </summary>
        protected void MoveTo(Vector2 from, Vector2 to, float time, bool isLocal, iTween.EaseType easeType, bool isIgnoreTimeScale, string callback = "")
        {
            Hashtable hash = new Hashtable();

            hash.Add("x", to.x);
            hash.Add("y", to.y);
            hash.Add("time", time);
            hash.Add("isLocal", isLocal);
            hash.Add("easetype", easeType);
            hash.Add("ignoreTimeScale", isIgnoreTimeScale);

            if (!string.IsNullOrEmpty(callback))
            {
                hash.Add("oncompletetarget", gameObject);
                hash.Add("oncomplete", callback);
            }

            iTween.MoveTo(gameObject, hash);
        }

        /// <summary>
        /// ContinuousRotate(2, 360) drives a value from 0 to 360 over two seconds, ignoring time
        /// scale, and ContinuousRotateUpdate writes each value as the local Z angle.
        /// </summary>
        protected void ContinuousRotate(float time, float rotAngle)
        {
            Hashtable hash = new Hashtable();

            hash.Add("from", 0f);
            hash.Add("to", rotAngle);
            hash.Add("time", time);
            hash.Add("islocal", true);
            hash.Add("ignoreTimeScale", true);
            hash.Add("onupdate", "ContinuousRotateUpdate");
            hash.Add("onupdatetarget", gameObject);

            iTween.ValueTo(gameObject, hash);
        }

        private void ContinuousRotateUpdate(float value)
        {
            // The current Euler angles are copied so X and Y keep their values and only Z is
            // replaced.
            Vector3 angle = transform.localEulerAngles;
            angle.z = value;
            transform.localEulerAngles = angle;
        }

        protected void BackToDefaultPos(string callback, float time)
        {
            // Running move tweens are stopped first so they cannot compete with the new linear
            // tween back to local zero.
            iTween.Stop(this.gameObject, "move");
            MoveTo(transform.localPosition, Vector3.zero, time, true, iTween.EaseType.linear, false, callback);
        }

        protected void OnAnimationComplete()
        {
            if (animationCallback != null)
            {
                animationCallback();
            }
        }

        /// <summary>
        /// モーション切り替え
        /// </summary>
        /// <param name="animator">アニメーター</param>
        /// <param name="name">モーション名</param>
        /// <param name="duration">切り替えにかかる時間</param>
        protected void ChangeAnimation(Animator animator, string name, float duration = 0.3f)
        {
            // Cross-fades on layer 0 over a fixed number of seconds and starts the target state
            // from its beginning.
            animator.CrossFadeInFixedTime(name, duration, 0, 0f);
        }
    }
}
