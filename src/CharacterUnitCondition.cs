/*
 * Holds one character's battle parameters. They are filled either from server master data for a
 * player unit, given an ID and a count, or copied from a CharacterUnitData asset for an enemy.
 * Attack is derived from min and max attack, count and growth type through ParameterCalculator,
 * over the level range DefaultLevel to MaxLevel. Skills, unit type, prefab path and delay come
 * from the enemy asset, while the player path keeps the BambooUnitData found through
 * CharacterDataRepository. A comparator class supplies ascending sort orders for lists of these
 * conditions.
 */
using UnityEngine;

namespace LORBEVIA
{
    [System.Serializable]
    public class CharacterUnitCondition
    {
        [SerializeField]
        private string unitID;
        [SerializeField]
        private CharacterUnitData baseEnemyData;
        /// <summary>
        /// Only the ID-based constructor sets this; when it is present, UnitPrefab prefers it over
        /// the enemy asset.
        /// </summary>
        private BambooUnitData baseBambooData;
        //------------------------------

        //プレイヤー用のデータ
        [SerializeField]
        private string characterName;
        [SerializeField]
        private string characterNameKana;
        [SerializeField]
        private string comment;
        [SerializeField]
        private int atkMin;
        [SerializeField]
        private int atkMax;
        [SerializeField]
        private float waitTime;
        [SerializeField]
        private CharacterPositionData position;
        [SerializeField]
        private CharacterUnitData.GrowthType growthType;
        //------------------------------
        [SerializeField]
        private int count;

        public static readonly int DefaultLevel = 1;
        public static readonly int MaxLevel = 100;

        /// <summary>
        /// Player constructor: reads the base unit data and the server master data for the ID, and
        /// stores count here without clamping. If no unit data exists for the ID, it returns after
        /// setting only the ID and count, so names stay null and attack values stay zero.
        /// </summary>
        public CharacterUnitCondition(string unitID, int count)
        {
            this.unitID = unitID;
            this.count = count;

            BambooUnitData data = CharacterDataRepository.Instance.GetCharacterData(unitID);

            if (data == null) 
            {
                return;
            }
            baseBambooData = data;

            ServerDataBaseFormat.MasterUnitData masterData = ServerDataBaseUtility.GetMasterUnitData(unitID);
            characterName = masterData.name;
            characterNameKana = masterData.kana;
            comment = masterData.word;
            atkMin = masterData.atk_min;
            atkMax = masterData.atk_max;
            waitTime = masterData.wait_time;

            // Position data is derived from the master rarity rather than stored directly.
            position = CharacterDataRepository.Instance.RarityToPosition(masterData.rarity);
            
            growthType = CharacterUnitData.ConvertToGrowthType(masterData.type);
        }

        public CharacterUnitCondition(CharacterUnitData data)
        {
            this.baseEnemyData = data;
            // Enemy constructor: every displayed field is copied from the asset, with default and
            // max attack used as the attack range.
            InitFromBaseData(data);
        }

        public string UnitID
        {
            get { return unitID; }
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
                // Clamped to 0..MaxLevel, e.g. setting 150 stores 100 and setting -3 stores 0.
                count = Mathf.Clamp(count, 0, MaxLevel);
            }
        }

        public bool IsExistBaseData
        {
            // True when an enemy asset backs this condition; the ID-based constructor never sets
            // one.
            get { return (baseEnemyData != null); }
        }

        public string CharacterName
        {
            get { return characterName;}
        }
        public string CharacterNameKana
        {
            get { return characterNameKana; }
        }
        public int Attack
        {
            get
            {
                // Uses the full level range 1..100 with the current count and growth type.
                return CalcAttack(DefaultLevel, MaxLevel);
            }
        }

        public int DebugAttackSetter
        {
            set
            {
                atkMin = value;
                atkMax = value;
            }
        }

        public float AttackInterval
        {
            get { return waitTime; }
        }

        public float AttackDelay
        {
            get
            {
                // Player units get no delay, so in UnitController their first attack waits only
                // AttackInterval.
                if (baseEnemyData != null)
                {
                    return baseEnemyData.attackDelay;
                }

                return 0.0f;
            }
        }

        public CharacterUnitData.GrowthType GrowthType
        {
            get { return growthType;}
        }

        public UseSkillInfo[] Skills
        {
            get { return baseEnemyData.skills; }
        }

        public GameObject UnitPrefab
        {
            get
            {
                if (baseBambooData != null)
                {
                    return baseBambooData.unitPrefab;
                }
                
                // Without base unit data, the enemy asset's prefab is used; UnitController loads
                // UnitPrefabPath when this returns null.
                return baseEnemyData.unitPrefab;
            }
        }

        public string UnitPrefabPath
        {
            get
            {
                return baseEnemyData.UnitPrefabPath;
            }
        }

        public CharacterPositionData UnitPosition
        {
            get { return position;}
        }

        public string Comment
        {
            get { return comment;}
        }

        public CharacterUnitData.UnitType UnitType
        {
            get
            {
                return baseEnemyData.unitType;
            }
        }

        public int CalcAttack(int levelMin, int levelMax)
        {
            return CalcAttack(growthType, atkMin, atkMax, count, levelMin, levelMax);
        }

        public static int ConvertToDuplicatedCount(int count)
        {
            // Subtracts DefaultLevel, e.g. a count of 3 gives 2 and a count of 1 gives 0.
            return count - DefaultLevel;
        }

        /// <summary>
        /// Dispatches on growth type to the matching ParameterCalculator formula; an unmapped type
        /// logs an assertion and yields 0.
        /// </summary>
        public static int CalcAttack(CharacterUnitData.GrowthType growthType, int attackMin, int attackMax, int count, int levelMin, int levelMax)
        {
            switch (growthType)
            {
                case CharacterUnitData.GrowthType.Normal:
                    return ParameterCalculator.CalcAttackOfNormal(attackMin, attackMax, count, levelMin, levelMax);

                case CharacterUnitData.GrowthType.Precocious:
                    return ParameterCalculator.CalcAttackOfPrecocious(attackMin, attackMax, count, levelMin, levelMax);

                case CharacterUnitData.GrowthType.LateBloom:
                    return ParameterCalculator.CalcAttackOfLate(attackMin, attackMax, count, levelMin, levelMax);

                default:
                    break;
            }

            Utility.DebugLogAssertion("Not found growthType.");
            return 0;
        }

        /// <summary>
        /// Computes attack straight from master data for an ID and count without building a
        /// condition, always over the 1..100 range.
        /// </summary>
        public static int CalcAttack(string unitID, int count)
        {
            var masterData = ServerDataBaseUtility.GetMasterUnitData(unitID);
            CharacterUnitData.GrowthType growthType = CharacterUnitData.ConvertToGrowthType(masterData.type);
            int attackMin = masterData.atk_min;
            int attackMax = masterData.atk_max;
            return CalcAttack(growthType, attackMin, attackMax, count, DefaultLevel, MaxLevel);
        }

        private void InitFromBaseData(CharacterUnitData unitData)
        {
            unitID = unitData.id;
            
            characterName = unitData.characterName;
            characterNameKana = unitData.characterNameKana;
            comment = unitData.comment;
            atkMin = unitData.defaultAttack;
            atkMax = unitData.maxAttack;
            waitTime = unitData.attackInterval;
            position = unitData.position;
            growthType = unitData.growthType;
        }
    }

    /// <summary>
    /// Subtraction comparators for List.Sort: a negative result puts a first, giving ascending
    /// attack, ID, count or rarity.
    /// </summary>
    public class CharacterUnitConditionComparator
    {
        public static int CompareToAtk(CharacterUnitCondition a, CharacterUnitCondition b)
        {
            return a.Attack - b.Attack;
        }
        public static int CompareToUnitID(CharacterUnitCondition a, CharacterUnitCondition b)
        {
            // string.CompareTo compares using the current culture, not ordinally.
            return a.UnitID.CompareTo(b.UnitID);
        }
        public static int CompareToCount(CharacterUnitCondition a, CharacterUnitCondition b)
        {
            return a.Count - b.Count;
        }

        public static int CompareToRarity(CharacterUnitCondition a, CharacterUnitCondition b)
        {
            return a.UnitPosition.rarity - b.UnitPosition.rarity;
        }
    }
}
