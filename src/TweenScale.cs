/*
 * Gives the object a punch-scale bounce with iTween, by default once on Start. TweenPunchScale
 * first stops any tween already on the object, so a repeated call restarts the bounce instead of
 * stacking.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
	//ポコっとはねて、小さくなります
    public class TweenScale : MonoBehaviour {
        [SerializeField] private float time = 1.0f;
        [SerializeField] private Vector3 scale = new Vector3(1.4f, 1.4f, 0.0f);
        [SerializeField] private bool isPlayOnStart = true;
        // Use this for initialization
        void Start() {
            if (isPlayOnStart) {
                TweenPunchScale();
            }
        }

        public void TweenPunchScale() {
            iTween.Stop(this.gameObject);
            iTween.PunchScale(this.gameObject, scale, time);
        }
    }
}
