/*
 * Applies a fixed sortOrder to a SpriteRenderer found on this object or else in its children, or
 * to a given SortingGroup.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace LORBEVIA
{
	public class SortOrderSetter : MonoBehaviour
	{
		private SpriteRenderer spriteRenderer = null;
		public SpriteRenderer Renderer{ get{return spriteRenderer;} }

		[SerializeField] private int sortOrder = 20;

		void Start()
		{
			SetRendererObj(gameObject);
			SetSortOrder();
		}

		public void SetRendererObj(GameObject obj)
		{
			spriteRenderer = obj.GetComponent<SpriteRenderer>();
			if(spriteRenderer == null)
			{
				spriteRenderer = obj.GetComponentInChildren<SpriteRenderer>();
			}
		}

		public void SetRenderer(SpriteRenderer renderer)
		{
			spriteRenderer = renderer;
		}

		public void SetSortOrder(SortingGroup group)
		{
			group.sortingOrder = sortOrder;
		}

		public void SetSortOrder()
		{
			// Does nothing when no renderer was found; SetRenderer or SetRendererObj can supply
			// one before calling again.
			if(spriteRenderer != null)
			{
				spriteRenderer.sortingOrder = sortOrder;
			}
		}
	}
}
