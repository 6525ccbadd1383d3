/*
 * Handles the maintenance screen's button by authenticating with the server and then restarting
 * from the title. OnClick decides by the saved user_id. An empty id means there is no account yet,
 * so user/create is sent with server id "0" and EncryptUtility.InitEncryptKey. Otherwise
 * user/login is sent with the saved user id and secret. Both replies reach OnComplete, which
 * stores the new user data and secret after a create and then calls Restart. Network failures and
 * empty success bodies show a reboot dialog, and non-success result codes show the server error
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class MaintenanceSequencer : MonoBehaviour
    {
        void Start() {

        }

        void Update() {
        }

        public void OnClick() {
            var gameData = SingletonMonoBehaviour<GameData>.Instance;
            var saveLoad = gameData.GetSaveLoadManager();
            var saveData = saveLoad.GetSaveData;

            // IsNullOrEmpty treats both null and "" as "no registered user".
            bool isCreateUser = string.IsNullOrEmpty( saveData.serverDataUser.user_id );
            if( isCreateUser ) {
                SendUserCreate();
            }
            else {
                SendUserLogin();
            }
        }

        void SendUserCreate() {
            // The request header carries the time as a string, while the JSON body carries it as
            // an int.
            var serverId = "0";
            var time = Utility.GetNowUnixTime().ToString();
            var appVer = Application.version;
            var osKey = Utility.GetOSString();
            var json = JsonUtility.ToJson( new ServerDataBaseFormat.SendUserCreate() {
                time = ( int )Utility.GetNowUnixTime(),
                access_token = string.Empty,
                uuid = SystemInfo.deviceUniqueIdentifier,
                agent = SystemInfo.deviceModel,
            }, true );

            // Expects a ServerConnectionHandler on the same GameObject.
            var scHandler = GetComponent<ServerConnectionHandler>();
            scHandler.SendData(
                "user/create", EncryptUtility.InitEncryptKey, serverId, time, appVer, osKey, json,
                OnCompleteCreateUser, OnCompleteFailure, ConnectionErrorDialogType.OkReboot,
                true
            );
        }

        void SendUserLogin() {
            var gameData = SingletonMonoBehaviour<GameData>.Instance;
            var saveLoad = gameData.GetSaveLoadManager();
            var saveData = saveLoad.GetSaveData;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var osKey = Utility.GetOSString();
            var json = JsonUtility.ToJson( new ServerDataBaseFormat.SendUserLogin() {
                time = ( int )Utility.GetNowUnixTime(),
                access_token = string.Empty,
                master_init = 0,
                uuid = SystemInfo.deviceUniqueIdentifier,
                agent = SystemInfo.deviceModel,
            }, true );

            // These identify the existing account, in place of the server id "0" and the initial
            // key used by user/create.
            var userID = saveData.serverDataUser.user_id;
            var secret = saveData.serverDataSecret;

            var scHandler = GetComponent<ServerConnectionHandler>();
            scHandler.SendData(
                "user/login", secret, userID, time, version, osKey, json,
                OnCompleteLogin, OnCompleteFailure, ConnectionErrorDialogType.OkReboot,
                true
            );
        }

        /// <summary>
        /// The two wrappers let one shared handler know whether the reply came from user/create.
        /// </summary>
        void OnCompleteLogin( string resultCode, string msg, string json ) {
            OnComplete( resultCode, msg, json, false );
        }

        void OnCompleteCreateUser( string resultCode, string msg, string json ) {
            OnComplete( resultCode, msg, json, true );
        }

        void OnComplete( string resultCode, string msg, string json, bool isCreateUser ) {
            // resultCode arrives as text and is compared numerically with the Success value.
            if( int.Parse( resultCode ) == ( int )ServerConnectionHandler.ResultCode.Success ) {
                // A success with no body is handled like a network failure.
                if( json == null ) {
                    ShowNetworkErrorDialog();
                }
                else {
                    if( isCreateUser ) {
                        var result = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUserCreate>( json );

                        var gameData = SingletonMonoBehaviour<GameData>.Instance;
                        var saveLoad = gameData.GetSaveLoadManager();
                        var saveData = saveLoad.GetSaveData;

                        // The user data and secret are saved here so that the login branch can
                        // find them after the restart.
                        saveData.ApplyUserData( result.user );
                        saveData.serverDataSecret = result.secret;

                        saveLoad.Save();
                    }
                    // Login replies are not parsed; both paths simply restart.
                    Restart();
                }
            }
            else {
                ServerConnectionHandler.ShowServerErrorDialog( int.Parse( resultCode ), true );
            }
        }

        void OnCompleteFailure( string errorMsg ) {
            ShowNetworkErrorDialog();
        }

        /// <summary>
        /// 再起動
        /// </summary>
        void Restart() {
            // アクセストークンをクリア
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;

            // サーバ用の情報を保存したデータを保存
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            // 再起動
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
        }

        /// <summary>
        /// Both failure routes use this, so they show the same reboot dialog.
        /// </summary>
        void ShowNetworkErrorDialog() {
            ServerConnectionHandler.ShowSendErrorDialog( ConnectionErrorDialogType.OkReboot );
        }
    }
}
