/*
 * Debug-only battle menu whose public methods are meant to be wired to UI buttons. It pauses the
 * game while the menu is open, fills the fever gauge, spawns ad and gold bamboo drops at the
 * origin, sets enemy HP to preset ratios and toggles invincibility. The invincibility flags are
 * static, so they outlive this component and can be read elsewhere through the properties, which
 * also require a debug build. Awake turns the whole object off outside debug builds.
 */
namespace LORBEVIA
{
	using UnityEngine;

	/// <summary>
	/// バトル中に使用するデバックウィンドウ
	/// </summary>
	public class BattleDebugWindow : MonoBehaviour
	{
		/// <summary>
		/// デバックウィンドウのオブジェクト
		/// </summary>
		[SerializeField]
		private GameObject debugMenu;

		/// <summary>
		/// フィーバー条件コントローラ
		/// </summary>
		[SerializeField]
		private FeverPointCondition feverCondition;

		/// <summary>
		/// ドロップ生成機
		/// </summary>
		[SerializeField]
		private DropItemCreator dropItemCreator;

		/// <summary>
		/// バトルマネージャ
		/// </summary>
		[SerializeField]
		private BattleManager battleManager;

		/// <summary>
		/// HPコントローラ
		/// </summary>
		[SerializeField]
		private HitPointController hitPointController;

		/// <summary>
		/// 敵を無敵状態にするフラグ
		/// </summary>
		private static bool isInvincibleEnemy = false;
		/// <summary>
		/// False in non-debug builds even if the flag was toggled on.
		/// </summary>
		public static bool IsInvincibleEnemy
		{
			get { return isInvincibleEnemy && Debug.isDebugBuild; }
		}

		/// <summary>
		/// 味方を無敵状態にするフラグ
		/// </summary>
		private static bool isInvincibleCharacter = false;
		/// <summary>
		/// Same gating as IsInvincibleEnemy: a non-debug build always reads false.
		/// </summary>
		public static bool IsInvincibleCharacter
		{
			get { return isInvincibleCharacter && Debug.isDebugBuild; }
		}

		/// <summary>
		/// 指定したHPに設定するための比率スケール配列
		/// </summary>
		private static float[] EnemyHpRatio = { 1f, 0.69f, 0.49f, 0.29f, 0.14f, 0f };

		/// <summary>
		/// デバックメニューウィンドウのオブジェクトを、表示切り替えする
		/// </summary>
		public void SwitchDebugMenu()
		{
			// The state is read before toggling, so opening the menu pauses and closing it
			// unpauses; visibility is flipped afterward.
			bool currentFlag = debugMenu.activeInHierarchy;
			if (!currentFlag)
			{
				SingletonMonoBehaviour<PauseManager>.Instance.Pause();
			}
			else
			{
				SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
			}
			debugMenu.SetActive(!(currentFlag));
		}

		/// <summary>
		/// フィーバーゲージを強制MAXにする
		/// </summary>
		public void SetFeverGaugeMax()
		{
			feverCondition.SetPointMax();
			Utility.DebugLog("三倍精神ゲージをMAXにしました。");
		}

		/// <summary>
		/// 敵を無敵状態にするフラグを切り替え
		/// </summary>
		public void SwitchInvincibleEnemy()
		{
			isInvincibleEnemy = !isInvincibleEnemy;
			string text = string.Format("敵ユニットの無敵状態を{0}に変更しました。", isInvincibleEnemy);
			Utility.DebugLog(text);
		}

		/// <summary>
		/// 味方を無敵状態にするフラグを切り替え
		/// </summary>
		public void SwitchInvincibleCharacter()
		{
			isInvincibleCharacter = !isInvincibleCharacter;
			string text = string.Format("味方ユニットの無敵状態を{0}に変更しました。", isInvincibleCharacter);
			Utility.DebugLog(text);
		}

		/// <summary>
		/// 広告ドロップアイテムを生成する
		/// </summary>
		public void CreateDropAdvItem()
		{
			dropItemCreator.AdvCreator.CreateAdv(Vector3.zero);
			Utility.DebugLog("広告アイテムを生成しました。");
		}

		/// <summary>
		/// 金竹ドロップアイテムを生成する
		/// </summary>
		public void CreateDropGoldBamboo()
		{
			dropItemCreator.GoldBambooCreator.CreateGoldBamboo(Vector3.zero);
			Utility.DebugLog("金竹アイテムを生成しました。");
		}

		/// <summary>
		/// エネミーのHP比率を設定する
		/// </summary>
		/// <param name="idx">HP比率スケール配列のidx値</param>
		public void SetEnemyHP(int idx)
		{
			// Out-of-range indices are clamped: 9 becomes 5 (ratio 0) and -1 becomes 0 (ratio 1).
			idx = Mathf.Clamp(idx, 0, EnemyHpRatio.Length - 1);

			float ratio = EnemyHpRatio[idx];

			int hpMax = hitPointController.MaxHP;
			// Rounds up. With MaxHP 101 and index 1, 101 × 0.69 = 69.69 gives 70; with MaxHP 1000
			// and index 2 it gives 490.
			int newHp = Mathf.CeilToInt(hpMax * ratio);

			// HP is first set to the maximum and then to the target value.
			hitPointController.SetEnemyHP(hpMax);
			hitPointController.SetEnemyHP(newHp);

			// Called after the HP is set, so the battle manager sees the new value.
			battleManager.DebugMenuCheckEnemyHP();

			Utility.DebugLog("敵HPを設定しました。 [HP] : " + newHp );
		}

		/// <summary>
		/// 同士討ちさせる
		/// </summary>
		public void FriendlyFire()
		{
			battleManager.DebugFriendlyFire();
		}

		// Called from Unity.
		void Awake()
		{
			// 非デバッグビルドでは、Awake直後にデバックウィンドウのオブジェクトを非表示とする
			gameObject.SetActive(Debug.isDebugBuild);
		}
	}
}
