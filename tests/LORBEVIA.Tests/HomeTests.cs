using System;
using System.Linq;
using LORBEVIA.Host;
using LORBEVIA.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class HomeTests
    {
        private static bool Idle() { return !InteractableCanvasController.Instance.IsInteractableCanvas; }

        /// <summary>The title's tap: a player who has played the tutorial goes home.</summary>
        internal static void GoHome()
        {
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title) && Idle(), 3600));
            Assert.True(HostPlayer.Press("TitleButton"));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home) && Idle(), 3600));
        }

        /// <summary>
        /// A new player whose device's save says the tutorial is played, whose server state is edited (its notices read
        /// unless told), started again and tapped from the title to home.
        /// </summary>
        internal static GameServerPlayer AtHome(Action<GameServerPlayer> edit = null, bool read = true, bool debugBuild = false)
        {
            var server = Instance;
            string dir = NewPlayer(debugBuild: debugBuild);
            Save.isFinishTutorial = true;
            GameData.Instance.GetSaveLoadManager().Save();
            var player = server.FindPlayer(Save.serverDataUser.user_id);
            lock (server.SyncRoot)
            {
                if (read) player.OpenedInformationIds.UnionWith(server.Master.informations.Select(i => i.information_id));
                if (edit != null) edit(player);
            }
            Scenes.Boot(dir, debugBuild);
            if (debugBuild)
            {
                HostPlayer.Step();
                HostPlayer.Click("ゲーム開始");
            }
            GoHome();
            if (!read) return player;
            HostPlayer.Step(10);
            Assert.Null(Find<NoticeDialogManager>());
            return player;
        }

        /// <summary>Presses a button that adds a scene over home, then the scene's close button.</summary>
        internal static void OpenAndClose(string button, string scene)
        {
            Assert.True(HostPlayer.Press(button));
            Assert.True(HostPlayer.RunUntil(() => BattleTests.Loaded(scene) && Idle(), 600));
            HostPlayer.Step();
            Assert.True(HostPlayer.Press("CloseButton"));
            Assert.True(HostPlayer.RunUntil(() => !BattleTests.Loaded(scene), 600));
        }

        /// <summary>The notice shown, once it is open; its title.</summary>
        private static string ShownNotice()
        {
            Assert.True(HostPlayer.RunUntil(() => Find<NoticeDialogManager>() != null && Idle(), 3600));
            HostPlayer.Step(5);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<NoticeDialogManager>());
            return ((Text)Find<NoticeDialogManager>().Get("title")).text;
        }

        private static void CloseNotice()
        {
            Assert.True(HostPlayer.Press("CloseButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<NoticeDialogManager>() == null, 600));
        }

        [Fact]
        public void Home_shows_each_unread_notice_and_applies_its_items_and_the_menu_lists_all_again()
        {
            int resume = 0, gold = 0;
            AtHome(p => { resume = p.GetItemCount(GameServer.ItemResume); gold = p.GetItemCount(GameServer.ItemGold); }, read: false);

            Assert.Equal("ようこそ", ShownNotice());
            Assert.Equal(resume + 5, Find<GachaTicketHolder>().NormalTicketCount);
            CloseNotice();
            Assert.Equal("メンテナンスのお詫び", ShownNotice());
            Assert.Equal(gold + 100, Item("ITEM_GOLD"));
            CloseNotice();
            HostPlayer.Step(30);
            Assert.Null(Find<NoticeDialogManager>());

            Assert.True(HostPlayer.Press("InformationButton"));
            Assert.Equal("ようこそ", ShownNotice());
            Assert.Equal(resume + 5, Item("ITEM_RESUME"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Home_menu_leads_back_to_the_title_whose_tap_goes_home_again()
        {
            AtHome();
            Assert.True(HostPlayer.Press("BackToTitleButton"));
            GoHome();
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Complete_form_leads_to_the_perfect_exchange_which_applies_its_answer()
        {
            var player = AtHome(p => p.AddItem(GameServer.ItemGold, 3000 - p.GetItemCount(GameServer.ItemGold)));
            Assert.True(HostPlayer.Press("CompleteFormButton"));
            Assert.Contains("3000", ((Text)Dialog().Get("body")).text);
            ClickDialog(1);
            ClickDialog(1);
            lock (Instance.SyncRoot) player.User.is_special = 1;    // a special player: the last dialog starts the special download (no bundles here)
            Instance.BundleFolder = null;
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null && Idle(), 600));
            Assert.Equal("コンプリート達成", ((Text)Dialog().Get("header")).text);
            Assert.True(GameData.Instance.IsPerfect());
            Assert.Equal(0, Item("ITEM_GOLD"));
            Assert.Equal(9, Save.serverDataUnits.Count(u => u.count == 100));
            ClickDialog(0);
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null && Idle(), 3600));
            Assert.Equal("ダウンロードエラー", ((Text)Dialog().Get("header")).text);
            ClickDialog(0);

            Assert.True(HostPlayer.Press("CompleteFormButton"));
            ClickDialog(1);
            Assert.Equal("すでに交換済みです。", ((Text)Dialog().Get("body")).text);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Without_enough_gold_the_form_leads_to_the_shop_which_asks_the_age_and_sends_it_only_when_confirmed()
        {
            var player = AtHome();
            Assert.True(HostPlayer.Press("CompleteFormButton"));
            ClickDialog(1);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => BattleTests.Loaded(HomeScenes.AgeVerfication) && Find<AgeVerficationWindow>() != null && Idle(), 600));
            Assert.True(BattleTests.Loaded(HomeScenes.Shop));
            Assert.False(GameData.Instance.IsPerfect());

            Assert.True(HostPlayer.Press("Age15Button"));
            ClickDialog(0);
            HostPlayer.Step(30);
            Assert.Equal(-1, player.User.age);
            Assert.False(UserDataHolder.Instance.IsAgeConfirmed);

            Assert.True(HostPlayer.Press("Age20Button"));
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => !BattleTests.Loaded(HomeScenes.AgeVerfication), 600));
            Assert.True(UserDataHolder.Instance.IsAgeConfirmed);
            Assert.Equal(20, Save.serverDataUser.age);
            Assert.Equal(20, player.User.age);

            Assert.True(HostPlayer.Press("CloseButton"));
            Assert.True(HostPlayer.RunUntil(() => !BattleTests.Loaded(HomeScenes.Shop), 600));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Collection_lays_out_every_unit_sorts_them_shows_one_on_click_and_leads_home()
        {
            AtHome(p => p.Units = new System.Collections.Generic.List<ServerDataBaseFormat.UnitData>
            {
                new ServerDataBaseFormat.UnitData { unit_id = "Unit00001", count = 3 },
                new ServerDataBaseFormat.UnitData { unit_id = "Unit00005", count = 1 },
            });
            Assert.True(HostPlayer.Press("CollectionButton"));
            Assert.True(HostPlayer.RunUntil(() => Active(HomeScenes.Collection) && Idle(), 3600));
            HostPlayer.Step();
            Func<CollectionUnitButton[]> grid = () => Find<CollectionViewer>().transform.Find("Grid").GetComponentsInChildren<CollectionUnitButton>();
            Func<CollectionUnitButton, string> level = b => ((Text)b.Get("levelText")).text;
            Assert.Equal(9, grid().Length);
            Assert.Equal(7, grid().Count(b => b.IsLocked));
            Assert.Equal("@2", level(grid().Single(b => b.UnitID == "Unit00001")));
            Assert.Equal("\\", level(grid().Single(b => b.UnitID == "Unit00005")));

            foreach (string[] presses in new[] { new[] { "SortTypePrevButton", "SortTypePrevButton" }, new[] { "SortOrderButton" } })    // by attack, then the other order
            {
                foreach (string button in presses) Assert.True(HostPlayer.Press(button));
                var order = grid();
                Assert.False(order[0].IsLocked || order[1].IsLocked);
                Assert.All(order, b => Assert.Equal(b.Condition.Attack.ToString(), level(b)));
            }
            Assert.True(grid()[0].Condition.Attack > grid()[1].Condition.Attack);

            Assert.True(HostPlayer.Press("Unit1(Clone)"));    // Unit00001's rarity
            var detail = Find<CollectionUnitDetail>();
            Assert.Equal("見習い剣士", ((Text)detail.Get("nameText")).text);
            Assert.Equal("攻撃力 " + grid().Single(b => b.UnitID == "Unit00001").Condition.Attack, ((Text)detail.Get("attackText")).text);
            Assert.True(HostPlayer.Press("DetailCloseButton"));
            Assert.False(detail.gameObject.activeSelf);

            Assert.True(HostPlayer.Press("HomeButton"));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home) && Idle(), 3600));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Home_buttons_lead_to_each_screen_and_the_windows_over_home_close()
        {
            AtHome();
            OpenAndClose("OptionButton", OptionScenes.Option);
            OpenAndClose("HelpButton", DownloadScenes.Help);
            foreach (string scene in new[] { BattleScenes.StageSelect, GachaScenes.Gacha })
            {
                Assert.True(HostPlayer.Press(scene + "Button"));
                Assert.True(HostPlayer.RunUntil(() => Active(scene) && Idle(), 3600));
                Scenes.Boot(HostPlayer.PersistentDataPath);
                GoHome();
            }
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Home_wakes_the_purchaser_plays_its_bgm_and_flicks_the_gacha_pane()
        {
            AtHome();
            Assert.True(Find<Purchaser>().IsInitialized());
            Assert.Equal(HomeScenes.HomeBgm, BGMPlayer.Instance.CurrentClipName);
            FlickGachaPane();
        }

        [Fact]
        public void After_a_shop_visit_home_s_panes_still_flick()
        {
            AtHome();
            OpenAndClose("ShopButton", HomeScenes.Shop);
            FlickGachaPane();
            Assert.Empty(HostPlayer.Exceptions);
        }

        /// <summary>Drags home's gacha pane left, then right: it moves one pane each way.</summary>
        private static void FlickGachaPane()
        {
            var view = ((MoveUnit[])Find<HomeGachaViewer>().Get("gachaViewList"))[1];
            float x = view.transform.localPosition.x;
            foreach (var (from, to, moved) in new[] { (500f, 300f, x - 720), (300f, 500f, x) })
            {
                HostPlayer.SetMouse(new Vector3(from, 500), true);
                HostPlayer.Step();
                HostPlayer.SetMouse(new Vector3((from * 9 + to) / 10, 500), true);
                HostPlayer.Step();
                HostPlayer.SetMouse(new Vector3(to, 500), false);
                Assert.True(HostPlayer.RunUntil(() => Mathf.Approximately(view.transform.localPosition.x, moved) && !view.IsOnAnimation, 600));
            }
        }
    }
}
