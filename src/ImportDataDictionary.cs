/*
 * Asset that gathers the imported data lists and serves records by import name. Each Find method
 * builds its name dictionary from the matching list with MakeDictionary on first call and reuses
 * it afterward, so the lists must be assigned before lookups start. ResetDictionary drops every
 * cached dictionary, so the next lookup rebuilds from the current list contents. Several lists
 * share a record type, such as character and enemy skills, but each list has its own dictionary. A
 * name is therefore found only within the list whose Find method is called.
 */
namespace LORBEVIA
{
	using UnityEngine;


	[CreateAssetMenu (menuName = "LORBEVIA/Data/ImprotDataDictionary")]
	/// <summary>
	/// データリストからDictionaryを作成、名前を指定することでデータを習得できるようにする
	/// </summary>
	public class ImportDataDictionary : ScriptableObject  {

		/// <summary>
		/// Source lists, assigned on the asset; each list feeds its own dictionary below.
		/// </summary>
		public SampleExcelDataList sampleExcelDataList;
		public BambooUnitDataList bambooUnitDataList;
		public CharacterPositionDataList characterPositionDataList;
		public SkillDataList characterSkillDataList;
		public CharacterUnitDataList enemyUnitDataList;
		public SkillDataList enemySkillDataList;
		public StageDataList stageDataList;
		public AreaDataList areaDataList;
		public EnemySerifDataList enemySerifDataList;
		public StageClearRewardDataList stageClearRewardDataList;
		public ItemIconDataList itemIconDataList;
		public MenuMsgTextList menuMsgTextList;
        
		/// <summary>
		/// Caches that are null until their first lookup, and null again after ResetDictionary.
		/// </summary>
		private ImportableObjectDictionary<SampleExcelData> sampleExcelDataDictionary;
		private ImportableObjectDictionary<CharacterUnitData> characterUnitDataDictionary;
		private ImportableObjectDictionary<CharacterPositionData> characterPositionDataDictionary;
		private ImportableObjectDictionary<SkillData> characterSkillDataDictionary;
		private ImportableObjectDictionary<CharacterUnitData> enemyUnitDataDictionary;
		private ImportableObjectDictionary<SkillData> enemySkillDataDictionary;
		private ImportableObjectDictionary<StageData> stageDataDictionary;
		private ImportableObjectDictionary<AreaData> areaDataDictionary;
		private ImportableObjectDictionary<EnemySerifData> enemySerifDataDictionary;
		private ImportableObjectDictionary<StageClearRewardData> stageClearRewardDictionary;
		private ImportableObjectDictionary<ItemIconData> itemIconDataDictionary;
		private ImportableObjectDictionary<MenuMsgText> menuMsgTextDictionary;

		/// <summary>
		/// Defaults to a folder inside the project's Assets directory.
		/// </summary>
		public string excelDirectory = "Assets/LORBEVIA/Game/Excel";
		/// <summary>
		/// 作成済みの辞書を全て破棄する
		/// </summary>
		public void ResetDictionary()
		{
			// Only the caches are cleared; the lists themselves are untouched.
			sampleExcelDataDictionary = null;
			characterUnitDataDictionary = null;
			characterPositionDataDictionary = null;
			characterSkillDataDictionary = null;
			enemyUnitDataDictionary = null;
			enemySkillDataDictionary = null;
			enemySerifDataDictionary = null;
			stageDataDictionary = null;
			areaDataDictionary = null;
			stageClearRewardDictionary = null;
			itemIconDataDictionary = null;
			menuMsgTextDictionary = null;
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public SampleExcelData FindSampleExcelData(string importName)
		{
			if(sampleExcelDataDictionary == null)
			{
				// The first call pays the build cost, and later calls reuse the cache until a
				// reset.
				sampleExcelDataDictionary = sampleExcelDataList.MakeDictionary();
			}

			return sampleExcelDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public CharacterPositionData FindCharacterPositionData(string importname)
		{
			if (characterPositionDataDictionary == null)
			{
				// Position records are looked up by import name here, unlike the rarity lookup on
				// the list itself.
				characterPositionDataDictionary = characterPositionDataList.MakeDictionary();
			}

			return characterPositionDataDictionary.Find(importname);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public CharacterUnitData FindEnemyUnitData(string importName)
		{
			if (enemyUnitDataDictionary == null)
			{
				// Built from enemyUnitDataList, the list assigned for enemy units.
				enemyUnitDataDictionary = enemyUnitDataList.MakeDictionary();
			}

			return enemyUnitDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public SkillData FindEnemySkillData(string importName)
		{
			if (enemySkillDataDictionary == null)
			{
				// Enemy and character skills use separate lists and caches, so a name is found
				// only in the list asked for.
				enemySkillDataDictionary = enemySkillDataList.MakeDictionary();
			}

			return enemySkillDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public SkillData FindCharacterSkillData(string importName)
		{
			if (characterSkillDataDictionary == null)
			{
				// Built from characterSkillDataList; enemy skill names are not searched.
				characterSkillDataDictionary = characterSkillDataList.MakeDictionary();
			}

			return characterSkillDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public StageData FindStageData(string importName)
		{
			if (stageDataDictionary == null)
			{
				// Stage records are built from stageDataList on first lookup.
				stageDataDictionary = stageDataList.MakeDictionary();
			}

			return stageDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public EnemySerifData FindEnemySerifData(string importName)
		{
			if (enemySerifDataDictionary == null)
			{
				// Enemy lines follow the same lazy build from enemySerifDataList.
				enemySerifDataDictionary = enemySerifDataList.MakeDictionary();
			}

			return enemySerifDataDictionary.Find(importName);
		}

		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public AreaData FindAreaData(string importName)
		{

			if (areaDataDictionary == null)
			{
				// If areaDataList is unassigned, this call fails while building the cache.
				areaDataDictionary = areaDataList.MakeDictionary();
			}

			return areaDataDictionary.Find(importName);
		}


		/// <summary>
		/// 名前を使ってデータを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns></returns>
		public StageClearRewardData FindStageClearRewardData(string importName)
		{

			if (stageClearRewardDictionary == null)
			{
				// Reward records are cached from stageClearRewardDataList on first use.
				stageClearRewardDictionary = stageClearRewardDataList.MakeDictionary();
			}

			return stageClearRewardDictionary.Find(importName);
		}


		/// <summary>
		/// アイテムアイコンデータを取得
		/// </summary>
		/// <param name="importName"></param>
		/// <returns></returns>
		public ItemIconData FindItemIconData(string importName)
		{

			if (itemIconDataDictionary == null)
			{
				// Icons are found here by import name, whereas ItemIconDataList.GetIconData
				// searches by item ID.
				itemIconDataDictionary = itemIconDataList.MakeDictionary();
			}

			return itemIconDataDictionary.Find(importName);
		}

		/// <summary>
		/// メニュー用テキストデータを取得
		/// </summary>
		/// <param name="importName"></param>
		/// <returns></returns>
		public MenuMsgText FindMenuMsgText(string importName)
		{
			if (menuMsgTextDictionary == null)
			{
				// Menu texts are cached from menuMsgTextList on first lookup.
				menuMsgTextDictionary = menuMsgTextList.MakeDictionary();
			}

			return menuMsgTextDictionary.Find(importName);
		}
	}
}
