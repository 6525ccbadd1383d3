/*
 * Runs a rewarded-ad sequence: intro animation, ad playback, outro animation, music restore, then
 * a server request that grants the reward. Play stores the reward counts and starts UpdateProc,
 * which drives each step through AdEyeCatchManager and the MovieReward, BGMPlayer and
 * InteractableCanvasController singletons. The ad callbacks only set flags. Update turns the
 * finish flag into the reward request, and the server callbacks set sendRewardAdState, which the
 * coroutine polls. The static start, reward and closed events report progress, and a coroutine
 * started while another is running exits at once.
 */
namespace LORBEVIA
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class MovieRewardSequencer : MonoBehaviour
	{
		public delegate void OnStartCallback();
		/// <summary>
		/// Raised when a run begins, including a run where no ad is ready.
		/// </summary>
		public static event OnStartCallback onStartCallback;

		public delegate void OnRewardCallback();
		/// <summary>
		/// Raised only when the request succeeded or was not needed.
		/// </summary>
		public static event OnRewardCallback onRewardCallback;

		public delegate void OnClosedCallback();
		/// <summary>
		/// Raised at the end of every run that gets past the running check, including when no ad is
		/// ready.
		/// </summary>
		public static event OnClosedCallback onClosedCallback;

		/// <summary>
		/// Request means waiting for the server, Success and Error come from its callbacks, NotNeed
		/// means no request is sent, and Dialog means the retry dialog is open.
		/// </summary>
		private enum SendState
		{
			Idle = 0,
			Request,
			Success,
			Error,
			NotNeed,
			Dialog
		}

		[SerializeField]
		private AdEyeCatchManager adEyeCatchManager;

		/// <summary>
		/// isPlayingAd is true from PlayAd until the ad closes; isShowingAd is true from the ad's
		/// start until it closes.
		/// </summary>
		private bool isRunning = false;
		private bool isPlayingAd = false;
		private bool isShowingAd = false;

		private bool isResumeBGMLoop = false;
		private string resumeBGMName = string.Empty;

		private int advPlayTime = 0;
		private string advZoneId = string.Empty;
		private bool isRequestSendRewardAd = false;
		private SendState sendRewardAdState = SendState.Idle;
		/// <summary>
		/// The server result code from a failed response, or -1 when the failure carried no code.
		/// </summary>
		private int sendRewardAdStateError = -1;

		private int rewardGoldCount = 0;
		private int rewardResumeCount = 0;
		private List<ServerDataBaseFormat.ItemData> rewardList = null;

		private bool isTestPlay = false;

		public List<ServerDataBaseFormat.ItemData> RewardList { get { return this.rewardList; } }

		public void TestPlay(int eyeCatchIndex)
		{
			// The test flag makes the reward step report NotNeed without contacting the server.
			this.isTestPlay = true;
			Play(1, 500, eyeCatchIndex);
		}

		public void Play(int _rewardGoldCount, int _rewardResumeCount, int eyeCatchIndex = -1)
		{
			this.rewardList = null;
			this.rewardGoldCount = _rewardGoldCount;
			this.rewardResumeCount = _rewardResumeCount;

			// An index of -1 picks a random eye-catch; the int form of Random.Range excludes the
			// upper bound, so a table of 3 gives 0, 1 or 2.
			if (eyeCatchIndex == -1)
			{
				eyeCatchIndex = UnityEngine.Random.Range(0, this.adEyeCatchManager.GetEyeCatchNum());
			}

			StartCoroutine(UpdateProc(eyeCatchIndex));
		}

		private void Update()
		{
			if (this.isRequestSendRewardAd)
			{
				// The request is started from Update rather than inside the ad callback, and the
				// flag is cleared afterwards.
				StartSendRewardAd(this.advZoneId, this.advPlayTime);
				this.isRequestSendRewardAd = false;
			}
		}

		private IEnumerator UpdateProc(int eyeCatchIndex)
		{
			if (this.isRunning)
			{
				yield break;
			}
			
			// With no ready ad, listeners get the start and closed events at once, with no
			// animation and no reward.
			if (!SingletonMonoBehaviour<MovieReward>.Instance.IsReady(MovieReward.Zone.Battle))
			{
				if (onStartCallback != null)
				{
					onStartCallback();
				}
				if (onClosedCallback != null)
				{
					onClosedCallback();
				}
				yield break;
			}

			this.isRunning = true;

			this.sendRewardAdState = SendState.Idle;

			this.adEyeCatchManager.InstantiateAnim(eyeCatchIndex);
			if (onStartCallback != null)
			{
				onStartCallback();
			}

			// Remembers the music and its loop setting so they can be restored after the ad.
			this.resumeBGMName = string.Empty;
			if (SingletonMonoBehaviour<BGMPlayer>.Instance.IsPlaying())
			{
				this.resumeBGMName = SingletonMonoBehaviour<BGMPlayer>.Instance.CurrentClipName;
				this.isResumeBGMLoop = SingletonMonoBehaviour<BGMPlayer>.Instance.IsLoopPlaying();
			}

			this.adEyeCatchManager.PlayInAnim(eyeCatchIndex);
			// Waits a frame so the state info reflects the new state; the loop ends at a
			// normalizedTime of 1, after one full play, or on a skip.
			yield return null;
			while (!this.adEyeCatchManager.IsRequestSkip && this.adEyeCatchManager.InAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.0f);
			yield return null;

			// animation In -> ad start
			PlayAd();
			float startTime = Time.timeSinceLevelLoad;

			while (this.isPlayingAd || this.isShowingAd)
			{
				Utility.DebugLogFormat("### {0} {1} {2}", this.isPlayingAd, this.isShowingAd, Time.timeSinceLevelLoad - startTime);
				// In　-> Out
				if (this.isShowingAd)
				{
					// Measured from the PlayAd call: once the ad is showing and 0.5 seconds have
					// passed, the outro object replaces the intro behind it.
					if (Time.timeSinceLevelLoad - startTime >= 0.5f)
					{
						this.adEyeCatchManager.InAnimGameObj.SetActive(false);
						this.adEyeCatchManager.OutAnimGameObj.SetActive(true);
					}
				}
				yield return null;
			}

			Utility.DebugLog("### AdMovieLog : \n" + SingletonMonoBehaviour<MovieReward>.Instance.GetLog());

			// Repeats the swap for ads that closed without ever reporting a start.
			this.adEyeCatchManager.InAnimGameObj.SetActive(false);
			this.adEyeCatchManager.OutAnimGameObj.SetActive(true);

			this.adEyeCatchManager.PlayOutAnim(eyeCatchIndex);
			yield return null;
			while (!this.adEyeCatchManager.IsRequestSkip && this.adEyeCatchManager.OutAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			this.adEyeCatchManager.OutAnimGameObj.SetActive(false);

			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.0f);
			yield return null;

			if (!string.IsNullOrEmpty(this.resumeBGMName))
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.Play(this.resumeBGMName, 1.0f, 0.0f, 0.0f, this.isResumeBGMLoop);
			}
			else
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.0f);
			}
			this.adEyeCatchManager.DestroyAnim();



			// reward
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

			bool isRetry = false;
			do
			{
				isRetry = false;

				// If the ad never reported a zone, the state stays Idle; the wait then falls
				// through and no reward follows.
				while (this.sendRewardAdState == SendState.Request)
				{
					yield return null;
				}

				SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

				// A failure with a server code shows the server error dialog and ends without a
				// reward; a failure without a code offers a retry.
				if (this.sendRewardAdState == SendState.Error)
				{
					// サーバエラーは無条件でダイアログ極出し
					if (sendRewardAdStateError != -1)
					{
						ServerConnectionHandler.ShowServerErrorDialog(sendRewardAdStateError, false);
					}
					else
					{
						this.sendRewardAdState = SendState.Dialog;

						ServerConnectionHandler.ShowSendErrorDialog(
							ConnectionErrorDialogType.OkRetry_CloseClose,
							(index) =>
							{
								// Choice 1 resends the request; any other choice sets NotNeed,
								// which still raises the reward event below.
								if (index == 1)
								{
									SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

									SendRewardAd(advZoneId, advPlayTime);
								}
								else
								{
									this.sendRewardAdState = SendState.NotNeed;
								}
							});

						while (this.sendRewardAdState == SendState.Dialog)
						{
							yield return null;
						}

						// Only an actual resend loops back to wait; a resend that returns NotNeed
						// because both counts are 0 or less ends the loop.
						if (this.sendRewardAdState == SendState.Request)
						{
							isRetry = true;
						}
					}
				}
			} 
			while (isRetry);

			// Idle and Error end here without the reward event.
			if (this.sendRewardAdState == SendState.Success || this.sendRewardAdState == SendState.NotNeed)
			{
				if (onRewardCallback != null)
				{
					onRewardCallback();
				}
			}

			if (onClosedCallback != null)
			{
				onClosedCallback();
			}

			// Cleared last, so a new run can start only after listeners have been told the
			// sequence closed.
			this.isRunning = false;
		}

		private void PlayAd()
		{
			this.isPlayingAd = true;
			SingletonMonoBehaviour<MovieReward>.Instance.Play(
				MovieReward.Zone.Battle,
				new MovieReward.OnAdStartCallback(OnAdStart),
				new MovieReward.OnAdFinishCallback(OnAdFinishedCallback),
				new MovieReward.OnAdCloseCallback(OnAdClosed));
		}

		private void OnAdStart()
		{
			this.isShowingAd = true;
		}

		// 広告終了
		private void OnAdFinishedCallback(string zoneId)
		{
			if (!string.IsNullOrEmpty(zoneId))
			{
				this.isRequestSendRewardAd = true;
				this.advZoneId = zoneId;
				// The play time is fixed at 30 and becomes part of the ad id.
				this.advPlayTime = 30;
			}
		}

		private void StartSendRewardAd(string zoneId, int playtime)
		{
			if (this.isTestPlay)
			{
				this.sendRewardAdState = SendState.NotNeed;
				return;
			}

			SendRewardAd(zoneId, playtime);
		}

		// 広告全終了
		private void OnAdClosed()
		{
			this.isPlayingAd = false;
			this.isShowingAd = false;
		}
		
		// リワード選択/広告送信
		private void SendRewardAd(string zoneId, int playtime)
		{
			this.sendRewardAdStateError = -1;

			// When both counts are 0 or below there is nothing to grant, so NotNeed is set and the
			// reward event still fires.
			if (this.rewardGoldCount <= 0 && this.rewardResumeCount <= 0)
			{
				this.sendRewardAdState = SendState.NotNeed;
				return;
			}

			this.sendRewardAdState = SendState.Request;

			SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			string userId = saveData.serverDataUser.user_id;
			string timestamp = Utility.GetNowUnixTime().ToString();
			string appVersion = Application.version;
			string os = Utility.GetOSString();

			ServerDataBaseFormat.SendRewardAd sendRewardAd = new ServerDataBaseFormat.SendRewardAd();
			sendRewardAd.time = (int)Utility.GetNowUnixTime();
			sendRewardAd.access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken;
			// Concatenates user id, timestamp, zone and play time; user "abc", time 12345, zone
			// "z9" and 30 give "abc12345z930".
			sendRewardAd.ad_id = userId + timestamp + zoneId + playtime;
			// Both items are always sent, even when one count is 0.
			List<ServerDataBaseFormat.ItemData> itemList = new List<ServerDataBaseFormat.ItemData>();
			ServerDataBaseFormat.ItemData gold = new ServerDataBaseFormat.ItemData();
			gold.item_id = "ITEM_GOLD";
			gold.count = this.rewardGoldCount;
			itemList.Add(gold);
			ServerDataBaseFormat.ItemData resume = new ServerDataBaseFormat.ItemData();
			resume.item_id = "ITEM_RESUME";
			resume.count = this.rewardResumeCount;
			itemList.Add(resume);
			sendRewardAd.items = itemList;
			string sendString = JsonUtility.ToJson(sendRewardAd, true);

			string serverSecret = saveData.serverDataSecret;

			// Needs a ServerConnectionHandler on the same GameObject; dialog type None leaves
			// error dialogs to the coroutine.
			ServerConnectionHandler server = GetComponent<ServerConnectionHandler>();
			server.SendData("reward/ad", serverSecret, userId, timestamp, appVersion, os,
								sendString, OnCompleteSendRewardAd, OnCompleteFailure, ConnectionErrorDialogType.None, true);
		}

		private void OnCompleteSendRewardAd(string resultCode, string msg, string json)
		{
			// Starts at Error, so a non-success code or a null body leaves it there; only a fully
			// applied response reaches Success.
			this.sendRewardAdState = SendState.Error;

			if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
			{
				this.sendRewardAdStateError = int.Parse(resultCode);
				return;
			}

			if (json == null)
			{
				return;
			}

			ServerDataBaseFormat.ResponseRewardAd responseRewardAd = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardAd>(json);

			// Applies the returned user data and items to the save and writes it before exposing
			// the rewards through RewardList.
			SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			saveData.ApplyUserData(responseRewardAd.user);
			saveData.serverDataItems = responseRewardAd.items;
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			this.rewardList = responseRewardAd.rewards;

			this.sendRewardAdState = SendState.Success;
		}

		private void OnCompleteFailure(string errorMsg)
		{
			// A transport failure carries no server code, so the error code stays -1 and the retry
			// dialog is offered.
			this.sendRewardAdState = SendState.Error;
		}
	}
}
