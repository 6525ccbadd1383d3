using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// ステージパネル
	/// </summary>
	public class StageSelectPanel : MonoBehaviour
	{
		/// <summary>
		/// 選択されたときのコールバック
		/// </summary>
		public System.Action<StageSelectPanel> OnSelected = ( StageSelectPanel a ) => {};
		
		/// <summary>
		/// バナーフレーム
		/// </summary>
		[SerializeField]
		private Image bannerFlame;
		
		/// <summary>
		/// ロックフレーム
		/// </summary>
		[SerializeField]
		private Image lockedFlame;
		
		/// <summary>
		/// 再出撃アイコン
		/// </summary>
		[SerializeField]
		private Image reAirIcon;
		
		/// <summary>
		/// クリアアイコン
		/// </summary>
		[SerializeField]
		private Image clearIcon;

		/// <summary>
		/// パネルボタン
		/// </summary>
		private Button panelButton;
		private bool isUnlocked;

		/// <summary>
		/// 戦闘データ 表
		/// </summary>
		private StageData frontStageData;
		public StageData FrontStageData { get { return frontStageData; } }
		
		/// <summary>
		/// 戦闘データ 裏
		/// </summary>
		private StageData backStageData;
		public StageData BackStageData { get { return backStageData; } }

		/// <summary>
		/// データの割り当て
		/// </summary>
		public void SetStageData ( StageData frontStage, StageData backStage )
		{
			// データ割当
			frontStageData = frontStage;
			backStageData = backStage;
		}
		
		/// <summary>
		/// バナーの設定
		/// </summary>
		public void SetBanner ( bool isFrontStage, bool isUnlocked, bool isCleared )
		{
			// 再出撃アイコン切り替え
			reAirIcon.enabled = ! isFrontStage;
			
			// バナー設定
			Sprite banner = isFrontStage ? frontStageData.stageBanner : backStageData.stageBanner;
			bannerFlame.sprite = banner;
			
			// ロック処理
			this.isUnlocked = isUnlocked;
			lockedFlame.enabled = ! isUnlocked;
			if ( panelButton == null )
			{
				panelButton = GetComponent<Button>();
			}
			panelButton.interactable = isUnlocked;

			// クリアアイコンの表示
			clearIcon.enabled = isCleared;
		}
		
		/// <summary>
		/// パネルが選択された
		/// </summary>
		public void SelectStage ()
		{
			if ( ! isUnlocked )
			{
				// ロックされているのでアウト
				return;
			}

			OnSelected( this );
		}

		/// <summary>
		/// 解放前
		/// </summary>
		private void OnDestroy ()
		{
			OnSelected = null;
		}
	}
}
