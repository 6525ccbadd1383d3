/*
 * Shows a text panel for a set time. SetText activates it, sets the child Text's content and
 * alignment, resets the countdown and tweens the height from 0 to full over 0.4 seconds. Update
 * hides the object when the timer runs out, and Invisible hides it at once.
 */
namespace LORBEVIA
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class TextFlame : MonoBehaviour
	{
		private Text flameText;
		private float timer;

		public void SetText(string text, float visibleTime, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			gameObject.SetActive(true);

			if (flameText == null)
			{
				// The child Text is looked up once and cached.
				flameText = GetComponentInChildren<Text>();
			}

			flameText.alignment = anchor;
			flameText.text = text;
			timer = visibleTime;
			StartExpansion();
		}

		public void Invisible()
		{
			gameObject.SetActive(false);
		}

		private void Update()
		{
			// Update runs only while the object is active, so the countdown pauses while it is
			// hidden.
			timer -= Time.deltaTime;

			if (timer <= 0.0f)
			{
				gameObject.SetActive(false);
			}				
		}

		private void StartExpansion()
		{
			Vector3 scale = gameObject.transform.localScale;
			scale.y = 0.0f;
			gameObject.transform.localScale = scale;

			Hashtable param = new Hashtable();
			param.Add("x", 1.0f);
			param.Add("y", 1.0f);
			param.Add("time", 0.4f);
			iTween.ScaleTo(gameObject, param);
		}
	}
}
