/*
 * Makes sure the scene has an EventSystem. On Awake, when none is found, it builds one with a
 * StandaloneInputModule that is forced active and uses the serialized submit and cancel names. It
 * then always destroys its own GameObject, so it acts only once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LORBEVIA
{
    public class EventSystemChecker : MonoBehaviour
    {
        [SerializeField]
        private string submitButton = "Submit";

        [SerializeField]
        private string cancelButton = "Cancel";

        void Awake()
        {
            var eventSystem = Utility.FindComponent<EventSystem>();
            if (eventSystem == null)
            {
                var obj = new GameObject("EventSystem");
                obj.AddComponent<EventSystem>();
                var input = obj.AddComponent<StandaloneInputModule>();
                input.forceModuleActive = true;
                input.submitButton = submitButton;
                input.cancelButton = cancelButton;
            }

            GameObject.Destroy(gameObject);
        }
    }
}
