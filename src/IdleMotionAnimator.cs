/*
 * Loops scale tweens: each entry in animations tweens the local x and y scale toward the expand or
 * contract target. iTween's completion message then calls OnCompleteAnim, which moves to the next
 * entry and plays it, wrapping at the end. StartAnim restarts the cycle from the first entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class IdleMotionAnimator : MonoBehaviour
	{
		public enum AnimationType{
			Expand,Contract
		}

		[SerializeField] protected AnimationType[] animations = null;
		int currentAnimIndex = 0;

		[SerializeField] Vector2 expandScale = new Vector2(1.2f, 1.0f);
		[SerializeField] Vector2 contractScale = new Vector2(1.0f, 1.2f);

		[SerializeField] float scalingTime = 1.0f;
		[SerializeField] iTween.EaseType easeType = iTween.EaseType.linear;
		
		public void StartAnim()
		{
			currentAnimIndex = 0;
			PlayAnim();
		}

		void Start()
		{
			StartAnim();
		}

		void PlayAnim()
		{
			switch(animations[currentAnimIndex])
			{
				case AnimationType.Contract:
					Contract();
					break;

				case AnimationType.Expand:
					Expand();
					break;
			}
		}

		void OnCompleteAnim()
		{
			var animCount = animations.Length;
			// Adding animCount does not change the result for a non-negative index; with two
			// entries the order runs 0, 1, 0. The array needs at least one entry.
			currentAnimIndex = (currentAnimIndex + 1 + animCount) % animCount;
			PlayAnim();
		}

		void Expand()
		{
			ScaleAnim(expandScale, scalingTime, easeType, "OnCompleteAnim");
		}

		void Contract()
		{
			ScaleAnim(contractScale, scalingTime, easeType, "OnCompleteAnim");
		}

		void ScaleAnim(Vector2 to, float time, iTween.EaseType easeType, string callback = "")
		{
			var iTweenHash = new Hashtable();
			iTweenHash.Add("x", to.x);
			iTweenHash.Add("y", to.y);
			iTweenHash.Add("time", time);
			iTweenHash.Add("islocal", true);
			iTweenHash.Add("easetype", easeType);

			if(!string.IsNullOrEmpty(callback))
			{
				iTweenHash.Add("oncompletetarget", this.gameObject);
				iTweenHash.Add("oncomplete", callback);
			}

			iTween.ScaleTo(this.gameObject, iTweenHash);
		}
	}
}
