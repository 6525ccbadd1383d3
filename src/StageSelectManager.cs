/*
 * Drives the stage-select screen: a row of area panels, plus a stage view for one area that slides
 * in beside it. Static values set through SetDefaultArea before the screen loads let Start jump
 * straight to an area and face without animation. Selecting an area rebuilds the stage view from a
 * prefab when the area changes and scrolls viewParent by selectViewDir. A front/back toggle swaps
 * which StageData each panel shows. Choosing a stage sends a battle-start request while the screen
 * is locked, and only a Success state from the callback moves on to the battle scene.
 */
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// ステージ選択管理クラス
	/// </summary>
	public class StageSelectManager : MonoBehaviour
	{
		/// <summary>
		/// 通信状態
		/// </summary>
		enum ConnectionState
		{
			/// <summary>
			/// Request is set when sending, and SendBattleStart waits until a callback replaces it
			/// with Success or Error.
			/// </summary>
			Request,
			Success,
			Error,
		}
		
		/// <summary>
		/// 章に入って来たときの初期章番号
		/// </summary>
		private static int DefaultArea = 0;
		
		/// <summary>
		/// 章に入って来たときの初期ステージ構造
		/// </summary>
		private static bool DefaultStageFlag = true;

		/// <summary>
		/// 章に入って来たときの初期ステージ構造を設定する
		/// </summary>
		public static void SetDefaultArea ( int areaNo, bool isFront )
		{
			// These fields are static, so they keep their values across scene changes. Start reads
			// them each time the screen opens, and area 0 means stay on the area list.
			DefaultArea = areaNo;
			DefaultStageFlag = isFront;
		}
		
		/// <summary>
		/// 正常時と再出撃時の切り替えボタン
		/// </summary>
		public void OnReverseClicked ()
		{
			if ( viewParent.IsOnAnimation )
			{
				// 画面遷移中はスルー
				return;
			}

			// フラグを反転
			isFrontStage = ! isFrontStage;

			// ボタン表示
			SetBroadcastButton();

			// ステージを反転(章の選択前はパネルが無い)
			if ( stagePanels != null )
			{
				// Before an area is chosen there are no panels, so only the button icon changes;
				// the face is applied when a stage view is built.
				SetStageContentsFlag( stagePanels );
			}
		}
		
		/// <summary>
		/// 戻るボタン
		/// </summary>
		public void OnBackClicked ()
		{
			if ( viewParent.IsOnAnimation )
			{
				// 画面遷移中はスルー
				return;
			}

			// Using the current position as the start slides the parent by selectViewDir, back to
			// the area list.
			viewParent.ChangeView( selectViewDir, viewParent.transform.localPosition, scrollTime );
		}
		
		/// <summary>
		/// 章が選択された
		/// </summary>
		/// <param name="areaNo">章</param>
		public void OnSelectedArea ( int areaNo, bool isScroll = true )
		{
			if ( viewParent.IsOnAnimation )
			{
				// 画面遷移中はスルー
				return;
			}

			// 選択ビューを変更する場合
			if ( currentArea != areaNo )
			{
				// The stage view is rebuilt only when the area changes; choosing the same area
				// again just scrolls.
				currentArea = areaNo;
				
				// ステージ選択ビューの変更
				CreateStageSelect();
			}
			
			// Start passes false to jump without animation, moving the parent by -selectViewDir at
			// once.
			if ( isScroll )
			{
				// スクロールする
				viewParent.ChangeView( -selectViewDir, viewParent.transform.localPosition, scrollTime );
			}
			else
			{
				// 演出なしでスクロール
				viewParent.transform.localPosition -= selectViewDir;
			}
		}
		
		/// <summary>
		/// ステージが選択された
		/// </summary>
		public void OnSelectedStage ( StageSelectPanel panel )
		{
			if ( viewParent.IsOnAnimation )
			{
				// 画面遷移中はスルー
				return;
			}

			// The face flag decides which of the panel's two StageData entries is sent.
			StageData stageData = ( isFrontStage ) ? panel.FrontStageData : panel.BackStageData;
			
			// バトル開始コルーチン
			StartCoroutine( SendBattleStart( stageData ) );
		}

		/// <summary>
		/// シーン遷移開始
		/// </summary>
		private void StartSceneChange ( StageData stage )
		{
			// アイキャッチの演出を使用
			SingletonMonoBehaviour<TransitionScreen>.Instance.SetTransitionTypeOnes( TransitionScreen.TransitionType.EyeCatch );

			// 追加タイムスケールを戻す
			SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale( 1.0f );

			// ステージ情報を保存
			SingletonMonoBehaviour<BattleStageHolder>.Instance.SetStage( stage );
			
			// シーン切り替え
			SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( battleScene );
		}
		
		/// <summary>
		/// バトルスタート通知開始
		/// </summary>
		private System.Collections.IEnumerator SendBattleStart ( StageData stage )
		{
			// ローカルに複製
			int areaId = stage.areaNo;
			int stageId = stage.stageNo;
			bool re = stage.isReAir;
			
			// 画面ロック開始
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( true );

			// This call sets connectionState to Request before the first yield, so the loop below
			// cannot see a result left from an earlier attempt.
			SendRewardBattleStart( areaId, stageId, re );

			// 1フレーム待つ(保険)
			yield return null;
			
			// 通信完了待ち
			while ( connectionState == ConnectionState.Request )
			{
				// Waits one frame at a time until a callback settles the state.
				yield return null;
			}
			
			// 画面ロック解除
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( false );

			// On Error the coroutine ends with the screen unlocked and the user still on stage
			// select.
			if ( connectionState == ConnectionState.Success )
			{
				// 成功時はシーン遷移
				StartSceneChange( stage );
			}
		}

		/// <summary>
		/// バトルスタート通知
		/// </summary>
		/// <param name="areaId">エリアID</param>
		/// <param name="stageId">ステージID</param>
		private void SendRewardBattleStart ( int areaId, int stageId, bool re )
		{
			connectionState = ConnectionState.Request;
			
			// リクエストデータ作成
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			string uid = data.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string version = Application.version;
			string os = Utility.GetOSString();

			// 送信内容を作成
			ServerDataBaseFormat.SendRewardBattleStart message = new ServerDataBaseFormat.SendRewardBattleStart()
			{
				time = ( int )Utility.GetNowUnixTime(),
				access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
				area_id = areaId,
				stage_id = stageId,
				re = re
			};
			string json = JsonUtility.ToJson( message, true );

			// secretキー
			string secretKey = data.serverDataSecret;
			
			// 送信処理
			ServerConnectionHandler handler = GetComponent<ServerConnectionHandler>();
			// Sends to the reward/battle_start path with the area, stage and re flag, using the
			// ServerConnectionHandler on this GameObject and an OK/close error dialog.
			handler.SendData(
				"reward/battle_start",
				secretKey,
				uid,
				time,
				version,
				os,
				json,
				new ServerConnectionHandler.OnComplete( OnCompleteSendRewardBattleStart ),
				new ServerConnectionHandler.OnCompleteFailure( OnCompleteFailureSendRewardBattleStart ),
				ConnectionErrorDialogType.OkClose,
				true
			);
		}

		/// <summary>
		/// バトルスタート通知が成功
		/// </summary>
		public void OnCompleteSendRewardBattleStart ( string resultCode, string msg, string json )
		{
			// 成功するまではエラー扱い
			connectionState = ConnectionState.Error;

			// 戻り値確認
			if ( int.Parse( resultCode ) != ( int )ServerConnectionHandler.ResultCode.Success )
			{
				// The state was set to Error at the top, so every early return leaves it at Error
				// and the battle does not start.
				ServerConnectionHandler.ShowServerErrorDialog( int.Parse( resultCode ), false );
				return;
			}
			
			if ( json == null )
			{
				// A null body with a success code also ends as Error.
				return;
			}
			
			// 帰ってきたJsonからレスポンスデータ化
			ServerDataBaseFormat.ResponseRewardBattleStart response = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardBattleStart>( json );

			// ユーザーデータ上書き
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			data.ApplyUserData( response.user );
			
			// 更新終わったら保存
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			// Success is set only after the user data is applied and saved.
			connectionState = ConnectionState.Success;
		}

		/// <summary>
		/// バトルスタート通知が失敗
		/// </summary>
		private void OnCompleteFailureSendRewardBattleStart ( string errorMsg )
		{
			// 失敗
			connectionState = ConnectionState.Error;
		}
		
		/// <summary>
		/// ビューの親
		/// </summary>
		[SerializeField]
		private MoveUnit viewParent;
		
		/// <summary>
		/// スクロールにかかる時間
		/// </summary>
		[SerializeField]
		private float scrollTime = 0.6f;
		
		/// <summary>
		/// ビュー切り替え方向
		/// </summary>
		private Vector3 selectViewDir = new Vector3( 1080, 0, 0 );

		/// <summary>
		/// 章一覧
		/// </summary>
		[SerializeField]
		private GameObject areaContentsView;

		/// <summary>
		/// ステージ一覧ビューのプレハブ
		/// </summary>
		[SerializeField]
		private GameObject[] stageSelectPrefabs;
		
		/// <summary>
		/// 表のステージかどうか
		/// </summary>
		private bool isFrontStage = true;
		
		/// <summary>
		/// バトルシーンへの切り替え用
		/// </summary>
		[SerializeField]
		private SceneList battleScene;
		
		/// <summary>
		/// 開放フラグチェッカー
		/// </summary>
		[SerializeField]
		private UnlockFlagChecker flagChecker;
		
		/// <summary>
		/// 選択している章
		/// </summary>
		private int currentArea;
		
		/// <summary>
		/// ステージ全体のビュー
		/// </summary>
		private GameObject stageSelectView;
		
		/// <summary>
		/// ステージ一覧ビューのパネルリスト
		/// </summary>
		private StageSelectPanel[] stagePanels;

		/// <summary>
		/// コネクションのステート
		/// </summary>
		private ConnectionState connectionState;
		
		/// <summary>
		/// ブロードキャストボタン
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Image broadcastButton;
		
		/// <summary>
		/// ボタンアイコン
		/// </summary>
		[SerializeField]
		private Sprite[] broadcastIcons;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start ()
		{
			// 章一覧読み込んで
			SetAreaContents();
			
			// ブロードキャストボタンの画像を更新
			SetBroadcastButton();

			// 初期位置が0でないとき
			if ( DefaultArea != 0 )
			{
				// 演出なしで初期位置に遷移
				OnSelectedArea( DefaultArea, false );
				
				// ステージが逆だったら
				if ( DefaultStageFlag != isFrontStage )
				{
					// 反転
					OnReverseClicked();
				}
			}
		}

		/// <summary>
		/// ビューを作る
		/// </summary>
		private void CreateStageSelect ()
		{
			// 常に片方しか無い
			if ( stageSelectView != null )
			{
				// Only one stage view exists at a time: the old one is destroyed before its
				// replacement is made.
				Destroy( stageSelectView.gameObject );
				stageSelectView = null;
			}
			
			// 生成
			GameObject prefab = stageSelectPrefabs[currentArea - 1];

			// Area numbers start at 1, since area 1 uses stageSelectPrefabs[0]; currentArea must
			// lie between 1 and the array length.
			stageSelectView = Instantiate( prefab, viewParent.transform );
			// The new view sits one selectViewDir (1080 in x) right of the parent's origin, which
			// is the spot the parent's slide by -selectViewDir brings into view.
			stageSelectView.transform.localPosition += selectViewDir;

			// ビューのセットアップ
			SetStageContents( stageSelectView );
		}
		
		/// <summary>
		/// 章一覧のセットアップ
		/// </summary>
		private void SetAreaContents ()
		{
			// 章パネルを取得
			AreaSelectPanel[] panels = areaContentsView.GetComponentsInChildren<AreaSelectPanel>();
			// Each panel calls back into OnSelectedArea, and its lock state comes from the flag
			// checker for its area number.
			foreach ( AreaSelectPanel panel in panels )
			{
				// コールバック
				panel.OnSelected = OnSelectedArea;
				
				// 章番号
				int areaNo = panel.Area.areaNo;

				// アンロックされた情報
				bool isUnlocked = flagChecker.IsAreaUnlocked( areaNo );
				
				// ロックフラグ設定
				panel.SetLockedFlag( isUnlocked );
			}
		}

		/// <summary>
		/// ステージビューにリストを渡す
		/// </summary>
		private void SetStageContents ( GameObject stage )
		{
			// ビューのセットアップ
			StageSelectPanelCreator creator = stage.GetComponent<StageSelectPanelCreator>();
			// CreateView must run before Panels is read, because the panel list comes from it.
			creator.CreateView();
			
			// パネルリスト
			stagePanels = creator.Panels;
			foreach ( StageSelectPanel panel in stagePanels )
			{
				// Panel clicks come back to OnSelectedStage, which ignores them while the view is
				// sliding.
				panel.OnSelected = OnSelectedStage;
			}
			
			// ステージ構造セットアップ
			SetStageContentsFlag( stagePanels );
		}
		
		/// <summary>
		/// ステージパネルに表示フラグを付ける
		/// </summary>
		private void SetStageContentsFlag ( StageSelectPanel[] panels )
		{
			foreach ( StageSelectPanel panel in panels )
			{
				// ステージフラグ付け
				StageData stageData = ( isFrontStage ) ? panel.FrontStageData : panel.BackStageData;
				// Server stage data is looked up by the area and stage numbers of the face in use.
				// The checker then decides lock and clear state with that face's isReAir flag.
				ServerDataBaseFormat.StageData data = ServerDataBaseUtility.GetStageData( stageData.areaNo, stageData.stageNo );

				// アンロックされた情報と、クリアフラグ
				bool isUnlocked = flagChecker.IsStageUnlocked( data, stageData.isReAir );
				bool isCleared = flagChecker.IsStageCleared( data, stageData.isReAir );
				panel.SetBanner( isFrontStage, isUnlocked, isCleared );
			}
		}
		
		/// <summary>
		/// ブロードキャストボタンの画像を更新
		/// </summary>
		private void SetBroadcastButton ()
		{
			// Index 0 is the front icon and 1 the back icon, so broadcastIcons needs at least two
			// sprites.
			int index = ( isFrontStage ) ? 0 : 1;

			broadcastButton.sprite = broadcastIcons[index];
		}
	}
}
