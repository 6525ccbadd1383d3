/*
 * Fires a single Animator trigger from a UI event; the trigger's name and the target Animator are
 * both set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
    public class AnimatorTriggerSetter : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private string triggerName = string.Empty;

        // Inspector の UI から呼ばれます
        public void SetTrigger()
        {
            // An empty triggerName is passed on unchanged, so the Animator receives a trigger with
            // an empty name.
            animator.SetTrigger(triggerName);
        }
    }
}
