/*
 * Runs one battle: it builds player units from the unit holder's queue and enemy units from the
 * current stage data, turns attack events into damage or deaths, and decides win or lose. Awake
 * either restores saved progress through ResumeBattle or builds a fresh battle, then hands the
 * start to BattleConditionHolder and tells BattleSequencer what to do after the fade-in. Player
 * hits lower the single HP pool that all enemies share, and when that pool reports dead every
 * enemy plays its death animation; enemy hits kill the targeted players unless fever time is on.
 * Deaths come back through OnDead, which refills slots from the holder and checks for a loss or a
 * win. A verdict sets isSettled and starts WaitResult, which loads the result scene once drop
 * items finish; Retry and Continue reset this state inside the same scene.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LORBEVIA
{
	public class BattleManager : MonoBehaviour
	{
		[SerializeField]
		private UnitController[] characters;
		[SerializeField]
		private UnitController[] enemy;

		[SerializeField]
		private HitPointController enemyHP;
		[SerializeField]
		private DamageViewer damgeViewer;
		[SerializeField]
		private BattleResultSceneLoader resultLoader;

		[SerializeField]
		private BattleUnitHolder unitHolder;

		[SerializeField]
		private FeverPointCondition feverPointCondition;

		[SerializeField]
		private BattleEventUtility battleUtility;

		[SerializeField]
		private DropItemCreator dropItemCreator;

		[SerializeField]
		private BattleSequencer battleSequencer;

		/// <summary>
		/// Half-width of the random x and y offset for the damage number, so each number appears
		/// within 0.5 units of the enemy's damage center on both axes.
		/// </summary>
		private static readonly float DamageRandomRange = 0.5f;
		/// <summary>
		/// Player attack multiplier during fever, rounded to an int: attack 7 becomes 14 and attack
		/// 15 becomes 30.
		/// </summary>
		private static readonly float FeverAttackScaleFactor = 2f;
		private static readonly string OnUnitDeadSE = "se033";

		/// <summary>
		/// Set to Wait by InitStage, changed by SetCondition, and set to Win or Lose by the judges;
		/// Win or Lose makes IsAlreadyJudged true, which blocks further attacks and verdicts.
		/// </summary>
		private Condition currentCondition;

		private BattleEventCreator battleEventCreator;

		private StageData stageInfo;

		private bool isTutorialBattle = false;

		/// <summary>
		/// Set when a verdict starts WaitResult and cleared only by Continue and Retry, so a second
		/// verdict cannot start another result load.
		/// </summary>
		private bool isSettled = false;

		public enum Condition
		{
			Wait,
			Battle,
			Win,
			Lose
		}

		public bool IsTutorialBattle
		{
			set{ isTutorialBattle = value; }
			get{ return isTutorialBattle; }
		}

		public Condition CurrentCondition{ get { return currentCondition; } }
		public FeverPointCondition FeverCondition{ get { return feverPointCondition; } }
		public bool IsFeverTime{ get { return feverPointCondition.IsFeverTime; } }

		public UnitController[] Characters{ get { return characters; } }

		public UnitController[] Enemy{ get { return enemy; } }

		public BattleEventUtility BattleUtility{ get { return battleUtility; } }
		public int EnemyHP{ get { return enemyHP.CurrentHP; } }

		public StageData StageInfo{ get { return stageInfo; } }
		public BattleUnitHolder UnitHolder{ get { return unitHolder; } }
		public DropItemCreator DropItems{ get { return dropItemCreator; } }
		public BattleEventCreator EventCreator{ get{ return battleEventCreator; } }
		public bool IsSettled{get { return isSettled; }}

		/// <summary>
		/// Registers OnAdvStart as the drop item creator's ad callback and keeps the screen awake
		/// until OnDestroy restores the system setting.
		/// </summary>
		private void Start()
		{
			dropItemCreator.SetAdvDelegate(OnAdvStart);
			SingletonMonoBehaviour<BootPurchaser>.Instance.WakeupPurchaser();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		public bool IsEnemyOnAttack()
		{
			foreach(var unit in enemy)
			{
				if(unit.CurrentState == UnitController.UnitState.OnAction)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Entering Battle checks enemy HP first, so a resumed battle whose enemy pool is already
		/// dead kills the enemies at once. When judging is requested outside the tutorial, Lose is
		/// tested before Win, so if both sides are dead the battle ends as Lose: JudgeWin sees it
		/// is already judged and returns.
		/// </summary>
		public void SetCondition(Condition condition, bool isJudgeCondition = false)
		{
			Utility.DebugLog("### SetCondition : " + condition + "," + isJudgeCondition);
			if(isJudgeCondition)
			{
				Utility.DebugLog("Stack : " + Environment.StackTrace);
			}

			if(condition == Condition.Battle)
			{
				CheckEnemyHP();
			}

			currentCondition = condition;

			if(isJudgeCondition && !IsTutorialBattle)
			{
				JudgeLose();
				JudgeWin();
			}
		}

		/// <summary>
		/// Rebuilds the roster and restage the enemies but does not call SetEnemyHP, so the shared
		/// enemy HP keeps its current value. The fever gauge is filled to max and existing drop
		/// items stay. Retry differs: it resets HP to the stage maximum, reinitializes fever and
		/// destroys items.
		/// </summary>
		public void Continue()
		{
			isSettled = false;

			unitHolder.Initialize();
			SetHolderCharacters();

			InitStage();
			feverPointCondition.SetPointMax();
			dropItemCreator.InitDropItemCondition();
			SingletonMonoBehaviour<GachaTicketHolder>.Instance.ResetTemporaryData();

			SingletonMonoBehaviour<BattleConditionHolder>.Instance.StartBattle(this, true, false);
		}

		public void Retry()
		{
			isSettled = false;

			unitHolder.Initialize();
			SetHolderCharacters();

			InitStage();
			SetEnemyHP(stageInfo.hp, stageInfo.hp);
			feverPointCondition.Initialize();
			dropItemCreator.DestroyAllItem();
			dropItemCreator.InitDropItemCondition();
			SingletonMonoBehaviour<GachaTicketHolder>.Instance.ResetTemporaryData();

			SingletonMonoBehaviour<BattleConditionHolder>.Instance.StartBattle(this, false, false);
		}

		/// <summary>
		/// Goes through player slots in order and skips live ones. Each Dead slot gets the next
		/// queued unit; the loop stops at the first Dead slot found once the queue is empty.
		/// </summary>
		public void FillInEmpty()
		{
			foreach(var unit in characters)
			{
				if(unit.CurrentState != UnitController.UnitState.Dead)
				{
					continue;
				}
				if(!unitHolder.IsNextSpawn())
				{
					break;
				}

				var unitCondition = unitHolder.Deque();

				unit.gameObject.SetActive(true);
				SetUnitData(unitCondition, unit, false);
				unit.Appearance();
			}
		}

		/// <summary>
		/// Calls for units not in the Dead state are ignored. A dead player is replaced in the same
		/// slot if the holder has another unit, then the holder is notified and loss is checked; a
		/// dead enemy only triggers the win check.
		/// </summary>
		public void OnDead(UnitController unit)
		{
			if(unit.CurrentState != UnitController.UnitState.Dead)
			{
				return;
			}
			
			var isEnemy = unit.IsEnemy;
			if(!isEnemy)
			{
				if(unitHolder.IsNextSpawn())
				{
					var unitCondition = unitHolder.Deque();
					unit.gameObject.SetActive(true);
					SetUnitData(unitCondition, unit, isEnemy);
					unit.Appearance();
				}

				unitHolder.OnUnitDead();
				JudgeLose();			
			}
			else
			{
				JudgeWin();
			}
		}

		/// <summary>
		/// Does nothing once the battle is judged. Enemy attacks kill their targets only outside
		/// fever, and the enemy random always advances. Player attacks roll a drop at the first
		/// target (not in the tutorial), deal damage, and add one fever point only outside fever,
		/// so the gauge does not grow during fever.
		/// </summary>
		public void OnAttack(BattleEvent battle)
		{
			if(IsAlreadyJudged()){return;}

			if(battle.AttackUnit.IsEnemy)
			{
				if(!IsFeverTime)
				{
					AttackToPlayer(battle.TargetUnits);
				}
				battleEventCreator.UpdateEnemyRandom();
			}
			else
			{
				if(!isTutorialBattle)
				{
					dropItemCreator.LotteryDropItemOnAttack(battle.TargetUnits[0].transform.position);
				}
				// Only the first target is used, and AttackToEnemy casts it to
				// EnemyUnitController.
				AttackToEnemy(battle.AttackUnit, battle.TargetUnits[0]);
				if(!IsFeverTime)
				{
					feverPointCondition.AddPoint(1);
				}
			}
		}

		/// <summary>
		/// No new event is created once every enemy slot is Dead.
		/// </summary>
		public void RegisterEvent(UnitController atkUnit)
		{
			if(IsAllUnitDead(enemy))
			{
				return;
			}

			battleEventCreator.CreateBattleEvent(atkUnit);
		}

		/// <summary>
		/// Fever is initialized first because ResumeBattle may overwrite its points. The third
		/// StartBattle argument is true only for a plain resume that is not a continue-resume.
		/// StartBattle is skipped entirely while the tutorial is unfinished.
		/// </summary>
		private void Awake()
		{
			feverPointCondition.Initialize();

			var isResume = SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsExistsBattleData();
			var isContinue = false;
			if(isResume)
			{
				isContinue = ResumeBattle();
			}
			else
			{
				unitHolder.Initialize();
				SetHolderCharacters();
				
				InitStage();

				// A fresh battle seeds the enemy random from the current unix time; a resumed
				// battle restores the saved seed and state instead.
				GenerateBattleEventCreator();

				SetEnemyHP(stageInfo.hp, stageInfo.hp);
			}

			bool isTutorialFinished = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
			if(isTutorialFinished)
			{
				SingletonMonoBehaviour<BattleConditionHolder>.Instance.StartBattle(this, false, isResume && !isContinue);
			}

			// The resume flag decides whether the fade-in leads to the appearance lines or
			// straight to the start jingle.
			battleSequencer.SetSequence(isResume);

			var bgm = GetBattleBgmName(stageInfo);
			SingletonMonoBehaviour<BGMPlayer>.Instance.Play(bgm, 0.8f, 0.8f, 0f, true);
		}

		private void OnDestroy()
		{
			if(!SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance)
			{
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.ResetTemporaryData();
			}
			// Stopping by name works because StartWaitResult starts the coroutine by the same
			// string.
			StopCoroutine("WaitResult");
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// Every slot is marked Dead, then given the next queued unit if one is left. For example,
		/// with three slots and two queued units, slots 0 and 1 are filled and slot 2 is
		/// deactivated and stays Dead.
		/// </summary>
		private void SetHolderCharacters()
		{
			for(int i = 0; i < characters.Length; i++)
			{
				var unit = characters[i];
				var isExsist = unitHolder.IsNextSpawn();
				unit.gameObject.SetActive(isExsist);
				unit.CurrentState = UnitController.UnitState.Dead;
				if(isExsist)
				{
					var unitCondition = unitHolder.Deque();
					SetUnitData(unitCondition, unit, false);
				}
			}
		}

		/// <summary>
		/// Initializes only the slots that are not Dead.
		/// </summary>
		private void InitCharacters()
		{
			for(int i = 0; i < characters.Length; i++)
			{
				var unit = characters[i];
				if(unit.CurrentState != UnitController.UnitState.Dead)
				{
					unit.Initialize();
				}
			}
		}

		/// <summary>
		/// Enemy slots past the stage's enemy list are deactivated and left Dead; with four slots
		/// and two enemy entries, slots 2 and 3 are hidden. The condition is reset to Wait each
		/// time.
		/// </summary>
		private void InitStage()
		{
			stageInfo = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();

			var enemyDatas = stageInfo.enemyData;
			var enemies = new CharacterUnitCondition[enemyDatas.Length];
			for(int i = 0; i < enemy.Length; i++)
			{
				var unit = enemy[i];
				var isExsist = i < enemyDatas.Length;
				enemy[i].gameObject.SetActive(isExsist);
				unit.CurrentState = UnitController.UnitState.Dead;
				if(isExsist)
				{
					enemies[i] = new CharacterUnitCondition(enemyDatas[i]);
					SetUnitData(enemies[i], enemy[i], true);
				}
			}
			currentCondition = Condition.Wait;
		}

		private void GenerateBattleEventCreator()
		{
			var enemyRandom = new RandomStateWrapper((int)Utility.GetNowUnixTime());
			battleEventCreator = new BattleEventCreator(characters, enemy, enemyRandom);
		}

		/// <summary>
		/// The max is set before the current value is applied.
		/// </summary>
		private void SetEnemyHP(int max, int current)
		{
			enemyHP.MaxHP = max;
			enemyHP.SetEnemyHP(current);
		}

		/// <summary>
		/// Gives the unit a back-reference to this manager before its data is applied.
		/// </summary>
		private void SetUnitData(CharacterUnitCondition condition, UnitController unit, bool isEnemy)
		{
			unit.Manager = this;
			unit.SetData(condition, isEnemy);
		}

		/// <summary>
		/// With attack 12 in fever, 24 goes to CalculateDamage. HP is reduced even in the tutorial;
		/// only the damage number is hidden there, and it appears at the jittered point.
		/// </summary>
		private void AttackToEnemy(UnitController player, UnitController enemy)
		{
			var damagedEnemy = (EnemyUnitController)enemy;
			var attack = player.UnitParam.Attack;
			
			if(IsFeverTime)
			{
				attack = Mathf.RoundToInt(attack * FeverAttackScaleFactor);
			}

			var damage = ParameterCalculator.CalculateDamage(attack);

			DamageToEnemy(damage);

			var centerPoint = damagedEnemy.DamageCenter + new Vector3(UnityEngine.Random.Range(-DamageRandomRange, DamageRandomRange), UnityEngine.Random.Range(-DamageRandomRange, DamageRandomRange), 0f);

			if(!isTutorialBattle)
			{
				damgeViewer.CreateDamageUI(centerPoint, damage);
			}
		}

		/// <summary>
		/// The debug invincibility flag skips the whole attack. Targets with a null UnitObject do
		/// not die, and the death sound plays once per attack whatever the number of targets.
		/// </summary>
		private void AttackToPlayer(UnitController[] players)
		{
			if(BattleDebugWindow.IsInvincibleCharacter)
			{
				return;
			}

			foreach(var unit in players)
			{
				if(unit.UnitObject != null)
				{
					unit.DeadAnim();
				}
			}

			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(OnUnitDeadSE, string.Empty);
		}

		private void DamageToEnemy(int damage)
		{
			if(BattleDebugWindow.IsInvincibleEnemy)
			{
				return;
			}

			var currentHP = enemyHP.CurrentHP;
			enemyHP.SetEnemyHP(currentHP - damage);

			CheckEnemyHP();
		}

		/// <summary>
		/// Only plays the enemies' death animations; the Win verdict itself comes from JudgeWin
		/// once every enemy slot is Dead.
		/// </summary>
		private void CheckEnemyHP()
		{
			if(enemyHP.IsDead())
			{
				foreach(var unit in enemy)
				{
					unit.DeadAnim();
				}
			}
		}

		/// <summary>
		/// A loss needs every player slot Dead and no units left in the holder.
		/// </summary>
		private void JudgeLose()
		{
			if(IsAlreadyJudged()){return;}

			if(IsAllUnitDead(characters) && (unitHolder.LeftUnitCount <= 0))
			{
				currentCondition = Condition.Lose;
				StartWaitResult();
			}
		}

		private void JudgeWin()
		{
			if(IsAlreadyJudged()){return;}

			if(IsAllUnitDead(enemy))
			{
				currentCondition = Condition.Win;
				StartWaitResult();
			}
		}

		private void StartWaitResult()
		{
			isSettled = true;

			// Stopping first ensures only one WaitResult runs at a time.
			StopCoroutine("WaitResult");
			StartCoroutine("WaitResult");
		}

		private bool IsAlreadyJudged()
		{
			if(isSettled)
			{
				return true;
			}

			return (currentCondition == Condition.Win || currentCondition == Condition.Lose);
		}

		/// <summary>
		/// An empty array counts as all dead.
		/// </summary>
		private bool IsAllUnitDead(UnitController[] units)
		{
			foreach(var unit in units)
			{
				if(unit.CurrentState != UnitController.UnitState.Dead)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A continue-resume rebuilds the roster from the holder. Otherwise each saved sortie slot
		/// is restored: an empty id leaves the slot empty, and any other id is rebuilt from server
		/// unit data with its saved interval timer. The waiting list goes back into the holder
		/// together with the spawned count. Ticket counts are restored only for a non-continue
		/// resume, and fever is either filled to max or set to the saved gauge.
		/// </summary>
		private bool ResumeBattle()
		{
			var resumeData = SingletonMonoBehaviour<BattleConditionHolder>.Instance.GetBattleData();

			SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsSendResult = resumeData.isSendResult;

			InitStage();

			var isContinueResume = IsContinueResume();

			var enemyRandom = new RandomStateWrapper(resumeData.enemyRandomSeed, resumeData.enemyRandomState);
			battleEventCreator = new BattleEventCreator(characters, enemy, enemyRandom);

			if(isContinueResume)
			{
				unitHolder.Initialize();
				SetHolderCharacters();
			}
			else
			{
				var spwanedCount = 0;
				// Saved entry i restores characters slot i.
				for(int i = 0; i < resumeData.onSortieUnits.Length; i++)
				{
					var data = resumeData.onSortieUnits[i];
					if(data.id == string.Empty)
					{
						characters[i].CurrentState = UnitController.UnitState.Dead;
						characters[i].gameObject.SetActive(false);
						continue;
					}

					CharacterUnitCondition condition;
					var sourceData = ServerDataBaseUtility.GetUnitData(data.id);
					condition = new CharacterUnitCondition(sourceData.unit_id, sourceData.count);
					SetUnitData(condition, characters[i], false);
					characters[i].IntervalTimer = data.interval;
					spwanedCount++;
				}

				System.Collections.Generic.List<CharacterUnitCondition> waitingUnitConditions = new System.Collections.Generic.List<CharacterUnitCondition>();
				foreach(var id in resumeData.onWaitingUnits)
				{
					var sourceData = ServerDataBaseUtility.GetUnitData(id);
					var condition = new CharacterUnitCondition(sourceData.unit_id, sourceData.count);
					waitingUnitConditions.Add(condition);
				}
				unitHolder.SetUnits(waitingUnitConditions.ToArray(), spwanedCount);
			}

			var resumeEnemyUnits = resumeData.enemyUnitData;
			foreach(var unit in resumeEnemyUnits)
			{
				if(unit.id == string.Empty){continue;}

				// The first enemy whose unit ID matches wins, so entries with duplicate IDs all
				// land on the same controller.
				var target = Array.Find(enemy, controller => controller.UnitParam.UnitCondition.UnitID == unit.id);
				if(target == null)
				{
					Utility.DebugLogAssertion("Could not found LoadEnemy. [ID]: " + unit.id);
					continue;
				}
				target.IntervalTimer = unit.interval;
			}

			SetEnemyHP(stageInfo.hp, resumeData.enemyHP);

			// Runs after HP is set, so Dead slots left by the restore are filled from the holder.
			FillInEmpty();

			if(!isContinueResume)
			{
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount = resumeData.resumeCount;
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount = resumeData.goldBambooCount;
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount = resumeData.advResumeCount;
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount = resumeData.advGoldBambooCount;
			}

			foreach(var adv in resumeData.advRewards)
			{
				dropItemCreator.AdvCreator.CreateAdvButton(adv, Vector3.zero, false);
			}

			dropItemCreator.AdvCreator.DroppedCount = resumeData.advDroppedCount;
			dropItemCreator.GoldBambooCreator.DroppedCount = resumeData.goldDroppedCount;

			if(isContinueResume)
			{
				feverPointCondition.SetPointMax();
			}
			else
			{
				feverPointCondition.SetPoint(resumeData.feverGauge);
			}

			return isContinueResume;
		}

		/// <summary>
		/// Polls once per frame until drop items finish, then loads the scene for the current
		/// condition.
		/// </summary>
		private IEnumerator WaitResult()
		{
			while(!dropItemCreator.IsFinished())
			{
				yield return null;
			}
			resultLoader.LoadResultView(currentCondition);
		}

		public void DebugMenuCheckEnemyHP()
		{
			// Does nothing outside debug builds.
			if(!Debug.isDebugBuild){return;}

			CheckEnemyHP();
		}

		/// <summary>
		/// The first living enemy attacks every player slot through OnAttack, so the fever and
		/// already-judged rules still apply.
		/// </summary>
		public void DebugFriendlyFire()
		{
			if(!Debug.isDebugBuild){return;}

			UnitController attacker = null;
			foreach(var unit in enemy)
			{
				if(unit.CurrentState != UnitController.UnitState.Dead)
				{
					attacker = unit;
					break;
				}
			}

			if(attacker != null)
			{
				var evt = new BattleEvent(attacker, characters);
				OnAttack(evt);
			}
		}

		private void OnAdvStart()
		{
			BattleUtility.EventTrigger.StopVoice();
		}

		public void SetFever()
		{
			feverPointCondition.SetPointMax();
		}

		public void OnFeverStart()
		{
			battleSequencer.OnFeverStart();
		}

		public void OnFeverFinish()
		{
			battleSequencer.OnFeverFinish();
		}

		/// <summary>
		/// Returns true only when the result was sent, the saved continue bamboo count is nonzero
		/// and greater than the current paid ticket count, area, stage and re match the saved
		/// values, and the stage status is 1. A saved count of 5 against a current 3 passes the
		/// count test; 5 against 5 fails it.
		/// </summary>
		public static bool IsContinueResume()
		{
			var data = SingletonMonoBehaviour<BattleConditionHolder>.Instance.GetBattleData();
			var stageStatus = SingletonMonoBehaviour<UserDataHolder>.Instance.StageStatus;

			Utility.DebugLogFormat("Resume State : Send({8}), Bambo({0}=={1}), Area({2}=={3}), Stage({4}=={5}),  Re({6}=={7})",
				data.continueBambooCount, SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount,
				data.areaNo, stageStatus.area_id,
				data.stageNo, stageStatus.stage_id,
				data.isReAir, stageStatus.re,
				data.isSendResult);

			if(data.isSendResult && (data.continueBambooCount != 0) && (data.continueBambooCount > SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount))
			{
				var stageData = SingletonMonoBehaviour<UserDataHolder>.Instance.StageStatus;
				if(data.areaNo == stageData.area_id && data.stageNo == stageData.stage_id && data.isReAir == stageData.re)
				{
					if(stageData.status == 1)
					{
						Utility.DebugLog("##########################\n### Continue Resume !!!!!\n##########################");
						return true;
					}
				}

			}

			return false;
		}

		/// <summary>
		/// Builds a JSON body with the time, access token, area, stage and re flag, and sends it to
		/// "reward/battle_start" with the user ID and credentials from the save data; the passed
		/// callbacks receive success or failure.
		/// </summary>
		public static void StartSendBattleStart(int area, int stage, bool re, ServerConnectionHandler.OnComplete onComplete, ServerConnectionHandler.OnCompleteFailure onCompleteFailure)
		{
			var saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			var userID = saveData.serverDataUser.user_id;
			var loginTime = Utility.GetNowUnixTime().ToString();
			var appVersion = Application.version;
			var platform = Utility.GetOSString();
			
			var param = new ServerDataBaseFormat.SendRewardBattleStart()
				{
					time = (int)Utility.GetNowUnixTime(), 
					access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
					area_id = area,
					stage_id = stage,
					re = re
				};
			
			var sendJson = JsonUtility.ToJson(param, true);
			var user_secret = saveData.serverDataSecret;

			var handler = SingletonMonoBehaviour<CommonServerConnectionHandler>.Instance.Handler;
			handler.SendData("reward/battle_start", user_secret, userID, loginTime, appVersion, platform, sendJson, 
				onComplete, onCompleteFailure, ConnectionErrorDialogType.OkClose, true);
		}

		/// <summary>
		/// A value like "a/b" returns b in special mode and a otherwise. A value without a slash is
		/// returned whole, and any segments after the second are ignored.
		/// </summary>
		public static string GetBattleBgmName(StageData stageInfo)
		{
			var bgmNames = stageInfo.bgm.Split('/');
			if(bgmNames == null || bgmNames.Length <= 1)
			{
				return stageInfo.bgm;
			}

			if(SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode)
			{
				return bgmNames[1];
			}
			else
			{
				return bgmNames[0];
			}
		}
	}
}
