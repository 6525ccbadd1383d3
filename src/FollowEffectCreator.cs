/*
 * Spawns one effect from a prefab under a given parent and, for followTime seconds, moves it each
 * frame to a target's position. Calling CreateEffect again destroys the previous effect and
 * restarts the follow coroutine. In screen-space mode, the target position is converted through
 * the main camera and z is set to 0. The effect is also destroyed along with this component.
 */
namespace LORBEVIA
{
	using System.Collections;
	using UnityEngine;

	public class FollowEffectCreator : MonoBehaviour
	{
		[SerializeField]
		private GameObject effectPrefab;

		[SerializeField]
		private int effectSortOrder = 1000;
		[SerializeField]
		private float followTime = 10;

		private Transform follow = null;
		private bool isScreenSpace = false;

		private GameObject backEffect;

		public void CreateEffect(Transform parent, Transform follow, bool isScreenSpace)
		{
			if (this.effectPrefab == null)
			{
				return;
			}

			this.follow = follow;
			this.isScreenSpace = isScreenSpace;

			if (this.backEffect != null)
			{
				UnityEngine.Object.Destroy(this.backEffect);
			}

			this.backEffect  = UnityEngine.Object.Instantiate(this.effectPrefab, parent, false);
			// Uses the root renderer if there is one, otherwise the first renderer found in the
			// children, so the effect draws at effectSortOrder.
			Renderer renderer = this.backEffect.GetComponent<Renderer>();
			if (renderer == null)
			{
				renderer = this.backEffect.GetComponentInChildren<Renderer>();
			}
			if (renderer)
			{
				renderer.sortingOrder = this.effectSortOrder;
			}

			// The coroutine is started by name so it can be stopped by name here and in OnDestroy.
			StopCoroutine("Follow");
			StartCoroutine("Follow");
		}

		private IEnumerator Follow()
		{
			if (this.backEffect == null || this.follow == null)
			{
				yield break;
			}

			float t = this.followTime;
			while (t > 0.0f)
			{
				t -= Time.deltaTime;

				Vector3 pos = this.follow.position;
				if (this.isScreenSpace)
				{
					pos = Camera.main.ScreenToWorldPoint(pos);
					pos.z = 0f;
				}

				this.backEffect.transform.position = pos;

				// Once followTime runs out, the effect stays at its last position and is not
				// destroyed.
				yield return null;
			}
		}

		private void OnDestroy()
		{
			StopCoroutine("Follow");
			if (this.backEffect != null)
			{
				UnityEngine.Object.Destroy(this.backEffect);
			}
		}
	}
}
