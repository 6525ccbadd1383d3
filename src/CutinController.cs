/*
 * Shows the cut-in, plays its sound and reports IsOnAnimation as true until something calls
 * OnFinishedAnimation.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace LORBEVIA
{
	public class CutinController : MonoBehaviour
	{
		[SerializeField] private SimpleSoundPlayer soundPlayer = null;
		private SortingGroup sortingGroup = null;

		private bool isOnAnimation = false;
		public bool IsOnAnimation{get{return isOnAnimation;}}

		public void SetSortOrder(int order)
		{
			// The SortingGroup is fetched on the first call and reused afterwards.
			if(sortingGroup == null)
			{
				sortingGroup = GetComponent<SortingGroup>();
			}
			sortingGroup.sortingOrder = order;
		}

		public void StartCutin()
		{
			gameObject.SetActive(true);

			isOnAnimation = true;
			soundPlayer.PlaySE();
		}

		public void OnFinishedAnimation()
		{
			isOnAnimation = false;
		}
	}
}
