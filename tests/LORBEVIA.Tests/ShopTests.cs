using System;
using System.Collections.Generic;
using LORBEVIA.Host;
using LORBEVIA.Server;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class ShopTests
    {

        /// <summary>The store's receipt of a paid purchase, as Purchaser.ProcessPurchase reads it (Google Play).</summary>
        private static string PaidReceipt(Product p)
        {
            string json = JsonConvert.SerializeObject(new { orderId = "GPA.1", productId = p.definition.storeSpecificId, purchaseToken = "token" });
            string payload = JsonConvert.SerializeObject(new { json, signature = "c2lnbmF0dXJl\n" });
            return JsonConvert.SerializeObject(new { Store = GooglePlay.Name, TransactionID = "GPA.1", Payload = payload });
        }

        /// <summary>A new player at home, whose GlobalMenu has woken the purchaser; the player's id.</summary>
        private static string AtHome()
        {
            HomeTests.AtHome();
            Assert.True(HostPlayer.RunUntil(() => Purchaser.Instance.IsInitialized(), 60));
            return Save.serverDataUser.user_id;
        }

        /// <summary>The age-verification scene has opened: the player's age band (15, 19 or 20) and the confirmation.</summary>
        private static void ConfirmAge(int age)
        {
            Assert.True(HostPlayer.RunUntil(() => Find<AgeVerficationWindow>() != null, 600));
            Assert.True(HostPlayer.Press("Age" + age + "Button"));
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => UserDataHolder.Instance.IsAgeConfirmed, 600));
        }

        private static ShopWindow OpenShop(int age)
        {
            Assert.True(HostPlayer.Press("ShopButton"));
            ConfirmAge(age);
            return GameObject.Find("ShopWindow").GetComponent<ShopWindow>();    // not the home's module
        }

        [Fact]
        public void Shop_lists_the_products_an_unpaid_purchase_gives_nothing_and_a_paid_one_adds_the_items()
        {
            var server = Instance;
            string id = AtHome();
            ShopWindow shop = OpenShop(20);
            Assert.Equal("¥360", ((Text[])shop.Get("priceTexts"))[1].text);
            Assert.Equal("900+30", ((Text[])shop.Get("numTexts"))[1].text);
            int paid = GameData.Instance.GetItemPurchaseCount(), free = GameData.Instance.GetItemFreeGoldCount();

            Assert.True(HostPlayer.Press("kintake_bButton"));    // the store answers unpaid
            HostPlayer.Step(30);
            Assert.Null(Dialog());
            Assert.Equal(paid, GameData.Instance.GetItemPurchaseCount());
            Assert.Empty(server.FindPlayer(id).Receipts);

            int updates = 0;
            GachaTicketHolder.Instance.onTicketCountUpdate += () => updates++;
            UnityPurchasing.PurchaseAnswer = PaidReceipt;
            try
            {
                Assert.True(HostPlayer.Press("kintake_bButton"));
                Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 600));
            }
            finally { UnityPurchasing.PurchaseAnswer = null; }
            Assert.Equal("金竹を930個購入しました", ((Text)Dialog().Get("body")).text);
            Assert.Equal(paid + 900, GameData.Instance.GetItemPurchaseCount());
            Assert.Equal(free + 30, GameData.Instance.GetItemFreeGoldCount());
            Assert.Equal(1, updates);
            Assert.Contains(UnityPurchasing.Confirmed, p => p.definition.id == "kintake_b");
            Assert.Single(server.FindPlayer(id).Receipts);
            ClickDialog(0);

            Assert.True(HostPlayer.Press("PurchaseInfoButton"));
            HostPlayer.Step();
            var info = Find<PurchaseInfoManager>();
            Assert.Equal((paid + 900).ToString(), ((Text)info.Get("purchaseGoldCounter")).text);
            Assert.Equal((free + 30).ToString(), ((Text)info.Get("freeGoldCounter")).text);
            Assert.Equal((paid + free + 930).ToString(), ((Text)info.Get("totalGoldCounter")).text);
            Assert.True(HostPlayer.Press("PurchaseInfoCloseButton"));
            Assert.True(HostPlayer.Press("CloseButton"));
            Assert.True(HostPlayer.RunUntil(() => !SceneManager.GetSceneByName(ShopScenes.Shop).isLoaded, 600));
        }

        [Fact]
        public void Month_spending_with_the_price_is_held_against_the_cap_of_the_players_age()
        {
            var server = Instance;
            string id = AtHome();
            OpenShop(15);
            var asked = new List<string>();
            UnityPurchasing.PurchaseAnswer = p => { asked.Add(p.definition.id); return null; };
            Func<string, bool> buys = product =>    // true: the store was asked; false: the over-the-cap dialog
            {
                asked.Clear();
                if (product == ShopScenes.SpecialItemId)
                {
                    Assert.True(HostPlayer.Press("SpecialItemButton"));
                    ClickDialog(1);
                }
                else Assert.True(HostPlayer.Press(product + "Button"));
                Assert.True(HostPlayer.RunUntil(() => asked.Count > 0 || Dialog() != null, 600));
                if (asked.Count > 0) return true;
                Assert.Equal(("購入制限", "今月の購入金額の上限を超えるため購入できません。"), (((Text)Dialog().Get("header")).text, ((Text)Dialog().Get("body")).text));
                ClickDialog(0);
                return false;
            };
            Action<int, int, int> player = (age, spent, monthsAgo) =>
            {
                lock (server.SyncRoot)
                {
                    server.FindPlayer(id).User.age = age;
                    if (spent > 0) server.FindPlayer(id).Receipts.Add(new ServerDataBaseFormat.ReceiptData { price = spent, amount = 1, purchased_at = GameServer.FormatTime(server.Now().AddMonths(-monthsAgo)) });
                }
            };
            try
            {
                player(15, 4800, 0);
                player(15, 9800, 1);               // last month's: not counted
                Assert.True(buys("kintake_a"));    // 4800 + 120 < 5000
                Assert.False(buys("kintake_b"));   // 4800 + 360 >= 5000
                player(19, 0, 0);
                Assert.True(buys("kintake_b"));    // < 30000
                player(19, 25000, 0);
                Assert.False(buys("kintake_b"));   // 29800 + 360 >= 30000
                player(20, 0, 0);
                Assert.True(buys("kintake_h"));    // no cap from 20
            }
            finally { UnityPurchasing.PurchaseAnswer = null; }
        }

        [Fact]
        public void Special_item_from_home_asks_the_age_buys_it_downloads_the_special_files_and_reloads_home_in_special_mode()
        {
            var server = Instance;
            string id = AtHome();
            server.BundleFolder = DownloadTests.Bundles(("001", true), ("005", true), ("019", true));
            Assert.True(HostPlayer.Press("SpecialPurchaseButton"));
            ConfirmAge(19);
            Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 60));    // the special item's confirmation
            UnityPurchasing.PurchaseAnswer = PaidReceipt;
            try
            {
                ClickDialog(1);
                Assert.True(HostPlayer.RunUntil(() => Dialog() != null, 600));
            }
            finally { UnityPurchasing.PurchaseAnswer = null; }
            Assert.Equal(1, server.FindPlayer(id).User.is_special);
            Assert.True(GameData.Instance.IsSpecial());

            ClickDialog(0);
            Assert.True(HostPlayer.RunUntil(() => UserDataHolder.Instance.IsSpecialMode && Active(TitleScenes.Home), 3600));
            Assert.True(AssetBundleManager.Instance.IsDownloaded());
            Assert.Equal(HomeScenes.SpecialHomeBgm, BGMPlayer.Instance.CurrentClipName);
            Assert.False(HostPlayer.Press("SpecialPurchaseButton"));    // the special pane is gone
        }

        /// <summary>Drop lotteries as an attack makes them (DropItemCreator); true once an icon dropped.</summary>
        private static bool Drops(BattleAdvCreator creator, int tries = 200)
        {
            for (int i = 0; i < tries; i++)
            {
                if (!creator.AdvDropLottery()) continue;
                creator.CreateAdv(Vector3.zero);
                return true;
            }
            return false;
        }

        /// <summary>A battle until its ad icon drops; the device's saved master drops an ad at each attack and draws only this category of reward.</summary>
        private static BattleAdvCreator AdIcon(string category)
        {
            BattleTests.AtStageSelect(p => p.GetStage(2, 1).status = (int)StageStatus.Open, false, "Unit00001", "Unit00002", "Unit00003");
            Save.serverDataMasterRewards.RemoveAll(r => r.type == "広告" && r.category != category);
            Save.serverDataMasterRewards.Find(r => r.type == "ドロップ" && r.category == "広告").ratio = 100;
            Assert.True(BattleTests.StartStage(BattleTests.SelectArea(2)[0]));
            BattleAdvCreator creator = Find<BattleManager>().DropItems.AdvCreator;
            Assert.True(BattleTests.Play(() => creator.AdvIcons.Length > 0));
            return creator;
        }

        [Fact]
        public void Ad_icon_drops_while_an_ad_is_ready_up_to_the_maximum_and_cancel_resumes_the_battle()
        {
            BattleAdvCreator creator = AdIcon("金竹(中)");
            Assert.False(Drops(creator));    // one icon at a time
            HostPlayer.Step(60);    // its throw's time: it falls straight down, the enemy being above the drop point
            Assert.Equal(((Transform)creator.Get("dropPos")).position, creator.AdvIcons[0].transform.position);

            Assert.True(HostPlayer.Press("AdvIcon(Clone)"));
            HostPlayer.Step();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(HostPlayer.Press("AdvCancel"));
            HostPlayer.Step(2);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(((GameObject)creator.Get("backPanel")).activeSelf);
            Assert.Single(creator.AdvIcons);

            creator.DestroyAllIcons();
            creator.DroppedCount = 3;        // the drop maximum of the master
            Assert.False(Drops(creator));
            creator.DroppedCount = 0;
            MovieReward.Instance.Finish();   // no ad ready
            Assert.False(Drops(creator));
        }

        [Fact]
        public void Ad_icon_left_alone_is_gone_after_its_time()
        {
            BattleAdvIcon icon = AdIcon("金竹(中)").AdvIcons[0];
            HostPlayer.Step(60 * 29);    // shown 25 s, then it blinks 5 s
            Assert.True(icon != null);
            Assert.True(HostPlayer.RunUntil(() => icon == null, 120));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Theory]
        [InlineData(BattleAdvCreator.RewardType.GoldBamboo, "金竹(中)", 50)]
        [InlineData(BattleAdvCreator.RewardType.FreeTickets, "履歴書(中)", 5)]
        [InlineData(BattleAdvCreator.RewardType.FeverGaugeMax, "三倍精神MAX", 1)]
        public void Watching_the_ad_of_an_icon_gives_its_reward_to_the_battle(BattleAdvCreator.RewardType type, string category, int count)
        {
            BattleAdvCreator creator = AdIcon(category);
            int gold = GameData.Instance.GetItemFreeGoldCount(), tickets = GameData.Instance.GetItemResumeCount();

            Assert.True(HostPlayer.Press("AdvIcon(Clone)"));
            HostPlayer.Step();
            Assert.True(HostPlayer.Press("AdvPlay"));
            Assert.True(HostPlayer.RunUntil(() => Dialog() is ScrollDialogSetter, 3600));
            Assert.Contains("#OnFinishPlaying", MovieReward.Instance.GetLog());
            Assert.Empty(creator.AdvIcons);

            var holder = GachaTicketHolder.Instance;
            bool gb = type == BattleAdvCreator.RewardType.GoldBamboo, ft = type == BattleAdvCreator.RewardType.FreeTickets;
            Assert.Equal(gb ? count : 0, holder.RewardPaidTicketCount);
            Assert.Equal(ft ? count : 0, holder.RewardNormalTicketCount);
            Assert.Equal(gold + (gb ? count : 0), GameData.Instance.GetItemFreeGoldCount());
            Assert.Equal(tickets + (ft ? count : 0), GameData.Instance.GetItemResumeCount());
            if (!gb && !ft) Assert.Equal(200, Find<FeverPointCondition>().CurrentPoint);
            ClickDialog(0);
            HostPlayer.Step();
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Ad_that_fails_to_play_gives_no_reward()
        {
            BattleAdvCreator creator = AdIcon("三倍精神MAX");
            int point = Find<FeverPointCondition>().CurrentPoint;
            Assert.True(HostPlayer.Press("AdvIcon(Clone)"));
            HostPlayer.Step();
            Assert.True(HostPlayer.Press("AdvPlay"));
            MovieReward.Instance.Finish();   // the ad is gone by the time it should play
            Assert.True(HostPlayer.RunUntil(() => creator.AdvIcons.Length == 0, 3600));
            Assert.Contains("#OnFailedPlaying", MovieReward.Instance.GetLog());
            HostPlayer.Step();
            Assert.Null(Dialog());
            Assert.Equal(point, Find<FeverPointCondition>().CurrentPoint);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
