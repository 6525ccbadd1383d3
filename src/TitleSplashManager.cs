/*
 * Plays the title splash: it waits for the splash music to load and finish, then shows the splash
 * animation, while the next scenes load additively in the background with activation held back.
 * When both the animation and the loads are done, WaitSceneLoaded releases activation and hands
 * over to the scene loader without a fade. SkipSplash cuts this short at any point before the
 * animation ends, starting the loads if needed and switching as soon as they finish. Once
 * coroutine is null, SkipSplash does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace LORBEVIA
{
	/// <summary>
	/// タイトル用
	/// </summary>
	public class TitleSplashManager : MonoBehaviour
	{
		/// <summary>
		/// スプラッシュを終了させる
		/// </summary>
		public void SkipSplash ()
		{
			// スキップ済み、または遷移待ちに入っていれば何もしない
			if ( coroutine == null )
			{
				// coroutine is null after a skip or once the sequence reaches its final step, so
				// repeated skips start nothing more.
				return;
			}

			// スプラッシュのコルーチンを止める
			StopCoroutine();
			
			// シーン遷移未着手
			if ( sceneLoadCoroutine == null )
			{
				// スプラッシュを非表示にする
				splashObj.SetActive( false );

				// 次のシーンの読み込みを開始
				sceneLoadCoroutine = StartCoroutine( LoadNextSceneAsync() );
			}

			// 次のシーンが読み込み完了したら遷移を開始
			StartCoroutine( WaitSceneLoaded() );
		}
		/// <summary>
		/// スプラッシュ用BGMプレイヤー
		/// </summary>
		[SerializeField]
		private SimpleBGMPlayer bgmPlayer;
		
		/// <summary>
		/// スプラッシュ描画オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject splashObj;
		
		/// <summary>
		/// スプラッシュのアニメーションコントローラ
		/// </summary>
		[SerializeField]
		private Animator splashAnimator;
		
		/// <summary>
		/// スプラッシュのアニメーションが完了しているとみなす再生進行度
		/// </summary>
		[SerializeField]
		private float animFinishThreshold = 0.99f;
		
		/// <summary>
		/// シーン切り替え用
		/// </summary>
		[SerializeField]
		private SimpleSceneLoader sceneLoader;

		/// <summary>
		/// スプラッシュのコルーチン
		/// </summary>
		private Coroutine coroutine = null;
		
		/// <summary>
		/// シーン切り替えコルーチン
		/// </summary>
		private Coroutine sceneLoadCoroutine;
		
		/// <summary>
		/// 非同期操作オブジェクト
		/// </summary>
		private List<AsyncOperation> asyncOp = new List<AsyncOperation>();

		/// <summary>
		/// 次のシーンの読み込み完了フラグ
		/// </summary>
		private bool isNextSceneLoaded = false;
		
		/// <summary>
		/// 次のシーンのパス
		/// </summary>
		private List<string> nextScene = new List<string>();

		/// <summary>
		/// スプラッシュを開始させる
		/// </summary>
		private void Start ()
		{
			// スプラッシュ開始
			coroutine = StartCoroutine( SplashSequence() );
		}

		/// <summary>
		/// オブジェクトの解放前
		/// </summary>
		private void OnDestroy ()
		{
			// スプラッシュ停止
			StopCoroutine();
		}
		
		/// <summary>
		/// スプラッシュのコルーチンを止める
		/// </summary>
		private void StopCoroutine ()
		{
			if ( coroutine != null )
			{
				// coroutine is cleared even when it was already null, so SkipSplash treats the
				// sequence as ended.
				StopCoroutine( coroutine );
			}
			
			// コルーチンを止めたら
			// 当然現在のコルーチン情報も停止させる
			coroutine = null;
		}
		
		/// <summary>
		/// スプラッシュのシーケンス
		/// </summary>
		private System.Collections.IEnumerator SplashSequence ()
		{
			// スプラッシュ自体は表示しない
			splashObj.SetActive( false );

			if ( ! SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance )
			{
				// 画面ロック開始
				SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading( true );
			}

			if ( ! SingletonMonoBehaviour<BGMPlayer>.IsNullInstance )
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.LoadAudioClip( bgmPlayer.BgmFileName );
				// Waits until the music player reports the clip as loaded; with no BGMPlayer this
				// step is skipped.
				yield return new WaitUntil(() => SingletonMonoBehaviour<BGMPlayer>.Instance.IsLoadedAudioClip( bgmPlayer.BgmFileName ) );
			}

			// 次のシーンを非同期で読み込む
			if ( sceneLoadCoroutine == null )
			{
				// The sceneLoadCoroutine check keeps the loads from starting twice, since
				// SkipSplash may already have begun them.
				sceneLoadCoroutine = StartCoroutine( LoadNextSceneAsync() );
			}

			if ( ! SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance )
			{
				// 画面ロック解除
				yield return new WaitForSecondsRealtime( 0.1f );
				// The short real-time wait before unlocking is not affected by timeScale.
				SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading( false );
			}

			// 音楽を再生する
			bgmPlayer.PlayBGM();

			// 音楽の再生完了を待つ
			while ( ! SingletonMonoBehaviour<BGMPlayer>.IsNullInstance && SingletonMonoBehaviour<BGMPlayer>.Instance.IsPlaying())
			{
				// Checks every 0.1 s of real time until the music stops or the player goes away.
				yield return new WaitForSecondsRealtime( 0.1f );
			}

			// スプラッシュを表示開始
			splashObj.SetActive( true );
			
			// スプラッシュアニメーションの終了を待つ
			yield return new WaitUntil( () => splashAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= animFinishThreshold );

			// 次のシーンに遷移する（ここからはスキップさせない）
			coroutine = null;
			// From here the sequence cannot be skipped, and it ends once the scene switch has been
			// started.
			yield return StartCoroutine( WaitSceneLoaded() );
		}

		/// <summary>
		/// 次のシーンを非同期で読み込む
		/// </summary>
		private System.Collections.IEnumerator LoadNextSceneAsync ()
		{
			// Starting after one yielded frame keeps the load setup out of the caller's frame.
			yield return null;

			SceneList sceneList = sceneLoader.SceneList;

			for (int i = 0; i < sceneList.ScenePaths.Count; i++)
			{
				string scene = SceneSequencer.ToSceneName(sceneList.ScenePaths[i]);
				nextScene.Add(scene);
			}

			// シーン切り替えに使うシーンを呼び出す
			for (int i = 0; i < nextScene.Count; i++)
			{
				// シーンを非表示状態でロードする
				AsyncOperation loadAsync = SceneManager.LoadSceneAsync(nextScene[i], LoadSceneMode.Additive);
				// With activation held back, Unity stops progress at 0.9, which is why the loop
				// waits for that value and not 1.
				loadAsync.allowSceneActivation = false;
				asyncOp.Add(loadAsync);

				// 処理分散のための待ち
				while (loadAsync.progress < 0.9f)
				{
					// Scenes load one after another: each one must reach 0.9 before the next one
					// starts.
					yield return null;
				}
			}

			// 次のシーン読み込み終了
			isNextSceneLoaded = true;
		}

		/// <summary>
		/// 次のシーンを読み込んだ後に遷移する
		/// </summary>
		private System.Collections.IEnumerator WaitSceneLoaded ()
		{
			// Waits for the load flag and a non-empty scene list before releasing activation of
			// every held scene.
			yield return new WaitUntil(() => isNextSceneLoaded && nextScene.Count > 0);

			// 読み込み済みのシーンを表示させる
			for (int i = 0; i < asyncOp.Count; i++)
			{
				asyncOp[i].allowSceneActivation = true;
			}
			
			// フェードインを行わず、一気に次のシーンにする
			sceneLoader.ChangeLoadedSceneSeamless( nextScene );
		}
	}
}
