/*
 * Sends form POST requests to the game server and reports the result through callbacks. Each
 * instance runs one request at a time, guarded by isRunning. SendData encrypts the JSON payload
 * and remembers the key and user id, which Complete later uses to decrypt the third line of a
 * successful response. PostDictionary saves each request in the shared static retryData before
 * sending, applies a 30 second timeout, and maps HTTP status codes to the game's result codes.
 * Failures either go to the caller's callbacks or to dialogs whose retry option posts the saved
 * request again. ShowServerErrorDialog turns result codes into message keys and follow-up actions.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace LORBEVIA
{
    public class ServerConnectionHandler : MonoBehaviour
    {
        private static readonly float TimeOut = 30.0f;

        /// <summary>
        /// Set by SendData and by retries, and cleared by every completion path. While it is true,
        /// SendData refuses new requests.
        /// </summary>
        private bool isRunning = false;

        private static string domainMaster = "api.game-server.example";
        private static string domainDevelop = "sandbox.game-server.example";

        /// <summary>
        /// Format string that takes the domain; PostDictionary appends the API path to the result.
        /// </summary>
        private static string ServerAddress = "https://{0}/";

        public enum ResultCode
        {
            Success = 1,
        }

        /// <summary>
        /// resultCode is the code as a string. json is the decrypted payload on success and null
        /// when the call goes through CompleteErrorResult.
        /// </summary>
        public delegate void OnComplete(string resultCode, string msg, string json);
        public delegate void OnCompleteFailure(string errorMsg);

        /// <summary>
        /// Server result codes handled below. Code 2 is shown as code 3, and code 8 is shown as
        /// code 0.
        /// </summary>
        public const int RESULT_CODE_VERSION = 2;
        public const int RESULT_CODE_VERSION_REQUIRE = 3;
        public const int RESULT_CODE_MAINTENANCE = 5;
        public const int RESULT_CODE_DUPLICATION = 8;

        private string sendEncryptKey = null;
        private string sendUserId = null;

        private static bool isDevelopServer = false;

        /// <summary>
        /// The development server is used only in debug builds, so SetDevelopMode(true) has no
        /// effect in a release build.
        /// </summary>
        public static bool IsDevelopServer()
        {
            return Debug.isDebugBuild && isDevelopServer;
        }
        public static void SetDevelopMode(bool isDevelop)
        {
            isDevelopServer = isDevelop;
        }

        private static string Domain
        {
            get
            {
                return IsDevelopServer() ? domainDevelop : domainMaster;
            }
        }

        /// <summary>
        /// Builds a market: scheme store URL from a fixed package id; only the version-required
        /// dialog opens it.
        /// </summary>
        private static string GetStoreURL()
        {
            const string package = "com.example.game";
            return string.Format("market://details?id={0}", package);
        }

        /// <summary>
        /// A caller-supplied callback replaces all of the default handling. Without one, the dialog
        /// type decides between reboot, nothing, or a retry of retryData. For a dialog type outside
        /// the four listed, such as None, no dialog is created.
        /// </summary>
        public static void ShowSendErrorDialog(ConnectionErrorDialogType dialogType, Action<int> callback = null)
        {
            Utility.DebugLog("### Network User Error");
            DialogElement dialogElement = new DialogElement();
            dialogElement.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ServerSendErrorMsgHead");
            dialogElement.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ServerSendErrorMsgBody");
            dialogElement.callback = (int idx) => {

                if (callback != null)
                {
                    callback(idx);
                }
                else
                {
                    switch (dialogType)
                    {
                        // OK:端末を再起動して接続を試みる
                        case ConnectionErrorDialogType.OkReboot:
                            Reboot();
                            break;
                        // OK:閉じる
                        case ConnectionErrorDialogType.OkClose:
                            break;
                        // OK:リトライする
                        case ConnectionErrorDialogType.OkRetry:
                            ExecSendRetry();
                            break;
                        // OK:リトライする or はい　CLOSE:いいえ
                        case ConnectionErrorDialogType.OkRetry_CloseClose:
                            // In the two-button dialog, only index 1 retries; any other index just
                            // closes.
                            if (idx == 1)
                            {
                                ExecSendRetry();
                            }
                            break;
                    }
                }

            };

            switch (dialogType)
            {
                // OK:端末を再起動して接続を試みる
                case ConnectionErrorDialogType.OkReboot:
                // OK:閉じる
                case ConnectionErrorDialogType.OkClose:
                // OK:リトライする
                case ConnectionErrorDialogType.OkRetry:
                    SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);
                    break;
                // OK:リトライする or はい　CLOSE:いいえ
                case ConnectionErrorDialogType.OkRetry_CloseClose:
                    SingletonMonoBehaviour<DialogManager>.Instance.CreateOkCloseDialog(dialogElement);
                    break;
            }
        }

        /// <summary>
        /// Used when a request itself fails (timeout or network error) and the request's errorType
        /// is not None. param is the retryData of that request, captured by the callback. Paths
        /// that close without a retry report msg through the request's failure callback.
        /// </summary>
        private static void ShowNetworkErrorDialog(PostData param, string msg)
        {
            Utility.DebugLog("### Network System Error");
            DialogElement dialogElement = new DialogElement();
            dialogElement.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ServerSendErrorMsgHead");
            dialogElement.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("ServerSendErrorMsgBody");
            dialogElement.callback = (int idx) => {

                switch (param.errorType)
                {
                    // OK:端末を再起動して接続を試みる
                    case ConnectionErrorDialogType.OkReboot:
                        Reboot();
                        break;
                    // OK:閉じる
                    case ConnectionErrorDialogType.OkClose:
                        if (param.onCompleteFailure != null)
                        {
                            param.onCompleteFailure(msg);
                        }
                        break;
                    // OK:リトライする
                    case ConnectionErrorDialogType.OkRetry:
                        ExecSendRetry();
                        break;
                    // OK:リトライする or はい　CLOSE:いいえ
                    case ConnectionErrorDialogType.OkRetry_CloseClose:
                        if (idx == 1)
                        {
                            ExecSendRetry();
                        }
                        else if (param.onCompleteFailure != null)
                        {
                            param.onCompleteFailure(msg);
                        }
                        break;
                }

            };

            // Turns the connecting indicator off only if it was on when the request was posted;
            // ExecSendRetry turns it back on.
            if (param.isConnecting)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);
            }

            switch (param.errorType)
            {
                // OK:端末を再起動して接続を試みる
                case ConnectionErrorDialogType.OkReboot:
                // OK:閉じる
                case ConnectionErrorDialogType.OkClose:
                // OK:リトライする
                case ConnectionErrorDialogType.OkRetry:
                    SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);
                    break;
                // OK:リトライする or はい　CLOSE:いいえ
                case ConnectionErrorDialogType.OkRetry_CloseClose:
                    SingletonMonoBehaviour<DialogManager>.Instance.CreateOkCloseDialog(dialogElement);
                    break;
            }
        }

        // 端末に保存している、セーブデータが無い状態でラベルの情報を見に行こうとして死んでいたので
        // アクセストークンをnullにして再起動を行う
        private static void Reboot()
        {
            // Clearing the token before saving means the saved data holds no access token when the
            // title screen starts again.
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;
            if (SingletonMonoBehaviour<BattleConditionHolder>.Instance != null && SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsOnBattle)
            {
                SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().SaveCurrentData();
            }
            else
            {
                SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            }
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
        }

        /// <summary>
        /// Reposts the last failed request on the instance that first sent it, with the same form
        /// fields, so the same encrypted payload and time string go out again. If a later success
        /// has already cleared retryData, nothing happens.
        /// </summary>
        private static void ExecSendRetry()
        {
            if (retryData != null)
            {
                if (retryData.isConnecting)
                {
                    SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
                }
                // The failure path cleared isRunning before showing the dialog, so it is set again
                // here to block new SendData calls during the retry.
                retryData.instance.isRunning = true;
                retryData.instance.Post(retryData.interFace, retryData.dict, retryData.onComplete, retryData.onCompleteFailure, retryData.errorType, retryData.isAllowDuplication);
            }
        }

        /// <summary>
        /// Picks the message texts by result code, e.g. code 5 reads the keys ServerErrorMsg5Head
        /// and ServerErrorMsg5Body. A duplication code (8) becomes 0 and so uses the code 0 texts.
        /// </summary>
        public static void ShowServerErrorDialog(int resultCode, bool isMaintenance = false)
        {
            Utility.DebugLog("### ShowServerErrorDialog " + resultCode);

            // バージョン違いの場合はストアに誘導する
            // データ破損を確認してタイトルに戻る
            if (resultCode == RESULT_CODE_VERSION)
            {
                resultCode = RESULT_CODE_VERSION_REQUIRE;
            }
            else if (resultCode == RESULT_CODE_DUPLICATION)
            {
                resultCode = 0;
            }
            DialogElement dialogElement = new DialogElement();
            StringBuilder sb = new StringBuilder();
            sb.Length = 0;
            sb.AppendFormat("{0:s}{1:d}{2:s}", "ServerErrorMsg", resultCode, "Head");
            dialogElement.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(sb.ToString());
            Utility.DebugLog(sb.ToString());
            sb.Length = 0;
            sb.AppendFormat("{0:s}{1:d}{2:s}", "ServerErrorMsg", resultCode, "Body");
            dialogElement.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(sb.ToString());
            // メンテナンス時にリトライを繰り返さないようにする
            if (resultCode == RESULT_CODE_MAINTENANCE)
            {
                // When isMaintenance is true, no callback is attached, so confirming the dialog
                // only closes it and does not start the maintenance screen again.
                if (!isMaintenance)
                {
                    // OKした際の処理：メンテナンス時の画面
                    dialogElement.callback = (int idx) => { SingletonMonoBehaviour<MaintenanceStarter>.Instance.StartMaintenance(); };
                }
            }
            else if (resultCode == RESULT_CODE_VERSION_REQUIRE)
            {
                // OKした際の処理：ストアを起動してタイトルへ戻る
                dialogElement.callback = (int idx) => {
                    Application.OpenURL(GetStoreURL());
                    SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;
                    SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
                    SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
                };
            }
            else if (resultCode == 0 || resultCode >= RESULT_CODE_VERSION_REQUIRE)
            {
                // OKした際の処理：タイトルへ戻る
                dialogElement.callback = (int idx) => {
                    SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;
                    SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
                    SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
                };
            }

            SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);
        }

        /// <summary>
        /// Returns false without sending if this instance is busy. Otherwise it encrypts the JSON
        /// and posts user_id, time, version, os and the encrypted JSON as form fields, then returns
        /// true before the response arrives.
        /// </summary>
        public bool SendData(string api, string encryptKey, string userID, string timeStr, string version, string os, string json, OnComplete onComplete = null,
            OnCompleteFailure onCompleteFailure = null, ConnectionErrorDialogType errorType = ConnectionErrorDialogType.None, bool isAllowDuplication = true)
        {
            Utility.DebugLog("SendData : " + api);
            Utility.DebugLog(System.Environment.StackTrace);
            Utility.DebugLog("json : " + json);

            if (isRunning)
            {
                return false;
            }
            isRunning = true;

            // The AES call takes the encryptKey plus a digest of user id, time and version. The
            // server must derive the same digest to decrypt.
            string md5Src = userID + timeStr + version;
            string md5 = EncryptUtility.CalcMd5Str(md5Src, 16);

            string encryptJson;
            EncryptUtility.EncryptAesBase64(json, encryptKey, md5, out encryptJson);

            // Stored for Complete, which decrypts the response with this key and a digest built
            // from this user id.
            sendEncryptKey = encryptKey;
            sendUserId = userID;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("user_id", userID);
            dict.Add("time", timeStr);
            dict.Add("version", version);
            dict.Add("os", os);
            dict.Add("json", encryptJson);

            Post(api, dict, onComplete, onCompleteFailure, errorType, isAllowDuplication);

            return true;
        }

        /// <summary>
        /// isRunning is reset only after the callback returns, so a SendData call made from inside
        /// onComplete is refused.
        /// </summary>
        private void CompleteErrorResult(string resultCode, string msg, OnComplete onComplete)
        {
            Utility.DebugLog("ResultCode : " + resultCode + " , Msg : " + msg);
            // サーバーから返ってきたエラーを直接処理する
            if (onComplete != null)
            {
                onComplete(resultCode, msg, null);
            }
            isRunning = false;
        }

        /// <summary>
        /// The response is three lines: result code, message, then the encrypted JSON. The
        /// decryption digest is built from the stored user id plus the message line.
        /// </summary>
        private void Complete(string result, OnComplete onComplete)
        {
            StringReader sr = new StringReader(result);
            // OKの場合 1
            string resultCode = sr.ReadLine();
            string msg = sr.ReadLine();
            // 数値でない場合は 0 (サーバーエラー)
            int ret;
            // If parsing fails, ret stays 0. For example, a first line of "abc" is reported as
            // "0", while a success keeps the server's original string.
            int.TryParse(resultCode, out ret);
            // 結果判定
            if (ret != (int)ResultCode.Success)
            {
                // 通信エラー
                CompleteErrorResult(ret.ToString(), msg, onComplete);
                return;
            }

            string encryptJson = sr.ReadLine();

            string md5Src = sendUserId + msg;
            string md5 = EncryptUtility.CalcMd5Str(md5Src, 16);

            string json; 
            EncryptUtility.DecryptAesBase64(encryptJson, sendEncryptKey, md5, out json);

            if (onComplete != null)
            {
                onComplete(resultCode, msg, json);
            }
            isRunning = false;
        }

        private void CompleteFailure(string errorMsg, OnCompleteFailure onCompleteFailure)
        {
            Utility.DebugLog("UnityWebRequest Error: " + errorMsg);
            if (onCompleteFailure != null)
            {
                onCompleteFailure(errorMsg);
            }
            isRunning = false;
        }

        /// <summary>
        /// Snapshot of a posted request that holds everything ExecSendRetry needs to send it again,
        /// including whether the connecting indicator was on.
        /// </summary>
        private class PostData
        {
            public ServerConnectionHandler instance;
            public string interFace;
            public bool isConnecting;
            public Dictionary<string, string> dict;
            public OnComplete onComplete;
            public OnCompleteFailure onCompleteFailure;
            public ConnectionErrorDialogType errorType;
            public bool isAllowDuplication;

            public PostData(ServerConnectionHandler _instance, bool _isConnecting, string _interFace, Dictionary<string, string> _dict, OnComplete _onComplete, OnCompleteFailure _onCompleteFailure, ConnectionErrorDialogType _errorType, bool _isAllowDuplication)
            {
                instance = _instance;
                isConnecting = _isConnecting;
                interFace = _interFace;
                dict = _dict;
                onComplete = _onComplete;
                onCompleteFailure = _onCompleteFailure;
                errorType = _errorType;
                isAllowDuplication = _isAllowDuplication;
            }
        }

        /// <summary>
        /// Static and so shared by every instance, it holds only the most recently posted request.
        /// A success sets it to null.
        /// </summary>
        private static PostData retryData;

        private void Post(string interFace, Dictionary<string, string> dict, OnComplete onComplete, 
            OnCompleteFailure onCompleteFailure, ConnectionErrorDialogType errorType, bool isAllowDuplication)
        {
            StartCoroutine(PostDictionary(interFace, dict, onComplete, onCompleteFailure, errorType, isAllowDuplication));
        }

        private IEnumerator PostDictionary(string interFace, Dictionary<string, string> dict, OnComplete onComplete, 
            OnCompleteFailure onCompleteFailure, ConnectionErrorDialogType errorType, bool isAllowDuplication)
        {
            // Saved before sending, so the error dialogs and retries refer to this exact request.
            retryData = new PostData(this, SingletonMonoBehaviour<InteractableCanvasController>.Instance.IsConnecting,
            interFace, dict, onComplete, onCompleteFailure, errorType, isAllowDuplication);

            string url = string.Format(ServerAddress, Domain) + interFace;
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> item in dict)
            {
                form.AddField(item.Key, item.Value);
            }

            UnityWebRequest request = UnityWebRequest.Post(url, form);

            UnityWebRequestAsyncOperation asyncRequest = request.SendWebRequest();
            float time = 0.0f;
            while (!asyncRequest.isDone)
            {
                // Counts scaled frame time, so the 30 s limit follows Time.deltaTime rather than
                // wall-clock time.
                time += Time.deltaTime;

                if (TimeOut < time)
                {
                    Utility.DebugLog("### Network TimeOut...");
                    // Without a dialog type, the timeout goes to the failure callback with an
                    // empty message. Otherwise isRunning is cleared and the retry dialog is shown.
                    if (errorType == ConnectionErrorDialogType.None)
                    {
                        CompleteFailure(String.Empty, onCompleteFailure);
                    }
                    else
                    {
                        isRunning = false;
                        ShowNetworkErrorDialog(retryData, String.Empty);
                    }
                    request.Dispose();
                    yield break;
                }

                yield return null;
            }

            Utility.DebugLog("reqponse : " + request.downloadHandler.text);
            int resultCode = ResponseCodeToResultCode((int)request.responseCode);

            if (request.isNetworkError || request.isHttpError)
            {
                // An HTTP status with a mapped code, e.g. 503 mapped to 5, goes to onComplete as
                // an error result. A network error or an unmapped status maps to Success (1) and
                // is treated as a transport failure.
                if (resultCode != (int)ResultCode.Success)
                {
                    CompleteErrorResult(resultCode.ToString(), String.Empty, onComplete);
                }
                else if (errorType == ConnectionErrorDialogType.None)
                {
                    CompleteFailure(request.error, onCompleteFailure);
                }
                else
                {
                    isRunning = false;
                    ShowNetworkErrorDialog(retryData, String.Empty);
                }
            }
            else if (request.isDone && resultCode == (int)ResultCode.Success)
            {
                // Clearing retryData on success stops a stale request from being resent by a
                // dialog that opens later.
                retryData = null;
                Complete(request.downloadHandler.text, onComplete);
            }
            else
            {
                CompleteErrorResult(resultCode.ToString(), String.Empty, onComplete);
            }
            request.Dispose();
        }

        /// <summary>
        /// Maps 400 and 500 to 0, 426 to 3, 401 to 4, 503 to 5, 403 to 6 and 423 to 8. Every other
        /// status, including 200 and unlisted errors such as 404, maps to Success (1).
        /// </summary>
        private int ResponseCodeToResultCode(int responseCode)
        {
            switch (responseCode)
            {
                case 400:
                case 500: return 0;
                case 426: return RESULT_CODE_VERSION_REQUIRE;
                case 401: return 4;
                case 503: return RESULT_CODE_MAINTENANCE;
                case 403: return 6;
                case 423: return RESULT_CODE_DUPLICATION;
                default: return (int)ResultCode.Success;
            }
        }
    }
}
