/*
 * Collects the user's age, asks for confirmation in a common dialog, and then posts the age to the
 * server's "user/age" endpoint. SetAge stores the age and opens the dialog. A right-button answer
 * starts the SetAgeProc coroutine, which marks the canvas as connecting, calls SendUserAge and
 * polls connectionState until one of the two server callbacks moves it off Request. Only the
 * Success state fires the inspector event and the static onFinished callback, and that state is
 * reached only after the returned user data has been applied and saved.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class AgeVerficationWindow : MonoBehaviour
    {
        /// <summary>
        /// Key of the confirmation text, looked up in MenuMsgTextHolder each time the dialog is
        /// built.
        /// </summary>
        private static readonly string message = "AgeVerficationMsg2";

        [SerializeField] private Text msgText;
        /// <summary>
        /// Invoked only after the server accepted the age and the save was written.
        /// </summary>
        public UnityEvent onSetAgeProcFinished;

        /// <summary>
        /// Stays true for one whole SetAgeProc run, so a second confirmation made while a request
        /// is pending sends nothing.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// SendUserAge writes Request, and the two completion callbacks write Error or Success;
        /// SetAgeProc reads it to know when to stop waiting.
        /// </summary>
        private ConnectionState connectionState;
        /// <summary>
        /// Static, so every window instance shares it; it is cleared after it runs, so each
        /// assigned callback fires at most once.
        /// </summary>
        public static Action onFinished;

        /// <summary>
        /// ユーザーが選択した年齢
        /// </summary>
        private int selectedAge = -1;

        /// <summary>
        /// 年齢選択の確認メッセージ
        /// </summary>
		public void SetAge(int age)
        {
            // The age is kept here until the dialog answers, because DialogCallback only receives
            // the button index.
            selectedAge = age;
            CreateConfirmDialog();
        }

        private void Start()
        {
            msgText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("AgeVerficationMsg1");
        }

        private IEnumerator SetAgeProc(int age)
        {
            // An early exit here leaves the pending request to finish, and the newly chosen age is
            // not sent.
            if (isRunning) { yield break; }
            isRunning = true;

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

            SendUserAge(age);

            yield return null;

            // Both callbacks set a state other than Request, so this loop ends on a reply or a
            // failure; it keeps waiting for as long as neither has run.
            while (connectionState == ConnectionState.Request)
            {
                yield return null;
            }

            // An Error state skips both callbacks but still falls through to release the
            // connecting state and the running flag.
            if (connectionState == ConnectionState.Success)
            {
                onSetAgeProcFinished.Invoke();

                if (onFinished != null)
                {
                    onFinished();
                    onFinished = null;
                }
            }

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

            isRunning = false;
        }

        /// <summary>
        /// Builds the request: the user id is the authKey, the current Unix time goes both into a
        /// string argument and into the body, and the body is pretty-printed JSON (the second
        /// ToJson argument) holding the access token and the age.
        /// </summary>
        private void SendUserAge(int age)
        {
            connectionState = ConnectionState.Request;
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string authKey = saveData.serverDataUser.user_id;
            string requestTime = Utility.GetNowUnixTime().ToString();
            string version = Application.version;
            string os = Utility.GetOSString();
            string data = JsonUtility.ToJson(new ServerDataBaseFormat.SendUserAge()
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
                age = age,
            }, true);
            string passKey = saveData.serverDataSecret;
            // The ServerConnectionHandler must sit on the same GameObject, because GetComponent
            // returns null otherwise.
            ServerConnectionHandler connectionHandler = GetComponent<ServerConnectionHandler>();
            connectionHandler.SendData(
                        "user/age",
                        passKey,
                        authKey,
                        requestTime,
                        version,
                        os,
                        data,
                        new ServerConnectionHandler.OnComplete(OnCompleteSendUserAge),
                        new ServerConnectionHandler.OnCompleteFailure(OnCompleteFailure),
                        ConnectionErrorDialogType.OkRetry_CloseClose,
                        true
            );
        }

        private void OnCompleteSendUserAge(string resultCode, string msg, string json)
        {
            // Error is set first, so every early return below leaves the coroutine seeing a
            // failure; only the last line raises it to Success. resultCode must parse as an
            // integer, or int.Parse throws.
            connectionState = ConnectionState.Error;

            if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
            {
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode), false);
                return;
            }

            // A success code with no body still counts as a failure, because the state is left at
            // Error.
            if (json == null) { return; }
            ServerDataBaseFormat.ResponseUserAge response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUserAge>(json);

            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            // The response's user data is merged into the save and written to storage before
            // Success is signalled, so onFinished listeners see the saved state.
            saveData.ApplyUserData(response.user);

            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            connectionState = ConnectionState.Success;
        }

        private void OnCompleteFailure(string errorMsg)
        {
            connectionState = ConnectionState.Error;
        }

        /// <summary>
        /// 年齢選択時にダイアログを表示して確認
        /// </summary>
        public void CreateConfirmDialog()
        {
            // Without a DialogManager only an assertion is logged, no dialog opens, and the age is
            // never sent.
            if (SingletonMonoBehaviour<DialogManager>.IsNullInstance) { Utility.DebugLogAssertion("DialogManager is null."); return; }
            DialogElement element = new DialogElement();
            element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(message);
            element.callback = DialogCallback;
            SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(element, null);
        }

        /// <summary>
        /// 年齢確認ダイアログコールバック
        /// </summary>
        private void DialogCallback(int idx)
        {
            // 右ボタンを押した場合
            if (idx > 0)
            {
                // The right button arrives as an index above zero; selectedAge still holds the
                // value that was passed to SetAge.
                StartCoroutine(SetAgeProc(selectedAge));
            }
            // 左ボタンを押した場合
            else
            {
                return;
            }
        }
    }
}
