using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.BattleTests;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class ResultTests
    {

        private static string[] ListedRewards(ResultViewProcessor result)
        {
            return ((ItemScrollWindow)result.GetComponent<BattleRewardSetter>().Get("itemWindw")).GetComponentsInChildren<Text>().Skip(1).Select(t => t.text).ToArray();
        }

        /// <summary>Steps frames until the result's animation has listed its rewards.</summary>
        private static ResultViewProcessor Listed(ResultViewProcessor result)
        {
            Assert.True(HostPlayer.RunUntil(() => ListedRewards(result).Length > 0, 120));
            return result;
        }

        /// <summary>The battle's result scene once the battle has ended and the result's animation has listed the rewards.</summary>
        private static ResultViewProcessor Result(string scene)
        {
            Assert.True(Play(() => Loaded(scene) && Find<ResultViewProcessor>() != null));
            HostPlayer.Step();
            return Listed(Find<ResultViewProcessor>());
        }

        [Fact]
        public void Won_results_of_two_stages_in_one_run_are_listed_tapped_or_auto_tapped_to_their_send_and_open_the_next_stage()
        {
            AtStageSelect(p => { }, false, "Unit00001", "Unit00002", "Unit00003");
            int gold = Item("ITEM_GOLD"), resume = Item("ITEM_RESUME");
            var result = Battle(BattleScenes.Stage(1, 1), BattleScenes.WinResult);
            int paid = Tickets.TemporaryPaidTicketCount, normal = Tickets.TemporaryNormalTicketsCount;
            Assert.True(result.IsFirstClear);
            string[] listed = ListedRewards(result);    // first-clear, clear, then the battle's tickets (a count of 0 is not listed)
            Assert.Equal(new[] { "ITEM_GOLD × 30", "ITEM_RESUME × 3", "ITEM_RESUME × 1" }, listed.Take(3));
            Assert.Equal(new[] { (paid, "ITEM_GOLD × " + paid), (normal, "ITEM_RESUME × " + normal) }.Where(e => e.Item1 > 0).Select(e => e.Item2), listed.Skip(3));

            Assert.True(HostPlayer.Press("Tap"));
            Assert.False(HostPlayer.Press("Tap"));    // sent once
            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 600));
            Assert.False(Loaded(BattleScenes.WinResult));    // the added scene leaves with the scene change
            Assert.Equal(gold + 30 + paid, Item("ITEM_GOLD"));
            Assert.Equal(resume + 3 + 1 + normal, Item("ITEM_RESUME"));
            Assert.Equal(Item("ITEM_GOLD"), OnServer(p => p.GetItemCount("ITEM_GOLD")));
            Assert.Equal(new[] { StageStatus.FrontCleared, StageStatus.Open, StageStatus.Locked },
                Enumerable.Range(1, 3).Select(s => (StageStatus)Save.serverDataStages.Find(d => d.area_id == 1 && d.stage_id == s).status));
            Assert.False(BattleConditionHolder.Instance.IsOnBattle);
            Assert.False(Save.battleSaveData.isOnBattle);
            var panels = Object.FindObjectsOfType<StageSelectPanel>().OrderBy(p => p.FrontStageData.stageNo).ToArray();
            Assert.All(panels, p => Assert.Equal(1, p.FrontStageData.areaNo));    // the stage select opens on the battle's area
            Assert.Equal(new[] { true, true, false }, panels.Select(p => p.GetComponent<Button>().interactable));

            Assert.Empty(HostPlayer.Exceptions);

            // The next stage in the same run, by a player in special mode: its battle asks for the stage's special song, which
            // is not decoded; the frames fight it to a win without it, its result is listed and the auto-tap sends it.
            OnServer(p => p.User.is_special = 1);    // the battle start applies the server's user
            UserDataHolder.Instance.IsSpecialMode = true;
            Assert.True(StartStage(panels[1]));
            Assert.Same(BattleScenes.Stage(1, 2), Find<BattleManager>().StageInfo);
            Assert.True(HostPlayer.RunUntil(() => HostPlayer.Exceptions.Count > 0, 600));
            Assert.Equal(BattleScenes.SpecialBgm[1], BGMPlayer.Instance.CurrentClipName);
            Assert.IsType<System.Collections.Generic.KeyNotFoundException>(Assert.Single(HostPlayer.Exceptions));    // BGMPlayer's missing clip, as its comment says
            Assert.False(BGMPlayer.Instance.IsLoadedAudioClip(BattleScenes.SpecialBgm[1]));
            Result(BattleScenes.WinResult);
            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));
            Assert.Equal(new[] { StageStatus.FrontCleared, StageStatus.FrontCleared, StageStatus.Open },
                Enumerable.Range(1, 3).Select(s => (StageStatus)Save.serverDataStages.Find(d => d.area_id == 1 && d.stage_id == s).status));
            Assert.Single(HostPlayer.Exceptions);
        }

        /// <summary>
        /// At the stage select, presses the stage's area panel, the broadcast button if the panels show the other side (front or
        /// re-air), then the stage's panel; plays its battle to its result's listed rewards.
        /// </summary>
        private static ResultViewProcessor Battle(StageData stage, string scene)
        {
            StageSelectPanel[] panels = SelectArea(stage.areaNo);
            if (((Image)panels[0].Get("reAirIcon")).enabled != stage.isReAir) Assert.True(HostPlayer.Press("Broadcast"));
            Assert.True(StartStage(panels[stage.stageNo - 1]));
            Assert.Same(stage, Find<BattleManager>().StageInfo);
            return Result(scene);
        }

        [Fact]
        public void First_clear_follows_the_stage_status_before_the_battle_rewards_list_what_was_earned_and_a_bound_stage_leads_to_its_scene()
        {
            int area = BattleScenes.AreaCount, last = BattleScenes.StagesPerArea;    // the last stage, bound to the ending, open with its area
            AtStageSelect(p => (p.GetStage(area, 1).status, p.GetStage(area, last).status) = ((int)StageStatus.Open, (int)StageStatus.Open), false, "Unit00001", "Unit00002", "Unit00003");
            // Front, front again, re-air, re-air again: each sent result moves the stage on (open, front-cleared, cleared).
            System.Action<bool, bool, string> won = (re, first, rewards) =>
            {
                var result = Battle(BattleScenes.Stage(1, 1, re), BattleScenes.WinResult);
                string tickets = string.Concat(new[] { (Tickets.TemporaryPaidTicketCount, "ITEM_GOLD × "), (Tickets.TemporaryNormalTicketsCount, "ITEM_RESUME × ") }
                    .Where(e => e.Item1 > 0).Select(e => ", " + e.Item2 + e.Item1));    // then the battle's tickets, a count of 0 not listed
                Assert.Equal((first, rewards + tickets), (result.IsFirstClear, string.Join(", ", ListedRewards(result))));
                Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));
            };
            won(false, true, "ITEM_GOLD × 30, ITEM_RESUME × 3, ITEM_RESUME × 1");
            won(false, false, "ITEM_RESUME × 1");
            won(true, true, "ITEM_GOLD × 50, ITEM_RESUME × 2");
            won(true, false, "ITEM_RESUME × 2");

            Battle(BattleScenes.Stage(area, last), BattleScenes.LoseResult);
            Assert.True(HostPlayer.RunUntil(() => GameObject.Find("Menu") != null, 600));
            Press("GiveUp");
            Assert.True(HostPlayer.RunUntil(() => Active(DownloadScenes.Ending), 3600));
            Assert.Empty(HostPlayer.Exceptions);
        }

        /// <summary>The lost result once it has been sent and its menu shows.</summary>
        private static void LostResult()
        {
            Result(BattleScenes.LoseResult);
            Press("Tap");
            Assert.True(HostPlayer.RunUntil(() => GameObject.Find("Menu") != null, 600));
            Assert.True(BattleConditionHolder.Instance.IsSendResult);
        }

        private static void Press(string button)
        {
            Assert.True(HostPlayer.Press(button));
            HostPlayer.Step();
        }

        [Fact]
        public void Lost_result_continues_for_gold_or_prompts_the_shop_retry_restarts_the_battle_and_give_up_ends_it()
        {
            var manager = Fight(2, "Unit00001", "Unit00002");
            LostResult();
            var gold = Save.serverDataItems.Find(i => i.item_id == "ITEM_GOLD");
            int had = gold.count;
            gold.count = 99;
            Press("Continue");
            Assert.Equal("金竹100個でコンティニューしますか？（所持：99個）", ((Text)Dialog().Get("body")).text);
            ClickDialog(1);
            Assert.StartsWith("金竹が足りません", ((Text)Dialog().Get("body")).text);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Loaded(ShopScenes.Shop), 600));
            Assert.Equal(had, OnServer(p => p.GetItemCount("ITEM_GOLD")));    // nothing spent
            SceneSequencer.RemoveScene(ShopScenes.Shop);
            gold.count = had;

            int hp = manager.EnemyHP;
            Press("Continue");
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => !Loaded(BattleScenes.LoseResult), 600));
            Assert.Equal(had - 100, Item("ITEM_GOLD"));
            Assert.Equal(had - 100, OnServer(p => p.GetItemCount("ITEM_GOLD")));
            Assert.Equal(new[] { true, true, false }, manager.Characters.Select(c => c.gameObject.activeSelf));
            Assert.All(manager.Characters.Take(2), c => Assert.NotEqual(UnitController.UnitState.Dead, c.CurrentState));
            Assert.Equal(hp, manager.EnemyHP);
            Assert.Equal(200, manager.FeverCondition.CurrentPoint);    // a continue starts with the fever gauge full
            Assert.True(Play(() => manager.CurrentCondition == BattleManager.Condition.Battle));

            LostResult();
            OnServer(p => p.StageStatus.status = 0);
            Press("Retry");
            Assert.True(HostPlayer.RunUntil(() => !Loaded(BattleScenes.LoseResult), 600));
            Assert.Equal((2, 1, 1), OnServer(p => (p.StageStatus.area_id, p.StageStatus.stage_id, p.StageStatus.status)));
            Assert.Equal(BattleScenes.StageHP * 10, manager.EnemyHP);
            Assert.Equal(0, manager.FeverCondition.CurrentPoint);
            Assert.Equal(0, Tickets.TemporaryNormalTicketsCount);
            Assert.False(BattleConditionHolder.Instance.IsSendResult);
            Assert.True(Play(() => manager.CurrentCondition == BattleManager.Condition.Battle));

            LostResult();
            Press("GiveUp");
            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));
            Assert.False(BattleConditionHolder.Instance.IsOnBattle);
            Assert.Empty(HostPlayer.Exceptions);
        }

        /// <summary>The next start of the game on this data folder, through the title's login to the resume dialog.</summary>
        private static void Restart(string dir)
        {
            Scenes.Boot(dir);
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
            Assert.True(HostPlayer.Press(TitleScenes.TitleButton));
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 600));
            Assert.Equal("中断したバトルがあります。再開しますか？", ((Text)Dialog().Get("body")).text);
        }

        [Fact]
        public void Battle_saved_at_a_pause_is_resumed_after_the_next_login_or_discarded()
        {
            var manager = Fight(2, "Unit00001", "Unit00002", "Unit00003", "Unit00004");
            string dir = HostPlayer.PersistentDataPath;
            // Paused while a unit's death plays: its slot is saved empty, one unit waits.
            Assert.True(Play(() => Tickets.TemporaryNormalTicketsCount >= 2 && manager.Characters.Any(c => c.CurrentState == UnitController.UnitState.Dead)));
            HostPlayer.Pause(true);
            BattleSaveData saved = Save.battleSaveData;
            Assert.True(saved.isOnBattle);
            Assert.Contains(saved.onSortieUnits, u => u.id == "");
            Assert.Single(saved.onWaitingUnits);

            Restart(dir);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Battle), 3600));
            manager = Find<BattleManager>();
            Assert.Same(BattleScenes.Stage(2, 1), manager.StageInfo);
            Assert.Equal((2, 1, 1), OnServer(p => (p.StageStatus.area_id, p.StageStatus.stage_id, p.StageStatus.status)));
            Assert.Empty(HostPlayer.Exceptions);
            Assert.Equal(saved.enemyHP, manager.EnemyHP);
            Assert.Equal(saved.feverGauge, manager.FeverCondition.CurrentPoint);
            Assert.Equal((saved.resumeCount, saved.goldBambooCount), (Tickets.TemporaryNormalTicketsCount, Tickets.TemporaryPaidTicketCount));
            Assert.Equal((saved.enemyRandomSeed, saved.enemyRandomState), (manager.EventCreator.EnemyRandom.Seed, manager.EventCreator.EnemyRandom.RandomState));
            var waiting = new System.Collections.Generic.Queue<string>(saved.onWaitingUnits);    // the waiting unit fills the first empty slot
            Assert.Equal(saved.onSortieUnits.Select(u => u.id != "" ? u.id : waiting.Count > 0 ? waiting.Dequeue() : ""),
                manager.Characters.Select(c => c.gameObject.activeSelf ? c.UnitParam.UnitCondition.UnitID : ""));
            Assert.Equal(0, manager.UnitHolder.LeftUnitCount);
            Assert.True(Play(() => manager.CurrentCondition == BattleManager.Condition.Battle));
            Assert.Empty(HostPlayer.Exceptions);

            HostPlayer.Pause(true);
            Restart(dir);
            ClickDialog(0);
            Assert.False(Save.battleSaveData.isOnBattle);
            Assert.True(HostPlayer.Press(TitleScenes.TitleButton));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home), 3600));
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
