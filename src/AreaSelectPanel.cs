using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// 章の選択パネル
	/// </summary>
	public class AreaSelectPanel : MonoBehaviour
	{
		/// <summary>
		/// 選択されたときのコールバック
		/// </summary>
		public System.Action<int, bool> OnSelected = ( int a, bool b ) => {};

		/// <summary>
		/// 章のデータ
		/// </summary>
		[SerializeField]
		private AreaData areaData;
		public AreaData Area { get { return areaData; } }
		
		/// <summary>
		/// ロックを描画する用
		/// </summary>
		[SerializeField]
		private Image lockedFlame;

		/// <summary>
		/// パネルボタン
		/// </summary>
		private Button panelButton;

		/// <summary>
		/// 使用不可フラグの設定
		/// </summary>
		public void SetLockedFlag ( bool isUnlocked )
		{
			if ( panelButton == null )
			{
				panelButton = GetComponent<Button>();
			}
			
			// ボタンを使用不可にする
			panelButton.interactable = isUnlocked;
			
			// ロックを表示する
			lockedFlame.enabled = ! isUnlocked;
		}
		
		/// <summary>
		/// パネルが選択された
		/// </summary>
		public void SelectArea ()
		{
			OnSelected( areaData.areaNo, true );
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
