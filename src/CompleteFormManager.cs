/*
 * Runs a chain of confirmation dialogs for a completion (perfect) request. The first dialog shows
 * the required gold count. Confirming it leads to one of three dialogs: already completed, not
 * enough gold (which offers the shop scene), or a second and then a third confirmation. Confirming
 * the third subscribes to the gacha viewer's result callback before calling SendPerfect. The
 * finished dialog unsubscribes and may start a special-mode download. Dialog text comes from
 * MenuMsgTextHolder keys, and each step reacts only to a button index above zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace LORBEVIA
{
	public class CompleteFormManager : MonoBehaviour
	{
		/// <summary>
		/// Message keys looked up in MenuMsgTextHolder; every header, body and shortage text in
		/// this class comes from one of these.
		/// </summary>
		private static readonly string FormHeader_1 = "CompleteFormHeader1";
		private static readonly string FormHeader_2 = "CompleteFormHeader2";
		private static readonly string FormMsg_1 = "CompleteFormMsg1";
		private static readonly string FormMsg_2 = "CompleteFormMsg2";
		private static readonly string FormMsg_3 = "CompleteFormMsg3";
		private static readonly string FormMsg_4 = "CompleteFormMsg4";
		private static readonly string FormMsg_5 = "CompleteFormMsg5";
		private static readonly string ShortageMsg = "ShopDialogMsg";

		[SerializeField]
		private HomeGachaViewer gachaViewer;
		/// <summary>
		/// Used only by the first dialog; the other dialogs use DialogManager's default layout.
		/// </summary>
		[SerializeField]
		private GameObject msgScrollDialog; // CommonDialog(Dialog+ScrollView)のプレハブ ...  Prefab of common dialog(Dialog + ScrollView)
		[SerializeField]
		private ShopWindow shopModule;
		[SerializeField]
		private string shopSceneName = "Shop";


		//! 第1段階の完了フォーム
		public void CreateFirstDialog()
		{
			string header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormHeader_1);
			string body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormMsg_1);
			int needGold = SingletonMonoBehaviour<GameData>.Instance.GetRequiredPerfectGoldCount();
			// The body template receives the required gold count as argument 0 and the literal 9
			// as argument 1.
			body = string.Format(body, needGold, 9);

			System.Action<int> callback = (int idx) =>
			{
				// Button indexes of zero or below close the dialog with no follow-up; only a
				// positive index moves the chain forward.
				if (idx > 0)
				{
					// Paid tickets act as the gold balance here. For example, with 250 tickets and
					// a requirement of 300 the shortage dialog opens. With 300 or more, the second
					// dialog opens, unless GameData already reports the save as perfect, which is
					// checked first.
					int goldCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
					if (SingletonMonoBehaviour<GameData>.Instance.IsPerfect())
					{
						CreateAlreadyCompletedDialog();
					}
					else if (goldCount >= SingletonMonoBehaviour<GameData>.Instance.GetRequiredPerfectGoldCount())
					{
						CreateSecondDialog();
					}
					else
					{
						CreateShortageDialog();
					}
				}
			};

			// DialogManager から呼び出し
			DialogElement ele = CreateElement(header, body, callback);
			GameObject dialog = SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele, msgScrollDialog);

			// The hierarchy path must match the scroll prefab; if it does not, Find returns null
			// and the text keeps its prefab size.
			Transform tf = dialog.transform.Find("Dialog/Scroll View/Viewport/Content/Text");
			if (tf != null)
			{
				Text t = tf.GetComponent<Text>();
				RectTransform rt = t.GetComponent<RectTransform>();

				// Sets the text rect's height to the Text's preferred height and keeps its width,
				// so the scroll content grows to fit the formatted body.
				tf.GetComponent<Text>().GetComponent<RectTransform>().sizeDelta = new Vector2(rt.sizeDelta.x, t.preferredHeight);
				tf.GetComponent<Text>().GetComponent<RectTransform>().sizeDelta = new Vector2(rt.sizeDelta.x, t.preferredHeight);
				Debug.LogFormat("### Child : {0} {1}", tf.GetComponent<Text>().preferredWidth, tf.GetComponent<Text>().preferredHeight);
			}
		}


		//! 第2段階の完了フォーム
		private void CreateSecondDialog()
		{
			string header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormHeader_1);
			string body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormMsg_2);
			int needGold = SingletonMonoBehaviour<GameData>.Instance.GetRequiredPerfectGoldCount();
			// Only argument 0 is supplied here, so this body template can use the required gold
			// count and nothing else.
			body = string.Format(body, needGold);

			System.Action<int> callback = (int idx) =>
			{
				if (idx > 0)
				{
					CreateThirdDialog();
				}
			};

			// DialogManager から呼び出し
			DialogElement ele = CreateElement(header, body, callback);
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		//! 第3段階の完了フォーム
		private void CreateThirdDialog()
		{
			string header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormHeader_1);
			string body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormMsg_3);
			int needGold = SingletonMonoBehaviour<GameData>.Instance.GetRequiredPerfectGoldCount();
			body = string.Format(body, needGold, 9);

			System.Action<int> callback = (int idx) =>
			{
				if (idx > 0)
				{
					// The handler is subscribed before SendPerfect so the result reaches
					// CreateFinishedDialog. That method removes itself on its first call, so
					// repeated confirmations do not stack handlers.
					gachaViewer.onSendPerfectCallback += this.CreateFinishedDialog;
					gachaViewer.SendPerfect();
				}
			};

			// DialogManager から呼び出し
			DialogElement ele = CreateElement(header, body, callback);
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		//! 完了送信後の完了フォーム
		private void CreateFinishedDialog(bool isSuccess)
		{
			// Unsubscribes before anything else, so a failed send also leaves the viewer's event
			// clean for the next attempt.
			gachaViewer.onSendPerfectCallback -= this.CreateFinishedDialog;

			// On failure no dialog is shown here; any error display is left to the viewer's own
			// send path.
			if (!isSuccess)
			{
				return;
			}

			string header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormHeader_2);
			string body = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormMsg_4), 9);

			DialogElement ele = CreateElement(header, body, null);
			// The callback is set after CreateElement because it reacts to any button value. It
			// starts a download only when the game is in special mode and the asset bundles are
			// not downloaded yet.
			ele.callback = (int val) =>
			{
				// 特殊モードであり、特殊モードファイルがダウンロードされていないならダウンロードを開始する
				// If it is a special mode and the special mode file is not downloaded, start downloading
				if (SingletonMonoBehaviour<GameData>.Instance.IsSpecial() && !SingletonMonoBehaviour<AssetBundleManager>.Instance.IsDownloaded())
				{
					shopModule.StartDownloadSpecialFiles();
				}
			};

			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(ele);
		}


		/// <summary>
		/// Downloads every asset bundle for special mode. Input is blocked while the download runs,
		/// and a success or error result follows. The save data and UserDataHolder are written both
		/// before the download and after a successful one.
		/// </summary>
		private IEnumerator DownloadSpecialFiles()
		{
			// Keeps the connecting overlay up for the whole download. It is cleared before any
			// result dialog so that the dialog can take input.
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

			// 特殊モードのフラグを立てる
			// Set special mode flag
			UpdateSpecial(false);

			// 特殊モードファイルのダウンロードを開始する
			// Start downloading special mode file
			SingletonMonoBehaviour<AssetBundleManager>.Instance.StartLoadAll();
			// Polls once per frame until AssetBundleManager reports the load is done, whether it
			// succeeded or failed.
			while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadDone())
			{
				yield return null;
			}

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

			// Only the two error states show a dialog, with one body text for a download error and
			// another for a copy error. Any other finished state counts as success.
			if (SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload
			 || SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorCopy)
			{
				DialogElement ele = new DialogElement();
				ele.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgHeader");
				if (SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload)
				{
					ele.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgBody1");
				}
				else
				{
					ele.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgBody2");
				}
				SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(ele);
			}
			else
			{
				// 特殊モードのフラグを立てる
				// Set special mode flag
				UpdateSpecial(true);
				HomeBGMPlayer.Play();
			}
		}

		// 特殊モードのフラグを保存し、特殊モードのフラグのUserDataHolderを更新
		// Save special mode flag, update UserDataHolder of special mode flag
		private void UpdateSpecial(bool isSpecialMode)
		{
			// Changes the shared save data object in place and then persists it with Save, so both
			// flags below are written to disk on every call. Only the UserDataHolder flag follows
			// the isSpecialMode argument.
			SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			savedata.isNormalSplash = true;
			savedata.isSpecialMode = true;
			SingletonMonoBehaviour<UserDataHolder>.Instance.IsSpecialMode = isSpecialMode;
			if (isSpecialMode)
			{
				// The play speed is raised to 2 only when the mode is switched on. A false call
				// leaves the current speed as it is.
				SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed = 2f;
			}
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
		}


		//! すでに完了フォームを作ったよ
		private void CreateAlreadyCompletedDialog()
		{
			string body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(FormMsg_5);
			// Passes an empty header and no callback, so closing this message triggers nothing
			// further.
			DialogElement ele = CreateElement(string.Empty, body, null);

			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(ele);
		}


		//! 通貨でしゅっぽーん不足ダイアログ
		private void CreateShortageDialog()
		{
			string body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(ShortageMsg);

			System.Action<int> callback = (int idx) =>
			{
				if (idx > 0)
				{
					// ショップシーンロード
					SceneSequencer.AddScene(shopSceneName);
				}
			};

			// DialogManager から呼び出し
			DialogElement ele = CreateElement(string.Empty, body, callback);
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		// シティポップダイアログのデータ初期化
		private DialogElement CreateElement(string header, string body, System.Action<int> callback)
		{
			// Packs the three values into a new DialogElement. A null callback is kept as null,
			// and the dialogs that use it attach no follow-up action.
			return new DialogElement
			{
				header = header,
				body = body,
				callback = callback
			};
		}
	}
}
