/*
 * Shows the two gacha offers. The first is a free service gacha unlocked by watching a rewarded
 * ad. The second is a paid gacha costing gold for a fixed number of draws set in the Inspector.
 * Declining the service offer opens the paid offer. Accepting either one passes the draw to
 * GachaManager, which does its own ticket and balance checks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class GachaConnector : MonoBehaviour
	{
		static private readonly string PaidGachaHeader = "PaidGachaHeader";
		static private readonly string PaidGachaMsg = "PaidGachaMsg";
		static private readonly string ServiceGachaMsg = "ServiceGachaMsg1";

		[SerializeField]
		private GachaManager gachaManager;
		[SerializeField]
		private int lotteryCount = 0;


		/// <summary>
		/// サービスガチャダイアログ表示
		/// </summary>
		public void CreateServiceGachaMsg()
		{
			DialogElement ele = new DialogElement();
			string headerMsg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(PaidGachaHeader);
			ele.header = headerMsg;
			string bodyMsg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(ServiceGachaMsg);
			ele.body = bodyMsg;
			ele.callback = this.OnClickedServiceGachaMsg;

			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		/// <summary>
		/// サービスガチャ確認ダイアログイベント
		/// </summary>
		private void OnClickedServiceGachaMsg(int idx)
		{
			// A positive index accepts the ad offer. Any other index, including a cancel, falls
			// through to the paid gacha dialog.
			if (idx > 0)
			{
				// Checks that an ad is ready before starting, so the player sees a notice instead
				// of starting a sequence that would end silently in GachaManager.
				if (!SingletonMonoBehaviour<MovieReward>.Instance.IsReady(MovieReward.Zone.Gacha))
				{
					// ガチャ抽選不可なのでアナウンスだけして帰る
					CreateAdvertisementOutDialog();
					return;
				}
				// Always requests exactly one service draw.
				gachaManager.LotteryService(1);
			}
			else
			{
				CreatePaidGachaMsg();
			}
		}


		/// <summary>
		/// 広告提供切れダイアログ表示
		/// </summary>
		private void CreateAdvertisementOutDialog()
		{
			DialogElement ele = new DialogElement();
			ele.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("FreeGachaIgnoreMsgTitle");
			ele.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("FreeGachaIgnoreMsgBody");

			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(ele);
		}


		/// <summary>
		/// 有料ガチャダイアログ表示
		/// </summary>
		public void CreatePaidGachaMsg()
		{
			DialogElement ele = new DialogElement();
			string headerMsg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(PaidGachaHeader);
			ele.header = headerMsg;
			string bodyMsg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(PaidGachaMsg);
			// The price is the per-draw gold requirement times lotteryCount. For example, a
			// per-draw requirement of 30 and a lotteryCount of 10 give 300, which goes into the
			// body as argument 0, with 10 as argument 1.
			int needGold = SingletonMonoBehaviour<GameData>.Instance.GetRequiredGachaGoldCount() * lotteryCount;
			ele.body = string.Format(bodyMsg, needGold, lotteryCount);
			ele.callback = this.OnClickedPaidGachaMsg;

			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		/// <summary>
		/// 有料ガチャ確認ダイアログイベント
		/// </summary>
		private void OnClickedPaidGachaMsg(int idx)
		{
			if (idx > 0)
			{
				// Declining the paid dialog does nothing more; only a positive index sends the
				// purchase.
				gachaManager.LotteryPurchase(lotteryCount);
			}
		}
	}
}
