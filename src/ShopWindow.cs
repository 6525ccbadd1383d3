/*
 * Runs the coin shop and the special-item purchase, either as a full shop window or, when
 * specialItemObject is unassigned, as the home-screen entry point. A purchase first posts
 * receipt/list, totals this month's receipts plus the price of the item being bought, and blocks
 * the sale with a dialog when the user's age-band limit would be reached. Only then is a listener
 * added to Purchaser.purchaseEvent and BuyProductID called. The listener removes all listeners,
 * refreshes tickets and shows a completion dialog. The special item continues to a full
 * asset-bundle download and, on success, turns special mode on, saves and reloads scenes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using static LORBEVIA.ServerDataBaseFormat;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace LORBEVIA
{
	public class ShopWindow : MonoBehaviour
	{

		[SerializeField]
		private MessageDialogCreator excessDialogCreator;
		[SerializeField]
		private GameObject specialItemObject;
		[SerializeField]
		private string specialItemId;
		[SerializeField]
		private GameObject specialItemDialogObject;      //prefab
		[SerializeField]
		private Text[] numTexts;
		[SerializeField]
		private Text[] priceTexts;
		[SerializeField]
		private SceneList reloadSceneList;
		[SerializeField]
		private string ageVerficationScene = "AgeVerfication";

		/// <summary>
		/// Written by OnCompleteSendReceiptList and read by PurchaseProc once the receipt request
		/// has finished.
		/// </summary>
		private bool isExcessRestriction;
		private bool isRunning;
		/// <summary>
		/// Handshake between SendReceiptList's callbacks and PurchaseProc's polling loop;
		/// isCompleteSendFailure says whether that finish was a failure.
		/// </summary>
		private bool isCompleteSendReceiptList;
		private bool isCompleteSendFailure;
		/// <summary>
		/// Set by Purchase so the receipt callback can add this item's price to the monthly total;
		/// cleared when the purchase event fires.
		/// </summary>
		private string purchasingId = string.Empty;


		public void Purchase(string id)
		{
			if (SingletonMonoBehaviour<Purchaser>.Instance.purchaseEvent.GetPersistentEventCount() > 0)
			{
				return;
			}
			purchasingId = id;
			this.StartCoroutine(this.PurchaseProc(id));
		}
		public void PurchaseSpecialForHome()
		{
			// Without age confirmation, the verification scene is pushed and a static callback is
			// set, so the confirm dialog appears once the age is chosen.
			if (!SingletonMonoBehaviour<UserDataHolder>.Instance.IsAgeConfirmed)
			{
				SceneSequencer.AddScene(ageVerficationScene);
				AgeVerficationWindow.onFinished = this.OnAgeSelectFinish;
			}
			else
			{
				ShowSpecialItemDialog();
			}
		}

		private void OnAgeSelectFinish()
		{
			ShowSpecialItemDialog();
		}

		private bool IsHome()
		{
			return specialItemObject == null;
		}


		private void Start()
		{
			if (IsHome())
			{
				return;
			}
			// True for non-special users: the special-item offer is visible only to them, and is
			// also hidden when the first current scene is Battle.
			bool isSpecialIsActive = !SingletonMonoBehaviour<GameData>.Instance.IsSpecial();
			if (isSpecialIsActive)
			{
				if (SingletonMonoBehaviour<SceneSequencer>.Instance.CurrentSceneNames != null && SingletonMonoBehaviour<SceneSequencer>.Instance.CurrentSceneNames[0].Equals("Battle"))
					isSpecialIsActive = false;
			}

			specialItemObject.SetActive(isSpecialIsActive);
			UpdateTexts();
			// Unconfirmed users get the age verification scene pushed as soon as the full shop
			// opens.
			if (SingletonMonoBehaviour<UserDataHolder>.Instance.IsAgeConfirmed)
			{
				return;
			}
			SceneSequencer.AddScene(ageVerficationScene);
		}

		private void UpdateTexts()
		{
			if (numTexts == null)
			{
				return;
			}
			List<MasterProductData> sdmProducts = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataMasterProducts;
			// numTexts[i] is paired by index with the i-th master product. With no free count,
			// format 1 shows the paid count alone. Otherwise format 2 shows both; for example
			// purchase_count 100 and free_count 10 give arguments 100 and 10.
			for (int i = 0; i < numTexts.Length; i++)
			{
				if (sdmProducts[i].free_count <= 0)
				{
					numTexts[i].text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ShopNumFormat1"), sdmProducts[i].purchase_count);
				}
				else
				{
					numTexts[i].text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ShopNumFormat2"), sdmProducts[i].purchase_count, sdmProducts[i].free_count);
				}
			}
			for (int i = 0; i < priceTexts.Length; i++)
			{
				// priceTexts[i] shows the store price of the product at the same index in
				// Purchaser.CoinProductID.
				priceTexts[i].text = SingletonMonoBehaviour<Purchaser>.Instance.GetPriceProductID(Purchaser.CoinProductID[i]);
			}
		}
		private IEnumerator PurchaseProc(string id)
		{
			// Ignores a new purchase while the receipt check or purchase start for another is in
			// progress.
			if (isRunning)
			{
				yield break;
			}
			isRunning = true;
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
			isCompleteSendReceiptList = false;

			// Starts the receipt request, then polls every frame until one of its callbacks sets
			// isCompleteSendReceiptList.
			SendReceiptList();
			yield return null;
			while (!isCompleteSendReceiptList)
			{
				yield return null;
			}

			// Any failure in the receipt check ends here with the overlay removed and no purchase
			// started.
			if (isCompleteSendFailure)
			{
				SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
				isRunning = false;
				yield break;
			}

			// 購入処理
			if (isCompleteSendReceiptList)
			{
				// 月額上限を超えたらダイヤログ表示
				if (this.isExcessRestriction)
				{
					SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
					excessDialogCreator.CreateDialog();

					isRunning = false;
					yield break;
				}

				// The listener captures id and runs when Purchaser raises purchaseEvent with the
				// finished sku.
				SingletonMonoBehaviour<Purchaser>.Instance.purchaseEvent.AddListener((skuId) =>
				{
					Utility.DebugLog("Purchase Finish : " + skuId);
					this.purchasingId = string.Empty;

					// take is purchase_count plus free_count of the master product whose sku_id
					// matches. With 100 paid and 10 free it is 110, and it stays 0 when no product
					// matches.
					int take = 0;
					List<MasterProductData> mpd = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataMasterProducts;
					foreach (MasterProductData pd in mpd)
					{
						if (pd.sku_id == skuId)
						{
							take = pd.purchase_count + pd.free_count;
							Utility.DebugLog("### Add take : " + pd.purchase_count + ", " + pd.free_count);
						}
					}
					SingletonMonoBehaviour<GachaTicketHolder>.Instance.TicketCountUpdate();
					// Clears every listener, this one included, so the next purchase starts with a
					// fresh one.
					SingletonMonoBehaviour<Purchaser>.Instance.purchaseEvent.RemoveAllListeners();
					// The special-item branch compares the requested id, not the returned sku.
					if (id.Equals(specialItemId))
					{
						// If the user now counts as special, the offer is hidden and the save
						// written, then a dialog leads to the download. Otherwise a server error
						// dialog is shown.
						bool isSpecial = SingletonMonoBehaviour<GameData>.Instance.IsSpecial();
						if (isSpecial)
						{
							UpdateSpecial(false);
							CreatePurchaseSpecialCompletedDialog();
						}
						else
						{
							ServerConnectionHandler.ShowServerErrorDialog(0);
						}

					}
					else
					{
						CreatePurchaseCompletedDialog(take);
					}
				});

				Utility.DebugLog("## Purchase Start : " + id);
				SingletonMonoBehaviour<Purchaser>.Instance.BuyProductID(id);
			}
			// The overlay is removed as soon as BuyProductID returns; the listener above runs
			// later, outside this coroutine.
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
			isRunning = false;
			yield break;
		}

		private void SendReceiptList()
		{
			// Both flags are reset so leftovers from a previous purchase cannot end the wait
			// early.
			isCompleteSendReceiptList = false;
			isCompleteSendFailure = false;

			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			string user_id = gameData.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string appVersion = Application.version;
			string os = Utility.GetOSString();
			SendReceiptList sendReceiptList = new SendReceiptList()
			{
				time = (int)Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken
			};

			string json = JsonUtility.ToJson(sendReceiptList, true);
			string secret = gameData.serverDataSecret;
			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			handler.SendData("receipt/list", secret, user_id, time, appVersion, os, json,
			 new ServerConnectionHandler.OnComplete(this.OnCompleteSendReceiptList), new ServerConnectionHandler.OnCompleteFailure(this.OnCompleteFailure), ConnectionErrorDialogType.OkRetry_CloseClose);
		}

		private void OnCompleteSendReceiptList(string resultCode, string msg, string json)
		{
			this.isCompleteSendReceiptList = true;
			// Any result code other than 1 counts as failure and shows the server error dialog.
			if (int.Parse(resultCode) != 1)
			{
				isCompleteSendFailure = true;
				ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode));
				return;
			}
			if (json == null)
			{
				isCompleteSendFailure = true;
				return;
			}

			ResponseReceiptList responseReceiptList = JsonUtility.FromJson<ResponseReceiptList>(json);
			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			// The returned user data is applied and saved before the limit check, so the age read
			// below comes from this response.
			gameData.ApplyUserData(responseReceiptList.user);
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			// Price of the item being bought, looked up through purchasingId, is added on top of
			// this month's receipts.
			int purchaseAmount = SingletonMonoBehaviour<Purchaser>.Instance.GetPriceValue(purchasingId);

			List<ReceiptData> receipts = responseReceiptList.receipts;
			this.isExcessRestriction = false;

			// Midnight on the first day of the current month in local time; receipts dated at or
			// after it count toward the total.
			DateTime monthHead = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			int totalPurchaseAmount = 0;

			foreach (ReceiptData receipt in receipts)
			{
				if (DateTime.Parse(receipt.purchased_at) >= monthHead)
				{
					Utility.DebugLog("totalPurchaseAmount " + totalPurchaseAmount);
					// Example: receipts this month of 120 by 1 and 480 by 2 total 1080. Buying an
					// item priced 600 gives 1680, which is compared with the threshold for the
					// user's age band.
					totalPurchaseAmount += receipt.price * receipt.amount;
					Debug.LogFormat("history {0}*{1}={2}", receipt.price, receipt.amount, totalPurchaseAmount);
				}
			}
			Utility.DebugLog("totalPurchaseAmount " + totalPurchaseAmount + "(" + purchaseAmount + ")");
			totalPurchaseAmount += purchaseAmount;
			// Ages under 16 use one threshold and ages 16 to 19 another. Reaching the threshold
			// exactly also blocks the purchase.
			if (gameData.serverDataUser.age < 16)
			{
				if (totalPurchaseAmount >= SingletonMonoBehaviour<GameData>.Instance.ExcessRestrictionPriceUnder16())
				{
					isExcessRestriction = true;
				}
			}
			else if (gameData.serverDataUser.age < 20)
			{
				if (totalPurchaseAmount >= SingletonMonoBehaviour<GameData>.Instance.ExcessRestrictionPriceUnder20())
				{
					isExcessRestriction = true;
				}
			}
			else
			{
				// 20歳以上は上限なし
			}
		}

		private void OnCompleteFailure(string errorMsg)
		{
			// Failure sets both flags so PurchaseProc leaves its loop and stops without
			// purchasing.
			this.isCompleteSendReceiptList = true;
			this.isCompleteSendFailure = true;
		}

		private void OnEnable()
		{
			// Only the full shop disables touch control; the home variant leaves it alone.
			if (!IsHome())
			{
				SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = true;
			}
		}

		private void OnDisable()
		{
			if (!IsHome())
			{
				SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = false;
			}
		}

		private void CreatePurchaseCompletedDialog(int purchaseCount)
		{
			DialogElement dialogElement = new DialogElement();
			string format = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PruchaseCompletedMsg");
			dialogElement.body = string.Format(format, purchaseCount);
			SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);
		}
		private void CreatePurchaseSpecialCompletedDialog()
		{

			DialogElement dialogElement = new DialogElement();
			dialogElement.body = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PruchaseSpecialCompletedMsg"), AssetBundleManager.TOTAL_FILESIZE_MB);
			// Any button index starts the download.
			dialogElement.callback = (val) =>
			  {
				  this.StartCoroutine(this.DownloadSpecialFiles());
			  };
			SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);

		}

		/// <summary>
		/// Writes isNormalSplash and the mode to the save and hides the offer. With true it also
		/// sets speed 2.0 and, when a scene list is assigned, reloads it. It is called with false
		/// right after purchase and with true after a successful download.
		/// </summary>
		private void UpdateSpecial(bool isSpecialMode)
		{
			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			gameData.isNormalSplash = true;
			SingletonMonoBehaviour<UserDataHolder>.Instance.IsSpecialMode = isSpecialMode;
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
			if (specialItemObject)
			{
				specialItemObject.SetActive(false);
			}
			if (isSpecialMode)
			{
				SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed = 2.0f;
				if (reloadSceneList)
				{
					SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(reloadSceneList);
				}
			}
		}

		/// <summary>
		/// Public entry that starts the same download the purchase-complete dialog starts.
		/// </summary>
		public void StartDownloadSpecialFiles()
		{
			this.StartCoroutine(this.DownloadSpecialFiles());
		}
		private IEnumerator DownloadSpecialFiles()
		{
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

			// Starts loading every bundle, then polls IsLoadDone each frame with the overlay
			// shown.
			SingletonMonoBehaviour<AssetBundleManager>.Instance.StartLoadAll();
			while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadDone())
			{
				yield return null;
			}

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
			// load fail
			if (SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload
			|| SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorCopy)
			{
				DialogElement element = new DialogElement();
				element.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgHeader");
				// ErrorDownload and ErrorCopy get different bodies; any other finished state is
				// treated as success below.
				if (SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload)
				{
					element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgBody1");
				}
				else
				{
					element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgBody2");
				}

				SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(element);
			}
			else
			{
				// Reload Game
				UpdateSpecial(true);
			}
		}

		public void ShowSpecialItemDialog()
		{
			DialogElement element = new DialogElement();
			element.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PruchaseSpecialConfirmHeader");
			element.body = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("PruchaseSpecialConfirmMsg"), AssetBundleManager.TOTAL_FILESIZE_MB);
			// Only button index 1 starts the purchase; the dialog is built from the
			// specialItemDialogObject prefab.
			element.callback = (val) =>
			{
				if (val == 1)
				{
					Purchase(specialItemId);
				}
			};
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(element, specialItemDialogObject);
		}
	}
}
