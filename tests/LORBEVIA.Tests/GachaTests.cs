using System;
using System.Linq;
using System.Reflection;
using LORBEVIA.Host;
using LORBEVIA.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.ServerDataBaseFormat;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class GachaTests
    {
        private static GachaResultHolder Results { get { return GachaResultHolder.Instance; } }

        private static GameServerPlayer ToGacha(GameServer server)
        {
            SceneSequencer.Instance.StartChangeScene(Inspector.SceneList(GachaScenes.Gacha));
            Assert.True(HostPlayer.RunUntil(() => Active(GachaScenes.Gacha), 3600));
            return server.FindPlayer(Save.serverDataUser.user_id);
        }

        private static void Press(string button)
        {
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
            HostPlayer.Step();
        }

        private static string Text(object owner, string field) { return ((Text)owner.Get(field)).text; }

        /// <summary>Runs until the production scene that GachaSceneSelector picked is up; its timeline loader.</summary>
        private static GachaTimelineSceneLoader Production()
        {
            Assert.True(HostPlayer.RunUntil(() => Find<GachaTimelineSceneLoader>() != null && Dialog() == null && !SceneSequencer.Instance.IsLoading, 3600));
            return Find<GachaTimelineSceneLoader>();
        }

        [Fact]
        public void Free_draw_spends_resume_tickets_saves_the_lots_and_lists_new_units_and_refunds()
        {
            var server = Instance;
            NewPlayer();
            var player = ToGacha(server);
            lock (server.SyncRoot)
            {
                server.Random = new System.Random(3);
                player.Units.Add(new UnitData { unit_id = "Unit00001", count = 100 });    // at the limit: a draw of it is refunded
            }
            var digits = (GameObject[])Find<GachaFreeCountSetter>().Get("numberObjects");
            Assert.Equal(new[] { "Number1", "Number0" }, digits.Select(d => d.GetComponent<Image>().sprite.name));

            var manager = Find<GachaManager>();
            int shortage = 0;
            manager.onShortageResume.AddListener(() => shortage++);
            manager.Lottery(11);
            Assert.Equal(1, shortage);

            Press("FreeGachaButton");
            Assert.Equal("10回まわします", Text(Dialog(), "body"));
            ClickDialog(1);
            var timeline = Production();
            Assert.Equal(10, Results.LotData.Length);
            Assert.All(Results.LotData, l => Assert.Contains(Results.ResultData, r => r.unitID == l.unitID));
            Assert.Equal(GachaScenes.Production(Results.ResultData.Max(r => r.rarity), true), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            int refunds = Results.ResultData.Sum(r => r.refunds);
            Assert.True(refunds > 0 && Results.ResultData.Any(r => r.isNew));
            Assert.Equal(refunds, GachaTicketHolder.Instance.NormalTicketCount);
            Assert.Equal(player.GetItemCount(GameServer.ItemResume), Item(GameServer.ItemResume));
            Assert.All(Results.ResultData, r => Assert.Equal(r.count, Save.serverDataUnits.Single(u => u.unit_id == r.unitID).count));

            timeline.OnControlTimeStart();
            Assert.True(HostPlayer.RunUntil(() => Active(GachaScenes.Result) && Dialog() != null, 3600));
            var details = UnityEngine.Object.FindObjectsOfType<GachaResultUnitDetail>();
            Assert.Equal(Results.ResultData.Length, details.Length);
            Assert.Equal(Results.ResultData.Count(r => r.isNew), details.Count(d => ((Text)d.Get("newText")).gameObject.activeSelf || Text(d, "levelFromText") == "?"));
            var refundDialog = Assert.IsType<ScrollDialogSetter>(Dialog());
            Assert.Equal("ITEM_RESUME × " + refunds, refundDialog.GetComponentsInChildren<Text>().Last().text);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Paid_draw_checks_the_gold_spends_it_on_gacha_1_then_raises_the_gold_shortage_and_sends_nothing()
        {
            var server = Instance;
            NewPlayer();
            var player = ToGacha(server);
            int consume = (int)typeof(GachaManager).GetField("PaidTicketConsumeCount", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(consume, GameData.Instance.GetRequiredGachaGoldCount());
            Assert.Equal(consume, GachaTicketHolder.Instance.PaidTicketCount);

            Press("PaidGachaButton");
            Assert.Equal("金竹" + consume + "個で1回まわします", Text(Dialog(), "body"));
            ClickDialog(1);
            Production();
            Assert.Single(Results.LotData);
            Assert.Equal(0, GachaTicketHolder.Instance.PaidTicketCount);
            Assert.Equal(0, player.GetItemCount(GameServer.ItemGold));

            ToGacha(server);
            int shortage = 0, gold = 0;
            Find<GachaTicketsChecker>().onTicketsShortage.AddListener(() => shortage++);
            Find<GachaManager>().onShortageGold.AddListener(() => gold++);
            Press("PaidGachaButton");
            Find<GachaManager>().LotteryPurchase(1);
            HostPlayer.Step(10);
            Assert.Equal((1, 1), (shortage, gold));
            Assert.Null(Dialog());
            Assert.True(Active(GachaScenes.Gacha));
            Assert.Equal(1, player.Units.Sum(u => u.count));
        }

        [Fact]
        public void Service_draw_plays_the_ad_draws_one_free_unit_and_the_button_waits_until_the_next_day()
        {
            var server = Instance;
            NewPlayer();
            var player = ToGacha(server);
            var checker = Find<ServiceGachaChecker>();
            Assert.True(((Button)checker.Get("lotteryServiceButton")).gameObject.activeSelf);

            Press("ServiceGachaButton");
            ClickDialog(1);
            Production();
            Assert.Contains("#OnFinishPlaying", MovieReward.Instance.GetLog());
            Assert.Single(Results.LotData);
            Assert.Equal((10, 300), (Item(GameServer.ItemResume), Item(GameServer.ItemGold)));
            Assert.Equal(GameServer.FormatTime(player.ServiceLastAt), GameServer.FormatTime(DateTime.FromBinary(Save.serviceGachaLastAt)));
            Assert.True(DateTime.Now - player.ServiceLastAt < TimeSpan.FromMinutes(1));

            ToGacha(server);
            checker = Find<ServiceGachaChecker>();
            HostPlayer.Step();
            Assert.False(((Button)checker.Get("lotteryServiceButton")).gameObject.activeSelf);
            Assert.Equal("あと23時間59分", Text(checker, "serviceGachaWaitTimeText"));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Odds_list_each_ratio_of_the_gacha_and_its_units_by_position()
        {
            NewPlayer();
            ToGacha(Instance);
            Press("GachaDetailButton");
            var odds = Find<GachaTableViewer>();
            var ratios = ((Transform)odds.Get("ratioViewParent")).GetComponentsInChildren<LineContentsSetter>();
            var gacha = Save.serverDataMasterGachas.Single(g => g.gacha_id == "0");
            Assert.Equal(gacha.ratios.Select(r => r.category + " " + r.ratio.ToString("f5") + "%"), ratios.Select(l => l.Header.text + " " + l.Contents.text));
            var lines = ((Transform)odds.Get("unitListViewParent")).GetComponentsInChildren<Text>().Where(t => t.GetComponent<LineContentsSetter>() == null && t.text != "");
            var expected = gacha.ratios.SelectMany(r => new[] { r.category }.Concat(Save.serverDataMasterUnits.Where(u => u.rarity == r.rarity).Select(u => u.name)));
            Assert.Equal(expected, lines.Select(t => t.text));
        }

        [Fact]
        public void Draw_of_misses_only_goes_to_the_normal_production_and_the_nothing_message()
        {
            var server = Instance;
            var gacha = server.Master.gachas.Single(g => g.gacha_id == "0");
            var ratios = gacha.ratios;
            lock (server.SyncRoot) gacha.ratios = new System.Collections.Generic.List<MasterGachaRatioData> { new MasterGachaRatioData { category = "ハズレ", rarity = 0, ratio = 1f } };
            try
            {
                NewPlayer();
                ToGacha(server);
                Find<GachaManager>().Lottery(2);
                var timeline = Production();
                Assert.True(Active(GachaScenes.Normal));
                timeline.OnControlTimeStart();
                Assert.Equal(new[] { "Unit00000", "Unit00000" }, Results.LotData.Select(l => l.unitID));
                Assert.False(Results.IsExistUnitData());
                Assert.Equal(8, Item(GameServer.ItemResume));
                Assert.True(HostPlayer.RunUntil(() => Active(GachaScenes.Result) && Dialog() != null, 3600));
                Assert.IsNotType<ScrollDialogSetter>(Dialog());
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<GachaResultUnitDetail>());
            }
            finally
            {
                lock (server.SyncRoot) gacha.ratios = ratios;
            }
        }
    }
}
