using System.Collections.Generic;
using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;
using Format = LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA.Tests
{
    public class BattleTests
    {
        internal static GachaTicketHolder Tickets { get { return GachaTicketHolder.Instance; } }

        internal static bool Loaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        /// <summary>Reads or changes the logged-in player's state on the server, under the server's lock.</summary>
        internal static T OnServer<T>(System.Func<LORBEVIA.Server.GameServerPlayer, T> f)
        {
            lock (Instance.SyncRoot) return f(Instance.FindPlayer(Save.serverDataUser.user_id));
        }

        /// <summary>Steps frames (the battle's animations and Timelines play) until the condition holds, at most two minutes.</summary>
        internal static bool Play(System.Func<bool> condition, int frames = 60 * 120)
        {
            return HostPlayer.RunUntil(condition, frames);
        }

        /// <summary>The player's tap on this object's Button, as HostPlayer.Press taps one by name: only if it is shown and interactable.</summary>
        internal static bool Tap(Component control)
        {
            var button = control.GetComponent<Button>();
            if (!control.gameObject.activeInHierarchy || !button.IsInteractable()) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Presses the area's panel at the stage select; its stage panels once the view has scrolled to them.</summary>
        internal static StageSelectPanel[] SelectArea(int area)
        {
            Assert.True(HostPlayer.Press("Area" + area));
            Assert.True(HostPlayer.RunUntil(() => !Find<MoveUnit>().IsOnAnimation, 600));
            return Object.FindObjectsOfType<StageSelectPanel>().OrderBy(p => p.FrontStageData.stageNo).ToArray();
        }

        /// <summary>Presses the stage's panel; true once its battle scene is active.</summary>
        internal static bool StartStage(StageSelectPanel panel)
        {
            Assert.True(Tap(panel));
            return HostPlayer.RunUntil(() => Active(TitleScenes.Battle), 3600);
        }

        /// <summary>A player with these units, whose stages the server has opened as given, pressed from home to the stage select.</summary>
        internal static void AtStageSelect(System.Action<LORBEVIA.Server.GameServerPlayer> open, bool debugBuild, params string[] units)
        {
            HomeTests.AtHome(p =>
            {
                foreach (string id in units) p.Units.Add(new Format.UnitData { unit_id = id, count = 1 });
                open(p);
            }, true, debugBuild);
            Assert.True(HostPlayer.Press(BattleScenes.StageSelect + "Button"));
            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));
        }

        /// <summary>Starts the area's first stage from the stage select and plays it until it is going (its lines said, the start jingle done).</summary>
        internal static BattleManager Fight(int area, params string[] units)
        {
            return Fight(area, false, units);
        }

        internal static BattleManager Fight(int area, bool debugBuild, params string[] units)
        {
            AtStageSelect(p => p.GetStage(area, 1).status = (int)StageStatus.Open, debugBuild, units);
            Assert.True(StartStage(SelectArea(area)[0]));
            var manager = Find<BattleManager>();
            Assert.True(Play(() => manager.CurrentCondition == BattleManager.Condition.Battle));
            return manager;
        }

        /// <summary>The number that the battle's counter of this name shows (its texts, last digit first, or one text).</summary>
        private static int Shown(string counter)
        {
            string shown = string.Concat(GameObject.Find(counter).GetComponentsInChildren<Text>().Reverse().Select(t => t.text));
            return shown == "" ? 0 : int.Parse(shown);
        }

        private static Text SerifText()
        {
            return ((TextFlame)Find<BattleEventTrigger>().Get("textFlame")).GetComponentInChildren<Text>(true);
        }

        /// <summary>A new player with stage 1-1 front-cleared and 1-2 open, at the stage select showing area 1's stages.</summary>
        private static StageSelectPanel[] OpenStageSelect()
        {
            AtStageSelect(p => (p.GetStage(1, 1).status, p.GetStage(1, 2).status) = ((int)StageStatus.FrontCleared, (int)StageStatus.Open), false);
            var areas = Object.FindObjectsOfType<AreaSelectPanel>().OrderBy(p => p.Area.areaNo).ToArray();
            Assert.Equal(new[] { true, false }, areas.Select(a => a.GetComponent<Button>().interactable));
            Assert.False(HostPlayer.Press("Area2"));
            return SelectArea(1);
        }

        [Fact]
        public void Stage_select_shows_the_saved_stages_and_an_open_stage_starts_its_battle_after_the_eye_catch()
        {
            var panels = OpenStageSelect();
            Assert.Equal(new[] { true, true, false }, panels.Select(p => p.GetComponent<Button>().interactable));
            Assert.Equal(new[] { true, false, false }, panels.Select(p => ((Image)p.Get("clearIcon")).enabled));

            Assert.Equal((Item("ITEM_RESUME"), Item("ITEM_GOLD")), (Shown("FreeTickets"), Shown("PaidTickets")));
            Assert.True(StartStage(panels[0]));
            Assert.Same(BattleScenes.Stage(1, 1), BattleStageHolder.Instance.GetCurrentStageinfo());
            Assert.Equal((1, 1, 1), OnServer(p => (p.StageStatus.area_id, p.StageStatus.stage_id, p.StageStatus.status)));
            var eyeCatch = Find<TransitionScreen>().GetComponentsInChildren<EyeCatchInitializer>(true).Single();
            Assert.Equal("Front", eyeCatch.GetComponent<Animator>().currentState);
            Assert.Equal(Quaternion.identity, eyeCatch.transform.Find("Picture").localRotation);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Stage_select_ignores_a_locked_stage_and_a_refused_start_shows_the_server_error_without_a_battle()
        {
            var panels = OpenStageSelect();
            Assert.False(Tap(panels[2]));    // locked
            OnServer(p => p.GetStage(1, 2).status = (int)StageStatus.Locked);    // the server no longer agrees
            Assert.True(Tap(panels[1]));
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 600));
            HostPlayer.Step(60);
            Assert.True(Active(BattleScenes.StageSelect));
            Assert.Null(BattleStageHolder.Instance.GetCurrentStageinfo());
            Assert.Equal(0, OnServer(p => p.StageStatus.area_id));
            ClickDialog(0);    // error code 0 leads back to the title
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
        }

        [Fact]
        public void Stage_select_s_broadcast_button_pressed_before_an_area_shows_that_area_s_re_air_stages()
        {
            AtStageSelect(p => p.GetStage(1, 1).status = (int)StageStatus.FrontCleared, false);
            Assert.True(HostPlayer.Press("Broadcast"));    // on the area list: no stage panels yet
            Assert.All(SelectArea(1), p => Assert.True(((Image)p.Get("reAirIcon")).enabled));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Won_battle_says_the_enemy_lines_keeps_the_drops_and_adds_the_win_result()
        {
            var manager = Fight(1, "Unit00001", "Unit00002", "Unit00003");
            Text serif = SerifText();
            var said = new HashSet<string>();
            var gauged = new HashSet<float>();
            Transform gauges = GameObject.Find("IntervalGauges").transform;
            Assert.True(Play(() =>
            {
                said.Add(serif.text);
                foreach (var gauge in gauges.GetComponentsInChildren<IntervalGaugeSetter>()) gauged.Add(((Image)gauge.Get("gauge")).fillAmount);
                return Loaded(BattleScenes.WinResult);
            }));

            Assert.Equal(BattleManager.Condition.Win, manager.CurrentCondition);
            Assert.Equal(0, manager.EnemyHP);
            Assert.Contains("OnDamage_50 line", said);
            Assert.Contains("OnDead line", said);
            Assert.True(Tickets.TemporaryNormalTicketsCount > 0);
            Assert.Equal(manager.DropItems.GoldBambooCreator.DroppedCount, Tickets.TemporaryPaidTicketCount);
            Assert.Equal((Tickets.TemporaryNormalTicketsCount, Tickets.TemporaryPaidTicketCount), (Shown("BattleFreeTickets"), Shown("BattlePaidTickets")));
            Assert.True(gauged.Count > 3);    // the units' interval gauges filled while they waited
            Assert.False(Loaded(BattleScenes.LoseResult));
            Assert.True(BattleConditionHolder.Instance.IsOnBattle);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Lost_battle_refills_dead_slots_from_the_queue_then_adds_the_lose_result()
        {
            var manager = Fight(2, "Unit00001", "Unit00002", "Unit00003", "Unit00004");
            Assert.Equal(BattleScenes.CharacterSlots, manager.Characters.Count(c => c.gameObject.activeSelf));
            Assert.Equal(1, manager.UnitHolder.LeftUnitCount);
            Assert.Equal(4, manager.UnitHolder.ActiveUnitCount);
            Assert.Equal(4, Shown("LeftUnitCounter"));
            var fielded = manager.Characters.Select(c => c.UnitParam.UnitCondition.UnitID).ToList();

            Assert.True(Play(() => manager.UnitHolder.LeftUnitCount == 0));
            Assert.Contains(manager.Characters, c => !fielded.Contains(c.UnitParam.UnitCondition.UnitID));
            Assert.True(Play(() => Loaded(BattleScenes.LoseResult)));

            Assert.Equal(BattleManager.Condition.Lose, manager.CurrentCondition);
            Assert.All(manager.Characters, c => Assert.Equal(UnitController.UnitState.Dead, c.CurrentState));
            Assert.True(HostPlayer.RunUntil(() => manager.UnitHolder.ActiveUnitCount == 0, 60));    // the last deaths' clips may end after the judgement
            Assert.Equal(0, Shown("LeftUnitCounter"));
            Assert.True(manager.EnemyHP > 0);
            Assert.False(Loaded(BattleScenes.WinResult));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Damage_doubles_in_fever_and_the_enemy_skill_lottery_follows_its_probabilities_resumably()
        {
            var manager = Fight(2, "Unit00001");
            var unit = manager.Characters[0];
            int attack = unit.UnitParam.Attack;
            int hp = manager.EnemyHP;
            Assert.True(Play(() => manager.EnemyHP < hp));
            Assert.InRange(hp - manager.EnemyHP, (int)(attack * 0.8f), (int)(attack * 1.2f));
            Assert.Equal(1, manager.FeverCondition.CurrentPoint);

            manager.SetFever();
            Assert.True(HostPlayer.Press("FeverButton"));
            Assert.True(Play(() => manager.IsFeverTime));
            Assert.True(Play(() => unit.CurrentState == UnitController.UnitState.WaitAction));
            hp = manager.EnemyHP;
            Assert.True(HostPlayer.Press("TapView"));
            Assert.True(Play(() => manager.EnemyHP < hp, 30));
            Assert.InRange(hp - manager.EnemyHP, (int)(2 * attack * 0.8f), (int)(2 * attack * 1.2f));
            Assert.Equal(0, manager.FeverCondition.CurrentPoint);

            // The lottery draws from a saved state that moves on only when an attack is done: a resumed battle draws the same.
            var enemy = (EnemyUnitController)manager.Enemy[0];
            var random = new RandomStateWrapper(1234);
            var creator = new BattleEventCreator(manager.Characters, manager.Enemy, random);
            var resumed = new BattleEventCreator(manager.Characters, manager.Enemy, new RandomStateWrapper(random.Seed, random.RandomState));
            var counts = new Dictionary<string, int> { { "Slap", 0 }, { "Sweep", 0 } };
            for (int i = 0; i < 1000; i++)
            {
                creator.CreateBattleEvent(enemy);
                SkillData skill = enemy.UseSkill;
                creator.CreateBattleEvent(enemy);
                Assert.Same(skill, enemy.UseSkill);
                resumed.CreateBattleEvent(enemy);
                Assert.Same(skill, enemy.UseSkill);
                Assert.Single(enemy.Battle.TargetUnits);    // one unit on the field
                counts[skill.skillName]++;
                creator.UpdateEnemyRandom();
                resumed.UpdateEnemyRandom();
            }
            Assert.InRange(counts["Slap"], 640, 760);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Drops_give_a_ticket_each_attack_and_stop_at_their_limits()
        {
            var manager = Fight(2, "Unit00001");
            HostPlayer.Step();
            int tickets = Tickets.TemporaryNormalTicketsCount;
            var drops = manager.DropItems;
            for (int i = 0; i < 100; i++) drops.LotteryDropItemOnAttack(Vector3.zero);
            Assert.Equal(tickets + 100, Tickets.TemporaryNormalTicketsCount);
            int gold = drops.GoldBambooCreator.DroppedCount;
            Assert.InRange(gold, 20, 29);    // the lottery stops once 20 have dropped; the last drop may hold up to 10
            Assert.Single(drops.AdvCreator.AdvIcons);    // one ad icon on the field at a time
            Assert.InRange(drops.AdvCreator.DroppedCount, 1, 3);
            Assert.True(HostPlayer.RunUntil(() => drops.IsFinished(), 600));
            Assert.Equal(gold, Tickets.TemporaryPaidTicketCount);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Rest_window_pauses_shows_the_earned_tickets_and_finishing_sends_the_lost_battle()
        {
            var manager = Fight(2, "Unit00001", "Unit00002");
            Assert.True(Play(() => Tickets.TemporaryNormalTicketsCount >= 2));
            Assert.True(HostPlayer.Press("RestButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<BattleRestWindow>() != null, 60));
            HostPlayer.Step();
            var window = Find<BattleRestWindow>();
            Assert.True(PauseManager.Instance.IsPause());
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("2-1", ((Text)window.Get("stageInfoText")).text);
            int resume = Tickets.TemporaryNormalTicketsCount, gold = Tickets.TemporaryPaidTicketCount;
            var items = window.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
            Assert.Contains("ITEM_RESUME × " + resume, items);
            Assert.Contains("ITEM_GOLD × " + gold, items);

            Assert.True(HostPlayer.Press("Resume"));
            HostPlayer.Step();
            Assert.False(PauseManager.Instance.IsPause());
            Assert.NotEqual(0f, Time.timeScale);
            Assert.True(HostPlayer.RunUntil(() => !Loaded(BattleScenes.RestWindow), 60));
            Assert.True(HostPlayer.Press("RestButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<BattleRestWindow>() != null, 60));
            HostPlayer.Step();
            resume = Tickets.TemporaryNormalTicketsCount;
            gold = Tickets.TemporaryPaidTicketCount;
            int savedResume = GameData.Instance.GetItemResumeCount();
            Assert.True(HostPlayer.Press("Finish"));

            Assert.True(HostPlayer.RunUntil(() => !BattleConditionHolder.Instance.IsOnBattle, 600));
            Assert.All(manager.Characters.Where(c => c.gameObject.activeSelf), c => Assert.True((bool)c.Get("isPause")));
            Assert.False(PauseManager.Instance.IsPause());
            Assert.Equal(0, Tickets.TemporaryNormalTicketsCount);
            Assert.Equal(savedResume + resume, GameData.Instance.GetItemResumeCount());
            Assert.Equal(savedResume + resume, OnServer(p => p.GetItemCount("ITEM_RESUME")));
            Assert.Equal(300 + gold, OnServer(p => p.GetItemCount("ITEM_GOLD")));
            Assert.Equal((int)StageStatus.Open, Save.serverDataStages.Find(s => s.area_id == 2 && s.stage_id == 1).status);    // not cleared
            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));
            Assert.False(Save.battleSaveData.isOnBattle);
            Assert.True(HostPlayer.Press("Home"));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home), 3600));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Tutorial_battle_leads_to_the_fever_button_then_home_without_registering_the_battle()
        {
            NewPlayer();
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Battle), 3600));
            var manager = Find<BattleManager>();
            Assert.Same(BattleScenes.TutorialStage, manager.StageInfo);
            Assert.False(GameObject.Find("RestButton").GetComponent<Button>().enabled);
            Text serif = SerifText();
            Assert.True(Play(() => serif.text == "OnTuttorialEvent_1 line"));
            Assert.True(manager.IsTutorialBattle);
            Assert.Equal(200, manager.FeverCondition.CurrentPoint);
            Assert.True(HostPlayer.Press("FeverButton"));
            Assert.True(Play(() => manager.IsFeverTime));
            Assert.True(Play(() => serif.text == "OnTuttorialEvent_2 line"));
            Assert.True(Play(() => Active(TitleScenes.Home)));
            Assert.False(BattleConditionHolder.Instance.IsOnBattle);
            Assert.False(Save.battleSaveData.isOnBattle);
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
