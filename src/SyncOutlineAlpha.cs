/*
 * Each frame copies the Text's alpha onto its Outline's effect color, so the outline fades with
 * the text but keeps its own RGB; both components must be on this object.
 */
namespace LORBEVIA
{
	using UnityEngine;
	using UnityEngine.UI;

	public class SyncOutlineAlpha : MonoBehaviour
	{
		private Text text;
		private Outline outline;

		private void Start()
		{
			this.text = GetComponent<Text>();
			this.outline = GetComponent<Outline>();
		}

		private void Update()
		{
			var color = this.outline.effectColor;
			color.a = this.text.color.a;
			this.outline.effectColor = color;
		}
	}
}
