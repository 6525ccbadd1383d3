/*
 * Starts the game. Release builds begin at once, while debug builds first show a scaled IMGUI menu
 * for starting normally, switching between the development and production servers, or jumping
 * straight to a listed scene. Every path runs the GameStart coroutine. In debug builds it first
 * applies the server choice; then, in all builds, it waits for the splash screen, loads the common
 * scene additively behind a loading animation while timing the load, and hands control to
 * SceneSequencer for either the title or the chosen scene. After the first start request,
 * gameStarted hides the menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;


namespace LORBEVIA
{
    /// <summary>ゲームスタータ</summary>
    public class GameStarter : MonoBehaviour
    {
        [SerializeField]
        private SceneList[] scenes = null;      // シーンの一覧

        private bool gameStarted;
        
        /// <summary>
        /// The reference resolution the menu is laid out in; OnGUI scales this to the real screen.
        /// </summary>
        [SerializeField]
        private Vector2 guiScreenSize = new Vector2(1600, 900);

        [SerializeField]
        private Vector2 screenSize = Vector2.zero;

        [SerializeField]
        private Vector2 screenScale = Vector2.one;
        
        private bool isDebugMenu;       // デバックメニューのチェック

        private bool isDevelopServer;   // 開発サーバーへ繋げるかどうか
        
        void Start()
        {	
            // Release builds skip the menu entirely and never read the server setting here.
            if (Debug.isDebugBuild == false)
            {
                // ゲーム開始
                StartCoroutine(GameStart(null));
                return;
            }

            // The menu begins with the server choice that is currently stored.
            isDevelopServer = ServerConnectionHandler.IsDevelopServer();

            return;
        }
        
        /// <summary>OnGUI</summary>
        void OnGUI()
        {
            if (Debug.isDebugBuild == false)
            {
                return;
            }

            if (this.gameStarted == true)
            {
                return;
            }
            
            this.screenSize = new Vector2(Screen.width, Screen.height);
            // For example, a 1920x1080 screen gives a scale of (1.2, 1.2). Every menu coordinate
            // below is in 1600x900 units.
            this.screenScale = new Vector2(this.screenSize.x / this.guiScreenSize.x, this.screenSize.y / this.guiScreenSize.y);
            GUIUtility.ScaleAroundPivot(this.screenScale, Vector2.zero);
            IMGUIWindowOwner.EnableCustomGUISkin();

            GUILayoutOption[] layoutOptions =
            {
                GUILayout.MaxWidth(480),
                GUILayout.MaxHeight(96)
            };

            // The area is 480 wide and 1600 tall, taller than the 900-unit layout. It therefore
            // starts at x = 560 and y = -350, centred on both axes.
            Vector2 windowSize = new Vector2(480, 1600);
            GUILayout.BeginArea(new Rect((this.guiScreenSize.x - windowSize.x) / 2, (this.guiScreenSize.y - windowSize.y) / 2, windowSize.x, windowSize.y));
            if (GUILayout.Button("ゲーム開始", layoutOptions) == true)
            {
                // ゲーム開始
                this.StartCoroutine(GameStart(null));
                // The flag takes effect from the next OnGUI call; the rest of this frame's menu is
                // still drawn.
                this.gameStarted = true;
            }

            // デバック用 接続先サーバーを選択
            if (this.isDebugMenu == false)
            {
                // メニューを開く
                if (GUILayout.Button("デバッグ項目", layoutOptions) == true)
                {
                    this.isDebugMenu = true;
                }

                var developName = this.isDevelopServer ? "開発" : "本番";
                var serverStateText = string.Format("サーバー [{0}]", developName);

                // サーバー設定切り替え
                if (GUILayout.Button(serverStateText, layoutOptions) == true)
                {
                    // This only toggles the local choice, which is applied when GameStart runs.
                    this.isDevelopServer = !this.isDevelopServer;
                }
            }
            else
            {
                // シーンの一覧から開始シーンを選択
                foreach (var scene in this.scenes)
                {
                    GUILayout.FlexibleSpace();

                    // Each button is labelled with the scene name of the list's first path, so
                    // every SceneList needs at least one path.
                    if (GUILayout.Button(SceneSequencer
                        .ToSceneName(scene.ScenePaths[0]), layoutOptions))
                    {
                        // ゲーム開始
                        this.StartCoroutine(GameStart(scene));
                        this.gameStarted = true;
                    }
                }
            }

            GUILayout.EndArea();

            GUI.matrix = Matrix4x4.identity;
        }
                


        /// <summary>ゲーム開始</summary>
        /// <returns>非同期処理</returns>
        IEnumerator GameStart(SceneList sceneList)
        {
            // The chosen server is applied first, before the splash wait and any scene loading.
            if (Debug.isDebugBuild == true)
            {
                // デバックのためにサーバー設定を反映
                ServerConnectionHandler.SetDevelopMode(this.isDevelopServer);
            }
            
            // スプラッシュイメージの表示が完了するまで待機
            yield return new WaitUntil(() => SplashScreen.isFinished == true);

            // ロード中表示を出す
            TransitionScreen.Instance.StartLoadingAnimation();

            // シーン読込計測開始
            SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();

            // 有効化直前コールバック
            Action beforeActivation = () =>
            {
                sceneLoadTracker.BeforeActivation();
            };
            
            // 有効化直後コールバック
            Action afterActivation = () =>
            {
                sceneLoadTracker.AfterActivation();
            };

            // 進捗コールバック
            Action<float> onProgress = ((progress) =>
            {
                sceneLoadTracker.UpdateProgress(progress);
                TransitionScreen.Instance.UpdateProgress(progress);
            });
            
            // 共通シーンを読み込み
            var sceneName = SceneSequencer.CommonSceneName;

            // 非同期で読み込み
            sceneLoadTracker.StartLoad(sceneName);
            // Loading additively keeps the starter's own scene loaded next to the common scene.
            var loadAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            // Waits until the scene has finished loading and is active, reporting to the callbacks.
            yield return SceneLoadTracker.WaitLoad(loadAsync, beforeActivation, afterActivation, onProgress);
            sceneLoadTracker.StopLoad();
            
            SceneSequencer.LogFormat(sceneLoadTracker.GetLog());

            
            
            // ロード中表示を消す
            TransitionScreen.Instance.StopLoadingAnimation();

            // 前処理が終わったらシーン遷移開始
            if (sceneList != null)
            {
                // A scene picked from the debug menu starts directly; otherwise the title sequence
                // runs.
                SceneSequencer.Instance.StartChangeScene(sceneList);
            }
            else
            {
                SceneSequencer.Instance.StartTitle();
            }

            yield break;
        }
    }
}
