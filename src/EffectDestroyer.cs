/*
 * Destroys its effect object when the OnAnimationFinished animation event fires, unless isDestroy
 * is turned off in the inspector.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class EffectDestroyer : MonoBehaviour
    {
        [SerializeField]
        private bool isDestroy = true;

        public void OnAnimationFinished()
        {
            if (isDestroy)
            {
                Destroy(gameObject);
            }
        }
    }
}
