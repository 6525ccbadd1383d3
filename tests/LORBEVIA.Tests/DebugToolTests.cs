using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class DebugToolTests
    {
        private static void StartAtTitle(bool debugBuild = true)
        {
            Scenes.Boot(TestData.NewFolder(), debugBuild);
            if (debugBuild)
            {
                HostPlayer.Step();
                HostPlayer.Click("ゲーム開始");
            }
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
        }

        /// <summary>A start of a debug build on the folder (a new one unless told) that jumps from GameStarter's debug menu to this scene list.</summary>
        internal static void Jump(string scene, string folder = null)
        {
            Scenes.Boot(folder ?? TestData.NewFolder(), debugBuild: true);
            HostPlayer.Step();
            HostPlayer.Click("デバッグ項目");
            HostPlayer.Step(2);
            Assert.Contains(scene, HostPlayer.LastGuiLabels);
            HostPlayer.Click(scene);
            Assert.True(HostPlayer.RunUntil(() => Active(scene), 3600));
        }

        private static SaveLoadManager.SaveData Saved()
        {
            return SaveLoadManager.SaveData.FromEncryptString(PlayerPrefs.GetString("PASDE"), PlayerPrefs.GetString("PASDEP"));
        }

        private static string TextOf<T>() where T : Component
        {
            return Find<T>().GetComponent<Text>().text;
        }

        [Fact]
        public void Overlay_windows_switch_fps_set_time_scale_save_or_init_and_texts_show_play_data_system_and_build()
        {
            StartAtTitle();
            Save.debugShowAdCounts[0] = 3;
            HostPlayer.Step();
            Assert.Contains("Debug", HostPlayer.LastGuiLabels);
            Assert.DoesNotContain("Save", HostPlayer.LastGuiLabels);
            Assert.Contains("広告表示回数 : 3回", TextOf<ShowDebugInfo>());
            Assert.Contains("トータル有料ガチャ回数 : 0回", TextOf<ShowDebugInfo>());
            Assert.Contains("deviceModel / デバイスのモデル : " + SystemInfo.deviceModel, TextOf<ShowSystemInfo>());
            Assert.Contains("platform is Android", TextOf<ShowSystemInfo>());
            Assert.Matches("^Revision : [0-9a-f]{40}\nBuild : [0-9/: ]+\nServer : MASTER\n$", TextOf<BuildTimeStampDrawer>().Replace("\r", ""));

            HostPlayer.Click("Debug");
            HostPlayer.Step(2);
            Assert.Contains("DrawFramesPerSecond: False", HostPlayer.LastGuiLabels);
            Assert.Contains("TimeScale: 1.00", HostPlayer.LastGuiLabels);
            Assert.Contains("Init", HostPlayer.LastGuiLabels);
            HostPlayer.Click("DrawFramesPerSecond");
            HostPlayer.Click(">>");
            HostPlayer.Step(40);
            Assert.Matches("^FPS : 6[0-4]$", TextOf<FPSDrawer>());
            Assert.Contains("TimeScale: 2.00", HostPlayer.LastGuiLabels);

            Save.serverDataUser.user_id = "user-1";
            HostPlayer.Click("Save");
            HostPlayer.Step();
            Assert.Equal("user-1", Saved().serverDataUser.user_id);
            HostPlayer.Click("Init");
            HostPlayer.Step();
            Assert.Equal("", Saved().serverDataUser.user_id);
            Assert.Equal("", Save.serverDataUser.user_id);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Release_build_shows_no_overlay_and_no_battle_debug_window()
        {
            StartAtTitle(debugBuild: false);
            HostPlayer.Step(2);
            Assert.Empty(HostPlayer.LastGuiLabels);
            Assert.True(IMGUIWindowOwner.Instance == null && Find<FPSDrawer>() == null && Find<ShowDebugInfo>() == null
                && Find<ShowSystemInfo>() == null && Find<BuildTimeStampDrawer>() == null);

            BattleTests.Fight(1, "Unit00001");
            Assert.False(HostPlayer.Press("DebugMenuButton"));
            Assert.Null(Find<CharacterInfoViewer>());
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Battle_debug_window_fills_fever_makes_sides_invincible_drops_sets_enemy_hp_and_turns_the_enemy_on_the_units()
        {
            var manager = BattleTests.Fight(2, true, "Unit00001", "Unit00002");
            var info = Find<CharacterInfoViewer>();
            Assert.Null(info);
            Assert.True(HostPlayer.Press("DebugMenuButton"));
            Assert.True(PauseManager.Instance.IsPause());
            Assert.True(HostPlayer.Press("CharacterInfo"));
            HostPlayer.Step();
            var texts = Find<CharacterInfoViewer>().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Assert.Equal(manager.Characters.Where(c => c.gameObject.activeSelf).Select(c => c.UnitParam.CharacterName + "\nATK:" + c.UnitParam.Attack), texts.Where(t => t != ""));
            Assert.True(HostPlayer.Press("FeverMax"));
            Assert.Equal(200, manager.FeverCondition.CurrentPoint);

            // Both sides invincible: the units' hits leave the enemy's HP, the enemy's attacks leave the units standing.
            Assert.True(HostPlayer.Press("InvincibleEnemy") && HostPlayer.Press("InvincibleCharacter") && HostPlayer.Press("DebugMenuButton"));
            Assert.False(PauseManager.Instance.IsPause());
            int hp = manager.EnemyHP, tickets = BattleTests.Tickets.TemporaryNormalTicketsCount;
            var random = manager.EventCreator.EnemyRandom.RandomState;
            Assert.True(BattleTests.Play(() => BattleTests.Tickets.TemporaryNormalTicketsCount >= tickets + 3 && !manager.EventCreator.EnemyRandom.RandomState.Equals(random)));
            Assert.Equal(hp, manager.EnemyHP);
            Assert.DoesNotContain(manager.Characters, c => c.CurrentState == UnitController.UnitState.Dead && c.gameObject.activeSelf);
            Assert.True(HostPlayer.Press("DebugMenuButton") && HostPlayer.Press("InvincibleEnemy") && HostPlayer.Press("DebugMenuButton"));
            Assert.True(BattleTests.Play(() => manager.EnemyHP < hp));

            var drops = manager.DropItems;
            int icons = drops.AdvCreator.AdvIcons.Length, gold = drops.GoldBambooCreator.DroppedCount;
            Assert.True(HostPlayer.Press("DebugMenuButton") && HostPlayer.Press("DropAdv") && HostPlayer.Press("DropGoldBamboo") && HostPlayer.Press("EnemyHP2"));
            Assert.Equal(icons + 1, drops.AdvCreator.AdvIcons.Length);
            Assert.True(drops.GoldBambooCreator.DroppedCount > gold);
            Assert.Equal(490, manager.EnemyHP);    // 49% of 1000

            Assert.True(HostPlayer.Press("FriendlyFire") && HostPlayer.Press("DebugMenuButton"));
            HostPlayer.Step();
            Assert.DoesNotContain(manager.Characters, c => c.CurrentState == UnitController.UnitState.Dead && c.gameObject.activeSelf);
            Assert.True(HostPlayer.Press("DebugMenuButton") && HostPlayer.Press("InvincibleCharacter") && HostPlayer.Press("FriendlyFire") && HostPlayer.Press("DebugMenuButton"));
            Assert.True(BattleTests.Play(() => manager.CurrentCondition == BattleManager.Condition.Lose));
            Assert.Equal(490, manager.EnemyHP);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Evlera_test_scene_plays_sound_pauses_speeds_and_purchase_answers_unpaid()
        {
            Jump(DebugScenes.Evlera);
            HostPlayer.Step(2);
            var screen = Find<TestEvleraScene>();
            Assert.Equal("Sample1\nSample2\n", ((Text)screen.Get("text")).text);
            Assert.Contains("保存された経過時間\n0", ((Text)screen.Get("elapsedTimeText")).text);

            Assert.True(HostPlayer.Press("PlayBGM") && HostPlayer.Press("PlaySE"));
            Assert.True(HostPlayer.RunUntil(() => BGMPlayer.Instance.IsPlaying(), 60));
            Assert.Single(screen.GetComponentsInChildren<Text>(), t => t.name.StartsWith("DamageText") && int.Parse(t.text) > 0);

            Assert.True(HostPlayer.Press("Pause"));
            HostPlayer.Step();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(HostPlayer.Press("UnPause") && HostPlayer.Press("HightSpeed"));
            HostPlayer.Step();
            Assert.Equal(1.5f, Time.timeScale);
            Assert.True(HostPlayer.Press("HightSpeed"));
            HostPlayer.Step();
            Assert.Equal(1f, Time.timeScale);

            Assert.True(HostPlayer.Press("Purchase"));
            HostPlayer.Step(5);
            Assert.Contains(Debug.Lines, l => l.Contains("OnPurchaseFailed"));
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Purchase Finish"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Tween_samples_move_rotate_and_open_the_site_the_unit_tester_plays_states_and_the_marker_logs_its_position()
        {
            Jump(DebugScenes.TweenSample);
            Transform move = GameObject.Find("MoveCube").transform, rotate = GameObject.Find("RotateCube").transform;
            Assert.True(HostPlayer.RunUntil(() => move.position.x > 1.99f, 70));
            Assert.InRange(rotate.localEulerAngles.x, 45f, 95f);
            HostPlayer.Click("http://itween.pixelplacement.com");
            HostPlayer.Step();
            Assert.Contains("http://itween.pixelplacement.com", HostPlayer.OpenedUrls);
            Assert.Empty(HostPlayer.Exceptions);

            Jump(DebugScenes.AnimationTester);
            var animator = GameObject.Find("Character").GetComponent<Animator>();
            Assert.Equal("Wait", animator.currentState);
            Assert.True(HostPlayer.Press("Attack"));
            Assert.Equal("Attack", animator.currentState);
            Assert.True(HostPlayer.Press("Dead"));
            Assert.Equal("Dead", animator.currentState);
            Assert.True(HostPlayer.Press("Win"));
            Assert.Equal("Win", animator.currentState);
            Assert.NotNull(GameObject.Find("Enemy").GetComponent<UnitController>().AttackMarker);
            Assert.Empty(HostPlayer.Exceptions);

            Jump(DebugScenes.ScreenToWorld);
            Assert.Contains(Debug.Lines, l => l == "[Name] Marker\n[Pos] (1.0, 2.0, 0.0)");
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void After_a_login_the_parameter_test_draws_attack_growth_and_the_stage_setter_sets_the_battle_stage()
        {
            string folder = NewPlayer(debugBuild: true);
            Jump(DebugScenes.Parameter, folder);
            var line = Find<LineRenderer>();
            Assert.Equal(100, line.positionCount);
            Assert.Equal(new Vector3(-2f, 0f, 0f), line.GetPosition(0));
            Assert.Equal(new Vector3(2f, 2f, 0f), line.GetPosition(99));
            Assert.Contains("タイプ: Normal\n初期攻撃力： 12\n最大攻撃力： 120\n現在の攻撃力: 12", GameObject.Find("AtkInfo").GetComponent<Text>().text);
            Assert.Empty(HostPlayer.Exceptions);

            Jump(DebugScenes.StageSetter, folder);
            Assert.True(HostPlayer.RunUntil(() => BattleTests.Loaded(TitleScenes.Battle) && Find<BattleManager>() != null, 3600));
            Assert.Same(BattleScenes.Stage(1, 1), BattleStageHolder.Instance.GetCurrentStageinfo());
            Assert.Same(BattleScenes.Stage(1, 1), Find<BattleManager>().StageInfo);
            var lines = ((TextFlame)Find<BattleEventTrigger>().Get("textFlame")).GetComponentInChildren<Text>(true);
            Assert.True(BattleTests.Play(() => lines.text == "OnAppearance line"));
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
