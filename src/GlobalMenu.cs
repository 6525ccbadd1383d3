/*
 * Wakes the purchasing singleton when the global menu starts.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class GlobalMenu : MonoBehaviour
	{
		private void Start()
		{
			SingletonMonoBehaviour<BootPurchaser>.Instance.WakeupPurchaser();
		}

		private void Update()
		{
		}
	}
}
