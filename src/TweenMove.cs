/*
 * Moves the object from a set start position to a target with iTween.MoveTo, in local or world
 * space as isLocal chooses. It loops ping-pong by default and can ignore Time.timeScale, so it
 * keeps moving while time is scaled to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
    public class TweenMove : MonoBehaviour {
        [SerializeField] private bool isIgnoreTimeScale;
        [SerializeField] private float time = 1.0f;
        [SerializeField] private Vector3 from = Vector3.zero;
        [SerializeField] private Vector3 to = Vector3.zero;

        [SerializeField] private bool isLocal = true;
        [SerializeField] private iTween.EaseType easeType = iTween.EaseType.linear;
        [SerializeField] private iTween.LoopType loopType = iTween.LoopType.pingPong;

        void Start() {
            StartMove();
        }

        private void StartMove() {
            // The start is set in the same space as the tween, so that from and to are measured
            // alike.
            if (isLocal) {
                transform.localPosition = from;
            } else {
                transform.position = from;
            }

            Hashtable ht = new Hashtable();
            ht.Add("time", time);
            ht.Add("position", to);
            ht.Add("islocal", isLocal);
            ht.Add("easetype", easeType);
            ht.Add("looptype", loopType);
            ht.Add("ignoretimescale", isIgnoreTimeScale);
            iTween.MoveTo(this.gameObject, ht);
        }
    }
}
