/*
 * Switches on the assigned purchaser object when WakeupPurchaser is called.
 */
using UnityEngine;

namespace LORBEVIA {
	/// <summary>
	/// Purchaserを起動する。起動タイミングがコントロール出来ないので
	/// 今は必ず起動するオブジェクトにアタッチしておく
	/// </summary>
	public class BootPurchaser : SingletonMonoBehaviour<BootPurchaser> {
		[SerializeField] GameObject purchaserObject;

		public void WakeupPurchaser() {
			purchaserObject.SetActive(true);
		}
	}
}
