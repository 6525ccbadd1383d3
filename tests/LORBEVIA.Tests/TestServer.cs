using System;
using System.Linq;
using LORBEVIA.Host;
using LORBEVIA.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORBEVIA.Tests
{
    /// <summary>The game server stand-in, started once in this process; the host names point at it.</summary>
    public static class TestServer
    {
        private static GameServer server;

        public static GameServer Instance
        {
            get
            {
                if (server == null)
                {
                    server = new GameServer();
                    server.Start(0);
                    PointAt(server.Port);
                }
                server.Maintenance = false;
                return server;
            }
        }

        private static int signInPage;

        /// <summary>The port of a page that answers every request 200 with html, as a network's sign-in page does.</summary>
        public static int SignInPage()
        {
            if (signInPage == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                signInPage = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var page = new System.Net.HttpListener();
                page.Prefixes.Add("http://127.0.0.1:" + signInPage + "/");
                page.Start();
                System.Threading.Tasks.Task.Run(() =>
                {
                    byte[] html = System.Text.Encoding.UTF8.GetBytes("<html>sign in</html>");
                    while (true)
                        using (var response = page.GetContext().Response) response.OutputStream.Write(html, 0, html.Length);
                });
            }
            return signInPage;
        }

        /// <summary>Maps the host names that the code names to a port on this machine.</summary>
        public static void PointAt(int port)
        {
            string to = "127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP",
                "api.game-server.example=" + to + ",sandbox.game-server.example=" + to + ",resources.example=" + to);
        }

        /// <summary>The save data of the running game.</summary>
        public static SaveLoadManager.SaveData Save { get { return GameData.Instance.GetSaveLoadManager().GetSaveData; } }

        /// <summary>How many of the item the save holds.</summary>
        public static int Item(string id) { return Save.serverDataItems.Where(i => i.item_id == id).Sum(i => i.count); }

        public static bool Active(string scene)
        {
            return SceneManager.GetActiveScene().name == scene && !SceneSequencer.Instance.IsLoading;
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>The newest dialog that DialogManager shows, once no scene is loading.</summary>
        public static CommonDialogSetter Dialog()
        {
            SceneSequencer sequencer = SceneSequencer.Instance;
            return sequencer != null && sequencer.IsLoading ? null : UnityEngine.Object.FindObjectsOfType<CommonDialogSetter>().LastOrDefault();
        }

        /// <summary>The newest dialog's header and body texts.</summary>
        public static (string, string) DialogText()
        {
            return (((UnityEngine.UI.Text)Dialog().Get("header")).text, ((UnityEngine.UI.Text)Dialog().Get("body")).text);
        }

        /// <summary>Presses the newest dialog's button of this index.</summary>
        public static void ClickDialog(int index)
        {
            Xunit.Assert.True(HostPlayer.Press("DialogButton" + index));
            HostPlayer.Step();
        }

        /// <summary>A new player, from the title through the terms of service to user creation and login; the game is at its first scene.</summary>
        public static string NewPlayer(string dir = null, bool debugBuild = false)
        {
            var _ = Instance;
            dir = dir ?? TestData.NewFolder();
            Scenes.Boot(dir, debugBuild);
            if (debugBuild)
            {
                HostPlayer.Step();
                HostPlayer.Click("ゲーム開始");
            }
            HostPlayer.RunUntil(() => Active(Scenes.Title), 3600);
            Xunit.Assert.True(HostPlayer.Press(TitleScenes.TitleButton));
            HostPlayer.RunUntil(() => Find<TermsOfServiceDialog>() != null, 3600);
            Xunit.Assert.True(HostPlayer.Press(TitleScenes.AgreeButton));
            HostPlayer.RunUntil(() => Active(TitleScenes.Tutorial), 3600);
            return dir;
        }
    }
}
