/*
 * Runs the title screen step that leads into the game. On start it clears the normal-splash flag,
 * saves, and plays a first-boot voice when no user id is stored yet. GoToNextSequence, called from
 * outside or by a login request flag in Update, starts a coroutine that, in order, opens the terms
 * dialog if needed, logs in to get an access token, offers to resume a saved battle, plays touch
 * animations, and then loads the home scenes or the first scenes. The login callbacks report back
 * through either the access token on the user data holder or the failure flag, which the coroutine
 * checks every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
    public class TitleSequencer : MonoBehaviour
    {
        [SerializeField]
        private SimpleSceneLoader homeSceneLoader = null;

        [SerializeField]
        private SimpleSceneLoader firstSceneLoader = null;

        [SerializeField]
        private SimpleSceneLoader termsOfServiceDialogLoader = null;

        [SerializeField]
        private ResumeBattleSequencer resumeBattleSequencer = null;

        [SerializeField]
        private PlayableDirector[] touchEventAnimations = null;

        [SerializeField]
        private bool isTouchEventAnimationFinishWait = true;

        [SerializeField]
        private float sceneChangeWaitTime = 0f;

        [SerializeField]
        private SimpleSoundPlayer firstBootSE = null;

        private bool isRunning = false;
        private bool isCompleteFailureUserLogin = false;

        private void Start()
        {
            SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            // フラグをリセット。
            data.isNormalSplash = false;
            // ロード時にデータがなければユーザー登録するので、セーブしておく。
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            
            // ユーザー登録前なら初回起動ボイス。
            if(string.IsNullOrEmpty(data.serverDataUser.user_id) && firstBootSE != null) {
                firstBootSE.PlayVoice();
            }
        }
        
        public void GoToNextSequence()
        {
            StartCoroutine(GoToNextSequenceProc());
        }

        private void Update()
        {
            // ユーザー登録直後のログインはプレハブ内のサーバー通信を使う。
            if(SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestLogin) {
                GoToNextSequence();
                // The flag is cleared after the sequence starts, so one request triggers it only
                // once; a repeat call while it is running is ignored by isRunning.
                SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestLogin = false;
            }
        }

        private IEnumerator GoToNextSequenceProc()
        {
            // Prevents overlapping runs; every exit path below resets isRunning.
            if(isRunning) {
                yield break;
            }
            isRunning = true;

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

            bool isFinishedTutorial = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
            bool isAgree = SingletonMonoBehaviour<UserDataHolder>.Instance.IsAgreeTermsOfServics;

            // Only a user who has neither finished the tutorial nor agreed to the terms sees the
            // terms dialog; the run ends here, and a later call starts it again.
            if(!isFinishedTutorial && !isAgree) {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
                termsOfServiceDialogLoader.AddScene();
                isRunning = false;
                yield break;
            }

            // ユーザーログイン情報取ってきておく。
            if(string.IsNullOrEmpty(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken)) {
                // Login runs only when no access token is held yet; otherwise the stored token is
                // reused.
                SendUserLogin();
                yield return null;
            }

            // Waits until the success callback stores a token or either failure path sets the
            // flag; an error result that leaves no token also ends the run.
            while(string.IsNullOrEmpty(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken) && !isCompleteFailureUserLogin) {
                yield return null;
            }

            if(isCompleteFailureUserLogin) {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
                isRunning = false;
                yield break;
            }

            bool isExistsBattleData = SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsExistsBattleData();
            // A stored battle takes priority over scene loading; the resume dialog takes over and
            // this run ends.
            if(isExistsBattleData) {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
                resumeBattleSequencer.CreateResumeDialog();
                isRunning = false;
                yield break;
            }

            if(touchEventAnimations != null) {
                foreach(var anim in touchEventAnimations) {
                    anim.Play();
                }
            }

            // Waiting one frame lets the directors start before their graphs are checked.
            yield return null;

            if(isTouchEventAnimationFinishWait) {
                bool finished = true;

                do {
                    finished = true;

                    if(touchEventAnimations != null) {
                        foreach(var anim in touchEventAnimations) {
                            // A director with an invalid graph counts as finished and cannot stall
                            // the loop.
                            if(anim.playableGraph.IsValid()) {
                                if(!anim.playableGraph.IsDone()) {
                                    finished = false;
                                }
                            }
                        }
                    }
                    // The frame wait comes after the check, so even when every director is done
                    // the loop costs one extra frame.
                    yield return null;

                } while(!finished);
            }

            yield return new WaitForSeconds(sceneChangeWaitTime);

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

            // The tutorial state read at the start picks the scene list: home if finished,
            // otherwise the first scenes.
            if(isFinishedTutorial) {
                homeSceneLoader.LoadSceneList();
            }
            else {
                firstSceneLoader.LoadSceneList();
            }

            isRunning = false;
        }

        private void SendUserLogin()
        {
            // Reset so that a failure from an earlier attempt does not end the new wait early.
            isCompleteFailureUserLogin = false;

            SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string user_id = data.serverDataUser.user_id;
            string unixTime = Utility.GetNowUnixTime().ToString();
            string appVersion = Application.version;
            string os = Utility.GetOSString();
            
            var sendUserLogin = new SendUserLogin();
            sendUserLogin.time = (int)Utility.GetNowUnixTime();
            sendUserLogin.access_token = string.Empty;
            sendUserLogin.master_init = 0;
            sendUserLogin.uuid = SystemInfo.deviceUniqueIdentifier;
            sendUserLogin.agent = SystemInfo.deviceModel;

            string json = JsonUtility.ToJson(sendUserLogin, true);

            string serverDataSecret = data.serverDataSecret;
            var connectionHandler = GetComponent<ServerConnectionHandler>();
            // User id, time, app version and OS are passed as separate arguments alongside the
            // JSON body; the two callbacks set the state the coroutine checks.
            connectionHandler.SendData("user/login", serverDataSecret, user_id, unixTime, appVersion, os, json,
                OnCompleteSendUserLogin,
                OnCompleteFailureUserLogin,
                ConnectionErrorDialogType.OkReboot, true);
        }

        private void OnCompleteSendUserLogin(string resultCode, string msg, string json)
        {
            // トランザクションエラー以外はトランザクション以外終了ならここにくる。
            int code = Int32.Parse(resultCode);
            // メンテナンス処理。
            if(code != (int)ServerConnectionHandler.ResultCode.Success) {
                // Any non-success code ends the login as a failure and shows the server error
                // dialog.
                isCompleteFailureUserLogin = true;
                ServerConnectionHandler.ShowServerErrorDialog(Int32.Parse(resultCode), false);
                return;
            }

            if(json == null) {
                isCompleteFailureUserLogin = true;
                return;
            }

            var responseUserLogin = JsonUtility.FromJson<ResponseUserLogin>(json);
            var data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

            // マスターの更新があれば。
            data.ApplyUserData(responseUserLogin.user);
            // A master table is replaced only when the response has a non-empty list, so an empty
            // one keeps the saved copy.
            if(!Utility.IsNullOrEmpty(responseUserLogin.master_rewards)) {
                data.serverDataMasterRewards = responseUserLogin.master_rewards;
            }
            if(!Utility.IsNullOrEmpty(responseUserLogin.master_units)) {
                data.serverDataMasterUnits = responseUserLogin.master_units;
            }
            if(!Utility.IsNullOrEmpty(responseUserLogin.master_products)) {
                data.serverDataMasterProducts = responseUserLogin.master_products;
            }
            if(!Utility.IsNullOrEmpty(responseUserLogin.master_gachas)) {
                data.serverDataMasterGachas = responseUserLogin.master_gachas;
            }

            // 常に更新。
            data.serverDataCost = responseUserLogin.cost;
            data.serverDataUnits = responseUserLogin.units;
            data.serverDataItems = responseUserLogin.items;
            data.serverDataStages = responseUserLogin.stages;

            // Saves the merged data; the access token set next ends the coroutine's wait, and the
            // URL and encryption values are stored with it.
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = responseUserLogin.access_token;
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataURL = responseUserLogin.url;
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataEncryption = responseUserLogin.encryption;
        }

        private void OnCompleteFailureUserLogin(string errorMsg)
        {
            // Only the flag is set here; it makes the waiting coroutine give up and clear the
            // connecting state.
            isCompleteFailureUserLogin = true;
        }
    }
}
