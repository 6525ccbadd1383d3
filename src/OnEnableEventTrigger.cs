/*
 * Raises OnEnableEvent each time this component becomes enabled, including its first activation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LORBEVIA
{
    public class OnEnableEventTrigger : MonoBehaviour
    {
        public UnityEvent OnEnableEvent;

        void OnEnable() {
            OnEnableEvent.Invoke();
        }
    }
}
