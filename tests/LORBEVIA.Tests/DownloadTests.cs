using System;
using System.IO;
using System.IO.Compression;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class DownloadTests
    {
        /// <summary>A folder of the server's bundles: "name_170401" zips holding bgm+name's payload, and its sign if signed.</summary>
        internal static string Bundles(params (string name, bool signed)[] bundles)
        {
            string dir = TestData.NewFolder();
            foreach (var (name, signed) in bundles)
            {
                using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, name + "_170401"), ZipArchiveMode.Create))
                {
                    zip.Comment = "bgm" + name;
                    foreach (string entry in signed ? new[] { "bgm" + name, AssetBundleManager.CRYPTO_SIGN + "bgm" + name } : new[] { "bgm" + name })
                        using (var w = new StreamWriter(zip.CreateEntry(entry + ".bytes").Open())) w.Write("payload " + name);
                }
            }
            return dir;
        }

        /// <summary>A player whom the server counts special, starting the game again: the login starts the download.</summary>
        private static string BootSpecial(params (string name, bool signed)[] bundles)
        {
            var server = Instance;
            string dir = NewPlayer();
            Save.isFinishTutorial = true;    // the device's save: the tutorial is played, the title leads home
            GameData.Instance.GetSaveLoadManager().Save();
            lock (server.SyncRoot) server.FindPlayer(GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id).User.is_special = 1;
            server.BundleFolder = Bundles(bundles);
            Scenes.Boot(dir);
            return dir;
        }

        [Fact]
        public void Special_login_downloads_signed_bundles_refuses_unsigned_and_a_downloaded_bgm_is_not_decoded()
        {
            string dir = BootSpecial(("001", true), ("005", false), ("019", true));
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
            Assert.Empty(HostPlayer.Exceptions);
            var manager = AssetBundleManager.Instance;
            Assert.Equal(AssetBundleManager.LoadState.Success, manager.LoadStatus);
            Assert.Equal("payload 001", File.ReadAllText(Path.Combine(dir, "001")));
            Assert.True(File.Exists(Path.Combine(dir, "019")));
            Assert.False(File.Exists(Path.Combine(dir, "005")));
            Assert.False(manager.IsDownloaded());

            // From home, the options' special mode asks to download what is missing; the title's next pass fetches only that.
            HomeTests.GoHome();
            Instance.BundleFolder = Bundles(("005", true));
            OptionTests.Open();
            Assert.True(HostPlayer.Press("SpecialOn"));
            Assert.Contains("9MB", ((Text)Dialog().Get("body")).text);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title) && manager.IsLoadDone(), 3600));
            Assert.True(manager.IsDownloaded());
            Assert.True(UserDataHolder.Instance.IsSpecialMode);

            // In special mode a scene's BGM is the downloaded one: its decoding fails, the files go, no clip plays.
            DownloadScenes.Bgm("title", "bgm001");
            Assert.True(HostPlayer.RunUntil(() => !AssetBundleManager.Instance.IsDownloaded(), 600));
            HostPlayer.Step(120);    // the options' BGM fades out
            Assert.False(BGMPlayer.Instance.IsLoadedAudioClip("bgm001"));
            Assert.False(File.Exists(Path.Combine(dir, "001")));
            Assert.IsType<System.Collections.Generic.KeyNotFoundException>(Assert.Single(HostPlayer.Exceptions));    // BGMPlayer's missing clip, as its comment says

            DownloadScenes.Bgm("title", "bgm001");    // the next scene's BGM: the normal track
            Assert.True(HostPlayer.RunUntil(() => BGMPlayer.Instance.IsPlaying(), 600));
            Assert.Equal("title", BGMPlayer.Instance.CurrentClipName);

            // Back home, the options turn the special mode off.
            HomeTests.GoHome();
            OptionTests.Open();
            Assert.True(HostPlayer.Press("SpecialOff"));
            Assert.False(UserDataHolder.Instance.IsSpecialMode);
            Assert.Equal("option", BGMPlayer.Instance.CurrentClipName);
        }

        [Fact]
        public void Failed_download_shows_the_download_error_dialog()
        {
            string dir = BootSpecial(("001", true));
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 3600));
            Assert.Equal("ダウンロードエラー", ((Text)Dialog().Get("header")).text);
            Assert.Equal(AssetBundleManager.LoadState.ErrorDownload, AssetBundleManager.Instance.LoadStatus);
            Assert.True(File.Exists(Path.Combine(dir, "001")));
            Assert.False(AssetBundleManager.Instance.IsDownloaded());
        }

        [Fact]
        public void Start_with_the_expansion_folder_checks_the_file_starts_the_game_waits_for_the_fetched_file_or_stays_without_storage()
        {
            string obb = TestData.NewFolder();
            Environment.SetEnvironmentVariable("OBB_EXPANSION_PATH", obb);
            Environment.SetEnvironmentVariable("OBB_MAIN_PATH", "main.1.obb");
            try
            {
                int fetches = GooglePlayDownloader.FetchRequests;
                Scenes.Boot(TestData.NewFolder());    // the start, with the expansion folder set, begins at the check
                HostPlayer.Step(120);
                Assert.Equal(DownloadScenes.Obb, SceneManager.GetActiveScene().name);
                Assert.Equal(fetches + 1, GooglePlayDownloader.FetchRequests);
                File.WriteAllText(Path.Combine(obb, "main.1.obb"), "obb");
                Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));

                Scenes.Boot(TestData.NewFolder());
                Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
                Assert.Equal(fetches + 1, GooglePlayDownloader.FetchRequests);

                Environment.SetEnvironmentVariable("OBB_EXPANSION_PATH", null);
                Scenes.Boot(TestData.NewFolder(), firstScene: DownloadScenes.Obb);
                HostPlayer.Step(120);
                Assert.Equal(DownloadScenes.Obb, SceneManager.GetActiveScene().name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBB_EXPANSION_PATH", null);
                Environment.SetEnvironmentVariable("OBB_MAIN_PATH", null);
            }
        }

        [Fact]
        public void Last_stage_win_leads_through_the_ending_to_its_dialog_once_and_home()
        {
            int area = BattleScenes.AreaCount, last = BattleScenes.StagesPerArea;
            BattleTests.AtStageSelect(p =>
            {
                p.GetStage(area, 1).status = p.GetStage(area, last).status = (int)StageStatus.Open;
                p.Units.ForEach(u => u.count = 100);
            }, false, "Unit00004", "Unit00005", "Unit00006");
            Assert.True(BattleTests.StartStage(BattleTests.SelectArea(area)[last - 1]));
            Assert.True(BattleTests.Play(() => Active(DownloadScenes.Ending), 60 * 600));
            Assert.Null(Dialog());

            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home) && Dialog() != null, 3600));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<CommonDialogSetter>());
            Assert.Equal("エンディング", ((Text)Dialog().Get("body")).text);
            ClickDialog(0);
            HostPlayer.Step(120);
            Assert.Null(Dialog());
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Support_links_open_the_url_the_mail_with_the_player_details_and_the_escaped_tweet()
        {
            HomeTests.AtHome();
            Assert.True(HostPlayer.Press("HelpButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<OpenURL>() != null, 600));
            foreach (string button in new[] { "FaqButton", "ContactButton", "TweetButton" }) Assert.True(HostPlayer.Press(button));

            Assert.Equal(DownloadScenes.FaqUrl, HostPlayer.OpenedUrls[0]);
            string mail = Uri.UnescapeDataString(HostPlayer.OpenedUrls[1]);
            Assert.StartsWith("mailto:support@contact-desk.example?subject=【タケクエ】お問い合わせ&body=", mail);
            Assert.Contains("UserID : " + Save.serverDataUser.user_id + "\nOS : " + SystemInfo.operatingSystem + "\nVersion : " + Application.version
                + "\nDeviceName : " + SystemInfo.deviceModel + "\n", mail);
            Assert.Equal("http://twitter.com/intent/tweet?text=" + Uri.EscapeDataString("ヘルプ").Replace("%20", "+") + "+%26+test%0A%0A%23" + Uri.EscapeDataString("タグ"),
                HostPlayer.OpenedUrls[2]);
        }
    }
}
