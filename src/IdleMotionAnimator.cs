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
			var iTaweenHash = new Hashtable();
			iTaweenHash.Add("x", to.x);
			iTaweenHash.Add("y", to.y);
			iTaweenHash.Add("time", time);
			iTaweenHash.Add("islocal", true);
			iTaweenHash.Add("easetype", easeType);

			if(!string.IsNullOrEmpty(callback))
			{
				iTaweenHash.Add("oncompletetarget", this.gameObject);
				iTaweenHash.Add("oncomplete", callback);
			}

			iTween.ScaleTo(this.gameObject, iTaweenHash);
		}
	}
}
