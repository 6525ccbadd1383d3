/*
 * Singleton holding per-user state for the session: tutorial and terms flags, play speed,
 * special-mode settings, server access settings, notices and request flags. Start copies the
 * persisted values from the save manager's save data and forces the tutorial and terms flags back
 * to false when no user ID is saved. It also clears the server token, URL and encryption flag.
 * Other state is kept in memory through the properties, and nothing here writes back to the save
 * data.
 */
namespace LORBEVIA
{
	using UnityEngine;

	/// <summary>
	/// Userデータ格納オブジェクト
	/// </summary>
	public class UserDataHolder : SingletonMonoBehaviour<UserDataHolder>
	{
		// プレイヤーの年齢情報を取得している場合はtrue
		public bool IsAgeConfirmed => SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.age != -1;

		// チュートリアルを終了している場合はtrue
		[SerializeField]
		private bool isFinishedTutorial = false;
		public bool IsFinishedTutorial
		{
			get { return isFinishedTutorial; }
			set { isFinishedTutorial = value; }
		}

		// 利用規定に同意している場合はtrue
		[SerializeField]
		private bool isAgreeTermsOfServics = false;
		public bool IsAgreeTermsOfServics
		{
			get { return isAgreeTermsOfServics; }
			set { isAgreeTermsOfServics = value; }
		}

		// プレイ速度
		[SerializeField]
		private float playSpeed = 1f;
		/// <summary>
		/// There is no range check, so any value set is stored as given.
		/// </summary>
		public float PlaySpeed
		{
			get{ return playSpeed; }
			set{ playSpeed = value; }
		}

		// スペシャルスプラッシュを閲覧済みの場合はtrue 
		// ※設定メニューから、スペシャルモードを有効にした時に表示するため
		[SerializeField]
		private bool isViewSpecialSplash;
		public bool IsViewSpecialSplash
		{
			get{ return isViewSpecialSplash; }
			set{ isViewSpecialSplash = value; }
		}

		// 設定メニューに存在する、スペシャルモードスイッチによって切り替え可能
		// ※SpecialModeを使用する場合は、IsEnableSpecialModeを使用すること
		[SerializeField]
		private bool isSpecialMode = false;
		public bool IsSpecialMode
		{
			get{ return isSpecialMode; }
			set{ isSpecialMode = value; }
		}

		// スペシャルモードが有効な場合はtrue
		public bool IsEnableSpecialMode
		{
			get
			{
				// Both the user's switch and GameData's IsSpecial must be true.
				return isSpecialMode && SingletonMonoBehaviour<GameData>.Instance.IsSpecial();
			}
		}

		// サーバーデータアクセストークン
		[SerializeField]
		private string serverDataAccessToken = string.Empty;
		public string ServerDataAccessToken
		{
			get { return serverDataAccessToken; }
			set { serverDataAccessToken = value; }
		}

		// サーバーデータURL
		[SerializeField]
		private string serverDataURL = string.Empty;
		public string ServerDataURL
		{
			get { return serverDataURL; }
			set { serverDataURL = value; }
		}

		// サーバーデータ暗号化フラグ
		[SerializeField]
		private bool serverDataEncryption = false;
		public bool ServerDataEncryption
		{
			get { return serverDataEncryption; }
			set { serverDataEncryption = value; }
		}

		// サーバーデータお知らせ情報
		[SerializeField]
		private  System.Collections.Generic.List<ServerDataBaseFormat.MasterInformationData> serverInformations;
		public System.Collections.Generic.List<ServerDataBaseFormat.MasterInformationData> ServerInformations
		{
			get { return serverInformations; }
			set { serverInformations = value; }
		}

		// サーバーデータステージステータス
		ServerDataBaseFormat.StageStatus stageStatus;
		public ServerDataBaseFormat.StageStatus StageStatus
		{
			get { return stageStatus; }
			set { stageStatus = value; }
		}

		// お知らせダイアログの表示要求フラグ
		[SerializeField]
		private bool isRequestShowInfomationDialog = false;
		public bool IsRequestShowInfomationDialog
		{
			get { return isRequestShowInfomationDialog; }
			set { isRequestShowInfomationDialog = value; }
		}

		// ログイン要求フラグ
		[SerializeField]
		private bool isRequestLogin = false;
		public bool IsRequestLogin
		{
			get { return isRequestLogin; }
			set { isRequestLogin = value; }
		}

		// Called from Unity.
		void Start()
		{
			SaveLoadManager saveLoadManager = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager();
			SaveLoadManager.SaveData saveData = saveLoadManager.GetSaveData;

			// Serialized defaults are overwritten here from the save data.
			isFinishedTutorial = saveData.isFinishTutorial;
			isAgreeTermsOfServics = saveData.isAgreeTermsOfServics;
			isSpecialMode = saveData.isSpecialMode;
			playSpeed = saveData.playSpeed;

			// With no saved user ID, the tutorial and terms flags are reset even if the save says
			// otherwise.
			if (string.IsNullOrEmpty(saveData.serverDataUser.user_id)){
				isFinishedTutorial = false;
				isAgreeTermsOfServics = false;
			}

			// The server settings start empty on each Start and must be set again afterward.
			serverDataAccessToken = string.Empty;
			serverDataURL = string.Empty;
			serverDataEncryption = false;
		}
	}
}
