/*
 * Tweens the alpha of a UI Image between two values with iTween.ValueTo, which sends each
 * intermediate value to SetAlpha by name. With the default ping-pong loop, the image fades back
 * and forth without end. The fade starts on Start when isPlayOnStart is set, or whenever StartFade
 * is called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
    public class TweenFade : MonoBehaviour {
        [SerializeField] private float from = 1.0f;
        [SerializeField] private float to = 0.0f;
        [SerializeField] private float time = 0.5f;

        [SerializeField] private iTween.EaseType easeType = iTween.EaseType.linear;
        [SerializeField] private iTween.LoopType loopType = iTween.LoopType.pingPong;
        [SerializeField] private Image image;

        [SerializeField] private bool isPlayOnStart;

        public void StartFade() {
            // The start alpha is applied at once, so the image does not show its old alpha until
            // the tween's first update.
            SetAlpha(from);

            Hashtable hashtable = new Hashtable();
            hashtable.Add("from", from);
            hashtable.Add("to", to);
            hashtable.Add("time", time);
            hashtable.Add("easetype", easeType);
            hashtable.Add("looptype", loopType);
            hashtable.Add("onupdate", "SetAlpha");
            hashtable.Add("onupdatetarget", this.gameObject);
            iTween.ValueTo(gameObject, hashtable);
        }

        private void Start() {
            if (isPlayOnStart) {
                StartFade();
            }
        }

        /// <summary>
        /// Only alpha is replaced; the image's RGB stays as it was.
        /// </summary>
        private void SetAlpha(float a) {
            Color c = image.color;
            c.a = a;
            image.color = c;
        }
    }
}
