/*
 * Sits on each registered button and forwards its pointer down and pointer up events to the
 * delegates that ExclusiveButtonAdapter assigns; a null delegate drops the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace LORBEVIA
{
    public class ExclusiveButtonTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public OnPointerDownCallback onPointerDown;
        public OnPointerUpCallback onPointerUp;

        public delegate void OnPointerDownCallback(PointerEventData eventData);
        public delegate void OnPointerUpCallback(PointerEventData eventData);

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null)
            {
                onPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null)
            {
                onPointerUp(eventData);
            }
        }

        /// <summary>
        /// Clears both delegates so the destroyed trigger keeps no reference to the adapter's
        /// handlers.
        /// </summary>
        void OnDestroy()
        {
            onPointerUp = null;
            onPointerDown = null;
        }
    }
}
