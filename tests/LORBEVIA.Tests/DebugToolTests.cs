using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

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
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active(Scenes.Title), 3600));
        }

        private static SaveLoadManager.SaveData Saved()
        {
            return SaveLoadManager.SaveData.FromEncryptString(PlayerPrefs.GetString("PASDE"), PlayerPrefs.GetString("PASDEP"));
        }

        [Fact]
        public void Overlay_windows_switch_fps_set_time_scale_and_save_or_recreate()
        {
            StartAtTitle();
            var fps = DebugScenes.Overlay();
            HostPlayer.Step();
            Assert.Contains("Debug", HostPlayer.LastGuiLabels);
            Assert.DoesNotContain("Save", HostPlayer.LastGuiLabels);
            HostPlayer.Click("Debug");
            HostPlayer.Step(2);
            Assert.Contains("DrawFramesPerSecond: False", HostPlayer.LastGuiLabels);
            Assert.Contains("TimeScale: 1.00", HostPlayer.LastGuiLabels);
            Assert.Contains("Init", HostPlayer.LastGuiLabels);

            HostPlayer.Click("DrawFramesPerSecond");
            HostPlayer.Click(">>");
            HostPlayer.Step(40);
            Assert.Matches("^FPS : 6[0-4]$", fps.text);
            Assert.Contains("TimeScale: 2.00", HostPlayer.LastGuiLabels);

            var save = GameData.Instance.GetSaveLoadManager();
            save.GetSaveData.serverDataUser.user_id = "user-1";
            HostPlayer.Click("Save");
            HostPlayer.Step();
            Assert.Equal("user-1", Saved().serverDataUser.user_id);
            HostPlayer.Click("Init");
            HostPlayer.Step();
            Assert.Equal("", Saved().serverDataUser.user_id);
            Assert.Equal("", save.GetSaveData.serverDataUser.user_id);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Release_build_shows_no_overlay()
        {
            StartAtTitle(debugBuild: false);
            var fps = DebugScenes.Overlay();
            var stamp = DebugScenes.BuildTimeStamp("r1", "today");
            HostPlayer.Step(2);
            Assert.Empty(HostPlayer.LastGuiLabels);
            Assert.True(fps == null && stamp == null && IMGUIWindowOwner.Instance == null);
        }

        [Fact]
        public void Info_screens_show_play_data_system_build_and_positions()
        {
            StartAtTitle();
            GameData.Instance.GetSaveLoadManager().GetSaveData.debugShowAdCounts[0] = 3;
            var debugInfo = DebugScenes.InfoText<ShowDebugInfo>();
            var systemInfo = DebugScenes.InfoText<ShowSystemInfo>();
            var stamp = DebugScenes.BuildTimeStamp("r123", "2020-01-02");
            DebugScenes.ScreenToWorld(new Vector3(1, 2, 0));
            HostPlayer.Step();
            Assert.Contains("広告表示回数 : 3回", debugInfo.text);
            Assert.Contains("トータル有料ガチャ回数 : 0回", debugInfo.text);
            Assert.Contains("deviceModel / デバイスのモデル : " + SystemInfo.deviceModel, systemInfo.text);
            Assert.Contains("platform is Android", systemInfo.text);
            Assert.Equal("Revision : r123\nBuild : 2020-01-02\nServer : MASTER\n", stamp.text.Replace("\r", ""));
            Assert.Contains(Debug.Lines, l => l == "[Name] Marker\n[Pos] (1.0, 2.0, 0.0)");
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Battle_testers_set_the_stage_play_unit_states_and_draw_attack_growth()
        {
            StartAtTitle();
            var front = Inspector.Asset<StageData>("Front");
            var holder = DebugScenes.StageSetter(front, Inspector.Asset<StageData>("Back"), true);
            var animator = DebugScenes.AnimationTester();
            var line = DebugScenes.AttackGrowth("unit-1", "普通", 100, 199, out var info);
            HostPlayer.Step();
            Assert.Same(front, holder.GetCurrentStageinfo());

            var tester = Object.FindObjectOfType<UnitAnimationTester>();
            Assert.Equal("Wait", animator.currentState);
            tester.Attack();
            Assert.Equal("Attack", animator.currentState);
            tester.Dead();
            Assert.Equal("Dead", animator.currentState);
            tester.WinAnim();
            Assert.Equal("Win", animator.currentState);
            Assert.NotNull(Object.FindObjectsOfType<UnitController>().Single(u => u.name == "Enemy").AttackMarker);

            Assert.Equal(100, line.positionCount);
            Assert.Equal(new Vector3(-2f, 0f, 0f), line.GetPosition(0));
            Assert.Equal(new Vector3(2f, 2f, 0f), line.GetPosition(99));
            Assert.Contains("現在の攻撃力: 100", info.text);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Evlera_test_screen_plays_sound_pauses_speeds_and_purchase_answers_unpaid()
        {
            StartAtTitle();
            var screen = DebugScenes.Evlera(new[] { "Audios/SE/se_a", "Audios/SE/se_b", "Audios/BGM/bgm_test" }, "first", "second");
            HostPlayer.Step(2);
            Assert.Equal("first\nsecond\n", ((Text)screen.Get("text")).text);
            Assert.Contains("保存された経過時間\n0", ((Text)screen.Get("elapsedTimeText")).text);

            screen.PlayBGM("bgm_test");
            screen.PlaySE("se_a,se_b");
            Assert.True(HostPlayer.RunUntil(() => BGMPlayer.Instance.IsPlaying(), 60));
            Assert.Single(screen.GetComponentsInChildren<Text>(), t => t.name.StartsWith("DamageText") && int.Parse(t.text) > 0);

            screen.Pause();
            HostPlayer.Step();
            Assert.Equal(0f, Time.timeScale);
            screen.UnPause();
            screen.HightSpeed();
            HostPlayer.Step();
            Assert.Equal(1.5f, Time.timeScale);
            screen.HightSpeed();
            HostPlayer.Step();
            Assert.Equal(1f, Time.timeScale);

            screen.Purchase();
            HostPlayer.Step(5);
            Assert.Contains(Debug.Lines, l => l.Contains("OnPurchaseFailed"));
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Purchase Finish"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Tween_samples_move_and_rotate_and_info_opens_the_site()
        {
            StartAtTitle();
            var (move, rotate) = DebugScenes.TweenSamples();
            HostPlayer.Step(5);
            Assert.Equal(0f, move.position.x);
            Assert.True(HostPlayer.RunUntil(() => move.position.x > 1.99f, 70));
            Assert.InRange(rotate.localEulerAngles.x, 45f, 95f);
            HostPlayer.Click("http://itween.pixelplacement.com");
            HostPlayer.Step();
            Assert.Contains("http://itween.pixelplacement.com", HostPlayer.OpenedUrls);
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
