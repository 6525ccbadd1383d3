/*
 * Asset record describing a unit: its identity, icons, prefab, position, attack stats, growth
 * type, timing, skills and unit kind. It also converts the growth-type labels used in imported
 * text into the enum.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu (menuName = "LORBEVIA/Data/CharacterUnitData")]
	public class CharacterUnitData : ImportableObjectBase{

		// ユニットの種類
		public enum UnitType
		{
			/// <summary>
			/// 未設定
			/// </summary>
			None = -1,

			/// <summary>
			/// 敵兵
			/// </summary>
			Employee = 0,

			/// <summary>
			/// ポプ子
			/// </summary>
			Popuko,

			/// <summary>
			/// ピピ美
			/// </summary>
			Pipimi
		}

		// 成長ステータスの種類
		public enum GrowthType {
			None = -1,	// 未設定
			Normal,		// 普通
			Precocious,	// 早熟
			LateBloom	// 晩成
		}

		// 敵リソースプレハブ格納ディレクトリ
		private static readonly string PrefabDir = "Prefabs/Enemy/";

		public string id;
		public Sprite icon;
		public string largeIcon;
		public string prefabName = string.Empty;
		public GameObject unitPrefab;

		/// <summary>
		/// Built on each read. A prefabName of "A" gives "Prefabs/Enemy/A", and the default empty
		/// name gives just the directory.
		/// </summary>
		public string UnitPrefabPath
		{
			get { return	PrefabDir + prefabName; }
		}

		public string characterName;
		public string characterNameKana;

		public CharacterPositionData position;
		public int defaultAttack;
		public int maxAttack;
		public GrowthType growthType;
		public float attackDelay;
		public float attackInterval = 5.0f;
		public string comment;
		public UnitType unitType;

		public UseSkillInfo[] skills;

		// 文字列から列挙型に変換
		public static GrowthType ConvertToGrowthType(string typeName)
		{
			// Exact string matches only. Null, blank or any other text logs a message and returns
			// None.
			if (typeName == "普通")
			{
				return GrowthType.Normal;
			}
			else if (typeName == "早熟")
			{
				return GrowthType.Precocious;
			}
			else if (typeName == "晩成")
			{
				return GrowthType.LateBloom;
			}
			Utility.DebugLog("Could not convert to growthType. [typeName] : " + typeName);
			return GrowthType.None;
		}
	}

}
