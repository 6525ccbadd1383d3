/*
 * Fills the purchase-info panel once at Start with free, paid and combined gold counts read from
 * GameData, plus headings and a message text looked up in MenuMsgTextHolder.
 */
using UnityEngine;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
	public class PurchaseInfoManager : MonoBehaviour
	{
		[SerializeField]
		private Text freeGoldCounter;
		[SerializeField]
		private Text purchaseGoldCounter;
		[SerializeField]
		private Text totalGoldCounter;
		[SerializeField]
		private Text paidItemHeadText;
		[SerializeField]
		private Text freeItemHeadText;
		[SerializeField]
		private Text totalItemHeadText;
		[SerializeField]
		private Text msgText;

		private void Start()
		{
			SetPurchaseInfo();
		}

		private void SetPurchaseInfo()
		{
			int free = 0;
			int purchase = 0;

			// Both counts are read fresh from GameData each call, so reopening the panel reflects
			// the latest saved values.
			free = SingletonMonoBehaviour<GameData>.Instance.GetItemFreeGoldCount();
			purchase = SingletonMonoBehaviour<GameData>.Instance.GetItemPurchaseCount();

			// The total is the plain sum; for example 120 free and 30 paid show 150.
			int total = free + purchase;

			// All three counters use the same format key, so they differ only in the number
			// inserted.
			freeGoldCounter.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoCountFormat"), free);
			purchaseGoldCounter.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoCountFormat"), purchase);
			totalGoldCounter.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoCountFormat"), total);

			paidItemHeadText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoPaidItemHead");
			freeItemHeadText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoFreeItemHead");
			totalItemHeadText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoTotalItemHead");

			msgText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PurchaseInfoMsg1");
		}

	}

}
