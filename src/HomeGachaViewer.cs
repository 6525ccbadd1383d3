/*
 * Runs the home screen's sliding row of gacha views and the perfect-exchange server request. Start
 * chooses the starting index from the tutorial flag, drops the special view when special mode is
 * on, and lays the remaining views out in a row. Flicks seen in Update call ChangeView, which
 * moves every view one interval and wraps any view that would leave the loop. SendPerfect checks
 * the paid ticket count, then a coroutine locks the screen, sends the request and polls a flag
 * that both server callbacks set. The success callback merges the response into save data, and
 * listeners hear the outcome through onSendPerfectCallback.
 */
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// ホーム画面のガチャ切り替え
	/// </summary>
	public class HomeGachaViewer : MonoBehaviour
	{
		/// <summary>
		/// 完了時のコールバック
		/// </summary>
		public delegate void OnSendPerfectCallback ( bool isSuccess );

		/// <summary>
		/// 交換完了の通知
		/// </summary>
		public event OnSendPerfectCallback onSendPerfectCallback = ( bool a ) => { };

		/// <summary>
		/// ビューリスト
		/// </summary>
		[SerializeField]
		private MoveUnit[] gachaViewList;

		/// <summary>
		/// スクロール間隔
		/// </summary>
		[SerializeField]
		private float interval = 720.0f;

		/// <summary>
		/// スクロール一枚にかかる時間
		/// </summary>
		[SerializeField]
		private float scrollTime = 0.6f;
		
		/// <summary>
		/// 配置ビュー座標
		/// </summary>
		[SerializeField]
		private Vector3 center = Vector3.zero;
		
		/// <summary>
		/// 通常ホーム画面
		/// </summary>
		[SerializeField]
		[Header("通常のホーム画面TOP")]
		private int startIndex = 1;
		
		/// <summary>
		/// チュートリアル後
		/// </summary>
		[SerializeField]
		[Header("チュートリアル後のホーム画面TOP")]
		private int tutorialIndex = 0;
		
		/// <summary>
		/// スペシャル（エイサイハラマスコイ）
		/// </summary>
		[SerializeField]
		[Header("エイサイハラマスコイ")]
		private int specialIndex = 2;

		/// <summary>
		/// ビュー切り替えSE
		/// </summary>
		[SerializeField]
		private string changeViewSEFileName;

		/// <summary>
		/// ショップモジュール
		/// </summary>
		[SerializeField]
		private ShopWindow shopModule;

		/// <summary>
		/// リロード用シーン情報
		/// </summary>
		[SerializeField]
		private SceneList reloadSceneList;

		/// <summary>
		/// アクティブなビュー
		/// </summary>
		private MoveUnit[] activeGachaViewList;

		/// <summary>
		/// ビューのインデックス
		/// </summary>
		private int idx;

		/// <summary>
		/// 通信中
		/// </summary>
		private bool isRunning;

		/// <summary>
		/// パーフェクト交換通信が完了したかフラグ
		/// </summary>
		private bool isCompleteSendPerfect;

		/// <summary>
		/// ビューを切り替える
		/// </summary>
		public void ChangeView ( int sign )
		{
			// 切り替え中
			for ( int i = 0; i < activeGachaViewList.Length; i++ )
			{
				// If any view is still tweening, the whole swipe is dropped, so all views move
				// together and keep their spacing.
				if ( activeGachaViewList[i].IsOnAnimation )
				{
					// 切り替え中はスルー
					return;
				}
			}
			
			// スクロール用パラメータ
			float loopWidth = interval * activeGachaViewList.Length;
			// Worked example: with 3 active views and interval 720, loopWidth is 2160 and
			// loopMargin is 1080, so a view whose next x would fall below -1080 or rise above 1080
			// is wrapped to the far end.
			float loopMargin = loopWidth * 0.5f;
			// A sign of 1 (left flick) moves every view by -interval, and a sign of -1 (right
			// flick) moves every view by +interval.
			Vector3 dir = new Vector3( -interval, 0, 0 ) * sign;

			// 切り替えビュー
			for ( int i = 0; i < activeGachaViewList.Length; i++ )
			{
				MoveUnit obj = activeGachaViewList[i];

				// 移動先
				Vector3 to = obj.transform.localPosition;
				// The wrap is decided on the position after the move, not on the current one.
				float posX = obj.transform.localPosition.x + dir.x;
				if ( sign > 0 && posX < -loopMargin )
				{
					// Example: a view at -720 with sign 1 would reach -1440, which is past -1080,
					// so its start becomes 1440 and it slides to 720, at the opposite end of the
					// row.
					to += new Vector3( loopWidth, 0, 0 );
				}
				else if ( sign < 0 && posX > loopMargin )
				{
					to -= new Vector3( loopWidth, 0, 0 );
				}
				
				// to is the start point, not the end point: MoveUnit snaps the view there and then
				// tweens it by dir over scrollTime.
				obj.ChangeView( dir, to, scrollTime );
			}

			if ( ! SingletonMonoBehaviour<SEPlayer>.IsNullInstance
				&& ! string.IsNullOrEmpty( changeViewSEFileName ) )
			{
				// The sound effect plays only when an SEPlayer exists and a file name is set.
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( changeViewSEFileName, string.Empty );
			}
		}
		
		/// <summary>
		/// パーフェクト交換
		/// </summary>
		public void SendPerfect ()
		{
			// The request starts only when the paid ticket count reaches the required count and
			// perfect status is not reached yet; otherwise nothing happens and no event fires.
			int count = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
			
			// ゴールドがあり、パーフェクト未達成
			if ( count >= SingletonMonoBehaviour<GameData>.Instance.GetRequiredPerfectGoldCount()
				&& ! SingletonMonoBehaviour<GameData>.Instance.IsPerfect() )
			{
				StartCoroutine( SendPerfectProc() );
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start ()
		{
			// チュートリアル完了済みか
			bool isFinishedTutorial = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
			
			// インデックス
			if ( isFinishedTutorial )
			{
				// A finished tutorial starts the view at startIndex.
				idx = startIndex;
			}
			else
			{
				// On the first visit the view starts at tutorialIndex, and the flag is set right
				// away, so later visits use startIndex.
				idx = tutorialIndex;
				SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial = true;
			}
			
			// スペシャル非表示切り替え用
			int specialTargetIdx = -1;
			// length counts the views that are kept. specialIndex must be a valid index into
			// gachaViewList, or the copy loop writes past the shortened array.
			int length = gachaViewList.Length;
			int len = 0;
			
			// スペシャル切り替え
			if ( SingletonMonoBehaviour<GameData>.Instance.IsSpecial() )
			{
				specialTargetIdx = specialIndex;
				
				// 長さを一つ減らす
				length--;
			}
			
			activeGachaViewList = new MoveUnit[length];
			
			// アクティブなビューのみリストに入れる
			for ( int i = 0; i < gachaViewList.Length; i++ )
			{
				// 非表示対象はスルー
				if ( specialTargetIdx == i )
				{
					continue;
				}
				
				// len is the next free slot, so the kept views keep their order with the special
				// view left out.
				activeGachaViewList[len] = gachaViewList[i];
				len++;
			}
			
			// ビュー配置
			Alignment();
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void Update ()
		{
			// フリックでビューを切り替え
			if ( SingletonMonoBehaviour<TouchControlManager>.Instance.IsFlick( TouchControlManager.DirectionRad.Right ) )
			{
				// 右フリック
				ChangeView( -1 );
			}
			else if ( SingletonMonoBehaviour<TouchControlManager>.Instance.IsFlick( TouchControlManager.DirectionRad.Left ) )
			{
				// 左フリック
				ChangeView( 1 );
			}
		}

		/// <summary>
		/// ビューを配置する
		/// </summary>
		private void Alignment ()
		{
			for ( int i = 0; i < activeGachaViewList.Length; i++ )
			{
				// View i sits at center.x + (i - idx) * interval, so view idx lands on center.
				// Example: with idx 1 and interval 720, views 0, 1 and 2 go to -720, 0 and 720.
				Vector3 pos = center + idx * new Vector3( -interval, 0, 0 );
				pos.x += ( i ) * interval;
				activeGachaViewList[i].transform.localPosition = pos;
				// Every active view is enabled here, whatever its state in the scene.
				activeGachaViewList[i].gameObject.SetActive( true );
			}
		}
		
		/// <summary>
		/// 送信処理
		/// </summary>
		private System.Collections.IEnumerator SendPerfectProc ()
		{
			// A second call made while a request is in flight ends at once.
			if ( isRunning )
			{
				// 通信中
				yield break;
			}
			isRunning = true;
			
			// 画面ロック開始
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( true );

			// 送信開始
			SendUnitPerfect();

			// 1フレーム待つ(保険)
			yield return null;
			
			// 通信完了待ち
			while ( ! isCompleteSendPerfect )
			{
				// Waits one frame at a time until OnCompleteSendUnitPerfect or OnCompleteFailure
				// sets the flag.
				yield return null;
			}
			
			// 画面ロック解除
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( false );

			isRunning = false;
			yield break;
		}
		
		/// <summary>
		/// 送信開始
		/// </summary>
		private void SendUnitPerfect ()
		{
			// フラグを初期化
			isCompleteSendPerfect = false;
			
			// リクエストデータ作成
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			// uid, time, version and os go with the request beside the JSON body. The current Unix
			// time is used twice: as a string here and as an int in the message.
			string uid = data.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string version = Application.version;
			string os = Utility.GetOSString();
			
			// 送信内容を作成
			ServerDataBaseFormat.SendUnitPerfect message = new ServerDataBaseFormat.SendUnitPerfect()
			{
				time = ( int )Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken
			};
			string json = JsonUtility.ToJson( message, true );

			// secretキー
			string secretKey = data.serverDataSecret;
			
			// 送信処理
			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			// Uses the ServerConnectionHandler on this same GameObject to send to the unit/perfect
			// path with the saved secret. Results come back to the two callbacks below.
			handler.SendData(
				"unit/perfect",
				secretKey,
				uid,
				time,
				version,
				os,
				json,
				new ServerConnectionHandler.OnComplete( OnCompleteSendUnitPerfect ),
				new ServerConnectionHandler.OnCompleteFailure( OnCompleteFailure ),
				ConnectionErrorDialogType.OkRetry_CloseClose,
				true
			);
		}
		
		/// <summary>
		/// パーフェクト交換通信が成功した
		/// </summary>
		private void OnCompleteSendUnitPerfect ( string resultCode, string msg, string json )
		{
			// フラグを立てる
			isCompleteSendPerfect = true;

			// 戻り値確認
			if ( int.Parse( resultCode ) != ( int )ServerConnectionHandler.ResultCode.Success )
			{
				// The completion flag is already set, so the waiting coroutine still ends and
				// unlocks the screen on an error code.
				ServerConnectionHandler.ShowServerErrorDialog( int.Parse( resultCode ), false );
				onSendPerfectCallback.Invoke( false );
				return;
			}
			
			if ( json == null )
			{
				// A null body counts as a failure even when the result code is Success.
				onSendPerfectCallback.Invoke( false );
				return;
			}
			
			// 帰ってきたJsonからレスポンスデータ化
			ServerDataBaseFormat.ResponseUnitPerfect response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseUnitPerfect>( json );

			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

			// ユーザーデータとキャラクターデータを上書き
			data.ApplyUserData( response.user );
			// Units and items are replaced as a whole, while stages are merged below.
			data.serverDataUnits = response.units;
			data.serverDataItems = response.items;
			
			// ステージデータを更新
			foreach ( ServerDataBaseFormat.StageData responseStageData in response.stages )
			{
				// Stages match on area_id and stage_id together. A matched stage only takes the
				// new status, and a response stage with no match is appended.
				bool hit = false;
				foreach ( ServerDataBaseFormat.StageData stageData in data.serverDataStages )
				{
					// stage_id一致
					if ( stageData.area_id == responseStageData.area_id
						&& stageData.stage_id == responseStageData.stage_id )
					{
						stageData.status = responseStageData.status;
						hit = true;
					}
				}

				// リストに無ければ追加
				if ( ! hit )
				{
					data.serverDataStages.Add( responseStageData );
				}
			}
			
			// 更新終わったら保存
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			// GachaTickets取得用
			SingletonMonoBehaviour<GachaTicketHolder>.Instance.TicketCountUpdate();
			
			// 成功を通知
			onSendPerfectCallback.Invoke( true );
		}
		
		/// <summary>
		/// パーフェクト交換通信が失敗した
		/// </summary>
		private void OnCompleteFailure ( string errorMsg )
		{
			// フラグを立てる
			isCompleteSendPerfect = true;
			
			// 失敗を通知
			onSendPerfectCallback.Invoke( false );
		}
		
		/// <summary>
		/// スペシャル購入直接ボタン
		/// </summary>
		public void OnSpecialPurchase ()
		{
			// Without a shop module the button does nothing.
			if ( shopModule != null )
			{
				// スペシャル購入
				shopModule.PurchaseSpecialForHome();
			}
		}
	}
}
