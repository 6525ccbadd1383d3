// The start command: plays the boot scene from GameStarter, as Unity's player would, until the title scene is
// shown (after the splash, if the title lottery draws it); prints the log. With OBB_EXPANSION_PATH set it begins, as a
// device does, at the expansion-file check ("ObbDownload"), which loads the boot scene once the file is there.
// Arguments: [--debug] [--data DIR] [--tap]. --tap then plays the player's part at the title: it presses the title's
// Button, and the terms' agree Button when they are asked. Before it exits, the app is paused as a device pauses a
// closed app, so the game saves. UNITY_HOST_MAP points the game at a server here.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORBEVIA.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool debug = Array.IndexOf(args, "--debug") >= 0;
            int dataArg = Array.IndexOf(args, "--data");
            string data = dataArg >= 0 && dataArg + 1 < args.Length ? args[dataArg + 1] : Path.Combine(Path.GetTempPath(), "lorbevia-data");
            Directory.CreateDirectory(data);

            Scenes.Boot(data, debug);
            UnityEngine.Random.InitState(Environment.TickCount);    // as a device's start: the title lottery differs from run to run
            Func<bool> title = () => SceneManager.GetSceneByName(Scenes.Title).isLoaded;    // the splash hands over, leaving Common the active scene
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);
            SceneManager.activeSceneChanged += (prev, next) => Debug.Log("Active scene: " + next.name);
            if (debug)
            {
                HostPlayer.Step(2);
                HostPlayer.Click("ゲーム開始");
            }
            bool started = HostPlayer.RunUntil(() => title() && !SceneSequencer.Instance.IsLoading, 60 * 60);
            HostPlayer.Step(60);
            Debug.Log(started ? "Title scene shown, active scene: " + SceneManager.GetActiveScene().name : "The title scene was not shown.");
            if (started && Array.IndexOf(args, "--tap") >= 0)
            {
                started = HostPlayer.Press(TitleScenes.TitleButton);
                HostPlayer.RunUntil(() => !title() || UnityEngine.Object.FindObjectOfType<TermsOfServiceDialog>() != null, 60 * 60);
                var terms = UnityEngine.Object.FindObjectOfType<TermsOfServiceDialog>();
                if (terms != null)
                {
                    HostPlayer.Step();
                    Debug.Log("Terms of service: " + terms.GetComponentInChildren<UnityEngine.UI.Text>().text);
                    started &= HostPlayer.Press(TitleScenes.AgreeButton);
                }
                started &= HostPlayer.RunUntil(() => !title() && !SceneSequencer.Instance.IsLoading, 60 * 60);
                Debug.Log("User " + GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id + ", logged in: "
                    + !string.IsNullOrEmpty(UserDataHolder.Instance.ServerDataAccessToken) + ", scene: " + SceneManager.GetActiveScene().name);
            }
            // The app is closed as on a device: it goes to the background first, and the game saves.
            HostPlayer.Pause(true);
            return started && HostPlayer.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
