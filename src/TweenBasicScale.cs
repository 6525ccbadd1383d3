/*
 * Resets the scale to from, then starts an iTween scale toward to with the configured time, ease
 * and loop type; by default it ping-pongs between the two. It runs on Start when isPlayOnStart is
 * set, and on each StartScaleTo call.
 */
namespace LORBEVIA
{
	using System.Collections;
	using UnityEngine;

	public class TweenBasicScale : MonoBehaviour
	{
		[SerializeField]
		private bool isPlayOnStart;
		[SerializeField]
		private Vector3 from = Vector3.one;
		[SerializeField]
		private Vector3 to = Vector3.one;
	
		[SerializeField]
		private float time = 1.0f;

		[SerializeField]
		private iTween.EaseType easeType = iTween.EaseType.linear;
		[SerializeField]
		private iTween.LoopType loopType = iTween.LoopType.pingPong;

		// Use this for initialization
		private void Start()
		{
			if (this.isPlayOnStart)
			{
				StartScaleTo();
			}
		}

		public void StartScaleTo()
		{
			// Setting the start scale first makes each call begin from from rather than the
			// current size.
			transform.localScale = this.from;

			Hashtable param = new Hashtable();
			param.Add("scale", to);
			param.Add("time", time);
			param.Add("easetype", this.easeType);
			param.Add("looptype", loopType);

			iTween.ScaleTo(this.gameObject, param);
		}
	}
}
