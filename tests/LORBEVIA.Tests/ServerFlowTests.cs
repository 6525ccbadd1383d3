using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class ServerFlowTests
    {

        [Fact]
        public void New_player_agrees_is_created_and_logs_in_then_a_second_start_logs_the_same_player_in_without_the_terms()
        {
            var server = Instance;
            string dir = NewPlayer();
            string id = Save.serverDataUser.user_id;
            var player = server.FindPlayer(id);
            Assert.NotNull(player);
            Assert.Equal(player.Secret, Save.serverDataSecret);
            Assert.Equal(player.AccessToken, UserDataHolder.Instance.ServerDataAccessToken);
            Assert.True(UserDataHolder.Instance.IsAgreeTermsOfServics);
            Assert.NotEmpty(Save.serverDataMasterUnits);
            int players = server.Players.Count;
            HostPlayer.Pause(true);    // the app is closed

            Scenes.Boot(dir);
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
            Assert.Equal("UserID " + id, GameObject.Find("UserIDText").GetComponent<Text>().text);
            Assert.True(HostPlayer.Press(TitleScenes.TitleButton));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Tutorial), 3600));    // no terms asked
            Assert.Equal(id, Save.serverDataUser.user_id);
            Assert.Equal(server.FindPlayer(id).AccessToken, UserDataHolder.Instance.ServerDataAccessToken);
            Assert.Equal(players, server.Players.Count);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Request_is_refused_while_one_runs_and_a_network_failure_retries_on_ok()
        {
            var _ = Instance;
            Scenes.Boot(TestData.NewFolder());
            HostPlayer.RunUntil(() => Active(Scenes.Title), 3600);
            Assert.True(HostPlayer.Press(TitleScenes.TitleButton));
            HostPlayer.RunUntil(() => Find<TermsOfServiceDialog>() != null, 3600);

            PointAt(1);    // nothing listens there: the request fails on the network
            Assert.True(HostPlayer.Press(TitleScenes.AgreeButton));
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 3600));
            Assert.Empty(Save.serverDataUser.user_id);

            PointAt(Instance.Port);
            ClickDialog(0);
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Tutorial), 3600));
            Assert.NotEmpty(Save.serverDataUser.user_id);

            var handler = Find<SceneSequencer>().GetComponent<ServerConnectionHandler>();
            string time = Utility.GetNowUnixTime().ToString();
            Assert.True(handler.SendData("user/login", Save.serverDataSecret, Save.serverDataUser.user_id, time, Application.version, "and", "{}"));
            Assert.False(handler.SendData("user/login", Save.serverDataSecret, Save.serverDataUser.user_id, time, Application.version, "and", "{}"));

            // An answer whose first line is no number (a sign-in page's) ends the send as the server's error 0; the next send goes.
            Assert.True(HostPlayer.RunUntil(() => !(bool)handler.Get("isRunning"), 600));
            string code = null;
            PointAt(SignInPage());
            Assert.True(handler.SendData("user/login", Save.serverDataSecret, Save.serverDataUser.user_id, time, Application.version, "and", "{}", (c, m, j) => code = c));
            Assert.True(HostPlayer.RunUntil(() => code != null, 600));
            Assert.Equal("0", code);
            PointAt(Instance.Port);
            Assert.True(handler.SendData("user/login", Save.serverDataSecret, Save.serverDataUser.user_id, time, Application.version, "and", "{}"));
        }

        [Theory]
        [InlineData(2, true, Scenes.Title)]
        [InlineData(4, false, Scenes.Title)]
        [InlineData(5, false, TitleScenes.Maintenance)]
        public void Server_error_dialog_leads_where_its_code_says(int code, bool opensStore, string scene)
        {
            var _ = Instance;
            Scenes.Boot(TestData.NewFolder());
            HostPlayer.RunUntil(() => Active(Scenes.Title), 3600);
            SceneManager.LoadScene("Elsewhere");
            HostPlayer.RunUntil(() => SceneManager.GetActiveScene().name == "Elsewhere", 60);

            ServerConnectionHandler.ShowServerErrorDialog(code);
            var (header, body) = DialogText();
            Assert.False(string.IsNullOrEmpty(header) || string.IsNullOrEmpty(body));
            ClickDialog(0);
            Assert.True(HostPlayer.RunUntil(() => Active(scene), 3600));
            Assert.Equal(opensStore, HostPlayer.OpenedUrls.Any(u => u.StartsWith("market://")));
        }

        [Fact]
        public void Maintenance_leads_to_its_scene_and_back_to_the_title_once_the_server_answers()
        {
            var server = Instance;
            string dir = NewPlayer();
            server.Maintenance = true;
            Scenes.Boot(dir);
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 3600));
            var maintenance = ("メンテナンス", "ただいまメンテナンス中です。\nしばらくしてからお試しください。");
            Assert.Equal(maintenance, DialogText());
            ClickDialog(0);
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Maintenance), 3600));

            Assert.True(HostPlayer.Press(TitleScenes.RetryButton));
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 3600));
            Assert.Equal(maintenance, DialogText());
            Assert.True(Active(TitleScenes.Maintenance));
            ClickDialog(0);

            server.Maintenance = false;
            Assert.True(HostPlayer.Press(TitleScenes.RetryButton));
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
            Assert.False(string.IsNullOrEmpty(UserDataHolder.Instance.ServerDataAccessToken));
        }
    }
}
