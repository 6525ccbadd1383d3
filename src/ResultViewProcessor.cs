/*
 * Drives the battle result screen. It builds the reward list shown to the player and sends retry,
 * continue and battle-end requests to the server. Each request runs in a coroutine that shows a
 * connecting state, waits while connectionState is Request, and acts only on Success. The request
 * builders set Request before sending, and the completion callbacks set Error first. They switch
 * to Success only after the response has been applied to save data and saved. SetReward must run
 * before StartSendResult, because it creates the parameters the latter reads.
 */
using LORBEVIA;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class ResultViewProcessor : MonoBehaviour
    {
        [SerializeField]
        private BattleRewardSetter rewardSetter;
        [SerializeField]
        private string shopSceneName = "Shop";
        [SerializeField]
        private UnityEvent OnResultSendFinish;
        [SerializeField]
        private GameObject sceneLoaderObject;
        //=================================
        private BattleManager battleManager;
        /// <summary>
        /// Set by SetReward on a win, from the stage status stored before this result.
        /// </summary>
        private bool isFirstClear;
        /// <summary>
        /// Makes SetReward build rewards at most once per instance.
        /// </summary>
        private bool isRequestSetReward;
        public bool IsFirstClear
        {
            get { return isFirstClear; }
        }
        /// <summary>
        /// On first use, finds the scene object named "BattleManager" and caches its component;
        /// GameObject.Find returns null when no such object exists, so the GetComponent call would
        /// then throw.
        /// </summary>
        public BattleManager Manager
        {
            get
            {
                if (battleManager == null)
                {
                    GameObject obj = GameObject.Find("BattleManager");
                    battleManager = obj.GetComponent<BattleManager>();
                }
                return battleManager;
            }
        }

        /// <summary>
        /// Used only by the continue coroutine; a second continue while one is running removes this
        /// scene and sends nothing.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// Shared by every request: builders set Request, callbacks set Error or Success, and the
        /// coroutines poll it.
        /// </summary>
        ConnectionState connectionState;
        /// <summary>
        /// Created by SetReward; StartSendResult dereferences it, so calling that method first
        /// throws.
        /// </summary>
        BattleResultSendParams sendParams;

        /// <summary>
        /// A retry first goes through the battle_start request; the scene is removed and the battle
        /// restarted only if that request succeeds.
        /// </summary>
        public void RetryOrder()
        {
            StartSendBattleRestart();
        }

        /// <summary>
        /// Removes the current scene through the scene loader, then asks the BattleSequencer on the
        /// BattleManager object to retry.
        /// </summary>
        void ExecRetry()
        {
            sceneLoaderObject.GetComponent<SimpleSceneLoader>().RemoveCurrentScene();
            BattleSequencer seq = GetBattleSequencer();
            seq.Retry();
        }

        /// <summary>
        /// Shows a common dialog whose body is filled with the required continue count and the
        /// player's paid ticket count; the player's choice comes back through
        /// ContinueDialogCallback.
        /// </summary>
        public void CreateContinueDialog()
        {
            int useTicketCount = SingletonMonoBehaviour<GameData>.Instance.GetRequiredContinueGoldCount();
            int paidTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
            DialogElement element = new DialogElement();
            element.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ResultViewContinueHeader");
            element.body = string.Format(
                SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ResultViewContinueBody"),
                useTicketCount,
                paidTicketCount);
            element.callback = ContinueDialogCallback;

            SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(element, null);
        }

        /// <summary>
        /// Builds the displayed rewards. On a win it adds the first-clear reward when this is the
        /// first clear and the reward has content, then the circling reward when it has content. On
        /// any result it adds temporary tickets as BattleItem and reward tickets as AdvReward when
        /// either count is positive.
        /// </summary>
        public void SetReward()
        {
            if (isRequestSetReward) { return; } 
            isRequestSetReward = true;
            BattleManager.Condition resultCondition = Manager.CurrentCondition;

            StageData currentStageInfo = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            ServerDataBaseFormat.StageData stageData = ServerDataBaseUtility.GetStageData(currentStageInfo.areaNo, currentStageInfo.stageNo);
            int stageStatus = stageData.status;
            List<RewardData> rewardList = new List<RewardData>();
            if (resultCondition == BattleManager.Condition.Win)
            {
                bool isReAir = currentStageInfo.isReAir;
                // When isReAir is set, a first clear means the status was FrontCleared before this
                // result; otherwise it means the status was Open.
                isFirstClear = isReAir ? stageStatus == (int)StageStatus.FrontCleared : stageStatus == (int)StageStatus.Open;
                RewardData firstReward = ServerDataBaseUtility.GetFirstTimeReward(
                    currentStageInfo.areaNo, currentStageInfo.stageNo, currentStageInfo.isReAir);
                if (isFirstClear && firstReward.IsExistsReward())
                {
                    rewardList.Add(firstReward);
                }
                RewardData circlingReward = ServerDataBaseUtility.GetCirclingReward(
                    currentStageInfo.areaNo, currentStageInfo.stageNo, currentStageInfo.isReAir);
                if (circlingReward.IsExistsReward())
                {
                    rewardList.Add(circlingReward);
                }
            }
            // These temporary counts also become the send parameters: the paid count goes out as
            // gold and the normal count as resume.
            int paidCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount;
            int normalCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount;
            if (paidCount > 0 || normalCount > 0)
            {
                RewardData rd = new RewardData(RewardData.RewardType.BattleItem, paidCount, normalCount);
                rewardList.Add(rd);
            }
            int advPaidCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount;
            int advNormalCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount;
            if (advPaidCount > 0 || advNormalCount > 0)
            {
                RewardData rd = new RewardData(RewardData.RewardType.AdvReward, advPaidCount, advNormalCount);
                rewardList.Add(rd);
            }

            // A win with 2 paid and 1 normal temporary ticket gives isWin true, goldBambooCount 2
            // and resumeCount 1.
            sendParams = new BattleResultSendParams(
                resultCondition == BattleManager.Condition.Win, paidCount,
                normalCount);

            // stageIsfirstは現在サーバーに報酬追加を送信していないので、プレイヤーの視認用のみに使用。
            RewardData[] rewards = rewardList.ToArray();
            rewardSetter.SetRewards(rewards);
        }

        /// <summary>
        /// A negative index means the dialog was declined. Counts are read again here rather than
        /// taken from dialog creation; if paid tickets cover the cost the continue is sent,
        /// otherwise a shop prompt is shown.
        /// </summary>
        private void ContinueDialogCallback(int idx)
        {
            if (idx >= 0)
            {
                int useTicketCount = SingletonMonoBehaviour<GameData>.Instance.GetRequiredContinueGoldCount();
                int paidTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
                if (paidTicketCount >= useTicketCount)
                {
                    ContinueOrder();
                }
                else
                {
                    DialogElement element = new DialogElement();
                    element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ShopDialogMsg");
                    element.callback = PurchaseCallback;
                    SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(element, null);
                }
            }
        }

        /// <summary>
        /// Confirming the shop prompt adds the shop scene through SceneSequencer; declining does
        /// nothing.
        /// </summary>
        private void PurchaseCallback(int idx)
        {
            if (idx >= 0)
            {
                SceneSequencer.AddScene(shopSceneName);
            }
        }

        void ContinueOrder()
        {
            StageData stageData = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            int areaId = stageData.areaNo;
            int stageId = stageData.stageNo;
            bool re = stageData.isReAir;
            StartCoroutine(SendBattleContinueProc(areaId, stageId, re));
        }

        void ExecContinue()
        {
            BattleSequencer seq = GetBattleSequencer();
            seq.Continue();
        }

        /// <summary>
        /// Requires a BattleSequencer on the same GameObject as the BattleManager.
        /// </summary>
        BattleSequencer GetBattleSequencer()
        {
            return Manager.gameObject.GetComponent<BattleSequencer>();
        }

        IEnumerator SendBattleContinueProc(int areaId, int stageId, bool re)
        {
            // A continue is already in flight, so this call only removes the result scene and
            // exits.
            if (isRunning)
            {
                SceneSequencer.RemoveScene(this.gameObject.scene.name);
                yield break;
            }
            isRunning = true;
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.battleSaveData.SetContinueBambooCount();
            SendUserContinue(areaId, stageId, re);
            // Waits at least one frame before polling the state that SendUserContinue has already
            // set to Request.
            yield return null;
            while (connectionState == ConnectionState.Request) { yield return null; }
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            // On Error nothing more happens here, because the callbacks already showed the error
            // dialog; isRunning is cleared in both cases.
            if (connectionState == ConnectionState.Success)
            {
                SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.battleSaveData.SetContinueBambooCount();
                // Removes the result scene before the sequencer continues the battle.
                SceneSequencer.RemoveScene(this.gameObject.scene.name);
                ExecContinue();
            }
            isRunning = false;
        }

        public void StartSendBattleRestart()
        {
            StageData stageData = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            int areaId = stageData.areaNo;
            int stageId = stageData.stageNo;
            bool re = stageData.isReAir;
            StartCoroutine(SendBattleRetartProc(areaId, stageId, re));
        }

        /// <summary>
        /// Sends the battle result with the gold and resume counts that SetReward captured.
        /// </summary>
        public void StartSendResult()
        {
            StageData stageData = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            int areaId = stageData.areaNo;
            int stageId = stageData.stageNo;
            bool re = stageData.isReAir;
            int gold = sendParams.goldBambooCount;
            int resume = sendParams.resumeCount;
            // When the condition holder reports the result as already sent, both item counts go
            // out as zero; gold 2 and resume 1 become 0 and 0.
            if (SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsSendResult)
            {
                gold = 0;
                resume = 0;
            }
            StartCoroutine(SendBattleEndProc(areaId, stageId, re, sendParams.isWin, gold, resume));
        }

        public void SetFinishBattle()
        {
            SingletonMonoBehaviour<BattleConditionHolder>.Instance.FinishBattle();
        }

        /// <summary>
        /// Same wait pattern as continue but without the isRunning guard; on failure nothing more
        /// happens here.
        /// </summary>
        IEnumerator SendBattleRetartProc(int areaId, int stageId, bool re)
        {
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
            SendRewardBattleStart(areaId, stageId, re);
            yield return null;
            while (connectionState == ConnectionState.Request) { yield return null; }
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            if (connectionState == ConnectionState.Success)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
                ExecRetry();
            }
        }

        IEnumerator SendBattleEndProc(int areaId, int stageId, bool re,  bool win, int getItemGold, int getItemResume)
        {
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
            SendRewardBattleEnd(areaId, stageId, re, win, getItemGold, getItemResume);
            yield return null;
            while (connectionState == ConnectionState.Request) { yield return null; }
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            // On success a win finishes the battle and a loss sets the result-sent flag, then
            // OnResultSendFinish is invoked; on Error neither happens.
            if (connectionState == ConnectionState.Success)
            {
                if (win) { SingletonMonoBehaviour<BattleConditionHolder>.Instance.FinishBattle(); }
                else { SingletonMonoBehaviour<BattleConditionHolder>.Instance.SetBattleResultSendFlag(); }
                if (OnResultSendFinish != null) { OnResultSendFinish.Invoke(); }
            }
        }

        public void SendRewardBattleStart(int areaId, int stageId, bool re)
        {
            // Set synchronously, before anything is sent, so the coroutine's polling loop waits
            // for a callback.
            connectionState = ConnectionState.Request;
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string userId = saveData.serverDataUser.user_id;
            string unixTime = Utility.GetNowUnixTime().ToString();
            string version = Application.version;
            string os = Utility.GetOSString();

            ServerDataBaseFormat.SendRewardBattleStart request = new ServerDataBaseFormat.SendRewardBattleStart();
            // The header time string and this body time come from two separate GetNowUnixTime
            // calls.
            request.time = (int)Utility.GetNowUnixTime();
            request.access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken;
            request.area_id = areaId;
            request.stage_id = stageId;
            request.re = re;
            // Pretty-printed JSON of time, access token, area, stage and re, sent to
            // reward/battle_start with the OkClose error dialog type.
            string json = JsonUtility.ToJson(request, true);

            string secret = saveData.serverDataSecret;
            ServerConnectionHandler conn = GetComponent<ServerConnectionHandler>();
            conn.SendData("reward/battle_start", secret, userId, unixTime, version, os, json,
                OnCompleteSendRewardBattleStart, OnCompleteFailureSendRewardBattleStart, ConnectionErrorDialogType.OkClose, true);
        }

        public void OnCompleteSendRewardBattleStart(string resultCode, string msg, string json)
        {
            // Starting at Error makes every early return, such as a non-success code or a null
            // body, end the waiting coroutine without success; int.Parse throws if the code is not
            // numeric.
            connectionState = ConnectionState.Error;
            if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
            {
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode), false);
                return;
            }
            if (json == null) { return; }

            ServerDataBaseFormat.ResponseRewardBattleStart response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardBattleStart>(json);
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            saveData.ApplyUserData(response.user);
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            // Success is set only after the response user data has been applied and saved.
            connectionState = ConnectionState.Success;
        }

        private void OnCompleteFailureSendRewardBattleStart(string errorMsg)
        {
            // Transport failure: marking Error stops the coroutine's polling loop.
            connectionState = ConnectionState.Error;
        }

        public void SendRewardBattleEnd(int areaId, int stageId, bool re, bool win, int getItemGold, int getItemResume)
        {
            connectionState = ConnectionState.Request;
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string userId = saveData.serverDataUser.user_id;
            string unixTime = Utility.GetNowUnixTime().ToString();
            string version = Application.version;
            string os = Utility.GetOSString();
            ServerDataBaseFormat.SendRewardBattleEnd request = new ServerDataBaseFormat.SendRewardBattleEnd();
            request.time = (int)Utility.GetNowUnixTime();
            request.access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken;
            request.area_id = areaId;
            request.stage_id = stageId;
            request.re = re;
            request.win = win;
            // Always carries exactly two entries, ITEM_GOLD and ITEM_RESUME, even when their
            // counts are zero.
            List<ServerDataBaseFormat.ItemData> itemList = new List<ServerDataBaseFormat.ItemData>();
            ServerDataBaseFormat.ItemData gold = new ServerDataBaseFormat.ItemData();
            gold.item_id = "ITEM_GOLD";
            gold.count = getItemGold;
            itemList.Add(gold);
            ServerDataBaseFormat.ItemData resume = new ServerDataBaseFormat.ItemData();
            resume.item_id = "ITEM_RESUME";
            resume.count = getItemResume;
            itemList.Add(resume);
            request.items = itemList;
            string json = JsonUtility.ToJson(request, true);

            string secret = saveData.serverDataSecret;
            ServerConnectionHandler conn = GetComponent<ServerConnectionHandler>();
            conn.SendData("reward/battle_end", secret, userId, unixTime, version, os, json,
                OnCompleteSendRewardBattleEnd, OnCompleteFailureSendRewardBattleEnd, ConnectionErrorDialogType.OkClose, true);

        }

        public void OnCompleteSendRewardBattleEnd(string resultCode, string msg, string json)
        {
            connectionState = ConnectionState.Error;
            if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
            {
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode), false);
                return;
            }
            if (json == null) { return; }

            ServerDataBaseFormat.ResponseRewardBattleEnd response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardBattleEnd>(json);
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            saveData.ApplyUserData(response.user);
            // The item list in save data is replaced wholesale by the response's list.
            saveData.serverDataItems = response.items;
            // Merges stages by area and stage id: every saved stage that matches gets the new
            // status, and unmatched stages are appended. A response for (1,2) updates the saved
            // (1,2), while a (1,3) that was never saved is added.
            foreach (ServerDataBaseFormat.StageData st in response.stages)
            {
                bool isExists = false;
                foreach (ServerDataBaseFormat.StageData current in saveData.serverDataStages)
                {
                    if (current.area_id == st.area_id && current.stage_id == st.stage_id)
                    {
                        current.status = st.status;
                        isExists = true;
                    }
                }
                if (!isExists)
                {
                    saveData.serverDataStages.Add(st);
                }
            }
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            connectionState = ConnectionState.Success;
        }

        private void OnCompleteFailureSendRewardBattleEnd(string errorMsg)
        {
            connectionState = ConnectionState.Error;
        }

        /// <summary>
        /// Values captured by SetReward and read later by StartSendResult.
        /// </summary>
        public class BattleResultSendParams
        {
            public bool isWin;
            public int goldBambooCount;
            public int resumeCount;

            public BattleResultSendParams(bool _isWin, int _goldBambooCount, int _resumeCount)
            {
                isWin = _isWin;
                goldBambooCount = _goldBambooCount;
                resumeCount = _resumeCount;
            }
        }

        //============================================
        private void SendUserContinue(int areaId, int stageId, bool re)
        {
            // Same request pattern as the reward calls, but sent to user/continue with the None
            // dialog type; failures are reported through ShowContinueErrorDialog from the
            // callbacks.
            connectionState = ConnectionState.Request;
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string userId = saveData.serverDataUser.user_id;
            string unixTime = Utility.GetNowUnixTime().ToString();
            string version = Application.version;
            string os = Utility.GetOSString();

            ServerDataBaseFormat.SendUserContinue request = new ServerDataBaseFormat.SendUserContinue();
            request.time = (int)Utility.GetNowUnixTime();
            request.access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken;
            request.area_id = areaId;
            request.stage_id = stageId;
            request.re = re;
            string json = JsonUtility.ToJson(request, true);

            string secret = saveData.serverDataSecret;
            ServerConnectionHandler conn = GetComponent<ServerConnectionHandler>();
            conn.SendData("user/continue", secret, userId, unixTime, version, os, json,
                OnCompleteSendUserContinue, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }

        private void OnCompleteSendUserContinue(string resultCode, string msg, string json)
        {
            connectionState = ConnectionState.Error;
            // Unlike the reward callbacks, a non-success code or a null body here shows the
            // continue error dialog.
            if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
            {
                ShowContinueErrorDialog();
                return;
            }
            if (json == null) {
                ShowContinueErrorDialog();
                return;
            }
            ServerDataBaseFormat.ResponseUserContinue response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUserContinue>(json);
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            saveData.ApplyUserData(response.user);
            saveData.serverDataItems = response.items;
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            connectionState = ConnectionState.Success;
        }

        /// <summary>
        /// Transport failure: marks Error, clears the connecting state and shows the same continue
        /// error dialog.
        /// </summary>
        private void OnCompleteFailure(string errorMsg)
        {
            connectionState = ConnectionState.Error;
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            ShowContinueErrorDialog();
        }

        /// <summary>
        /// Clears the connecting state and saves the current data locally before showing the
        /// OkReboot send-error dialog.
        /// </summary>
        private void ShowContinueErrorDialog()
        {
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().SaveCurrentData();
            ServerConnectionHandler.ShowSendErrorDialog(ConnectionErrorDialogType.OkReboot, null);
        }
    }
}
