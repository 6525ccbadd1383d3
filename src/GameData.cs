/*
 * Answers game queries from the server data held in the SaveData of a SaveLoadManager on the same
 * GameObject. It reaches that data through GetSaveLoadManager, which caches the component on first
 * use. Every query rescans the lists when called, so results follow whatever server data was last
 * loaded or applied. Item lookups match item_id, reward lookups match the type and category
 * strings of master rewards, and stage progress is derived from stage status flags. A few limits
 * are fixed constants.
 */
using System.Collections.Generic;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
    public class GameData : SingletonMonoBehaviour<GameData>
    {
        private SaveLoadManager saveLoadManager;

        /// <summary>
        /// Unity's object truth test also treats a destroyed component as missing, so the lookup is
        /// retried in that case. With no SaveLoadManager on this GameObject it returns null, and
        /// every query below then fails.
        /// </summary>
        public SaveLoadManager GetSaveLoadManager()
        {
            if (!saveLoadManager)
            {
                saveLoadManager = GetComponent<SaveLoadManager>();
            }
            return saveLoadManager;
        }

        /// <summary>
        /// If several entries share the item_id, the last one in the list wins. With none, the
        /// count is 0.
        /// </summary>
        public int GetItemResumeCount()
        {
            int count = 0;
            foreach (ServerDataBaseFormat.ItemData data in GetSaveLoadManager().GetSaveData.serverDataItems)
            {
                if (data.item_id == "ITEM_RESUME")
                {
                    count = data.count;
                }
            }
            return count;
        }

        public int GetItemFreeGoldCount()
        {
            int count = 0;
            foreach (ServerDataBaseFormat.ItemData data in GetSaveLoadManager().GetSaveData.serverDataItems)
            {
                if (data.item_id == "ITEM_GOLD")
                {
                    count = data.count;
                }
            }
            return count;
        }

        public int GetItemPurchaseCount()
        {
            int count = 0;
            foreach (ServerDataBaseFormat.ItemData data in GetSaveLoadManager().GetSaveData.serverDataItems)
            {
                if (data.item_id == "ITEM_PURCHASE")
                {
                    count = data.count;
                }
            }
            return count;
        }

        /// <summary>
        /// Adds the ITEM_GOLD and ITEM_PURCHASE counts, each found by the same last-match rule. For
        /// example, 120 free plus 30 purchased gives 150.
        /// </summary>
        public int GetItemGoldCount()
        {
            return GetItemFreeGoldCount() + GetItemPurchaseCount();
        }

        /// <summary>
        /// Reads the cost of the master gacha at index 1, so the list needs at least two entries.
        /// </summary>
        public int GetRequiredGachaGoldCount()
        {
            return GetSaveLoadManager().GetSaveData.serverDataMasterGachas[1].cost.count;
        }

        public int GetRequiredPerfectGoldCount()
        {
            return GetSaveLoadManager().GetSaveData.serverDataCost.perfect_cost.count;
        }

        public int GetRequiredContinueGoldCount()
        {
            return GetSaveLoadManager().GetSaveData.serverDataCost.continue_cost.count;
        }

        /// <summary>
        /// The server sends these flags as integers, and only the value 1 counts as true.
        /// </summary>
        public bool IsPerfect()
        {
            return GetSaveLoadManager().GetSaveData.serverDataUser.is_perfect == 1;
        }

        public bool IsSpecial()
        {
            return GetSaveLoadManager().GetSaveData.serverDataUser.is_special == 1;
        }

        public int ExcessRestrictionPriceUnder16()
        {
            return 5000;
        }

        public int ExcessRestrictionPriceUnder20()
        {
            return 30000;
        }

        /// <summary>
        /// One advertisement reward row. ratio and count come from the master data, and rewardType
        /// stays None when the category is not mapped.
        /// </summary>
        [System.Serializable]
        public class MovieRewardData
        {
            public float ratio;
            public int count;
            public BattleAdvCreator.RewardType rewardType = BattleAdvCreator.RewardType.None;
        }

        /// <summary>
        /// Keeps master rewards whose type is "広告", in list order. Each entry needs at least one
        /// item, because only items[0].count is read. The three "金竹" sizes map to GoldBamboo, the
        /// three "履歴書" sizes to FreeTickets, and "三倍精神MAX" to FeverGaugeMax. The size suffix is not
        /// kept in rewardType, so only count differs between sizes.
        /// </summary>
        public List<MovieRewardData> GetMovieRewardData()
        {
            List<MovieRewardData> list = new List<MovieRewardData>();
            foreach (ServerDataBaseFormat.MasterRewardData data in GetSaveLoadManager().GetSaveData.serverDataMasterRewards)
            {
                if (data.type == "広告")
                {
                    MovieRewardData movieRewardData = new MovieRewardData();
                    movieRewardData.ratio = data.ratio;
                    movieRewardData.count = data.items[0].count;
                    switch (data.category)
                    {
                        case "金竹(大)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.GoldBamboo;
                            break;
                        case "金竹(中)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.GoldBamboo;
                            break;
                        case "金竹(小)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.GoldBamboo;
                            break;
                        case "履歴書(大)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.FreeTickets;
                            break;
                        case "履歴書(中)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.FreeTickets;
                            break;
                        case "履歴書(小)":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.FreeTickets;
                            break;
                        case "三倍精神MAX":
                            movieRewardData.rewardType = BattleAdvCreator.RewardType.FeverGaugeMax;
                            break;
						// Unknown categories are still added to the list, with rewardType None.
						default:
							break;
                    }
                    list.Add(movieRewardData);
                }
            }
            return list;
        }

        [System.Serializable]
        public class DropGoldData
        {
            public float ratio;
            public int count;
        }

        /// <summary>
        /// Keeps "ドロップ" rewards whose category contains "金竹" anywhere, taking ratio and the first
        /// item's count. This substring test differs from the exact category matches in the methods
        /// below.
        /// </summary>
        public List<DropGoldData> GetDropGoldData()
        {
            List<DropGoldData> list = new List<DropGoldData>();
            foreach (ServerDataBaseFormat.MasterRewardData data in GetSaveLoadManager().GetSaveData.serverDataMasterRewards)
            {
                if (data.type == "ドロップ")
                {
                    if (data.category.Contains("金竹"))
                    {
                        DropGoldData dropGoldData = new DropGoldData();
                        dropGoldData.ratio = data.ratio;
                        dropGoldData.count = data.items[0].count;
                        list.Add(dropGoldData);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the ratio of the first "ドロップ" row whose category is exactly "広告", or 0 when no
        /// such row exists.
        /// </summary>
        public float GetDropAdRatio()
        {
            foreach (ServerDataBaseFormat.MasterRewardData data in GetSaveLoadManager().GetSaveData.serverDataMasterRewards)
            {
                if (data.type == "ドロップ")
                {
                    if (data.category == "広告")
                    {
                        return data.ratio;
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Same first-match scan, but over "ドロップ最大" rows. The int item count is widened to float,
        /// and 0 means no row was found.
        /// </summary>
        public float GetDropAdMax()
        {
            foreach (ServerDataBaseFormat.MasterRewardData data in GetSaveLoadManager().GetSaveData.serverDataMasterRewards)
            {
                if (data.type == "ドロップ最大")
                {
                    if (data.category == "広告")
                    {
                        return data.items[0].count;
                    }
                }
            }
            return 0f;
        }

        public float GetDropGoldMax()
        {
            foreach (ServerDataBaseFormat.MasterRewardData data in GetSaveLoadManager().GetSaveData.serverDataMasterRewards)
            {
                if (data.type == "ドロップ最大")
                {
                    if (data.category == "金竹")
                    {
                        return data.items[0].count;
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Fixed upper bound, and also the result of ProgressingStageIdx when no stage has status
        /// 1.
        /// </summary>
        public int ProgressingStageIdxMax()
        {
            return 18;
        }


        /// <summary>
        /// Takes the last stage with status 1, in list order, and numbers it at three stages per
        /// area. For example, area_id 2 with stage_id 3 gives (2 - 1) * 3 + 3 = 6, and area 1 stage
        /// 1 gives 1.
        /// </summary>
        public int ProgressingStageIdx()
        {
            int stageIdx = ProgressingStageIdxMax();
            foreach (ServerDataBaseFormat.StageData data in GetSaveLoadManager().GetSaveData.serverDataStages)
            {
                if (data.status == 1)
                {
                    stageIdx = (data.area_id - 1) * 3 + data.stage_id;
                }
            }

            return stageIdx;
        }
    }
}
