/*
 * Handles the menu's notice list and the return to the title screen. ShowInfomation runs a
 * coroutine that marks the canvas as connecting, posts to "information/list" and waits until
 * either server callback sets isCompleteGetInfomation. On success, the callback saves the returned
 * user data, stores the notices in UserDataHolder and sets isForceShowInfoDialog, which Update
 * turns into one load of the notice dialog scene. Update also opens the dialog on its own when
 * notices exist and no dialog has been requested yet.
 */
using System.Collections;
using UnityEngine;

namespace LORBEVIA
{
    public class MenuManager : MonoBehaviour
    {
        [SerializeField] private SimpleSceneLoader informationDialogLoader;

        /// <summary>
        /// Prevents overlapping fetches while a request is pending.
        /// </summary>
        private bool isRunning = false;
        private bool isCompleteGetInfomation = false;
        /// <summary>
        /// Set by a successful fetch, so the next Update opens the dialog even when the list came
        /// back empty.
        /// </summary>
        private bool isForceShowInfoDialog = false;

        public void ShowInfomation()
        {
            // Returns without fetching when IsInteractableCanvas reports true.
            if (SingletonMonoBehaviour<InteractableCanvasController>.Instance.IsInteractableCanvas) { return; }
            StartCoroutine(ShowInfomationProc());
        }

		private void Update()
		{
			// Opens the dialog when forced, or when notices are stored and the request flag is
			// still false. Setting that flag afterwards stops the automatic path from opening the
			// dialog again on every frame.
			if (isForceShowInfoDialog
				|| (!SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestShowInfomationDialog
				&& !Utility.IsNullOrEmpty(SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations)))
			{
                informationDialogLoader.AddScene();

                isForceShowInfoDialog = false;
			    SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestShowInfomationDialog = true;
			}
		}
		
		private IEnumerator ShowInfomationProc()
        {
            if (isRunning) { yield break; }
            isRunning = true;

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);

            SendInformationList();

            yield return null;

            // Both callbacks set the flag, so the wait ends on success, on an error code or on a
            // failure.
            while (!isCompleteGetInfomation)
            {
                yield return null;
            }

            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

            isRunning = false;
        }

        private void SendInformationList()
        {
            // Reset before sending, so an earlier completion cannot end the new wait at once.
            isCompleteGetInfomation = false;
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            string authKey = saveData.serverDataUser.user_id;
            string requestTime = Utility.GetNowUnixTime().ToString();
            string version = Application.version;
            string os = Utility.GetOSString();
            // The body carries all = true together with the access token and the current time.
            string data = JsonUtility.ToJson(new ServerDataBaseFormat.SendInformationList()
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
                all = true,
            }, true);
            string passKey = saveData.serverDataSecret;
            ServerConnectionHandler connectionHandler = GetComponent<ServerConnectionHandler>();
            connectionHandler.SendData(
                        "information/list",
                        passKey,
                        authKey,
                        requestTime,
                        version,
                        os,
                        data,
                        new ServerConnectionHandler.OnComplete(OnCompleteSendInformationList),
                        new ServerConnectionHandler.OnCompleteFailure(OnCompleteFailure),
                        ConnectionErrorDialogType.OkRetry_CloseClose,
                        true
            );
        }
		
		private void OnCompleteSendInformationList(string resultCode, string msg, string json)
        {
            // Set first, so the coroutine is released even when this method returns early.
            isCompleteGetInfomation = true;

            if (int.Parse(resultCode) != (int)ServerConnectionHandler.ResultCode.Success)
            {
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode), false);
                return;
            }

            if (json == null) { return; }
            ServerDataBaseFormat.ResponseInformationList response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseInformationList>(json);

            // ユーザーデータ更新
            SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
            saveData.ApplyUserData(response.user);
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            // お知らせ更新
            if (response.informations.Count <= 0)
            {
                SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations = null;
            }
            else
            {
                SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations = response.informations;
            }
			// Reached only after a success code and a non-null body.
			isForceShowInfoDialog = true;
        }

        private void OnCompleteFailure(string errorMsg)
        {
            isCompleteGetInfomation = true;
        }

        /// <summary>
        /// タイトル画面に戻る
        /// </summary>
        public void BackToTitle()
        {
            SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;   // トークンは無効化
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();  // ユーザーデータは保存
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
        }
    }
}
