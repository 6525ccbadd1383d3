/*
 * Raises the inspector-assigned onPointerEnter event whenever the EventSystem reports the pointer
 * entering this object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LORBEVIA
{
	public class PointerChecker : MonoBehaviour, IPointerEnterHandler
	{
		//-- Event
		public UnityEvent onPointerEnter = null;

		public void OnPointerEnter(PointerEventData eventData)
		{
			onPointerEnter.Invoke();
		}
	}
}
