/*
 * Opens and closes a dialog with iTween scale tweens that ignore time scale, and fades an optional
 * CanvasGroup on close. Each enable scales from startScale to idleScale with child buttons
 * disabled, and OpenAnimationFinished turns them back on when the tween completes. Close scales to
 * finishScale and fades alpha from 1 to 0. Its completion method, AnimationFinished, stops this
 * object's tweens and raises OnClosed. iTween reaches the completion and update methods by their
 * string names, so renaming any of them breaks the sequence.
 */
namespace LORBEVIA
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class DialogTweenScaler : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private Vector3 startScale = Vector3.zero;
		[SerializeField]
		private Vector3 idleScale = Vector3.one;
		[SerializeField]
		private Vector3 finishScale = Vector3.zero;

		[SerializeField]
		private float openAnimTime = 0.3f;
		[SerializeField]
		private float closeAnimTime = 0.25f;

		[SerializeField]
		private iTween.EaseType easeType = iTween.EaseType.linear;

		/// <summary>
		/// Child buttons are collected once, on the first enable, and reused after that.
		/// </summary>
		private Button[] buttons = null;

		public UnityEngine.Events.UnityEvent OnClosed;

		public void Close()
		{
			ScaleTo(transform.localScale, this.finishScale, this.closeAnimTime, "AnimationFinished");
			SetButtonEnable(false);

			if (canvasGroup)
			{
				FadeTo(1.0f, 0.0f, this.closeAnimTime);
			}
		}

		private void OnEnable()
		{
			if (this.buttons == null)
			{
				this.buttons = GetComponentsInChildren<Button>();
			}

			ScaleTo(this.startScale, this.idleScale, this.openAnimTime, "OpenAnimationFinished");
			SetButtonEnable(false);

			if (canvasGroup)
			{
				// Alpha is reset to fully opaque on open, since a previous close leaves it at 0.
				FadeUpdate(1.0f);
			}
		}

		private void ScaleTo(Vector3 from, Vector3 to, float time, string callback = "")
		{
			transform.localScale = from;

			Hashtable param = new Hashtable();
			param.Add("scale", to);
			param.Add("time", time);
			param.Add("easetype", this.easeType);
			param.Add("ignoretimescale", true);

			// With no callback name, iTween sends no completion message.
			if (!string.IsNullOrEmpty(callback))
			{
				param.Add("oncomplete", callback);
				param.Add("oncompletetarget", this.gameObject);
			}

			iTween.ScaleTo(this.gameObject, param);
		}

		private void FadeTo(float from, float to, float time)
		{
			Hashtable param = new Hashtable();
			param.Add("from", from);
			param.Add("to", to);
			param.Add("time", time);
			param.Add("easetype", this.easeType);
			param.Add("ignoretimescale", true);
			// iTween passes each interpolated value to FadeUpdate by name.
			param.Add("onupdate", "FadeUpdate");
			param.Add("onupdatetarget", this.gameObject);

			iTween.ValueTo(this.gameObject, param);
		}
	
		private void FadeUpdate(float alpha)
		{
			this.canvasGroup.alpha = alpha;
		}

		private void OpenAnimationFinished()
		{
			SetButtonEnable(true);
		}

		private void AnimationFinished()
		{
			// Stops the remaining tweens on this object, such as the fade, before listeners run.
			iTween.Stop(this.gameObject);
			this.OnClosed.Invoke();
		}

		private void SetButtonEnable(bool isEnable)
		{
			if (this.buttons == null)
			{ 
				return;
			}

			foreach (Button button in this.buttons)
			{
				button.enabled = isEnable;
			}
		}
	}
}
