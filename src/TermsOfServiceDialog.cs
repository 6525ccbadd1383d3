/*
 * Records agreement to the terms of service and, if the save has no user id yet, creates a server
 * user. A coroutine blocks input until a user id exists or the create request fails, then raises
 * onScequenceProcFinished. The success callback saves the returned user data and secret and asks
 * for a login.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class TermsOfServiceDialog : MonoBehaviour
    {
        [SerializeField]
        private Text msgText;
        public UnityEvent onScequenceProcFinished;

        /// <summary>
        /// Guards against a second Agree call starting a parallel sequence while the first is still
        /// waiting.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// Set by any failed create attempt and cleared only when a new request is sent. It lets
        /// the wait loop end without a user id.
        /// </summary>
        private bool isCompleteFailure = false;

        public void Agree()
        {
            StartCoroutine(SequenceProc());
        }

        private void Start()
        {
            msgText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("TermsOfServiceDialogMsg1");
        }

        private IEnumerator SequenceProc()
        {
            if (isRunning)
            {
                yield break;
            }

            isRunning = true;

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

            // The agreement flag is set before the server call, so it stays true even if user
            // creation fails.
            SingletonMonoBehaviour<UserDataHolder>.Instance.IsAgreeTermsOfServics = true;

            // 利用規約の同意を送信
            // Send terms of servics agreed.
            SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            // A user already stored in the save is not created again, and the wait loop below
            // passes at once.
            if (string.IsNullOrEmpty(savedata.serverDataUser.user_id))
            {
                SendUserCreate();
            }

            // Polls each frame. A successful response ends the loop only if ApplyUserData fills
            // user_id; otherwise only the failure flag can end it.
            while (string.IsNullOrEmpty(savedata.serverDataUser.user_id) && !isCompleteFailure)
            {
                yield return null;
            }

            // Fires whether creation succeeded or failed, so listeners must check the save data
            // themselves.
            onScequenceProcFinished.Invoke();

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

            isRunning = false;
        }

        // ユーザ新規作成データ送信
        private void SendUserCreate()
        {
            isCompleteFailure = false;

            string serverId = "0"; //! サーバIDは0固定
            string nowUnixTime = Utility.GetNowUnixTime().ToString();
            string appVersion = Application.version;
            string osString = Utility.GetOSString();
            string sendData = JsonUtility.ToJson(new ServerDataBaseFormat.SendUserCreate{
                time = (int)Utility.GetNowUnixTime(),
                access_token = string.Empty,
                uuid = SystemInfo.deviceUniqueIdentifier,
                agent = SystemInfo.deviceModel,
            }, true);

            ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
            // There is no saved secret yet, so the request uses the initial key from
            // EncryptUtility and the fixed server id "0" in place of a user id.
            handler.SendData("user/create", EncryptUtility.InitEncryptKey, serverId, nowUnixTime, appVersion, osString, sendData, OnCompleteSendUserCreate, OnCompleteFailure, ConnectionErrorDialogType.OkRetry, true);
        }

        private void OnCompleteSendUserCreate(string resultCode, string msg, string json)
        {
            int resultCodeValue = int.Parse(resultCode);

            if (resultCodeValue != (int)ServerConnectionHandler.ResultCode.Success)
            {
                // A failing result code and an empty body both set the failure flag so the waiting
                // coroutine can finish.
                isCompleteFailure = true;
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode));
                return;
            }

            if (json == null)
            {
                isCompleteFailure = true;
                return;
            }
            ServerDataBaseFormat.ResponseUserCreate result = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUserCreate>(json);

            // ユーザデータ、シークレットデータ保存
            SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            savedata.ApplyUserData(result.user);
            // Stores the secret that later requests, such as the gacha request, read from the save
            // data.
            savedata.serverDataSecret = result.secret;
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            // Asks for a login now that the user and secret are saved.
            SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestLogin = true;
        }

        // ユーザ新規作成データ送信に失敗
        private void OnCompleteFailure(string errorMsg)
        {
            isCompleteFailure = true;
        }
    }
}
