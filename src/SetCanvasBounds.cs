/*
 * At start, stretches this RectTransform's anchors over the full screen rectangle. Because that
 * rectangle is the whole screen, the anchors come out as (0,0) to (1,1), and the horizontal ones
 * are forced to 0 and 1 in any case.
 */
namespace LORBEVIA
{
	using UnityEngine;

	public class SetCanvasBounds : MonoBehaviour
	{	   
		private Rect GetSafeArea()
		{
			var x = 0f;
			var y = 0f;
			var w = Screen.width;
			var h = Screen.height;

			return new Rect(x, y, w, h);
		}

		void Start()
		{
			ApplySafeArea(GetSafeArea());
		}

		void ApplySafeArea(Rect area)
		{
			RectTransform Panel = GetComponent<RectTransform>();
			// Calculate the new anchors
			var pos = area.position;
			var max = area.position + area.size;

			// Converts pixels to anchor fractions; 1080 out of a 1080 width gives 1.
			pos.x /= Screen.width;
			pos.y /= Screen.height;
			max.x /= Screen.width;
			max.y /= Screen.height;

			pos.x = 0f;
			max.x = 1f;

			Panel.anchorMin = pos;
			Panel.anchorMax = max;
		}
	}
}
