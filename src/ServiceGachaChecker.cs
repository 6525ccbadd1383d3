/*
 * Shows the service gacha button once a full day has passed since the last draw stored in save
 * data; until then it shows a label with the hours and minutes left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// サービスガチャチェック
	/// </summary>
	public class ServiceGachaChecker : MonoBehaviour
	{
		/// <summary>
		/// 待機時間用テキスト
		/// </summary>
		[SerializeField]
		private Text serviceGachaWaitTimeText;
		
		/// <summary>
		/// サービスガチャボタン
		/// </summary>
		[SerializeField]
		private Button lotteryServiceButton;

		/// <summary>
		/// サービス次回可能時刻
		/// </summary>
		private System.DateTime serviceGachaNext;

		/// <summary>
		/// 待機時間テキストのキー
		/// </summary>
		private static readonly string ServiceGachaMsg2 = "ServiceGachaMsg2";

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start ()
		{
			// サービスガチャの次回可能時刻の設定
			SaveLoadManager.SaveData data = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			// serviceGachaLastAt is read as a DateTime.ToBinary value. The next time is fixed once
			// here, and Update only compares the clock against it.
			serviceGachaNext = System.DateTime.FromBinary( data.serviceGachaLastAt );
			serviceGachaNext = serviceGachaNext.AddDays( 1 );
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void Update ()
		{
			if ( serviceGachaWaitTimeText == null || lotteryServiceButton == null )
			{
				return;
			}
			
			// The remaining time is measured against local DateTime.Now on every frame.
			System.TimeSpan dif = serviceGachaNext.Subtract( System.DateTime.Now );

			if ( dif.TotalSeconds <= 0 )
			{
				// サービスガチャが引ける
				serviceGachaWaitTimeText.gameObject.SetActive( false );
				lotteryServiceButton.gameObject.SetActive( true );
			}
			else
			{
				// サービスガチャが引けない
				serviceGachaWaitTimeText.gameObject.SetActive( true );
				lotteryServiceButton.gameObject.SetActive( false );
				
				// テキスト
				string format = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( ServiceGachaMsg2 );
				// Only the Hours and Minutes parts are passed to the format: with 5 h 30 min 40 s
				// left, the text gets 5 and 30.
				serviceGachaWaitTimeText.text = string.Format( format, dif.Hours, dif.Minutes );
			}
		}
	}
}
