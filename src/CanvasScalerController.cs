/*
 * On start, switches the CanvasScaler to match width when the screen is taller than the 1080 by
 * 1920 reference. For example, 1080x2340 gives 2.17, which is more than 1.78.
 */
namespace LORBEVIA
{
	using UnityEngine;
	using UnityEngine.UI;

	public class CanvasScalerController : MonoBehaviour
	{
		private float width = 1080.0f;
		private float height = 1920.0f;

		private void Start()
		{
			CanvasScaler canvasScaler = GetComponent<CanvasScaler>();

			if (((float)Screen.height / Screen.width) > (height / width))
			{
				canvasScaler.matchWidthOrHeight = 0;
			}
		}
	}
}
