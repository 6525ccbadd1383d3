/*
 * Serializable snapshot of an ongoing battle, kept so the battle can be resumed. It holds the
 * stage identity, enemy HP, units on the field and units waiting, ticket counts, pending ad
 * rewards, drop counts, the fever gauge, and the enemy random generator's seed and state. SetData
 * fills it from a BattleManager and the GachaTicketHolder singleton. Initialize runs from both the
 * constructor and DisposeData and returns every field to zero, false or null. The bamboo spent on
 * continues is kept apart: SetData leaves it alone, and only SetContinueBambooCount and
 * ResetContinueBambooCount write it.
 */
namespace LORBEVIA
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// バトル中のセーブデータ
	/// </summary>
	[System.Serializable]
	public class BattleSaveData
	{
		#region Definition

		/// <summary>
		/// ユニット情報
		/// </summary>
		[System.Serializable]
		public class BattleUnitData
		{
			// ユニットID
			public string id;
			// 出撃時間
			public float interval;

			/// <summary>
			/// Holds a unit's ID and its sortie timer; an empty ID marks a unit that was dead when
			/// the data was saved.
			/// </summary>
			public BattleUnitData(string id, float interval)
			{
				this.id = id;
				this.interval = interval;
			}
		}

		#endregion

		// オンバトルフラグ
		public bool isOnBattle;
		// サーバーにリザルトを送信するフラグ
		public bool isSendResult;
		// エリアNo
		public int areaNo;
		// ステージNo
		public int stageNo;
		// 最後の砦フラグ
		public bool isReAir;
		// 敵のHP
		public int enemyHP;
		// 敵ユニットのデータ
		public BattleUnitData[] enemyUnitData;
		// 出撃中のユニットのデータ
		public BattleUnitData[] onSortieUnits;
		// 待機中のユニットのデータ
		public string[] onWaitingUnits;
		// リジュームできる回数
		public int resumeCount;
		// ゴールド竹回数
		public int goldBambooCount;
		// 広告リジュームできる回数
		public int advResumeCount;
		// 広告ゴールド竹回数
		public int advGoldBambooCount;
		// 広告の報酬情報
		public BattleAdvCreator.RewardInfo[] advRewards;
		// ドロップした広告の数
		public int advDroppedCount;
		// ドロップしたゴールド竹の数
		public int goldDroppedCount;
		// 精神ゲージ
		public int feverGauge;
		// ランダムシード
		public int enemyRandomSeed;
		// ランダムステート
		public Random.State enemyRandomState;
		// 継続時にかけた竹の数
		public int continueBambooCount;

		/// <summary>
		/// データを初期化する
		/// </summary>
		public BattleSaveData()
		{ 
			Initialize();
		}

		/// <summary>
		/// データの破棄を行う
		/// </summary>
		public void DisposeData()
		{
			Initialize();
		}

		/// <summary>
		/// バトルから引用できるデータを格納する
		/// </summary>
		/// <param name="manager">バトルマネージャ</param>
		public void SetData(BattleManager manager, bool _isSendResult)
		{
			// With no manager nothing is written, and the previous contents stay as they were.
			if( manager == null )
			{
				Utility.DebugLogAssertion("Manager is null.");
				return;
			}

			isOnBattle = true;
			isSendResult = _isSendResult;
			areaNo = manager.StageInfo.areaNo;
			stageNo = manager.StageInfo.stageNo;
			isReAir = manager.StageInfo.isReAir;
			enemyHP = manager.EnemyHP;

			enemyUnitData = ConvertToBattleData(manager.Enemy);
			onSortieUnits = ConvertToBattleData(manager.Characters);

			// 出撃していないユニットがいた場合は待機中データとして保存する
			CharacterUnitCondition[] leftUnits = manager.UnitHolder.LeftUnits;
			// One ID for each unit still held back, in the holder's order.
			string[] onWaitingUnits = new string[leftUnits.Length];
			for(int i = 0; i < leftUnits.Length; i++)
				onWaitingUnits[i] = leftUnits[i].UnitID;
			this.onWaitingUnits = onWaitingUnits;

			resumeCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount;
			goldBambooCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount;
			advResumeCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount;
			advGoldBambooCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount;

			// 広告の報酬情報を保存する
			BattleAdvCreator advCreator = manager.DropItems.AdvCreator;
			BattleAdvIcon[] advIcons = advCreator.AdvIcons;
			// The array length matches the number of ad icons present at save time, with one
			// reward per icon.
			advRewards = new BattleAdvCreator.RewardInfo[advIcons.Length];
			for (int i=0 ; i < advIcons.Length ; ++i)
			{
				advRewards[i] = advIcons[i].reward;
			}

			// ドロップ済み広告数
			advDroppedCount = manager.DropItems.AdvCreator.DroppedCount;

			// ドロップ済み金竹数
			goldDroppedCount = manager.DropItems.GoldBambooCreator.DroppedCount;

			// フィーバー値を保存する
			feverGauge = manager.FeverCondition.CurrentPoint;

			enemyRandomSeed = manager.EventCreator.EnemyRandom.Seed;
			// The seed and the state are saved together so the enemy random sequence can continue
			// from the same point.
			enemyRandomState = manager.EventCreator.EnemyRandom.RandomState;

			Utility.DebugLog("### Gold count : " + continueBambooCount);
		}

		/// <summary>
		/// 金竹の使用数を更新する
		/// </summary>
		public void SetContinueBambooCount()
		{
			// Copies the holder's current paid ticket count.
			continueBambooCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
		}

		public void ResetContinueBambooCount()
		{
			continueBambooCount = 0;
		}


		/// <summary>
		/// ユニット配列からセーブデータに変換する
		/// </summary>
		/// <param name="units">ユニット配列</param>
		/// <returns>ユニット情報の配列</returns>
		private BattleUnitData[] ConvertToBattleData(UnitController[] units)
		{
			List<BattleUnitData> data = new List<BattleUnitData>();
			foreach (UnitController unit in units)
			{
				// Dead units keep their slot with an empty ID, so array positions still line up
				// with the manager's unit order. The interval timer is saved either way.
				bool isDead = (unit.CurrentState == UnitController.UnitState.Dead);
				string id = isDead ? string.Empty : unit.UnitParam.UnitCondition.UnitID;
				data.Add(new BattleUnitData(id, unit.IntervalTimer));
			}

			return data.ToArray();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Initialize()
		{
			isOnBattle = false;
			isSendResult = false;
			areaNo = 0;
			stageNo = 0;
			isReAir = false;
			enemyHP = 0;
			enemyUnitData = null;
			onSortieUnits = null;
			onWaitingUnits = null;
			resumeCount = 0;
			goldBambooCount = 0;
			advResumeCount = 0;
			advGoldBambooCount = 0;
			advRewards = null;
			feverGauge = 0;
			advDroppedCount = 0;
			goldDroppedCount = 0;
			enemyRandomSeed = 0;
			// A default-constructed state, not one derived from a seed.
			enemyRandomState = new Random.State();
			continueBambooCount = 0;
		}
	}
}
