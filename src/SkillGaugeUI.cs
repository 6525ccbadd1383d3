/*
 * Updates a gauge and shows the skill button only when the current value has reached the maximum.
 */
namespace LORBEVIA
{
	using UnityEngine;
	using UnityEngine.UI;

	public class SkillGaugeUI : MonoBehaviour
	{
		[SerializeField] private Button skillButton;
		[SerializeField] private GaugeSetter gauge;

		public void UpdateGauge(float max, float current)
		{
			this.gauge.SetGauge(max, current);

			bool isActive = this.skillButton.IsActive();
			// Toggles the button only when its state differs from the target; with max 100,
			// current 100 shows it and current 40 hides it.
			if (isActive != (max <= current))
			{
				this.skillButton.gameObject.SetActive(!isActive);
			}
		}
	}
}
