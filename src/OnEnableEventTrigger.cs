using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PPSFramework;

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
