using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA.Tests
{
    public class SaveTests
    {
        [Fact]
        public void What_a_run_saves_is_there_in_the_next_run_and_gone_after_delete()
        {
            string folder = TestData.NewFolder();
            var save = TestData.Common(folder);
            save.serverDataUser.user_id = "user-1";
            UserDataHolder.Instance.IsFinishedTutorial = true;
            UserDataHolder.Instance.PlaySpeed = 2f;
            BGMPlayer.Instance.MasterVolume = 0.3f;
            SEPlayer.Instance.SEMasterVolume = 0.4f;
            SEPlayer.Instance.VoiceMasterVolume = 0.5f;
            HostPlayer.Step(60);
            HostPlayer.Pause(true);

            save = TestData.Common(folder);
            Assert.Equal("user-1", save.serverDataUser.user_id);
            Assert.True(save.playTime >= 1d);
            Assert.True(UserDataHolder.Instance.IsFinishedTutorial);
            Assert.Equal(2f, UserDataHolder.Instance.PlaySpeed);
            Assert.Equal(0.3f, BGMPlayer.Instance.MasterVolume);
            Assert.Equal(0.4f, SEPlayer.Instance.SEMasterVolume);
            Assert.Equal(0.5f, SEPlayer.Instance.VoiceMasterVolume);
            Assert.Empty(HostPlayer.Exceptions);

            GameData.Instance.GetSaveLoadManager().Delete();
            save = TestData.Common(folder);
            Assert.Empty(save.serverDataUser.user_id);
            Assert.False(UserDataHolder.Instance.IsFinishedTutorial);
            Assert.Equal(1f, BGMPlayer.Instance.MasterVolume);
        }

        [Fact]
        public void A_save_in_the_older_plain_form_is_read()
        {
            string folder = TestData.NewFolder();
            HostPlayer.PersistentDataPath = folder;
            var old = new SaveLoadManager.SaveData { isFinishTutorial = true, bgmVolume = 0.25f };
            old.serverDataUser.user_id = "user-2";
            PlayerPrefs.SetString("PASD", SaveLoadManager.SaveData.ToString(old));

            var save = TestData.Common(folder);
            Assert.Equal("user-2", save.serverDataUser.user_id);
            Assert.True(UserDataHolder.Instance.IsFinishedTutorial);
            Assert.Equal(0.25f, BGMPlayer.Instance.MasterVolume);
        }

        private static MasterRewardData Reward(string type, string category, float ratio, int count)
        {
            return new MasterRewardData { type = type, category = category, ratio = ratio, items = new List<ItemData> { new ItemData { count = count } } };
        }

        [Fact]
        public void Game_data_reads_counts_flags_reward_tables_and_the_stage_in_progress_from_the_save()
        {
            var save = TestData.Common(TestData.NewFolder());
            var data = GameData.Instance;
            Assert.Equal((0, 0, 0, 18, 0f, 0f, 0f), (data.GetItemResumeCount(), data.GetItemGoldCount(), data.GetMovieRewardData().Count,
                data.ProgressingStageIdx(), data.GetDropAdRatio(), data.GetDropAdMax(), data.GetDropGoldMax()));

            save.serverDataItems = new List<ItemData> { new ItemData { item_id = "ITEM_RESUME", count = 3 }, new ItemData { item_id = "ITEM_GOLD", count = 5 },
                new ItemData { item_id = "ITEM_PURCHASE", count = 7 }, new ItemData { item_id = "ITEM_OTHER", count = 100 } };
            Assert.Equal((3, 5, 7, 12), (data.GetItemResumeCount(), data.GetItemFreeGoldCount(), data.GetItemPurchaseCount(), data.GetItemGoldCount()));

            save.serverDataUser.is_perfect = 1;
            save.serverDataUser.is_special = 0;
            Assert.Equal((true, false), (data.IsPerfect(), data.IsSpecial()));

            save.serverDataMasterRewards = new List<MasterRewardData>
            {
                Reward("広告", "金竹(大)", 0.1f, 10), Reward("広告", "履歴書(小)", 0.2f, 1), Reward("広告", "三倍精神MAX", 0.3f, 1), Reward("広告", "その他", 0.4f, 2),
                Reward("ドロップ", "金竹(小)", 0.5f, 1), Reward("ドロップ", "金竹(大)", 0.05f, 5), Reward("ドロップ", "広告", 0.25f, 0),
                Reward("ドロップ最大", "広告", 0f, 3), Reward("ドロップ最大", "金竹", 0f, 4), Reward("初回", "1-1", 0f, 9),
            };
            Assert.Equal(new[] { BattleAdvCreator.RewardType.GoldBamboo, BattleAdvCreator.RewardType.FreeTickets, BattleAdvCreator.RewardType.FeverGaugeMax, BattleAdvCreator.RewardType.None },
                data.GetMovieRewardData().Select(r => r.rewardType));
            Assert.Equal(new[] { (0.1f, 10), (0.2f, 1), (0.3f, 1), (0.4f, 2) }, data.GetMovieRewardData().Select(r => (r.ratio, r.count)));
            Assert.Equal(new[] { (0.5f, 1), (0.05f, 5) }, data.GetDropGoldData().Select(r => (r.ratio, r.count)));
            Assert.Equal((0.25f, 3f, 4f), (data.GetDropAdRatio(), data.GetDropAdMax(), data.GetDropGoldMax()));

            save.serverDataStages = new List<ServerDataBaseFormat.StageData>
            {
                new ServerDataBaseFormat.StageData { area_id = 1, stage_id = 3, status = 2 }, new ServerDataBaseFormat.StageData { area_id = 3, stage_id = 2, status = 1 },
                new ServerDataBaseFormat.StageData { area_id = 4, stage_id = 1, status = 0 },
            };
            Assert.Equal(8, data.ProgressingStageIdx());
        }
}
}
