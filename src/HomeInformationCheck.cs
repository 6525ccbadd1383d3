/*
 * Fetches the information list from the server when the home screen starts, and opens the
 * information dialog scene once a non-empty list is held. Start launches a coroutine that locks
 * the screen, sends the request and polls a flag that both callbacks set. The success callback
 * stores the list in UserDataHolder, or null when the list is empty. Update watches that holder,
 * adds the dialog scene once and records the request so it is not repeated.
 */
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// インフォメーションチェッククラス
	/// </summary>
	public class HomeInformationCheck : MonoBehaviour
	{
		/// <summary>
		/// インフォメーションダイアログに使用するシーンローダー
		/// </summary>
		[SerializeField]
		private SimpleSceneLoader informationDialogLoader;

		/// <summary>
		/// 通信中
		/// </summary>
		private bool isRunning;

		/// <summary>
		/// 通信処理が完了したかフラグ
		/// </summary>
		private bool isCompleteGetInfomation;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start ()
		{
			// インフォメーション一覧取得
			StartCoroutine( InformationCheckProc() );
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void Update ()
		{
			// すでに表示要請を出済み
			if ( SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestShowInfomationDialog )
			{
				// The request flag lives on the UserDataHolder singleton, so the dialog scene is
				// added once across every instance of this component.
				return;
			}
			
			// インフォメーション一覧取得済み
			if ( ! Utility.IsNullOrEmpty( SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations ) )
			{
				// シーンを追加する
				informationDialogLoader.AddScene();
				
				// すでに表示要請を出したことを記録する
				SingletonMonoBehaviour<UserDataHolder>.Instance.IsRequestShowInfomationDialog = true;
			}
		}
		
		/// <summary>
		/// サーバ通信
		/// </summary>
		private System.Collections.IEnumerator InformationCheckProc ()
		{
			// A second run started while the request is in flight ends at once.
			if ( isRunning )
			{
				// 通信中
				yield break;
			}
			isRunning = true;
			
			// 画面ロック開始
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( true );

			// インフォメーション一覧取得開始
			SendInformationList();

			// 1フレーム待つ(保険)
			yield return null;
			
			// 通信完了待ち
			while ( ! isCompleteGetInfomation )
			{
				// Waits one frame at a time until either callback sets isCompleteGetInfomation.
				yield return null;
			}
			
			// 画面ロック解除
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( false );
			
			isRunning = false;
			yield break;
		}
		
		/// <summary>
		/// インフォメーション一覧取得開始
		/// </summary>
		private void SendInformationList()
		{
			// フラグを初期化
			isCompleteGetInfomation = false;

			// リクエストデータ作成
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			// The user id, time, app version and OS string go with the request beside the JSON
			// body.
			string uid = data.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string version = Application.version;
			string os = Utility.GetOSString();
			
			// 送信内容を作成
			ServerDataBaseFormat.SendInformationList message = new ServerDataBaseFormat.SendInformationList()
			{
				time = ( int )Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
				all = false
			};
			string json = JsonUtility.ToJson( message, true );

			// secretキー
			string secretKey = data.serverDataSecret;
			
			// 送信処理
			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			// Sends to the information/list path with all set to false, using the
			// ServerConnectionHandler on this GameObject.
			handler.SendData(
				"information/list",
				secretKey,
				uid,
				time,
				version,
				os,
				json,
				new ServerConnectionHandler.OnComplete( OnCompleteSendInformationList ),
				new ServerConnectionHandler.OnCompleteFailure( OnCompleteFailureInformationList ),
				ConnectionErrorDialogType.OkRetry_CloseClose,
				true
			);
		}
		
		/// <summary>
		/// インフォメーション一覧取得が成功した
		/// </summary>
		private void OnCompleteSendInformationList ( string resultCode, string msg, string json)
		{
			// フラグを立てる
			isCompleteGetInfomation = true;

			// The flag is set before the code is checked, so the screen lock is released on
			// success, error and failure alike.
			int code = int.Parse( resultCode );
			if ( code != ( int )ServerConnectionHandler.ResultCode.Success )
			{
				ServerConnectionHandler.ShowServerErrorDialog( int.Parse( resultCode ), false );
				// On an error code the stored list is left as it was.
				return;
			}
			
			if ( json == null )
			{
				// A null body also leaves ServerInformations unchanged.
				return;
			}
			
			// 帰ってきたJsonからレスポンスデータ化
			ServerDataBaseFormat.ResponseInformationList response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseInformationList>( json );
			
			// データを更新
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			// ユーザーデータを上書き
			data.ApplyUserData( response.user );
			
			// 更新終わったら保存
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
			
			// 帰ってきたJsonからインフォメーション一覧を取り出して保存
			if ( response.informations.Count <= 0 )
			{
				// 一件もなかった
				SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations = null;
			}
			else
			{
				// インフォメーションデータを作る
				SingletonMonoBehaviour<UserDataHolder>.Instance.ServerInformations = response.informations;
			}
		}
		
		/// <summary>
		/// インフォメーション一覧取得が失敗した
		/// </summary>
		private void OnCompleteFailureInformationList ( string errorMsg )
		{
			// フラグを立てる
			isCompleteGetInfomation = true;
		}
	}
}
