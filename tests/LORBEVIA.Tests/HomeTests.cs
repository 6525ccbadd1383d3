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

        private static void GoHome()
        {
            SceneSequencer.Instance.StartChangeScene(Inspector.SceneList(TitleScenes.Home));
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home) && Idle(), 3600));
        }

        /// <summary>A new player whose notices are read and whose server state is edited, logged in again and at home.</summary>
        private static GameServerPlayer AtHome(Action<GameServerPlayer> edit = null)
        {
            var server = Instance;
            string dir = NewPlayer();
            var player = server.FindPlayer(Save.serverDataUser.user_id);
            lock (server.SyncRoot)
            {
                player.OpenedInformationIds.UnionWith(server.Master.informations.Select(i => i.information_id));
                if (edit != null) edit(player);
            }
            Scenes.Boot(dir);
            Assert.True(HostPlayer.RunUntil(() => Active(Scenes.Title), 3600));
            GoHome();
            HostPlayer.Step(10);
            Assert.Null(Find<NoticeDialogManager>());
            return player;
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
            Find<NoticeDialogManager>().transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(HostPlayer.RunUntil(() => Find<NoticeDialogManager>() == null, 600));
        }

        [Fact]
        public void Home_shows_each_unread_notice_and_applies_its_items_and_the_menu_lists_all_again()
        {
            NewPlayer();
            int resume = Item("ITEM_RESUME"), gold = Item("ITEM_GOLD"), updates = 0;
            SceneSequencer.Instance.StartChangeScene(Inspector.SceneList(TitleScenes.Home));
            Assert.True(HostPlayer.RunUntil(() => Find<GachaTicketHolder>() != null, 3600));
            Find<GachaTicketHolder>().onTicketCountUpdate += () => updates++;

            Assert.Equal("ようこそ", ShownNotice());
            Assert.Equal(resume + 5, Find<GachaTicketHolder>().NormalTicketCount);
            Assert.Equal(1, updates);
            CloseNotice();
            Assert.Equal("メンテナンスのお詫び", ShownNotice());
            Assert.Equal(gold + 100, Item("ITEM_GOLD"));
            CloseNotice();
            HostPlayer.Step(30);
            Assert.Null(Find<NoticeDialogManager>());

            Find<MenuManager>().ShowInfomation();
            Assert.Equal("ようこそ", ShownNotice());
            Assert.Equal(resume + 5, Item("ITEM_RESUME"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Age_is_sent_only_when_confirmed_and_applied_to_the_save()
        {
            var server = Instance;
            NewPlayer();
            SceneSequencer.AddScene(HomeScenes.AgeVerfication);
            Assert.True(HostPlayer.RunUntil(() => Find<AgeVerficationWindow>() != null && Idle(), 3600));
            bool finished = false;
            AgeVerficationWindow.onFinished = () => finished = true;

            Find<AgeVerficationWindow>().SetAge(17);
            ClickDialog(0);
            HostPlayer.Step(30);
            Assert.Equal(-1, server.FindPlayer(Save.serverDataUser.user_id).User.age);
            Assert.False(UserDataHolder.Instance.IsAgeConfirmed);

            Find<AgeVerficationWindow>().SetAge(20);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => finished, 600));
            Assert.True(UserDataHolder.Instance.IsAgeConfirmed);
            Assert.Equal(20, Save.serverDataUser.age);
            Assert.Equal(20, server.FindPlayer(Save.serverDataUser.user_id).User.age);
            Assert.True(HostPlayer.RunUntil(() => Find<AgeVerficationWindow>() == null, 600));
            Assert.Null(AgeVerficationWindow.onFinished);
        }

        [Fact]
        public void Complete_form_leads_to_the_perfect_exchange_which_applies_its_answer()
        {
            AtHome(p => p.AddItem(GameServer.ItemGold, 3000 - p.GetItemCount(GameServer.ItemGold)));
            Find<CompleteFormManager>().CreateFirstDialog();
            Assert.Contains("3000", ((Text)Dialog().Get("body")).text);
            ClickDialog(1);
            ClickDialog(1);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null && Idle(), 600));
            Assert.Equal("コンプリート達成", ((Text)Dialog().Get("header")).text);
            Assert.True(GameData.Instance.IsPerfect());
            Assert.Equal(0, Item("ITEM_GOLD"));
            Assert.Equal(6, Save.serverDataUnits.Count(u => u.count == 100));
            ClickDialog(0);

            Find<CompleteFormManager>().CreateFirstDialog();
            ClickDialog(1);
            Assert.Equal("すでに交換済みです。", ((Text)Dialog().Get("body")).text);
        }

        [Fact]
        public void Without_enough_gold_nothing_is_sent_and_the_form_leads_to_the_shop()
        {
            AtHome();
            bool called = false;
            Find<HomeGachaViewer>().onSendPerfectCallback += ok => called = true;
            Find<HomeGachaViewer>().SendPerfect();
            HostPlayer.Step(30);
            Assert.False(called);
            Assert.Null(Dialog());

            Find<CompleteFormManager>().CreateFirstDialog();
            ClickDialog(1);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName(HomeScenes.Shop).isLoaded, 600));
            Assert.False(GameData.Instance.IsPerfect());
        }

        [Fact]
        public void Collection_lays_out_every_unit_sorts_them_and_shows_one_on_click()
        {
            NewPlayer();
            Save.serverDataUnits = new System.Collections.Generic.List<ServerDataBaseFormat.UnitData>
            {
                new ServerDataBaseFormat.UnitData { unit_id = "Unit00001", count = 3 },
                new ServerDataBaseFormat.UnitData { unit_id = "Unit00005", count = 1 },
            };
            SceneSequencer.AddScene(HomeScenes.Collection);
            Assert.True(HostPlayer.RunUntil(() => Find<CollectionViewer>() != null && Idle(), 3600));
            HostPlayer.Step();
            Func<CollectionUnitButton[]> grid = () => Find<CollectionViewer>().transform.Find("Grid").GetComponentsInChildren<CollectionUnitButton>();
            Func<CollectionUnitButton, string> level = b => ((Text)b.Get("levelText")).text;
            Assert.Equal(6, grid().Length);
            Assert.Equal(4, grid().Count(b => b.IsLocked));
            Assert.Equal("@2", level(grid().Single(b => b.UnitID == "Unit00001")));
            Assert.Equal("\\", level(grid().Single(b => b.UnitID == "Unit00005")));

            var sort = Find<CollectionSortViewer>();
            foreach (Action change in new Action[] { () => sort.ChangeSortType(-2), () => sort.ChangeSortOrder(1) })
            {
                change();
                var order = grid();
                Assert.False(order[0].IsLocked || order[1].IsLocked);
                Assert.All(order, b => Assert.Equal(b.Condition.Attack.ToString(), level(b)));
            }
            Assert.True(grid()[0].Condition.Attack > grid()[1].Condition.Attack);

            var unit = grid().Single(b => b.UnitID == "Unit00001");
            unit.OnClick();
            var detail = Find<CollectionUnitDetail>();
            Assert.Equal("見習い剣士", ((Text)detail.Get("nameText")).text);
            Assert.Equal("攻撃力 " + unit.Condition.Attack, ((Text)detail.Get("attackText")).text);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Home_menu_wakes_the_purchaser_plays_its_bgm_and_flicks_the_gacha_pane()
        {
            AtHome();
            Assert.True(Find<Purchaser>().IsInitialized());
            Assert.Equal(HomeScenes.HomeBgm, BGMPlayer.Instance.CurrentClipName);
            Save.serverDataUser.is_special = 1;
            UserDataHolder.Instance.IsSpecialMode = true;
            HomeBGMPlayer.Play();
            Assert.Equal(HomeScenes.SpecialHomeBgm, BGMPlayer.Instance.CurrentClipName);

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
