/*
 * Runs gacha draws against the server. Free draws spend normal tickets, paid draws spend paid
 * tickets, and the service draw is unlocked by a rewarded ad. Each public entry point checks
 * balances and then starts a coroutine guarded by isRunning. The coroutine calls SendUnitGacha and
 * waits until isCompleteSendUnitGacha is set by a response, a failure or an early exit. A
 * successful response updates and saves the save data, works out attack totals before and after,
 * and passes the lots to GachaResultHolder before invoking onLotteryFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{

	public class GachaManager : MonoBehaviour
	{
		/// <summary>
		/// Upper limit on the reported free gacha count, which also bounds how many draws
		/// LotteryAll requests.
		/// </summary>
		public const int FREE_GACHA_MAX = 99999;
		/// <summary>
		/// Placeholder unit id for lot slots that no returned unit fills.
		/// </summary>
		private static readonly string NopeUnitID = "Unit00000";
		private static readonly int NormalTicketConsumeCount = 1;
		/// <summary>
		/// Paid tickets needed per paid draw. For example, 10 draws need 3000 paid tickets.
		/// </summary>
		private static readonly int PaidTicketConsumeCount = 300;

		[SerializeField]
		private AdEyeCatchManager adEyeCatchManager;

		//!< ガチャの枠がない
		public UnityEvent onShortageResume;

		//!< ゴールドがないよ
		public UnityEvent onShortageGold;

		//!< ガチャ抽選結果取得
		public UnityEvent onLotteryFinished;


		/// <summary>
		/// Draw count of the request in flight. The response handler sizes the lot array from it.
		/// </summary>
		private int currentServergachaCount = 0;

		/// <summary>
		/// Shared by both coroutines, so a normal, paid and service draw can never overlap. A
		/// second request is dropped silently.
		/// </summary>
		private bool isRunning = false;
		private bool isPlayingAd = false;
		private bool isShowingAd = false;
		private bool isCompleteSendUnitGacha = false;

		/// <summary>
		/// Set only by the ad-finished callback. It decides whether the service draw is actually
		/// sent after the ad closes.
		/// </summary>
		private bool isServiceGachaFinishedAd = false;
		private bool isResumeBGMLoop = false;
		private string resumeBGMName = string.Empty;

		/// <summary>
		/// 残りの無料ガチャ回数を取得
		/// </summary>
		public static int GetFreeGachaCount()
		{
			// ノーマルガチャチケット数の返却
			return (SingletonMonoBehaviour<GachaTicketHolder>.Instance.NormalTicketCount > FREE_GACHA_MAX) ? FREE_GACHA_MAX : SingletonMonoBehaviour<GachaTicketHolder>.Instance.NormalTicketCount;
		}


		/// <summary>
		/// 呼び出し箇所の都合上publicにしている
		/// 無料ガチャダイアログ生成
		/// </summary>
		public void CreateFreeGachaDialog()
		{
			if (SingletonMonoBehaviour<DialogManager>.IsNullInstance)
			{
				// NullInstanceなら何もしない
				return;
			}

			// ノーマルガチャチケットが0枚の場合はチケット消費ができないガチャが起動されないように
			if (GetFreeGachaCount() == 0)
			{
				onShortageResume.Invoke();
				return;
			}

			DialogElement ele = new DialogElement();
			// 無料ガチャダイアログのタイトルバー用テキスト
			ele.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("FreeGachaHeader");

			// 無料ガチャダイアログの本文
			ele.body = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("FreeGachaMsg"), GetFreeGachaCount());

			// Only button index 1 draws; every other index closes the dialog without drawing.
			ele.callback = (int index) =>
			{
                switch (index)
                {
                    case 1:
                        this.LotteryAll();
                        break;
					default:
						break;
                }
			};
            
			// DialogManager から呼び出し
			SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(ele);
		}


		/// <summary>
		/// 現在指定できる最大回数でガチャを引く
		/// </summary>
		public void LotteryAll()
		{
			Lottery(GetFreeGachaCount());
		}


		/// <summary>
		/// 通常ガチャを引く
		/// </summary>
		public void Lottery(int count)
		{
			// A count of zero or less is rejected along with a short balance. Both cases raise
			// onShortageResume.
			if (!HasNormalTickets(count * NormalTicketConsumeCount) || count <= 0)
			{
				onShortageResume.Invoke();
				return;
			}

			// ガチャ抽選
			StartCoroutine(SendUnitGachaProc(0, count));
		}


		/// <summary>
		/// 課金ガチャを引く
		/// </summary>
		public void LotteryPurchase(int count)
		{
			// The balance check multiplies by 300. The server-side gold check in SendUnitGacha
			// uses GameData's per-draw requirement instead.
			if (!HasPaidTickets(count * PaidTicketConsumeCount))
			{
				onShortageGold.Invoke();
				return;
			}

			// ガチャ抽選
			StartCoroutine(SendUnitGachaProc(1, count));
		}


		/// <summary>
		/// サービスガチャを引く
		/// </summary>
		public void LotteryService(int count)
		{
			// ガチャ抽選
			StartCoroutine(SendUnitServiceGachaProc(1, count));
		}


		/// <summary>
		/// 指定枚以上のノーマルガチャチケットを所持しているかどうかチェック
		/// </summary>
		private bool HasNormalTickets(int count)
		{
			// ノーマルガチャチケットが所持している枚数を返却
			return SingletonMonoBehaviour<GachaTicketHolder>.Instance.NormalTicketCount >= count;
		}


		/// <summary>
		/// 指定枚以上の有料ガチャチケットを所持しているかどうかチェック
		/// </summary>
		private bool HasPaidTickets(int count)
		{
			// プレミアムガチャチケットが所持している枚数を返却
			return SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount >= count;
		}





		//-- 通常ガチャ ------------------------------------------

		/// <summary>
		/// ユニット取得処理
		/// ※サービスガチャシーケンスは別として作ったほうが良さげ
		/// </summary>
		private IEnumerator SendUnitGachaProc(int gachaID, int count)
		{
			// Exits at once if another draw is running, without reporting anything to the caller.
			if (isRunning)
			{
				yield break;
			}
			isRunning = true;

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

			SendUnitGacha(gachaID, false, count);
			yield return null;

			// SendUnitGacha clears this flag, and the success callback, the failure callback or
			// its own early return sets it again.
			while (!isCompleteSendUnitGacha)
			{
				yield return null;
			}

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

			isRunning = false;
		}

		private IEnumerator SendUnitServiceGachaProc(int gachaID, int count)
		{
			if (isRunning)
			{
				yield break;
			}
            
            // Each of these exits happens before isRunning is set, so nothing needs resetting on
            // the way out.
            if(!SingletonMonoBehaviour<MovieReward>.Instance.IsReady(MovieReward.Zone.Gacha))
            {
                yield break;
            }
            
			if (adEyeCatchManager == null)
			{
				yield break;
			}
			isRunning = true;

			// ガチャ演出開始
			int eyeCatchIndex = Random.Range(0, adEyeCatchManager.GetEyeCatchNum());
			adEyeCatchManager.InstantiateAnim(eyeCatchIndex);
			resumeBGMName = string.Empty;
			// The current BGM name and loop flag are saved so the music can resume after the ad;
			// if nothing is playing, the name stays empty and music stays stopped.
			if (SingletonMonoBehaviour<BGMPlayer>.Instance.IsPlaying())
			{
				resumeBGMName = SingletonMonoBehaviour<BGMPlayer>.Instance.CurrentClipName;
				isResumeBGMLoop = SingletonMonoBehaviour<BGMPlayer>.Instance.IsLoopPlaying();
			}
			adEyeCatchManager.PlayInAnim(eyeCatchIndex);

			yield return null;

			// Waits until the intro animation passes one full normalized cycle or the user asks to
			// skip.
			while (!adEyeCatchManager.IsRequestSkip && adEyeCatchManager.InAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop();

			yield return null;

			// 広告視聴状態にする
			PlayAd();

			// 広告視聴終了フラグ取得待ち
			while (isPlayingAd || isShowingAd)
			{
				if (isShowingAd)
				{
					adEyeCatchManager.InAnimGameObj.SetActive(false);
					adEyeCatchManager.OutAnimGameObj.SetActive(true);
				}

				yield return null;
			}

			adEyeCatchManager.PlayOutAnim(eyeCatchIndex);

			yield return null;

			while (!adEyeCatchManager.IsRequestSkip && adEyeCatchManager.OutAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			adEyeCatchManager.OutAnimGameObj.SetActive(false);

			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop();
			yield return null;
			if (!string.IsNullOrEmpty(resumeBGMName))
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.Play(resumeBGMName, 1.0f, 0.0f, 0.0f, isResumeBGMLoop);
			}
			else
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.Stop();
			}
			adEyeCatchManager.DestroyAnim();

			// If the ad was closed without the finished callback, no draw is sent and the
			// coroutine ends after only clearing isRunning.
			if (!isServiceGachaFinishedAd)
			{
				isRunning = false;
				yield break;
			}

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

			// Service draws use gacha id 1 with the service flag set, so SendUnitGacha skips its
			// gold check.
			SendUnitGacha(gachaID, true, count);
			yield return null;

			while (!isCompleteSendUnitGacha)
			{
				yield return null;
			}

			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

			isRunning = false;
		}



		/// <summary>
		/// 広告再生
		/// </summary>
		private void PlayAd()
		{
			isPlayingAd = true;
			// Resets the reward flag before each ad so that an earlier ad's reward cannot unlock
			// this draw.
			isServiceGachaFinishedAd = false;

			// 広告再生
			SingletonMonoBehaviour<MovieReward>.Instance.Play(MovieReward.Zone.Gacha, this.OnAdStart, this.OnAdFinishedCallback, this.OnAdClosed);
		}


		/// <summary>
		/// 広告再生開始通知
		/// </summary>
		private void OnAdStart()
		{
			isShowingAd = true;
		}


		/// <summary>
		/// 広告再生終了通知
		/// </summary>
		private void OnAdFinishedCallback(string zoneId)
		{
			isServiceGachaFinishedAd = true;
		}


		private void OnAdClosed()
		{
			isPlayingAd = false;
			isShowingAd = false;
		}





		/// <summary>
		/// ガチャ実行信号送信
		/// </summary>
		private void SendUnitGacha(int gachaID, bool isService, int count)
		{
			// Cleared first so the waiting coroutine blocks until one of the completion paths
			// below sets it again.
			isCompleteSendUnitGacha = false;

			SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

			// リセマラ防止ロジック
			if (gachaID == 0)
			{
				int maxResumeCount = SingletonMonoBehaviour<GameData>.Instance.GetItemResumeCount();
				if (!isService && count > maxResumeCount)
				{
					// 所持数以上のガチャを引くことはできない
					isCompleteSendUnitGacha = true;
					onShortageResume.Invoke();
					return;
				}
				else
				{
					// 所持数以下の場合のみ引いた回数をデバック保存しとく
					if (Debug.isDebugBuild
					    && SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.debugFreeGachaCounts.Count > SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax())
					{
						// リセマラ防止数のデバック用
						int stageIdx = SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdx();
						SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.debugFreeGachaCounts[stageIdx-1] += count;
					}
				}
			}
			else
			{
				int maxGoldCount = SingletonMonoBehaviour<GameData>.Instance.GetItemGoldCount();
				if (!isService && (count * SingletonMonoBehaviour<GameData>.Instance.GetRequiredGachaGoldCount()) > maxGoldCount)
				{
					// 所持数以上のガチャを引くことはできない
					isCompleteSendUnitGacha = true;
					onShortageGold.Invoke();
					return;
				}
				else
				{
					// 所持数以下の場合のみ引いた回数をデバック保存しとく
					if (Debug.isDebugBuild
					    && SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.debugPaidGachaCounts.Count > SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax())
					{
						// リセマラ防止数のデバック用
						int stageIdx = SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdx();
						SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.debugPaidGachaCounts[stageIdx-1] += count;
					}
				}
			}
            
			// Remembered so the response handler can size its lot array.
			currentServergachaCount = count;

			string userID = savedata.serverDataUser.user_id;
			string nowUnixTime = Utility.GetNowUnixTime().ToString();
			string appVersion = Application.version;
			string osString = Utility.GetOSString();
			string sendData = JsonUtility.ToJson(new ServerDataBaseFormat.SendUnitGacha
			{
				time = (int)Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
				gacha_id = gachaID,
				count = count,
				service = (isService) ? 1 : 0
			}, true);
			string secret = savedata.serverDataSecret;

			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			// Either OnCompleteSendUnitGacha or OnCompleteFailure ends the wait in the coroutine.
			handler.SendData("unit/gacha", secret, userID, nowUnixTime, appVersion, osString, sendData, OnCompleteSendUnitGacha, OnCompleteFailure, ConnectionErrorDialogType.OkRetry_CloseClose, true);
		}


		// ガチャ実行を送信成功
		public void OnCompleteSendUnitGacha(string resultCode, string msg, string json)
		{
			// Set before any check, so the waiting coroutine is released even when the result is
			// an error or the body is empty.
			isCompleteSendUnitGacha = true;

			// int.Parse throws if the server sends a result code that is not numeric.
			int resultCodeValue = int.Parse(resultCode);
			if (resultCodeValue != (int)ServerConnectionHandler.ResultCode.Success)
			{
				ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode));
				return;
			}

			if (json == null)
			{
				return;
			}

			ServerDataBaseFormat.ResponseUnitGacha result = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUnitGacha>(json);

			// ユーザデータ保存
			SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			savedata.ApplyUserData(result.user);
			savedata.serverDataItems = result.items;
			System.DateTime lastTime = System.DateTime.Parse(result.service_last_at);
			// The last service gacha time is parsed from the response string and stored as
			// DateTime.ToBinary.
			savedata.serviceGachaLastAt = lastTime.ToBinary();

			List<ServerDataBaseFormat.GetData> units = result.units;

			// The array is sized to the larger of the requested count and the number of returned
			// lots, so every lot.o index within the lot count fits.
			if (currentServergachaCount < result.lots.Count)
			{
				// C#の整数に収まらず、文字列で受け取った時の対処
				currentServergachaCount = result.lots.Count;
			}

			GachaResultData[] gachaResults = new GachaResultData[units.Count];
			GachaLotData[] gachaLots = new GachaLotData[currentServergachaCount];

			// 演出のみの要素をループ処理でうまく入れる用に初期化
			for (int num = 0; num < currentServergachaCount; num++)
			{
				gachaLots[num] = new GachaLotData(NopeUnitID, 0, false);
			}

			List<ServerDataBaseFormat.LotData> lots = result.lots;
			for (int i = 0; i < units.Count; ++i)
			{
				ServerDataBaseFormat.GetData data = units[i];

				// 取得できたレアが unitcount と getcount とover_count が一緒なら "New!" 表示
				bool isFirst = (data.count - data.get_count + data.over_count) <= 0;
				gachaResults[i] = new GachaResultData(data.unit_id, data.rarity, data.count, data.get_count, data.over_count, data.refunds_id, data.refunds, isFirst);

				foreach (ServerDataBaseFormat.LotData lot in lots)
				{
					if (lot.u == data.unit_id)
					{
						// 抽選リストを上書き
						int num = lot.o;
						gachaLots[num].unitID = data.unit_id;
						gachaLots[num].rarity = data.rarity;
						gachaLots[num].isNew = isFirst;
						isFirst = false;
					}
				}
			}

			// 所持攻撃力計算用にデータリストを取得
			List<ServerDataBaseFormat.UnitData> unitDataList = savedata.serverDataUnits;
			// The total attack is worked out from the stored units before they are merged with the
			// response, so the result screen can compare old and new values.
			int prevTotalAtk = 0;
			foreach (ServerDataBaseFormat.UnitData udata in unitDataList)
			{
				prevTotalAtk += CharacterUnitCondition.CalcAttack(udata.unit_id, udata.count);
			}
			SingletonMonoBehaviour<GachaResultHolder>.Instance.PreviousTotalAtk = prevTotalAtk;

			foreach (ServerDataBaseFormat.GetData getData in units)
			{
				bool isExists = false;
				foreach (ServerDataBaseFormat.UnitData udata in unitDataList)
				{
					if (udata.unit_id == getData.unit_id)
					{
						// Owned units take the server's total count. Units not in the list are
						// appended, so the list changes in place inside the save data.
						udata.count = getData.count;
						isExists = true;
						break;
					}
				}
				if (!isExists)
				{
					ServerDataBaseFormat.UnitData u = new ServerDataBaseFormat.UnitData();
					u.unit_id = getData.unit_id;
					u.count = getData.count;
					unitDataList.Add(u);
				}
			}
			int totalAtk = 0;
			foreach (ServerDataBaseFormat.UnitData udata in unitDataList)
			{
				totalAtk += CharacterUnitCondition.CalcAttack(udata.unit_id, udata.count);
			}
			SingletonMonoBehaviour<GachaResultHolder>.Instance.CurrentTotalAtk = totalAtk;

			// Saves before handing results to the holder and raising the finished event, so
			// listeners see data that is already saved.
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			SingletonMonoBehaviour<GachaResultHolder>.Instance.SetResult(gachaLots, gachaResults);

			// ガチャ抽選終わりました
			onLotteryFinished.Invoke();
		}


		// ユニット取得情報送信に失敗
		private void OnCompleteFailure(string errorMsg)
		{
			// Sets the completion flag so the coroutine leaves its wait and clears the connecting
			// overlay.
			isCompleteSendUnitGacha = true;
			ServerConnectionHandler.ShowSendErrorDialog(ConnectionErrorDialogType.OkRetry_CloseClose);
		}
	}
}
