/*
 * Shows the first queued server notice in a scrolling window, or a fixed no-notice message when
 * the queue is empty, and keeps touch control disabled while the component is enabled. Start
 * launches InformationOpenProc. That coroutine writes the notice body and title into the window,
 * removes the notice from UserDataHolder's list, and reports it to the server through
 * SendInformationOpen. It then keeps the connecting overlay up and polls
 * isCompleteInformationOpen, which the request's success and failure callbacks set back to true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
	public class NoticeDialogManager : MonoBehaviour
	{
		[SerializeField]
		private CommonScrollWindow window;
		[SerializeField]
		private Sprite header;
		[SerializeField]
		private Text title;
		[SerializeField]
		private bool isAdjustHeight = true;
		[SerializeField]
		private TextAnchor anchor;

		/// <summary>
		/// Guards re-entry: a second call to InformationOpenProc while one is in progress exits at
		/// once without touching the window.
		/// </summary>
		private bool isRunning = false;
		/// <summary>
		/// Cleared just before the request is sent and set again by either callback, or at once
		/// when there is no notice data; the coroutine waits on it.
		/// </summary>
		private bool isCompleteInformationOpen = false;

		private void OnEnable()
		{
			// Paired with OnDisable so touch control is off exactly as long as this dialog is
			// enabled.
			SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = true;
		}

		private void OnDisable()
		{
			SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = false;
		}

		private void Start()
		{
			StartCoroutine(this.InformationOpenProc());
		}

		public void CloseEvent()
		{
			// Only clears the holder's request flag for the information dialog; nothing here
			// closes or destroys this object.
			SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestShowInfomationDialog = false;
		}

		private IEnumerator InformationOpenProc()
		{
			if (isRunning)
			{
				yield break;
			}

			isRunning = true;
			// The overlay goes up on both branches and comes down at the end of the coroutine,
			// after the server reply on the notice branch.
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
			if (!Utility.IsNullOrEmpty(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations))
			{
				// Sent before RemoveAt because both this and the window read element 0. For a list
				// [A, B], A is shown and reported, and the list becomes [B] for the next opening.
				SendInformationOpen(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations[0]);
				window.SetWindow(header, SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations[0].body, isAdjustHeight);
				window.SetAlignment(anchor);
				// The title field is optional; a null or empty notice title leaves it blank rather
				// than keeping old text.
				if (title != null)
				{
					if (!string.IsNullOrEmpty(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations[0].title))
					{
						title.text = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations[0].title;
					}
					else
					{
						title.text = string.Empty;
					}
				}
				SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations.RemoveAt(0);
				// Waits one frame, then polls every frame until a callback from
				// SendInformationOpen marks the request finished.
				yield return null;
				while (!this.isCompleteInformationOpen)
				{
					yield return null;
				}
			}
			else
			{
				// A null or empty list takes this branch; no server call is made, so there is
				// nothing to wait for.
				window.SetWindow(header, SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("NoticeNoNotificationMsg1"), isAdjustHeight);
				window.SetAlignment(anchor);
			}
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
			isRunning = false;
			yield break;
		}

		private void SendInformationOpen(MasterInformationData infoData)
		{
			if (infoData == null)
			{
				this.isCompleteInformationOpen = true;
				return;
			}
			// Reset before sending so the polling loop in InformationOpenProc blocks until one of
			// the callbacks runs.
			this.isCompleteInformationOpen = false;
			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			string user_id = gameData.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string appVersion = Application.version;
			string os = Utility.GetOSString();
			// The request body names only the single notice just shown in information_ids.
			SendInformationOpen sendInformationOpen = new SendInformationOpen()
			{
				time = (int)Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
				information_ids = new System.Collections.Generic.List<string>() { infoData.information_id }
			};

			string json = JsonUtility.ToJson(sendInformationOpen, true);
			string secret = gameData.serverDataSecret;
			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			// Posts to information/open with the stored secret and the user id, time, version and
			// OS values; completion arrives through the two callbacks below.
			handler.SendData("information/open", secret, user_id, time, appVersion, os, json,
			 new ServerConnectionHandler.OnComplete(this.OnCompleteSendInformationOpen), new ServerConnectionHandler.OnCompleteFailure(this.OnCompleteFailure), ConnectionErrorDialogType.OkRetry_CloseClose);
		}

		private void OnCompleteSendInformationOpen(string resultCode, string msg, string json)
		{
			this.isCompleteInformationOpen = true;
			// A non-success code shows the server error dialog and skips the save. The flag is
			// already set, so the coroutine still finishes.
			if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
			{
				ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode));
				return;
			}
			if (json == null)
			{
				return;
			}
			// On success the returned user data and item list overwrite the save, which is then
			// written out, and the ticket count is refreshed from it.
			ResponseInformationOpen responseInformationOpen = JsonUtility.FromJson<ResponseInformationOpen>(json);
			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

			gameData.ApplyUserData(responseInformationOpen.user);
			gameData.serverDataItems = responseInformationOpen.items;
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
			SingletonMonoBehaviour<GachaTicketHolder>.Instance.TicketCountUpdate();
		}

		private void OnCompleteFailure(string errorMsg)
		{
			// Failure also sets the flag so InformationOpenProc stops waiting and removes the
			// overlay.
			this.isCompleteInformationOpen = true;
		}
	}
}
