using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// ScreenToWorldCoverter.
	/// </summary>
    public class ScreenToWorldCoverter : MonoBehaviour
    {
		/// <summary>
		/// Raises the start event.
		/// </summary>
        private void Start()
        {
            var rect = this.GetComponent<RectTransform>();
            var pos = this.GetWorldPositionFromRectPosition(rect);

            Utility.DebugLog("[Name] " + this.gameObject.name + "\n" + "[Pos] " + pos);
        }

		/// <summary>
		/// Gets the world position from rect position.
		/// </summary>
		/// <returns>The world position from rect position.</returns>
		/// <param name="rect">Rect.</param>
		private Vector3 GetWorldPositionFromRectPosition(RectTransform rect)
		{
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rect.position);
			Vector3 worldPos = Vector3.zero;

			RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPos, Camera.main, out worldPos);
			
			return worldPos;
		}

    }
}
