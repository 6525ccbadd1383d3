using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace LORBEVIA.Tests
{
    public class StartTests
    {
        [Fact]
        public void Release_start_loads_common_then_title()
        {
            Scenes.Boot(TestData.NewFolder());
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active(Scenes.Title), 3600));
            Assert.True(SceneManager.GetSceneByName(SceneSequencer.CommonSceneName).isLoaded);
            Assert.False(SceneManager.GetSceneByName(Scenes.BootScene).isLoaded);
            Assert.Empty(HostPlayer.Exceptions);
            Assert.Empty(HostPlayer.LastGuiLabels);
        }

        [Fact]
        public void Debug_start_reports_load_progress_and_activation()
        {
            Scenes.Boot(TestData.NewFolder(), debugBuild: true);
            HostPlayer.Step();
            Assert.Contains("ゲーム開始", HostPlayer.LastGuiLabels);
            HostPlayer.Click("ゲーム開始");
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active(Scenes.Title), 3600));
            Assert.Contains(Debug.Lines, l => l.Contains("LoadScene: 'Common'") && l.Contains("BeforeActivation:"));
            Assert.False(ServerConnectionHandler.IsDevelopServer());
        }

        [Fact]
        public void Debug_menu_switches_server_and_jumps_to_a_scene_list()
        {
            Scenes.Boot(TestData.NewFolder(), debugBuild: true);
            HostPlayer.Step();
            HostPlayer.Click("サーバー [本番]");
            HostPlayer.Step(2);
            Assert.Contains("サーバー [開発]", HostPlayer.LastGuiLabels);
            HostPlayer.Click("デバッグ項目");
            HostPlayer.Step();
            HostPlayer.Click(Scenes.Title);
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active(Scenes.Title), 3600));
            Assert.True(ServerConnectionHandler.IsDevelopServer());
            ServerConnectionHandler.SetDevelopMode(false);
        }

        [Fact]
        public void Title_choice_takes_the_first_row_without_user_or_with_normal_splash_else_the_ratios()
        {
            Scenes.Boot(TestData.NewFolder());
            HostPlayer.RunUntil(() => TestServer.Active(Scenes.Title), 3600);
            var sequencer = SceneSequencer.Instance;
            sequencer.Set("titleSceneRateTableData", Scenes.TitleTable(("TitleA", 0f), ("TitleB", 1f)));

            sequencer.StartTitle();
            HostPlayer.Step();
            sequencer.StartChangeScene(Inspector.SceneList("TitleB"));    // refused while the title loads: the load goes on to its own scene
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active("TitleA"), 3600));
            Assert.False(SceneManager.GetSceneByName("TitleB").isLoaded);

            var save = GameData.Instance.GetSaveLoadManager().GetSaveData;
            save.serverDataUser.user_id = "user-1";
            UserDataHolder.Instance.ServerDataAccessToken = "token";
            save.isNormalSplash = true;
            sequencer.StartTitle();
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active("TitleA") && !SceneManager.GetSceneByName("TitleB").isLoaded, 3600));

            save.isNormalSplash = false;
            sequencer.StartTitle();
            Assert.True(HostPlayer.RunUntil(() => TestServer.Active("TitleB"), 3600));
        }

        [Fact]
        public void A_returning_player_drawn_to_the_splash_hears_its_song_sees_it_and_reaches_the_title_or_taps_through()
        {
            string dir = TestServer.NewPlayer();
            foreach (bool tap in new[] { false, true })
            {
                Scenes.Boot(dir);
                Random.InitState(8);    // the title lottery's draw, the first of this start, falls at 0.906: the splash row
                Assert.True(HostPlayer.RunUntil(() => BGMPlayer.Instance != null && BGMPlayer.Instance.CurrentClipName == "title_splash", 3600));
                Assert.True(BattleTests.Loaded(TitleScenes.Splash) && !BattleTests.Loaded(Scenes.Title));
                if (tap)
                {
                    Assert.True(HostPlayer.Press(TitleScenes.SplashButton));
                    Assert.True(HostPlayer.Press(TitleScenes.SplashButton));    // a second tap changes nothing
                }
                else Assert.True(HostPlayer.RunUntil(() => !BGMPlayer.Instance.IsPlaying() && GameObject.Find("Splash") != null, 120));    // the song once, then the picture
                Assert.True(HostPlayer.RunUntil(() => BattleTests.Loaded(Scenes.Title) && !BattleTests.Loaded(TitleScenes.Splash) && !SceneSequencer.Instance.IsLoading, tap ? 30 : 180));
                Assert.Equal((TitleScenes.Splash, Scenes.Title), (SceneSequencer.Instance.PrevSceneNames.Single(), SceneSequencer.Instance.CurrentSceneNames.Single()));    // one handover
            }
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
