/*
 * Hands out effect instances, reusing the first inactive pooled one, otherwise creating a new one
 * until poolMax exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class RecycleEffectPool : MonoBehaviour
	{
		[SerializeField] private GameObject effectPrefab = null;
		[SerializeField] private int poolMax = 20;

		private List<GameObject> effectPool = new List<GameObject>();

		public GameObject GetEffectObj(Transform parent)
		{
			var recycleObj = GetRecycleObj();

			if(recycleObj != null)
			{
				// Reparented keeping its world position, unlike a new instance.
				recycleObj.transform.SetParent(parent);
				recycleObj.SetActive(true);
				return recycleObj;
			}

			// With the pool full and all active, the first pooled object is always taken; toggling
			// it off and on restarts it under the new parent.
			if(IsPoolMax())
			{
				recycleObj = effectPool[0];
				recycleObj.SetActive(false);
				recycleObj.transform.SetParent(parent);
				recycleObj.SetActive(true);
				return recycleObj;
			}

			var effect = Instantiate(effectPrefab, parent, false);
			effectPool.Add(effect);
			return effect;
		}

		private GameObject GetRecycleObj()
		{
			foreach(var effect in effectPool)
			{
				if(effect.activeInHierarchy == false)
				{
					return effect;
				}
			}
			return null;
		}

		private bool IsPoolMax()
		{
			return effectPool.Count >= poolMax;
		}
	}
}
