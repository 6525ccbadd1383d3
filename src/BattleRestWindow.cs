/*
 * Pauses the game while the window is open and fills it with the stage, the area title and the
 * combined ticket counts. Finishing the battle reports the temporary ticket counts to
 * reward/battle_end through a coroutine that polls connectionState. The send method sets that
 * state to Request and the callbacks set it to Error or Success. Only on Success does ExecFinish
 * clear the counts, release the pause and end the battle. Separately, Update closes this scene
 * once the battle manager reports it is settled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LORBEVIA
{

	public class BattleRestWindow : MonoBehaviour
	{
		[SerializeField] private Text stageInfoText = null;
		[SerializeField] private Text areaTitle = null;
		[SerializeField] private Text itemsBody = null;
		[SerializeField] private ItemScrollWindow itemWindw = null;
		[SerializeField] private GameObject itemPrefab = null;

		[SerializeField] private AreaDataList areaDataList = null;

        [SerializeField] private UnityEvent onFinish = null;

		/// <summary>
		/// Shared by SendRewardBattleEnd, its two callbacks and the polling coroutine; the
		/// coroutine keeps waiting while it is Request.
		/// </summary>
		private ConnectionState connectionState;

		/// <summary>
		/// Used both as the item ID shown in the window and as the item_id sent to the server.
		/// </summary>
		private static readonly string ItemGoldID = "ITEM_GOLD";
		private static readonly string ItemResumeID = "ITEM_RESUME";

		public void UnPause()
		{
			SingletonMonoBehaviour<PauseManager>.Instance.UnPause();
		}

		//-- インゲーム終了
		public void FinishBattle()
		{
			// Only the temporary counts are sent: paid tickets go out as the gold item and normal
			// tickets as the resume item, and win is always reported as false.
			var stageInfo = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
			var areaID = stageInfo.areaNo;
			var stageID = stageInfo.stageNo;
			var isReAir = stageInfo.isReAir;
			var getItemGoldIDCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount;
			var getItemResumeIDCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount;
			StartCoroutine(SendBattleEndProc(areaID, stageID, isReAir, false, getItemGoldIDCount, getItemResumeIDCount));
		}

		private void ExecFinish()
		{
			// Clears the temporary counts the server has just accepted, then releases the global
			// pause while every unit stays paused through the battle's own pause manager, before
			// the battle is finished and onFinish runs.
			SingletonMonoBehaviour<GachaTicketHolder>.Instance.ResetTemporaryData();
			UnPause();
			var battleManager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;

			var pauseManager = battleManager.BattleUtility.PauseManager;
			pauseManager.PauseAllUnits();
			SingletonMonoBehaviour<BattleConditionHolder>.Instance.FinishBattle();
			if(onFinish != null) onFinish.Invoke();
		}

		IEnumerator SendBattleEndProc(int areaId, int stageId, bool re, bool win, int getItemGold, int getItemResume)
		{
			// The connecting overlay stays until the state leaves Request; on Error it is removed
			// and nothing else happens, so the window stays open and the game stays paused.
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
			SendRewardBattleEnd(areaId, stageId, re, win, getItemGold, getItemResume);
			yield return null;
			while(connectionState == ConnectionState.Request)
			{
				yield return null;
			}
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
			if(connectionState == ConnectionState.Success)
			{
				ExecFinish();
			}
		}

		private void Start()
		{
			// Held until UnPause runs from ExecFinish, from Update once the battle is settled, or
			// from another caller of the public UnPause.
			SingletonMonoBehaviour<PauseManager>.Instance.Pause();

			StageData currentStageData = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();

			AreaData areaData = areaDataList.GetAreaData(currentStageData.areaNo);

			// isReAir picks the back-stage format, otherwise the front-stage one; both get the
			// area number and stage number as arguments.
			var formatKey = currentStageData.isReAir ? "BattleRestBackStageFormat" : "BattleRestFrontStageFormat";
			stageInfoText.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(formatKey), currentStageData.areaNo, currentStageData.stageNo);
			areaTitle.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("BattleRestAreaTitleFormat"),areaData.areaName);
			itemsBody.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("BattleRestMsg1");
			SetCurrentItem();
		}

		void Update()
		{
			if(SingletonMonoBehaviour<BattleConditionHolder>.Instance != null)
			{
				var battleManager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;
				if(battleManager != null)
				{
					// Checked every frame, so a battle settled by other means also closes this
					// scene and releases the pause.
					if(battleManager.IsSettled == true)
					{
						GetComponent<SimpleSceneLoader>().RemoveCurrentScene();
						UnPause();
					}
				}
			}
		}

		/// <summary>
		/// Each row shows temporary plus reward count, e.g. 3 temporary and 2 reward paid tickets
		/// give a gold row of 5; the resume row is added before the gold row.
		/// </summary>
		void SetCurrentItem()
		{
			var temporaryGoldBambooCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount;
			var rewardGoldBambooCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount;
			var goldBambooCount = temporaryGoldBambooCount + rewardGoldBambooCount;

			var temporaryNormalTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount;
			var rewardNormalTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount;
			var normalTicketCount = temporaryNormalTicketCount + rewardNormalTicketCount;

			var normalTicketItem = Instantiate(itemPrefab);
			itemWindw.AddItem(normalTicketItem, ItemResumeID, normalTicketCount, "{0} × {1}");

			var gacheTicketItem = Instantiate(itemPrefab);
			itemWindw.AddItem(gacheTicketItem, ItemGoldID, goldBambooCount, "{0} × {1}");
		}

		public void SendRewardBattleEnd(int areaId, int stageId, bool re, bool win, int getItemGold, int getItemResume)
		{
			// Set before sending so the coroutine's loop waits until one of the callbacks replaces
			// it.
			connectionState = ConnectionState.Request;

			var saveLoadManager = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager();
			var saveData = saveLoadManager.GetSaveData;

			var uid = saveData.serverDataUser.user_id;
			var time = Utility.GetNowUnixTime().ToString();
			var appVersion = Application.version;
			var os = Utility.GetOSString();

			ServerDataBaseFormat.SendRewardBattleEnd sendData = new ServerDataBaseFormat.SendRewardBattleEnd();
			sendData.time = (int)Utility.GetNowUnixTime();
			sendData.access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken;
			sendData.area_id = areaId;
			sendData.stage_id = stageId;
			sendData.re = re;
			sendData.win = win;
			//--- itemsリストの作成
			var items = new List<ServerDataBaseFormat.ItemData>();
			ServerDataBaseFormat.ItemData goldData = new ServerDataBaseFormat.ItemData();
			goldData.item_id = ItemGoldID;
			goldData.count = getItemGold;
			items.Add(goldData);
			ServerDataBaseFormat.ItemData resumeData = new ServerDataBaseFormat.ItemData();
			resumeData.item_id = ItemResumeID;
			resumeData.count = getItemResume;
			items.Add(resumeData);
			sendData.items = items;
			//--- json形式に整形
			string json = JsonUtility.ToJson(sendData, true);

			var secret = saveData.serverDataSecret;

			var handle = GetComponent<ServerConnectionHandler>();
			handle.SendData("reward/battle_end", secret, uid, time, appVersion, os, json
				, OnCompleteSendRewardBattleEnd, OnCompleteFailureSendRewardBattleEnd, ConnectionErrorDialogType.OkClose, true);
		}

		public void OnCompleteSendRewardBattleEnd(string resultCode, string msg, string json)
		{
			// Defaults to Error so that a non-success result code or a null body ends the wait
			// without finishing; only the end of this method sets Success.
			connectionState = ConnectionState.Error;

			var result = int.Parse(resultCode);
			if(result != (int)ServerConnectionHandler.ResultCode.Success)
			{
				ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode));
				return;
			}

			if(json == null)
			{
				return;
			}

			ServerDataBaseFormat.ResponseRewardBattleEnd receiveData = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardBattleEnd>(json);

			// The saved item list is replaced outright by the response, while stages below are
			// merged entry by entry.
			var saveLoadManager = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager();
			var saveData = saveLoadManager.GetSaveData;

			// 所持金更新
			saveData.ApplyUserData(receiveData.user);

			// リソース更新
			saveData.serverDataItems = receiveData.items;

			// ステージクリアー情報の更新
			foreach(var rStage in receiveData.stages)
			{
				// Every saved entry with the same area_id and stage_id takes the returned status;
				// a returned stage that matches none, such as one not yet in the save, is
				// appended.
				var isSame = false;
				foreach(var dStage in saveData.serverDataStages)
				{
					if((dStage.area_id == rStage.area_id) && (dStage.stage_id == rStage.stage_id))
					{
						dStage.status = rStage.status;
						isSame = true;
					}
				}

				if(isSame == false)
				{
					saveData.serverDataStages.Add(rStage);
				}
			}

			//--- ローカルに保存
			saveLoadManager.Save();

			// Set only after Save has run, so the coroutine finishes the battle with the updated
			// save already written.
			connectionState = ConnectionState.Success;
		}

		private void OnCompleteFailureSendRewardBattleEnd(string errorMsg)
		{
			connectionState = ConnectionState.Error;
		}
	}
}
