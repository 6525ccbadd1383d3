/*
 * Runs the OnFinished callbacks once, clears them, then destroys its own object.
 */
using UnityEngine;

namespace LORBEVIA {
    public class GachaUnitEventReciver : MonoBehaviour {
        public System.Action OnFinished;

        public void OnAnimationFinished() {
            if (OnFinished != null) {
                OnFinished();
            }
            OnFinished = null;
            Destroy(gameObject);
        }
    }
}
