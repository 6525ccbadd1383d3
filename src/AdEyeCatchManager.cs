/*
 * Builds, plays and removes a pair of intro and outro animation objects picked by index from a
 * serialized table, for use around an ad. The caller first runs InstantiateAnim to create both
 * objects hidden under the target parent. PlayInAnim and PlayOutAnim then each show one object,
 * start its animator state and switch the background music, and DestroyAnim ends the cycle.
 * RequestSkip sets the skip flag and each play call clears it, so callers can poll IsRequestSkip
 * alongside the exposed animators. Every call must get the same index, because each reads its own
 * table entry.
 */
namespace LORBEVIA
{
	using UnityEngine;

	public class AdEyeCatchManager : MonoBehaviour
	{
		[SerializeField]
		private AdEyeCatchTableData adEyeCatchTableData;
		[SerializeField]
		private Transform targetParent;
		[SerializeField]
		private GameObject skipButton;

		private GameObject inAnimGameObj;
		private GameObject outAnimGameObj;
		private Animator inAnim;
		private Animator outAnim;

		/// <summary>
		/// Set by RequestSkip and reset by both play methods, so a skip pressed during the intro
		/// does not carry over into the outro.
		/// </summary>
		private bool isRequestSkip;

		public GameObject InAnimGameObj { get { return this.inAnimGameObj; } }
		public GameObject OutAnimGameObj { get { return this.outAnimGameObj; } }
		public Animator InAnim { get { return this.inAnim; } }
		public Animator OutAnim { get { return this.outAnim; } }
		public bool IsRequestSkip { get { return this.isRequestSkip; } }

		public void RequestSkip()
		{
			this.isRequestSkip = true;
		}

		/// <summary>
		/// With N entries, the valid indexes for the other methods are 0 to N-1.
		/// </summary>
		public int GetEyeCatchNum()
		{
			return this.adEyeCatchTableData.table.Length;
		}

		public void InstantiateAnim(int eyeCatchIndex)
		{
			// inAnim
			this.inAnimGameObj = UnityEngine.Object.Instantiate(this.adEyeCatchTableData.table[eyeCatchIndex].inAnimPrefab);
			this.inAnim = this.inAnimGameObj.GetComponent<Animator>();
			this.inAnimGameObj.transform.SetParent(this.targetParent);
			this.inAnimGameObj.transform.localPosition = Vector3.zero;
			// SetParent keeps world scale by default, so the prefab's own local scale is copied
			// back to keep its authored size under the target parent.
			this.inAnimGameObj.transform.localScale = this.adEyeCatchTableData.table[eyeCatchIndex].inAnimPrefab.transform.localScale;
			// Both objects start hidden and are activated only by the play methods.
			this.inAnimGameObj.SetActive(false);

			// outAnim
			this.outAnimGameObj = UnityEngine.Object.Instantiate(this.adEyeCatchTableData.table[eyeCatchIndex].outAnimPrefab);
			this.outAnim = this.outAnimGameObj.GetComponent<Animator>();
			this.outAnimGameObj.transform.SetParent(this.targetParent);
			this.outAnimGameObj.transform.localPosition = Vector3.zero;
			this.outAnimGameObj.transform.localScale = this.adEyeCatchTableData.table[eyeCatchIndex].outAnimPrefab.transform.localScale;
			this.outAnimGameObj.SetActive(false);

			// The skip button is optional; a missing reference is simply skipped here and in the
			// other methods.
			if (this.skipButton)
			{
				this.skipButton.SetActive(false);
			}
		}

		public void PlayInAnim(int eyeCatchIndex)
		{
			this.isRequestSkip = false;

			if (this.skipButton)
			{
				this.skipButton.SetActive(true);
			}
			this.outAnimGameObj.SetActive(false);
			this.inAnimGameObj.SetActive(true);
			this.inAnim.Play(this.adEyeCatchTableData.table[eyeCatchIndex].inAnimStateName);

			// If the prefab also carries an AnimatorPauseController, that controller is told to
			// play the same state as the Animator.
			var inAnimController = this.inAnimGameObj.GetComponent<AnimatorPauseController>();
			if (inAnimController)
			{
				inAnimController.Play(this.adEyeCatchTableData.table[eyeCatchIndex].inAnimStateName);
			}

			SingletonMonoBehaviour<BGMPlayer>.Instance.Play(this.adEyeCatchTableData.table[eyeCatchIndex].inBGMName, 0.0f, 0.0f, 0.0f, false);
		}

		public void PlayOutAnim(int eyeCatchIndex)
		{
			this.isRequestSkip = false;

			if (this.skipButton)
			{
				this.skipButton.SetActive(true);
			}
			this.inAnimGameObj.SetActive(false);
			this.outAnimGameObj.SetActive(true);
			this.outAnim.Play(this.adEyeCatchTableData.table[eyeCatchIndex].outAnimStateName);

			var outAnimController = this.outAnimGameObj.GetComponent<AnimatorPauseController>();
			if (outAnimController)
			{
				outAnimController.Play(this.adEyeCatchTableData.table[eyeCatchIndex].outAnimStateName);
			}

			// The intro music is stopped before the outro music starts.
			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.0f);
			SingletonMonoBehaviour<BGMPlayer>.Instance.Play(this.adEyeCatchTableData.table[eyeCatchIndex].outBGMName, 0.0f, 0.0f, 0.0f, false);
		}

		public void DestroyAnim()
		{
			if (this.skipButton)
			{
				this.skipButton.SetActive(false);
			}

			UnityEngine.Object.Destroy(this.inAnimGameObj);
			UnityEngine.Object.Destroy(this.outAnimGameObj);
			// The references are nulled after Destroy, so InstantiateAnim must run again before
			// either play method is used.
			this.inAnimGameObj = null;
			this.outAnimGameObj = null;
			this.inAnim = null;
			this.outAnim = null;
		}
	}
}
