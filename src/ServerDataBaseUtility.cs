/*
 * Answers lookups against the server data cached in GameData's save/load manager. Each lookup
 * scans the relevant saved list in order and returns the first match, or null when nothing
 * matches. The two reward getters build a type string and an "area-stage" category key, find the
 * matching master reward entry, and turn its item list into a RewardData. Every call reads the
 * save data afresh, so results follow whatever the save manager holds at that moment.
 */
using System.Collections.Generic;

namespace LORBEVIA
{
    /// <summary>
    /// サーバーデータユーティリティクラス
    /// </summary>
    public class ServerDataBaseUtility
    {
        /// <summary>
        /// ユニットIDからマスターユニットデータを取得する
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public static ServerDataBaseFormat.MasterUnitData GetMasterUnitData(string unitID)
        {
            var list = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataMasterUnits;
            foreach (var data in list)
            {
                // Equals does an ordinal, case-sensitive comparison, so "unit_a" does not match
                // "UNIT_A"; the first entry with a matching ID is returned and any later
                // duplicates are never seen.
                if (data.unit_id.Equals(unitID))
                {
                    return data;
                }
            }

            // Logs the missing ID through the project's assertion helper and then returns null, so
            // callers must handle a null result.
            Utility.DebugLogAssertion("Not found master unit data. [ID]: " + unitID);
            return null;
        }

        /// <summary>
        /// ユニットIDからサーバーユニットデータを取得する
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public static ServerDataBaseFormat.UnitData GetUnitData(string unitID)
        {
            var list = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataUnits;
            foreach( var data in list)
            {
                if(data.unit_id == unitID)
                {
                    return data;
                }
            }

            // Unlike the master lookup, a unit missing from the player's list returns null without
            // logging anything.
            return null;
        }

        /// <summary>
        /// 現在のユニットコンディションデータを配列で取得
        /// </summary>
        /// <returns></returns>
        public static List<CharacterUnitCondition> GetCurrentUnitCondition()
        {
            // Builds a fresh list on every call. Entries follow the order of the saved unit list,
            // and the result is empty when the player owns no units.
            var list = new List<CharacterUnitCondition>();

            var units = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataUnits;
            foreach (var unit in units)
            {
                // Only the ID and the owned count are taken from each saved entry.
                list.Add(new CharacterUnitCondition(unit.unit_id, unit.count));
            }

            return list;
        }

        /// <summary>
        /// サーバーステージデータを取得
        /// </summary>
        /// <param name="areaNo">エリア番号</param>
        /// <param name="stageNo">ステージ番号</param>
        /// <returns></returns>
        public static ServerDataBaseFormat.StageData GetStageData(int areaNo, int stageNo)
        {
            var list = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataStages;
            foreach (var data in list)
            {
                // The area is checked first and then the stage; both must match, and the first
                // entry that matches both wins.
                if (data.area_id != areaNo)
                {
                    continue;
                }
                if (data.stage_id != stageNo)
                {
                    continue;
                }
                return data;
            }

            Utility.DebugLogAssertion("Not found stage data. [AreaNo] : " + areaNo + " [StageNo] : " + stageNo);
            return null;
        }

        /// <summary>
        /// 初回報酬を取得
        /// </summary>
        /// <returns></returns>
        public static RewardData GetFirstTimeReward(int area, int stage, bool isRe)
        {
            // マスターデータから抜き出し
            var rewardType = isRe ? "再放送初回" : "初回";
            // Pads the area to at least two digits but leaves the stage as it is: area 3 and stage
            // 12 give "03-12", area 3 and stage 5 give "03-5", and area 123 gives "123-5".
            var category = string.Format("{0:d2}-{1}", area, stage);

            var rewardData = GetMasterRewardData(rewardType, category);
            // A missing master entry has already been logged by GetMasterRewardData, so this just
            // returns null to the caller.
            if (rewardData == null)
            {
                return null;
            }

            return CreateRewardData(RewardData.RewardType.FirstClear, rewardData);
        }

        /// <summary>
        /// 周回報酬を取得
        /// </summary>
        /// <returns></returns>
        public static RewardData GetCirclingReward(int area, int stage, bool isRe)
        {
            // マスターデータから抜き出し
            var rewardType = isRe ? "再放送周回" : "周回";
            // Uses the same "{0:d2}-{1}" key format as the first-clear reward, so both reward
            // kinds for one stage share a category; only the type string differs.
            var category = string.Format("{0:d2}-{1}", area, stage);

            var rewardData = GetMasterRewardData(rewardType, category);
            if (rewardData == null)
            {
                return null;
            }

            return CreateRewardData(RewardData.RewardType.CirclingClear, rewardData);
        }

        /// <summary>
        /// マスター報酬データを取得する
        /// </summary>
        /// <param name="rewardType">対象の報酬データ</param>
        /// <param name="category">カテゴリ文字列</param>
        /// <returns></returns>
        private static ServerDataBaseFormat.MasterRewardData GetMasterRewardData(string rewardType, string category)
        {
            var saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

            var rewardList = saveData.serverDataMasterRewards;
            foreach( var data in rewardList)
            {
                // Both type and category must match exactly. With duplicate rows, the first one in
                // the saved list wins.
                if(data.type != rewardType)
                {
                    continue;
                }
                if(data.category != category)
                {
                    continue;
                }

                return data;
            }

            Utility.DebugLogAssertion("Not found rewardData. [RewardType] : " + rewardType + " [Category] : " + category);
            return null;
        }

        /// <summary>
        /// 報酬データを作成
        /// </summary>
        /// <param name="rewardType">作成する対象のタイプ</param>
        /// <param name="rewardData">作成する元となる報酬データ</param>
        /// <returns></returns>
        private static RewardData CreateRewardData(RewardData.RewardType rewardType, ServerDataBaseFormat.MasterRewardData rewardData)
        {
            // Counts that are not set below keep whatever value the RewardData constructor gives
            // them.
            var result = new RewardData(rewardType, 0, 0);

            // Only the ITEM_GOLD and ITEM_RESUME IDs are read, and any other item ID is skipped.
            // Counts are assigned, not summed, so if ITEM_GOLD appears with 5 and then with 3,
            // goldBambooCount ends at 3.
            foreach (var item in rewardData.items)
            {
                switch (item.item_id)
                {
                    case "ITEM_GOLD":
                        result.goldBambooCount = item.count;
                        break;

                    case "ITEM_RESUME":
                        result.normalTicketCount = item.count;
                        break;
                }
            }

            return result;
        }
    }
}
