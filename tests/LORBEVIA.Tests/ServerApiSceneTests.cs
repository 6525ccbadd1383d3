using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class ServerApiSceneTests
    {
        [Fact]
        public void Each_send_button_reaches_the_server_and_logs_the_answer_for_a_user_created_there()
        {
            var server = Instance;
            DebugToolTests.Jump(DebugScenes.ServerApi);
            var scene = Find<DataBaseTest>();
            var buttons = scene.GetComponentsInChildren<Button>().ToDictionary(b => b.name);
            Assert.False(buttons["user/login"].interactable);

            foreach (var pair in buttons)
            {
                if (pair.Key != "user/create")
                {
                    Assert.True(HostPlayer.RunUntil(() => pair.Value.interactable, 600), pair.Key + " stays off");
                }
                int logged = Debug.Lines.Count;
                Assert.True(HostPlayer.Press(pair.Key));
                string done = "OnCompleteSend" + string.Concat(pair.Key.Split('/', '_').Select(w => char.ToUpper(w[0]) + w.Substring(1)));
                Assert.True(HostPlayer.RunUntil(() => Debug.Lines.Skip(logged).Contains(done), 600), done + " not logged");
                if (pair.Key == "user/create")
                {
                    Assert.False(buttons["user/create"].interactable);
                    // The developer's test account has the gold that unit/perfect asks.
                    lock (server.SyncRoot) server.FindPlayer(GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id).AddItem("ITEM_GOLD", 5000);
                }
            }

            string id = GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id;
            var player = server.FindPlayer(id);
            Assert.Equal(20, player.User.age);
            Assert.Equal(player.AccessToken, scene.Get("access_token"));
        }
    }
}
