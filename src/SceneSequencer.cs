/*
 * Switches the game between sets of additively loaded Unity scenes while scenes in a resident list
 * stay loaded; that list starts with Common. A full change (LoadScene) fades out, unloads the old
 * set, waits for an optional login request started by StartTitle, loads the new set, then fades
 * in. A seamless change loads the new set before unloading the old one, and
 * ChangeLoadedSceneSeamless only unloads. IsLoading stops a second change from starting while one
 * runs, and each path rewrites the shared CurrentSceneNames, PrevSceneNames and scene-list
 * properties. Every scene load goes through LoadAddScene, which feeds a SceneLoadTracker and
 * appends to a static log buffer that OutputLog flushes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using System.Diagnostics; //System.Diagnostics.Stopwatch
using System.Text; //StringBuilder
using Debug = UnityEngine.Debug;



namespace LORBEVIA
{
	/// <summary>
	/// The static helpers AddScene and RemoveScene, and the static logging, work without a
	/// caller-held reference; AddScene reaches the component through Instance.
	/// </summary>
	public class SceneSequencer : SingletonMonoBehaviour<SceneSequencer>
	{
        /// <summary>
        /// Request means a login is in flight, and LoadScene polls until the state leaves it.
        /// NotRequest skips the wait. NotUserId is not treated as an error, so the normal scene
        /// list still loads. The four Error values pick a dialog and the BootError scene.
        /// </summary>
        private enum LoginState
        {
            NotRequest,
            Request,
            NotUserId,
            Success,
            ErrorServer,
            ErrorSend,
            ErrorTimeout,
            ErrorUnknown,
        }

		public delegate void OnBeforeLoadSceneCallback ();
		public delegate void OnAfterLoadSceneCallback (Scene scene);
        public delegate void OnLoadSavedGameCallback();

        /// <summary>
        /// Awake puts this name in the resident list, so a change never unloads this scene unless
        /// it is removed first.
        /// </summary>
        public static readonly string CommonSceneName = "Common";
		public static readonly string CommonScenePath = "Assets/LORBEVIA/Scenes/Common/Common.unity";

		/// <summary>
		/// Raised at the start of every change path, before any scene is unloaded or loaded.
		/// </summary>
		public static event OnBeforeLoadSceneCallback OnBeforeLoadScene;
		/// <summary>
		/// Raised once per newly loaded scene, in list order; resident scenes skipped by the load
		/// loop do not raise it.
		/// </summary>
		public static event OnAfterLoadSceneCallback OnAfterLoadScene;
        public static event OnLoadSavedGameCallback OnLoadSavedGame;
		/// <summary>
		/// Subscriptions are forwarded straight to SceneManager.sceneUnloaded, so handlers fire for
		/// every scene Unity unloads, not only those unloaded here.
		/// </summary>
		public static event UnityAction<Scene> OnSceneUnloaded
        {
			add
			{
                SceneManager.sceneUnloaded += value;
            }
			remove
			{
				SceneManager.sceneUnloaded -= value;
			}
		}
		/// <summary>
		/// Passed to TransitionScreen.StartFadeIn at the end of LoadScene.
		/// </summary>
		public static event System.Action OnFadeInFinished;


		/// <summary>
		/// Each entry pairs a scene list with a ratio. StartTitle picks an entry at random by these
		/// ratios, and entry 0 is the fallback.
		/// </summary>
		[SerializeField] TitleSceneRateTableData titleSceneRateTableData = null;
		/// <summary>
		/// UpdateNextSceneNames loads this list in place of the requested one when its special flag
		/// is true.
		/// </summary>
		[SerializeField] SceneList conditionedTitleScene = null;


		/// <summary>
		/// Enabled from the end of the fade-out until loading finishes in LoadScene, while the old
		/// scenes are being unloaded and the new ones load.
		/// </summary>
		[SerializeField] Camera loadingCamera = null;

		static readonly string LogPrefix = "<Scene> ";
		/// <summary>
		/// Shared by all log calls. LogFormat appends lines here and OutputLog writes them out as
		/// one message, then empties the buffer.
		/// </summary>
		static System.Text.StringBuilder logStackBuilder = new System.Text.StringBuilder();

		/// <summary>
		/// Invoked by each change path just before the old scenes are unloaded.
		/// </summary>
		public System.Action OnDestroyedScenes;
		/// <summary>
		/// Invoked only by LoadScene after all new scenes are loaded; its run time is measured and
		/// logged.
		/// </summary>
		public System.Action OnStartedScenes;


		/// <summary>
		/// Holds per-scene progress for the current change. TotalProgress reads from it, and
		/// LoadScene clears it at the end.
		/// </summary>
		SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();

 		/// <summary>
 		/// Either built from a SceneList by UpdateNextSceneNames or replaced by the single
 		/// BootError scene. It is copied into CurrentSceneNames before loading.
 		/// </summary>
 		List<string> nextSceneNames;
		/// <summary>
		/// Empty after Awake. When a change finds it empty, it rebuilds the list to unload from the
		/// scenes Unity has loaded, skipping resident ones.
		/// </summary>
		public List<string> CurrentSceneNames { get; private set; }
		/// <summary>
		/// Stays null until the first change, then holds a copy of the names that change unloaded.
		/// </summary>
		public List<string> PrevSceneNames { get; private set; }
		public bool IsLoading { get; private set; }

		/// <summary>
		/// Compared by exact string. Names in this list are skipped both when unloading and when
		/// loading.
		/// </summary>
		List<string> dontDestroySceneList;

		/// <summary>
		/// Only replaced by StartChangeScene or StartChangeSceneSeamless while no change is
		/// running, or by StartTitle.
		/// </summary>
		SceneList targetSceneList;
		/// <summary>
		/// Each change path moves this value into PrevTargetSceneList and then sets it to
		/// targetSceneList.
		/// </summary>
		public SceneList CurrenSceneList { get; private set; }
		public SceneList PrevTargetSceneList { get; private set; }
		SceneList previousTargetSceneList;

		/// <summary>
		/// Reused across changes, so it is reset before each OnStartedScenes timing.
		/// </summary>
		Stopwatch stopwatch;

		/// <summary>
		/// Reused for the debug memory report; its Length is set to 0 before each use.
		/// </summary>
		StringBuilder stringBuilder = new StringBuilder();


        private LoginState loginState;
        /// <summary>
        /// Keeps the server's result code from a failed login so LoadScene can pass it to
        /// ShowServerErrorDialog.
        /// </summary>
        private int loginErrorCode = (int)ServerConnectionHandler.ResultCode.Success;


        /// <summary>
        /// Removes every occurrence of "Assets/" and ".unity". For example, CommonScenePath becomes
        /// "LORBEVIA/Scenes/Common/Common".
        /// </summary>
        public static string ToSceneFullName(string scenePath)
        {

            string tmp = scenePath.Replace("Assets/", string.Empty);
            return tmp.Replace(".unity", string.Empty);
        }

        /// <summary>
        /// Keeps the text after the last '/'; if there is none, LastIndexOf gives -1 and the whole
        /// string is kept. For example, CommonScenePath becomes "Common".
        /// </summary>
        public static string ToSceneName(string scenePath)
        {
            string tmp = ToSceneFullName(scenePath);

            return tmp.Substring(tmp.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// The scene is loaded by its bare name and is not added to CurrentSceneNames. A later
        /// change unloads it only if that change rebuilds its list from SceneManager.
        /// </summary>
        public static void AddScene(string scenePath)
        {
            Instance.StartLoadAddScene(ToSceneName(scenePath));
        }

        /// <summary>
        /// Starts the unload and returns without waiting. CurrentSceneNames still lists the name
        /// afterwards.
        /// </summary>
        public static void RemoveScene(string scenePath)
        {
            string name = ToSceneName(scenePath);
            SceneManager.UnloadSceneAsync(name);
        }

        /// <summary>
        /// Compares names, not Scene handles, so objects in another scene that has the same name
        /// also count as belonging.
        /// </summary>
        public static bool IsBelongActiveScene(GameObject obj)
        {
           return SceneManager.GetActiveScene().name == obj.scene.name;
        }

        /// <summary>
        /// Disables the AudioListener on every camera in Camera.allCameras whose GameObject lies
        /// outside the active scene. Listeners in the active scene are left as they are; none are
        /// re-enabled.
        /// </summary>
        public static void ResolveMultipleAudioListener()
        {
            foreach (Camera camera in Camera.allCameras)
            {
                if (!IsBelongActiveScene(camera.gameObject))
                {
                    AudioListener listener = camera.GetComponent<AudioListener>();
                    if (listener)
                    {
                        listener.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Outside debug builds nothing is stored. In debug builds nothing is printed until
        /// OutputLog runs.
        /// </summary>
        public static void LogFormat(string format, params object[] args)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }

            // The prefix and the newline are joined into the format string itself, so args fill
            // the placeholders of format.
            logStackBuilder.AppendFormat(LogPrefix + format + "\n", args);
        }
		
		public static void OutputLog()
		{
			// An empty buffer produces no log line. Setting Length to 0 clears the buffer for the
			// next change.
			if(logStackBuilder.Length > 0)
			{
				Utility.DebugLog(logStackBuilder.ToString());
				logStackBuilder.Length = 0;
			}
		}

        public static void LogErrorFormat(string format, params object[] args)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }

            Debug.LogErrorFormat(LogPrefix + format, args);
        }

        public bool IsDontDestroyScene(string sceneName)
        {
            return dontDestroySceneList.Exists(name => name == sceneName);
        }

        /// <summary>
        /// Adds a name only if it is missing, so the list never holds duplicates.
        /// RemoveDontDestroyScene can then drop the single match by index.
        /// </summary>
        public void AddDontDestroyScene(string sceneName)
        {
            if (!dontDestroySceneList.Exists(name => name == sceneName))
            {
                dontDestroySceneList.Add(sceneName);
            }
        }

        /// <summary>
        /// After Common or another name is removed, the next change that has it in its old list
        /// unloads it.
        /// </summary>
        public void RemoveDontDestroyScene(string sceneName)
        {
            int index = dontDestroySceneList.FindIndex(name => name == sceneName);
            if (index >= 0)
            {
                dontDestroySceneList.RemoveAt(index);
            }
        }

		public SceneList TargetSceneList
		{
			get { return targetSceneList; }
		}

        /// <summary>
        /// Reads the tracker, which LoadScene clears once it finishes loading, so the value is only
        /// meaningful during a change.
        /// </summary>
        public float TotalProgress
        {
            get
            {
                return sceneLoadTracker.GetTotalProgress();
            }
        }

        /// <summary>
        /// The lists are created here, so every change path and the resident-list helpers need
        /// Awake to have run first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

			CurrentSceneNames = new List<string>();
			PrevSceneNames    = null;
			IsLoading = false;
            
            dontDestroySceneList = new List<string>();
            dontDestroySceneList.Add(CommonSceneName);

            stopwatch = new Stopwatch();
        }

		/// <summary>
		/// While a change is running, the target is left as it is; StartChangeSceneInner then logs
		/// an error and starts nothing.
		/// </summary>
		public void StartChangeScene(SceneList sceneList)
		{
			if(!IsLoading)
				targetSceneList = sceneList;
            StartChangeSceneInner(false, false);
        }

		public void StartChangeSceneSeamless(SceneList sceneList)
		{
			if(!IsLoading)
				targetSceneList = sceneList;
            StartChangeSceneSeamless();
		}

		/// <summary>
		/// Starts at once with no IsLoading check and no scene loading; only the old scenes are
		/// unloaded.
		/// </summary>
		public void StartChangeLoadedSceneSeamless(List<string> sceneNameList)
		{
			StartCoroutine(ChangeLoadedSceneSeamless(sceneNameList));
		}

		/// <summary>
		/// Picks a title scene list, then makes a full change with a login request. Requests made
		/// while loading are refused with an error log.
		/// </summary>
		public void StartTitle()
		{
			if(IsLoading)
			{
				LogErrorFormat("SceneSequencer::StartTitle Now loading");
				return;
			}

			//### BGMを止める
			if(BGMPlayer.Instance != null)
			{
				BGMPlayer.Instance.Stop(0.5f);
			}


			// This is the default. It remains the target when the lottery is skipped or when no
			// ratio band contains the drawn value.
			targetSceneList = titleSceneRateTableData.table[0].scene;


			//### タイトルシーン抽選
			float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
			float currentValue = 0.0f; 

			int specialSceneIndex = -1;

            SaveLoadManager.SaveData saveData = GameData.Instance.GetSaveLoadManager().GetSaveData; //初回の場合はサーバーデータがないのでここで取れるのはローカルだけ

            // A user with no id, or with isNormalSplash set, gets entry 0's list and index 0.
            // Index 0 marks the change as special, whether it was forced here or drawn in the
            // lottery.
            if (string.IsNullOrEmpty(saveData.serverDataUser.user_id) || saveData.isNormalSplash)
            {
                specialSceneIndex = 0;
            }
            else
            {
                for (int i = 0; i < titleSceneRateTableData.table.Length; i++)
                {
                    if (currentValue <= randomValue && randomValue < (currentValue + titleSceneRateTableData.table[i].ratio))
                    {
                        specialSceneIndex = i;

                        targetSceneList = titleSceneRateTableData.table[i].scene;
                        break;
                    }
                    else
                    {
                        currentValue += titleSceneRateTableData.table[i].ratio;
                    }
                }
            }

            TimeScaleManager.Instance.SetAdditionalTimeScale(1f);
                 
            // Passing true as the first argument starts the login request. A special flag only
            // swaps in conditionedTitleScene if IsEnableSpecialMode is also true when the list is
            // built.
            StartChangeSceneInner(true, specialSceneIndex == 0);
		}

        private void StartLoginRequest()
        {
            // The state is set to Request before the coroutine starts, so LoadScene cannot see a
            // stale value from an earlier change.
            loginState = LoginState.Request;
            loginErrorCode = (int)ServerConnectionHandler.ResultCode.Success;
            StartCoroutine(ExecLogin());
        }

        /// <summary>
        /// StartCoroutine runs this up to its first yield at once. NotUserId and NotRequest are
        /// therefore set before LoadScene begins, while a sent login leaves the state at Request
        /// until one of the callbacks changes it.
        /// </summary>
        private IEnumerator ExecLogin()
        {
            SaveLoadManager.SaveData savedata = GameData.Instance.GetSaveLoadManager().GetSaveData;
            if (string.IsNullOrEmpty(savedata.serverDataUser.user_id))
            {
                loginState = LoginState.NotUserId;
                yield break;
            }

            if (string.IsNullOrEmpty(UserDataHolder.Instance.ServerDataAccessToken))
            {
                //##　ログインリクエストを投げる
                SendUserLogin();

                yield return null;
            }
            else
            {
                loginState = LoginState.NotRequest;

                yield break;
            }
        }

        /// <summary>
        /// Reads the user id and key from the local save data and sends them with the current time,
        /// the app version, the OS string and a JSON body. The ServerConnectionHandler must sit on
        /// this same GameObject. The dialog type is None here; failure dialogs are shown later by
        /// LoadScene.
        /// </summary>
        private void SendUserLogin()
        {
			SaveLoadManager.SaveData saveData = GameData.Instance.GetSaveLoadManager().GetSaveData;
			string user_id = saveData.serverDataUser.user_id;
            string time = Utility.GetNowUnixTime().ToString();
            string appVersion = Application.version;
            string os = Utility.GetOSString();
            string body = JsonUtility.ToJson(new ServerDataBaseFormat.SendUserLogin()
			{
                time = (int)Utility.GetNowUnixTime(),
                access_token = string.Empty,
                master_init = 0,
                uuid = SystemInfo.deviceUniqueIdentifier,
                agent = SystemInfo.deviceModel
            }, true);
			string secretKey = saveData.serverDataSecret;

            ServerConnectionHandler connecter = GetComponent<ServerConnectionHandler>();
            connecter.SendData("user/login", secretKey, user_id, time, appVersion, os, body,
                               OnCompleteSendUserLogin, OnCompleteFailureUserLogin, ConnectionErrorDialogType.None, true);
        }

        private void OnCompleteSendUserLogin(string resultCode, string msg, string json)
        {
            // int.Parse throws if the result code is not numeric, and the state then stays at
            // Request.
            int code = int.Parse(resultCode);
            if (code != (int)ServerConnectionHandler.ResultCode.Success)
            {
                loginState = LoginState.ErrorServer;
                loginErrorCode = int.Parse(resultCode);
                return;
            }

            if (json == null)
            {
                loginState = LoginState.ErrorUnknown;
                return;
            }

            Utility.DebugLog("## Login Reqponse received");
            ServerDataBaseFormat.ResponseUserLogin response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUserLogin>(json);

            //## セーブデータ上ののサーバー情報更新
            SaveLoadManager.SaveData saveData = GameData.Instance.GetSaveLoadManager().GetSaveData;

            saveData.ApplyUserData(response.user);

            // Each master table is replaced only when the response carries a non-empty one; cost,
            // units, items and stages are overwritten every time.
            if (!Utility.IsNullOrEmpty(response.master_rewards))
            {
                saveData.serverDataMasterRewards = response.master_rewards;
            }

            if (!Utility.IsNullOrEmpty(response.master_units))
            {
                saveData.serverDataMasterUnits = response.master_units;
            }

            if (!Utility.IsNullOrEmpty(response.master_products))
            {
                saveData.serverDataMasterProducts = response.master_products;
            }

            if (!Utility.IsNullOrEmpty(response.master_gachas))
            {
                saveData.serverDataMasterGachas = response.master_gachas;
            }

			saveData.serverDataCost  = response.cost;
			saveData.serverDataUnits = response.units;
            saveData.serverDataItems = response.items;
            saveData.serverDataStages = response.stages;

            // The save happens before the access token is stored, so the saved data reflects the
            // server even if a later step fails.
            GameData.Instance.GetSaveLoadManager().Save();

            //## サーバー情報の更新
            UserDataHolder.Instance.ServerDataAccessToken = response.access_token;
            UserDataHolder.Instance.ServerDataURL = response.url;
            UserDataHolder.Instance.ServerDataEncryption = response.encryption;
			UserDataHolder.Instance.StageStatus = response.stage_status;


            //　特訓中じゃない場合速度設定を設定する
            if (!GameData.Instance.IsSpecial())
            {
                UserDataHolder.Instance.PlaySpeed = 1f;
                UserDataHolder.Instance.IsSpecialMode = false;
            }

            // Set last, so LoadScene moves on only after the save data and UserDataHolder have
            // been fully updated.
            loginState = LoginState.Success;
        }

        private void OnCompleteFailureUserLogin(string errorMsg)
        {
            loginState = LoginState.ErrorSend;
        }


        private void StartChangeSceneSeamless()
		{
			if(IsLoading)
			{
				LogErrorFormat("SceneSequencer::StartChangeScene Now loading");
				return;
			}

			StartCoroutine(LoadSceneSeamless());
		}

		/// <summary>
		/// The login is started before the LoadScene coroutine, so loginState is already final or
		/// Request when LoadScene first reads it.
		/// </summary>
		private void StartChangeSceneInner(bool isStartScene,bool isSpecialScene)
		{
			if(IsLoading)
			{
				LogErrorFormat("SceneSequencer::StartChangeScene Now loading");
				return;
			}

            // 起動シーンに遷移するときのみ、ログイン情報が必要
            if (isStartScene)
            {
                StartLoginRequest();
            }
            else
            {
                loginState = LoginState.NotRequest;
            }
			
			StartCoroutine(LoadScene(isStartScene,isSpecialScene));
		}

		/// <summary>
		/// Converts each path to a bare scene name and keeps the list order. The first name becomes
		/// the active scene when LoadScene or LoadSceneSeamless loads the list.
		/// </summary>
		void UpdateNextSceneNames(SceneList sceneList,bool isSpecialScene)
		{

            if (sceneList == null)
            {
                Utility.DebugLogError("SceneList is Null");
            }

            SceneList targetScene = sceneList;

            if (isSpecialScene)
            {
                targetScene = conditionedTitleScene;
            }

            nextSceneNames = new List<string>();
			for (int i = 0; i < targetScene.ScenePaths.Count; i++)
			{
				string name = ToSceneName(targetScene.ScenePaths[i]);
				nextSceneNames.Add(name);
			}
		}

		/// <summary>
		/// Runs a faded change in this order: fade out, unload the old scenes, free audio, wait for
		/// the login, optionally download assets, build the next list, load it, activate the first
		/// scene, then fade in. Any login or download error replaces the next list with the
		/// BootError scene.
		/// </summary>
		IEnumerator LoadScene(bool isStartScene,bool isSpecialScene)
		{
            bool isErrorFinish = false;

            IsLoading = true;

            //### ローディングコールバック
            if (!InteractableCanvasController.IsNullInstance)
			{
				InteractableCanvasController.Instance.SceneLoading (true);

                // 起動シーンに遷移する際、ログイン中であれば通信中表示を行う
                if (isStartScene && loginState != LoginState.NotRequest)
                {
                    //通信表示だけは後でつける方が見た目が良い
                    yield return null;
                    InteractableCanvasController.Instance.Connecting(true);
                }
            }



			//### シーンを読み込む前に
			if(OnBeforeLoadScene != null)
			{
				OnBeforeLoadScene();
			}
		
			//### フェードアウト完了待ち
			TransitionScreen.Instance.StartFadeOut(0f);
            while (!TransitionScreen.Instance.finished)
				yield return new WaitForEndOfFrame();
           
            //### ローディング開始
            TransitionScreen.Instance.StartLoadingAnimation();

            if (loadingCamera)
            {
                loadingCamera.enabled = true;
            }

            Stopwatch totalStopwatch = new Stopwatch();
            totalStopwatch.Start();


            //### 削除するシーンリストを決めるユニティのシーンマネージャの管理下にないシーンは無視する
            if (CurrentSceneNames.Count == 0)
			{
				for (int i = 0; i < SceneManager.sceneCount; i++)
				{
					Scene sc = SceneManager.GetSceneAt(i);
					if (!sc.isLoaded)
					{
						continue;
					}

					if (IsDontDestroyScene(sc.name))
					{
						continue;
					}

					CurrentSceneNames.Add(sc.name);
				}
			}
			

			//### 全シーンが終了するときのコールバック
			if(OnDestroyedScenes != null)
			{
				OnDestroyedScenes();
			}
            

			//### 削除するシーンのコピーをとる
			PrevSceneNames = new List<string>(CurrentSceneNames);


			//### 不要シーンの削除
			if(PrevSceneNames != null)
			{
				for (int i = 0; i < PrevSceneNames.Count; i++)
				{
					string sceneName = PrevSceneNames[i];

					if (IsDontDestroyScene(sceneName))
					{
						continue;
					}

					LogFormat("UnloadScene: '{0}'", sceneName);
					// Unloads one scene at a time, each finishing before the next starts.
					yield return SceneManager.UnloadSceneAsync(sceneName);
				}

				yield return new WaitForEndOfFrame();
            }

            //## 消えてない残留メモリのチェック
            if (Debug.isDebugBuild)
            {
                // Reports the figures divided by 1e6. For example, 50,000,000 bytes used of a
                // 100,000,000-byte heap prints "50.0 / 100.0 MB (50.0%)".
                stringBuilder.Length = 0;
                float monoUsedSize = Profiler.GetMonoUsedSizeLong();
                float monoHeapSize = Profiler.GetMonoHeapSizeLong();
                float totalAllocatedMemory = Profiler.GetTotalAllocatedMemoryLong();
                float totalReservedMemory = Profiler.GetTotalReservedMemoryLong();
                stringBuilder.AppendFormat("mono: {0:f1} / {1:f1} MB ({2:f1}%)\n" + "total: {3:f1} / {4:f1} MB ({5:f1}%)\n",
                    monoUsedSize / 1e6f, monoHeapSize / 1e6f, monoUsedSize / monoHeapSize * 100f,
                    totalAllocatedMemory / 1e6f, totalReservedMemory / 1e6f, totalAllocatedMemory / totalReservedMemory * 100f);
                Utility.DebugLog(stringBuilder.ToString());
            }


            //## BGMとSEを解放
            BGMPlayer.Instance.UnloadUnusedAudioClip();
            SEPlayer.Instance.StopAndUnloadAudioClip();


			// ## 起動シーンに遷移する際、ログイン情報をえるまで待つ
            if (loginState != LoginState.NotRequest)
            {
                // Polls once per frame. Only the login callbacks move the state away from Request.
                while (loginState == LoginState.Request)
                {
                    yield return null;
                }

                // エラーが出た場合
                if (loginState == LoginState.ErrorSend || loginState == LoginState.ErrorServer || loginState == LoginState.ErrorTimeout || loginState == LoginState.ErrorUnknown)
                {
                    // Send and timeout errors show the reboot dialog. A server error shows its
                    // stored code, and an unknown error shows code 0.
                    switch (loginState)
                    {
                        case LoginState.ErrorSend: //失敗
                        case LoginState.ErrorTimeout: //失敗
							ServerConnectionHandler.ShowSendErrorDialog (ConnectionErrorDialogType.OkReboot);
                            break;

                        case LoginState.ErrorServer: //失敗
							//## Response Error
							ServerConnectionHandler.ShowServerErrorDialog (loginErrorCode);
                            break;


                        case LoginState.ErrorUnknown: //失敗
							//## Response Error
							ServerConnectionHandler.ShowServerErrorDialog (0);
                            break;
                    }
                    isErrorFinish = true;
                }
            }



            //### 特訓初回の場合、必要アセットのダウンロードが必要
            if (!isErrorFinish && loginState == LoginState.Success && GameData.Instance.IsSpecial())
            {
                AssetBundleManager.Instance.StartLoadAll();
                while(!AssetBundleManager.Instance.IsLoadDone())
                {
                    yield return null;
                }

                //## ダウンロードエラーの場合ダイアログが呼ばれる
                if (AssetBundleManager.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload
                    || AssetBundleManager.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorCopy)
                {
                    DialogElement element = new DialogElement();

                    // ヘッダ
                    element.header = MenuMsgTextHolder.Instance.GetMsgText("DownloadErrorMsgHeader");

                    // ボディ
                    if (AssetBundleManager.Instance.LoadStatus == AssetBundleManager.LoadState.ErrorDownload)
                    {
                        element.body = MenuMsgTextHolder.Instance.GetMsgText("DownloadErrorMsgBody1");
                    }
                    else
                    {
                        element.body = MenuMsgTextHolder.Instance.GetMsgText("DownloadErrorMsgBody2");
                    }

                    // Clearing the token makes the next ExecLogin send a fresh login when
                    // StartTitle runs again.
                    element.callback = (val) =>
                    {
                        //## エラーの場合タイトルに帰らせる
                        UserDataHolder.Instance.ServerDataAccessToken = null;
						GameData.Instance.GetSaveLoadManager().Save();
						StartTitle();
                    };

                    DialogManager.Instance.CreateMessageDialog(element);
                    isErrorFinish = true;
                }
            }

			InteractableCanvasController.Instance.Connecting(false);

            //### リストの更新
            if (isErrorFinish)
            {
                // After any error, BootError becomes the only scene that is loaded, and the title
                // lists are ignored.
                nextSceneNames = new List<string>();
                nextSceneNames.Add("BootError");
            }
            else
            {
                //## 特訓中かつ特訓開始シーンの場合エラーダイアログのシーン
                UpdateNextSceneNames(targetSceneList, isSpecialScene && UserDataHolder.Instance.IsEnableSpecialMode);
            }


            // Copied so that a later rebuild of nextSceneNames cannot change the list this change
            // works from.
            CurrentSceneNames = new List<string>(nextSceneNames);



			//### デバッグ用前回のシーンリストを更新
			PrevTargetSceneList = CurrenSceneList;
			CurrenSceneList = targetSceneList;

			// 常駐シーンを除いたロード進捗データを初期化する
			for(int i = 0; i < CurrentSceneNames.Count; i++)
			{
				string name = CurrentSceneNames[i];
				if (IsDontDestroyScene(name))
				{
					continue;
				}

				sceneLoadTracker.InitProgress(name);
			}


			//### 必要なシーンを読み込む
			for (int i = 0; i < CurrentSceneNames.Count; i++)
			{
				string sceneName = CurrentSceneNames[i];

				if (IsDontDestroyScene(sceneName))
				{
					// A resident scene counts as already loaded with zero load time.
					sceneLoadTracker.UpdateLoadTime(sceneName, 0);
					continue;
				}

				// Uses the default arguments, so each scene's tracker log is only appended here
				// and printed by OutputLog after all loads.
				yield return StartCoroutine(LoadAddScene(sceneName));
                Utility.DebugLog(sceneName);
				Scene loadScene = SceneManager.GetSceneByName(sceneName);

				//### 最初のシーンをActive化する
				if (i == 0)
				{
					if (loadScene != SceneManager.GetActiveScene())
					{
						SceneManager.SetActiveScene(loadScene);
					}
				}

				//### 全シーンが作られ始めるときのコールバック
				if (OnAfterLoadScene != null)
				{
					OnAfterLoadScene(loadScene);
				}
			}

            //### アクティブシーンが決まってから、ローディングを終了すること
            yield return new WaitForSecondsRealtime(0.1f);

            TransitionScreen.Instance.StopLoadingAnimation();

            if (loadingCamera)
            {
                loadingCamera.enabled = false;
            }


            //### 全シーンが始まったときのコールバック
            if (OnStartedScenes != null)
            {
                stopwatch.Reset();
                stopwatch.Start();
                OnStartedScenes();
                stopwatch.Stop();
                LogFormat("OnStartedScenes = {0} ms", stopwatch.ElapsedMilliseconds);
            }

            totalStopwatch.Stop();
            LogFormat("TotalLoadTime = {0} ms", totalStopwatch.ElapsedMilliseconds);

            OutputLog();

			previousTargetSceneList = targetSceneList;

			// After this, TotalProgress no longer reflects the finished change.
			sceneLoadTracker.ClearProgresses();


            //ローディングフラグを下す
			IsLoading = false;


            //## シーンの明転
            TransitionScreen.Instance.StartFadeIn(0f, OnFadeInFinished);




            if (!InteractableCanvasController.IsNullInstance)
			{
				yield return new WaitForSecondsRealtime(0.1f);
				InteractableCanvasController.Instance.SceneLoading (false);
			}
		}

		/// <summary>
		/// Makes a change without fading and without login. The new scenes are loaded before the
		/// old ones are unloaded, so both sets are loaded for a while. The special flag is always
		/// false here.
		/// </summary>
		IEnumerator LoadSceneSeamless()
		{
			//### ローディングコールバック
			if(!InteractableCanvasController.IsNullInstance)
			{
				InteractableCanvasController.Instance.SceneLoading (true);
			}

			IsLoading = true;



			//### シーンを読み込む前に
			if(OnBeforeLoadScene != null)
			{
				OnBeforeLoadScene();
			}


			//### 削除するシーンリストを決めるユニティのシーンマネージャの管理下にないシーンは無視する
			List<string> tmpSceneNames = new List<string>(CurrentSceneNames);

			if (CurrentSceneNames.Count == 0)
			{
				for (int i = 0; i < SceneManager.sceneCount; i++)
				{
					Scene sc = SceneManager.GetSceneAt(i);
					if (!sc.isLoaded)
					{
						continue;
					}

					if (IsDontDestroyScene(sc.name))
					{
						continue;
					}

					tmpSceneNames.Add(sc.name);
				}
			}

			//リストを更新
			UpdateNextSceneNames(targetSceneList,false);

			CurrentSceneNames = new List<string>(nextSceneNames);


			//### デバッグ用前回のシーンリストを更新
			PrevTargetSceneList = CurrenSceneList;
			CurrenSceneList = targetSceneList;


			// 常駐シーンを除いたロード進捗データを初期化する
			for(int i = 0; i < CurrentSceneNames.Count; i++)
			{
				string name = CurrentSceneNames[i];
				if (IsDontDestroyScene(name))
				{
					continue;
				}

				sceneLoadTracker.InitProgress(name);
			}


			//### 必要なシーンを読み込む
			for (int i = 0; i < CurrentSceneNames.Count; i++)
			{
				string sceneName = CurrentSceneNames[i];

				if (IsDontDestroyScene(sceneName))
				{
					sceneLoadTracker.UpdateLoadTime(sceneName, 0);
					continue;
				}

				yield return StartCoroutine(LoadAddScene(sceneName));
                Utility.DebugLog(sceneName);


				Scene loadScene = SceneManager.GetSceneByName(sceneName);

				//### 最初のシーンをActive化する
				if (i == 0)
				{
					if (loadScene != SceneManager.GetActiveScene())
					{
						SceneManager.SetActiveScene(loadScene);
					}
				}

				//### 全シーンが作られ始めるときのコールバック
				if (OnAfterLoadScene != null)
				{
					OnAfterLoadScene(loadScene);
				}
			}


			//### アクティブシーンが決まってから、ローディングを終了すること
			yield return new WaitForSecondsRealtime(0.1f);




			//### 前回のシーンリストの破棄開始時コールバック
			if(OnDestroyedScenes != null)
			{
				OnDestroyedScenes();
			}


			//### 削除するシーンのコピーをとる
			PrevSceneNames = new List<string>(tmpSceneNames);


			//### 不要シーンの削除
			if(PrevSceneNames != null)
			{
				for (int i = 0; i < PrevSceneNames.Count; i++)
				{
					string sceneName = PrevSceneNames[i];

					if (IsDontDestroyScene(sceneName))
					{
						continue;
					}

					LogFormat("UnloadScene: '{0}'", sceneName);
					yield return SceneManager.UnloadSceneAsync(sceneName);
				}

				yield return new WaitForEndOfFrame();
			}



			//ローディングフラグを下す
			IsLoading = false;


			//### ローディングコールバック
			if(!InteractableCanvasController.IsNullInstance)
			{
				yield return new WaitForSecondsRealtime(0.1f);
				InteractableCanvasController.Instance.SceneLoading (false);
			}
		}

		/// <summary>
		/// Loads nothing. It stores the caller's list itself as CurrentSceneNames and unloads every
		/// non-resident name from the previous list, including any that the caller's list also
		/// contains. CurrenSceneList is set to targetSceneList, which this path never changes.
		/// </summary>
		IEnumerator ChangeLoadedSceneSeamless(List<string> sceneNameList)
		{
			//ローディングフラグを上げる
			IsLoading = true;



			//### シーンを読み込む前に
			if(OnBeforeLoadScene != null)
			{
				OnBeforeLoadScene();
			}

			List<string> tmpSceneNames = new List<string>(CurrentSceneNames);

			if (CurrentSceneNames.Count == 0)
			{
				for (int i = 0; i < SceneManager.sceneCount; i++)
				{
					Scene sc = SceneManager.GetSceneAt(i);
					if (!sc.isLoaded)
					{
						continue;
					}

					if (IsDontDestroyScene(sc.name))
					{
						continue;
					}

					tmpSceneNames.Add(sc.name);
				}
			}

			// The list object itself is stored, not a copy, so later changes the caller makes to
			// it show up here.
			CurrentSceneNames = sceneNameList;



			//### デバッグ用前回のシーンリストを更新
			PrevTargetSceneList = CurrenSceneList;
			CurrenSceneList = targetSceneList;



			//### 前回のシーンリストの破棄開始時コールバック
			if(OnDestroyedScenes != null)
			{
				OnDestroyedScenes();
			}


			//### 削除するシーンのコピーをとる
			PrevSceneNames = new List<string>(tmpSceneNames);


			//### 不要シーンの削除
			if(PrevSceneNames != null)
			{
				for (int i = 0; i < PrevSceneNames.Count; i++)
				{
					string sceneName = PrevSceneNames[i];

					if (IsDontDestroyScene(sceneName))
					{
						continue;
					}

					LogFormat("UnloadScene: '{0}'", sceneName);
					yield return SceneManager.UnloadSceneAsync(sceneName);
				}

				yield return new WaitForEndOfFrame();
			}



			//ローディングフラグを下す
			IsLoading = false;
		}

		/// <summary>
		/// With outputLog set to true, the tracker log for this single scene is printed as soon as
		/// the load finishes.
		/// </summary>
		public void StartLoadAddScene(string sceneName)
		{
			StartCoroutine(LoadAddScene(sceneName, false, true));
		}

		/// <summary>
		/// Raises the loading indicator, records the load in the tracker, and waits for the
		/// additive load. The tracker's activation and progress hooks are passed into WaitLoad.
		/// </summary>
		IEnumerator LoadAddScene(string sceneName, bool allowSceneActivation = false, bool outputLog = false)
		{

			//## ローディングダイアログを出す
			if (!InteractableCanvasController.IsNullInstance)
			{
				InteractableCanvasController.Instance.SceneLoading (true);
			}


			//## トラッカーのための処理
			System.Action beforeActivation = () => {sceneLoadTracker.BeforeActivation();};
			System.Action afterActivation  = () => {sceneLoadTracker.AfterActivation();};
			System.Action<float> onProgress = (float progress) => {sceneLoadTracker.UpdateProgress(progress);};
				
			
			sceneLoadTracker.StartLoad(sceneName);


			//## 同期させて読み込むので終了を待つ
			AsyncOperation op;
			op = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			yield return SceneLoadTracker.WaitLoad(op, beforeActivation, afterActivation, onProgress);


			sceneLoadTracker.StopLoad();

			LogFormat(sceneLoadTracker.GetLog());

			if(outputLog)
			{
				OutputLog();
			}

			//## ダイアログ解放
			if (!InteractableCanvasController.IsNullInstance)
			{
				
				// Hides the indicator after 0.1 real seconds. When one LoadAddScene waits inside
				// LoadScene, the caller has already raised the indicator, and this call hides it
				// per scene.
				yield return new WaitForSecondsRealtime(0.1f);
				InteractableCanvasController.Instance.SceneLoading (false);
			}

			yield break;
		}
    }
}
