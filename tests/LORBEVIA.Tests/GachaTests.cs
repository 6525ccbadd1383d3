using System;
using System.Linq;
using System.Reflection;
using LORBEVIA.Host;
using LORBEVIA.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LORBEVIA.Tests.BattleTests;
using Xunit;
using static LORBEVIA.ServerDataBaseFormat;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class GachaTests
    {
        private static GachaResultHolder Results { get { return GachaResultHolder.Instance; } }

        /// <summary>A new player (the server state edited, if told) at home presses the gacha's button.</summary>
        private static GameServerPlayer ToGacha(GameServer server, Action<GameServerPlayer> edit = null)
        {
            HomeTests.AtHome(edit);
            Press("GachaButton");
            Assert.True(HostPlayer.RunUntil(() => Active(GachaScenes.Gacha), 3600));
            return server.FindPlayer(Save.serverDataUser.user_id);
        }

        private static void Press(string button)
        {
            Assert.True(HostPlayer.Press(button));
            HostPlayer.Step();
        }

        private static string Text(object owner, string field) { return ((Text)owner.Get(field)).text; }

        /// <summary>Runs the draw's production (the scene GachaSceneSelector picked) by the frames until the result list is up.</summary>
        private static string ProductionToResultList()
        {
            string production = null;
            Assert.True(HostPlayer.RunUntil(() =>
            {
                string scene = SceneManager.GetActiveScene().name;
                if (scene.StartsWith("GachaRare") || scene == GachaScenes.Normal) production = scene;
                return Active(GachaScenes.Result);
            }, 60 * 120));
            HostPlayer.Step(2);
            return production;
        }

        private static void Back()
        {
            Press("Back");
            Assert.True(HostPlayer.RunUntil(() => Active(GachaScenes.Gacha), 3600));
        }

        [Fact]
        public void Free_draw_spends_resume_tickets_saves_the_lots_plays_each_unit_and_lists_new_units_and_refunds_whose_lines_open_the_detail()
        {
            var server = Instance;
            var player = ToGacha(server);
            lock (server.SyncRoot)
            {
                server.Random = new System.Random(3);
                player.Units.Add(new UnitData { unit_id = "Unit00001", count = 100 });    // at the limit: a draw of it is refunded
            }
            var digits = (GameObject[])Find<GachaFreeCountSetter>().Get("numberObjects");
            Assert.Equal(new[] { "Number1", "Number0" }, digits.Select(d => d.GetComponent<Image>().sprite.name));

            int products = 0;
            SceneManager.sceneLoaded += (scene, mode) => products += scene.name == GachaScenes.UnitProduct ? 1 : 0;
            Press("FreeGachaButton");
            Assert.Equal("10回まわします", Text(Dialog(), "body"));
            ClickDialog(1);
            string production = ProductionToResultList();
            Assert.Equal(10, Results.LotData.Length);
            Assert.All(Results.LotData, l => Assert.Contains(Results.ResultData, r => r.unitID == l.unitID));
            Assert.Equal(GachaScenes.Production(Results.ResultData.Max(r => r.rarity), true), production);
            Assert.Equal(Results.LotData.Count(l => l.unitID != "Unit00000"), products);
            int refunds = Results.ResultData.Sum(r => r.refunds);
            Assert.True(refunds > 0 && Results.ResultData.Any(r => r.isNew));
            Assert.Equal(refunds, GachaTicketHolder.Instance.NormalTicketCount);
            Assert.Equal(player.GetItemCount(GameServer.ItemResume), Item(GameServer.ItemResume));
            Assert.All(Results.ResultData, r => Assert.Equal(r.count, Save.serverDataUnits.Single(u => u.unit_id == r.unitID).count));

            var details = UnityEngine.Object.FindObjectsOfType<GachaResultUnitDetail>();
            Assert.Equal(Results.ResultData.Length, details.Length);
            Assert.Equal(Results.ResultData.Count(r => r.isNew), details.Count(d => ((Text)d.Get("newText")).gameObject.activeSelf || Text(d, "levelFromText") == "?"));
            var refundDialog = Assert.IsType<ScrollDialogSetter>(Dialog());
            Assert.Equal("ITEM_RESUME × " + refunds, refundDialog.GetComponentsInChildren<Text>().Last().text);
            ClickDialog(0);
            Press("GachaResultUnitDetail(Clone)");
            var unitDetail = Find<CollectionUnitDetail>();
            Assert.Equal(Text(UnityEngine.Object.FindObjectsOfType<GachaResultUnitDetail>().Last(), "nameText"), Text(unitDetail, "nameText"));
            Press("DetailCloseButton");
            Assert.Null(Find<CollectionUnitDetail>());
            Back();
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Paid_draw_checks_the_gold_spends_it_on_gacha_1_then_offers_the_shop_for_want_of_gold()
        {
            var server = Instance;
            var player = ToGacha(server);
            int consume = (int)typeof(GachaManager).GetField("PaidTicketConsumeCount", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(consume, GameData.Instance.GetRequiredGachaGoldCount());
            Assert.Equal(consume, GachaTicketHolder.Instance.PaidTicketCount);

            Press("PaidGachaButton");
            Assert.Equal("金竹" + consume + "個で1回まわします", Text(Dialog(), "body"));
            ClickDialog(1);
            Assert.Equal(GachaScenes.Production(Results.ResultData.Max(r => r.rarity), false), ProductionToResultList());
            Assert.Single(Results.LotData);
            Assert.Equal(0, GachaTicketHolder.Instance.PaidTicketCount);
            Assert.Equal(0, player.GetItemCount(GameServer.ItemGold));
            Assert.Null(Dialog());
            Back();

            Press("PaidGachaButton");
            Assert.Equal("金竹が足りません。ショップへ移動しますか？", Text(Dialog(), "body"));
            ClickDialog(0);
            HostPlayer.Step(10);
            Assert.Null(Dialog());
            Assert.False(Loaded(ShopScenes.Shop));
            Press("PaidGachaButton");
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => Loaded(ShopScenes.Shop) && Find<ShopWindow>() != null, 600));
            Assert.True(Active(GachaScenes.Gacha));
            Assert.Equal(1, player.Units.Sum(u => u.count));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Paid_draw_of_ten_with_enough_gold_charges_ten_times_and_lists_ten_results()
        {
            var player = ToGacha(Instance, p => p.AddItem(GameServer.ItemGold, 10 * GachaScenes.PaidGold - p.GetItemCount(GameServer.ItemGold)));
            Press("PaidGacha10Button");
            Assert.Equal("金竹" + 10 * GachaScenes.PaidGold + "個で10回まわします", Text(Dialog(), "body"));
            ClickDialog(1);
            string production = ProductionToResultList();
            Assert.Equal(GachaScenes.Production(Results.ResultData.Max(r => r.rarity), true), production);
            Assert.Equal(10, Results.LotData.Length);
            Assert.Equal((0, 0), (GachaTicketHolder.Instance.PaidTicketCount, player.GetItemCount(GameServer.ItemGold)));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Paid_draw_whose_server_price_exceeds_the_gold_offers_the_shop_and_ends_the_connecting()
        {
            var server = Instance;
            var cost = server.Master.gachas.Single(g => g.gacha_id == "1").cost;
            lock (server.SyncRoot) cost.count = GachaScenes.PaidGold + 100;    // the player's 300 gold pass the Button's check, not the price
            try
            {
                ToGacha(server);
                Press("PaidGachaButton");
                Assert.Equal("金竹400個で1回まわします", Text(Dialog(), "body"));
                ClickDialog(1);
                HostPlayer.Step(10);
                Assert.Equal("金竹が足りません。ショップへ移動しますか？", Text(Dialog(), "body"));
                Assert.False(InteractableCanvasController.Instance.IsConnecting);
            }
            finally
            {
                lock (server.SyncRoot) cost.count = GachaScenes.PaidGold;
            }
        }

        [Fact]
        public void Global_menu_leads_from_the_gacha_home()
        {
            ToGacha(Instance);
            Press("HomeButton");
            Assert.True(HostPlayer.RunUntil(() => Active(TitleScenes.Home), 3600));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Service_draw_plays_the_ad_draws_one_free_unit_and_the_button_waits_until_the_next_day()
        {
            var server = Instance;
            var player = ToGacha(server);
            var checker = Find<ServiceGachaChecker>();
            Assert.True(((Button)checker.Get("lotteryServiceButton")).gameObject.activeSelf);

            Press("ServiceGachaButton");
            ClickDialog(1);
            ProductionToResultList();
            Assert.Contains("#OnFinishPlaying", MovieReward.Instance.GetLog());
            Assert.Single(Results.LotData);
            Assert.Equal((10, 300), (Item(GameServer.ItemResume), Item(GameServer.ItemGold)));
            Assert.Equal(GameServer.FormatTime(player.ServiceLastAt), GameServer.FormatTime(DateTime.FromBinary(Save.serviceGachaLastAt)));
            Assert.True(DateTime.Now - player.ServiceLastAt < TimeSpan.FromMinutes(1));

            Back();
            checker = Find<ServiceGachaChecker>();
            HostPlayer.Step();
            Assert.False(((Button)checker.Get("lotteryServiceButton")).gameObject.activeSelf);
            Assert.Equal("あと23時間59分", Text(checker, "serviceGachaWaitTimeText"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Odds_list_each_ratio_of_the_gacha_and_its_units_by_position_and_close_by_their_button()
        {
            ToGacha(Instance);
            Press("GachaDetailButton");
            var odds = Find<GachaTableViewer>();
            var ratios = ((Transform)odds.Get("ratioViewParent")).GetComponentsInChildren<LineContentsSetter>();
            var gacha = Save.serverDataMasterGachas.Single(g => g.gacha_id == "0");
            Assert.Equal(gacha.ratios.Select(r => r.category + " " + r.ratio.ToString("f5") + "%"), ratios.Select(l => l.Header.text + " " + l.Contents.text));
            var lines = ((Transform)odds.Get("unitListViewParent")).GetComponentsInChildren<Text>().Where(t => t.GetComponent<LineContentsSetter>() == null && t.text != "");
            var expected = gacha.ratios.SelectMany(r => new[] { r.category }.Concat(Save.serverDataMasterUnits.Where(u => u.rarity == r.rarity).Select(u => u.name)));
            Assert.Equal(expected, lines.Select(t => t.text));
            Assert.True(TouchControlManager.Instance.IsDisableTouchControl);
            Press("GachaDetailCloseButton");
            Assert.False(odds.gameObject.activeSelf || TouchControlManager.Instance.IsDisableTouchControl);
        }

        [Fact]
        public void Draw_of_misses_only_goes_to_the_normal_production_and_the_nothing_message_and_then_tickets_want()
        {
            var server = Instance;
            var gacha = server.Master.gachas.Single(g => g.gacha_id == "0");
            var ratios = gacha.ratios;
            lock (server.SyncRoot) gacha.ratios = new System.Collections.Generic.List<MasterGachaRatioData> { new MasterGachaRatioData { category = "ハズレ", rarity = 0, ratio = 1f } };
            try
            {
                ToGacha(server);
                Press("FreeGachaButton");
                ClickDialog(1);
                Assert.Equal(GachaScenes.Normal, ProductionToResultList());
                Assert.Equal(Enumerable.Repeat("Unit00000", 10), Results.LotData.Select(l => l.unitID));
                Assert.False(Results.IsExistUnitData());
                Assert.Equal(0, Item(GameServer.ItemResume));
                Assert.Equal("残念、すべてハズレでした。", Text(Dialog(), "body"));
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<GachaResultUnitDetail>());
                ClickDialog(0);
                Back();

                Press("FreeGachaButton");
                Assert.Equal("ガチャチケットが足りません。", Text(Dialog(), "body"));
                ClickDialog(0);
                Assert.True(Active(GachaScenes.Gacha));
            }
            finally
            {
                lock (server.SyncRoot) gacha.ratios = ratios;
            }
        }
    }
}
