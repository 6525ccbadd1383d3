using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// 動画広告リワード確認画面処理
	/// </summary>
	public class AdvRewardWindow : MonoBehaviour
	{
		/// <summary>
		/// アイコン画像参照
		/// </summary>
		[SerializeField]
		private Image rewardsIcon;

		/// <summary>
		/// コンテンツテキスト参照
		/// </summary>
		[SerializeField]
		private Text contentsText;

		/// <summary>
		/// リワード情報
		/// </summary>
		private BattleAdvCreator.RewardInfo reward;

		/// <summary>
		/// バトル広告クリエイター
		/// </summary>
		private BattleAdvCreator battleAdvCreator;

		/// <summary>
		/// 再生
		/// </summary>
		public void Play()
		{
			if (battleAdvCreator == null)
			{
				return;
			}

			battleAdvCreator.PlayAdv(reward);
		}

		/// <summary>
		/// キャンセル
		/// </summary>
		public void Cancel()
		{
			if (battleAdvCreator == null)
			{
				return;
			}

			battleAdvCreator.CloseWindow();
		}

		/// <summary>
		/// 自身を削除
		/// </summary>
		public void DestroySelf()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// リワード情報の設定
		/// </summary>
		/// <param name="windowInfo">ウインドウ情報</param>
		/// <param name="reward">リワード情報</param>
		/// <param name="creator">バトル広告クリエイター</param>
		public void SetRewardInfo(BattleAdvCreator.RewardWindowStruct windowInfo, BattleAdvCreator.RewardInfo reward, BattleAdvCreator creator)
		{
			rewardsIcon.sprite										= windowInfo.icon;
			string msg												= SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(windowInfo.msgID);
			contentsText.text										= msg;
			this.reward												= reward;
			this.battleAdvCreator									= creator;
		}
	}
}
