/*
 * Stands in for the game's server: the API handlers, the player state kept in memory, and the
 * master data read from master.json. Each handler takes the request's Send* class of
 * src/ServerDataBaseFormat.cs and answers its Response* class, computed from the request and the
 * player's state. Lists in answers are never null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LORBEVIA.Server
{
    // Inside the namespace so that ServerDataBaseFormat.StageData and .StageStatus win over
    // LORBEVIA.StageData and LORBEVIA.StageStatus of src.
    using static LORBEVIA.ServerDataBaseFormat;

    public partial class GameServer
    {
        public const string ItemResume = "ITEM_RESUME";
        public const string ItemGold = "ITEM_GOLD";
        public const string ItemPurchase = "ITEM_PURCHASE";

        private static readonly string[] Apis =
        {
            "user/create", "user/login", "user/age", "user/continue", "information/list", "information/open",
            "receipt/create", "receipt/list", "unit/gacha", "unit/perfect", "reward/ad", "reward/battle_start",
            "reward/battle_end",
        };

        private static bool IsKnownApi(string api)
        {
            return Array.IndexOf(Apis, api) >= 0;
        }

        private object CallApi(string api, GameServerPlayer player, string json)
        {
            switch (api)
            {
                case "user/create": return UserCreate(Parse<SendUserCreate>(json));
                case "user/login": return UserLogin(player, Parse<SendUserLogin>(json));
                case "user/age": return UserAge(player, Parse<SendUserAge>(json));
                case "user/continue": return UserContinue(player, Parse<SendUserContinue>(json));
                case "information/list": return InformationList(player, Parse<SendInformationList>(json));
                case "information/open": return InformationOpen(player, Parse<SendInformationOpen>(json));
                case "receipt/create": return ReceiptCreate(player, Parse<SendReceiptCreate>(json));
                case "receipt/list": return ReceiptList(player, Parse<SendReceiptList>(json));
                case "unit/gacha": return UnitGacha(player, Parse<SendUnitGacha>(json));
                case "unit/perfect": return UnitPerfect(player, Parse<SendUnitPerfect>(json));
                case "reward/ad": return RewardAd(player, Parse<SendRewardAd>(json));
                case "reward/battle_start": return RewardBattleStart(player, Parse<SendRewardBattleStart>(json));
                case "reward/battle_end": return RewardBattleEnd(player, Parse<SendRewardBattleEnd>(json));
            }
            throw new ApiException(404, "unknown api " + api);
        }

        /// <summary>
        /// ユーザー新規作成: user_idとシークレットを発行する
        /// </summary>
        private ResponseUserCreate UserCreate(SendUserCreate req)
        {
            var player = new GameServerPlayer();
            player.User.user_id = NewUserId();
            player.User.is_special = Master.is_special;
            player.User.age = Master.initial_age;
            player.User.time = req.time;
            player.Secret = RandomString(32);
            player.Uuid = req.uuid;
            player.Agent = req.agent;
            foreach (ItemData item in Master.initial_items)
            {
                player.AddItem(item.item_id, item.count);
            }
            foreach (UnitData unit in Master.initial_units)
            {
                player.Units.Add(new UnitData { unit_id = unit.unit_id, count = unit.count });
            }
            for (int area = 1; area <= Master.area_count; area++)
            {
                for (int stage = 1; stage <= Master.stages_per_area; stage++)
                {
                    int status = (area == 1 && stage == 1) ? StageOpen : StageLocked;
                    player.Stages.Add(new StageData { area_id = area, stage_id = stage, status = status });
                }
            }
            Players.Add(player.User.user_id, player);

            return new ResponseUserCreate { user = player.User, secret = player.Secret };
        }

        /// <summary>
        /// ログイン: アクセストークンを発行し、プレイヤーの状態とマスターを返す
        /// </summary>
        private ResponseUserLogin UserLogin(GameServerPlayer player, SendUserLogin req)
        {
            player.AccessToken = RandomString(32);
            player.User.time = req.time;
            player.User.logined_at = FormatTime(Now());

            return new ResponseUserLogin
            {
                user = player.User,
                encryption = false,
                master_rewards = Master.rewards,
                master_units = Master.units,
                master_products = Master.products,
                master_gachas = Master.gachas,
                cost = Master.cost,
                units = player.Units,
                items = player.Items,
                stages = player.Stages,
                stage_status = player.StageStatus,
                access_token = player.AccessToken,
                url = Master.url ?? string.Empty,
            };
        }

        /// <summary>
        /// 年齢設定
        /// </summary>
        private ResponseUserAge UserAge(GameServerPlayer player, SendUserAge req)
        {
            player.User.age = req.age;
            player.User.time = req.time;
            return new ResponseUserAge { user = player.User };
        }

        /// <summary>
        /// コンティニュー: コンティニューのコストを払う
        /// </summary>
        private ResponseUserContinue UserContinue(GameServerPlayer player, SendUserContinue req)
        {
            player.User.time = req.time;
            Spend(player, Master.cost.continue_cost, 1);
            player.StageStatus = new StageStatus { area_id = req.area_id, stage_id = req.stage_id, re = req.re, status = 1 };
            return new ResponseUserContinue { user = player.User, items = player.Items };
        }

        /// <summary>
        /// お知らせ一覧: 掲載中のもの(allがfalseなら未開封のものだけ)
        /// </summary>
        private ResponseInformationList InformationList(GameServerPlayer player, SendInformationList req)
        {
            player.User.time = req.time;
            var list = new List<MasterInformationData>();
            DateTime now = Now();
            foreach (MasterInformationData info in Master.informations)
            {
                if (!IsInPeriod(info, now))
                {
                    continue;
                }
                if (!req.all && player.OpenedInformationIds.Contains(info.information_id))
                {
                    continue;
                }
                list.Add(info);
            }
            return new ResponseInformationList { user = player.User, informations = list };
        }

        /// <summary>
        /// お知らせ開封: 初めて開いたお知らせのアイテムを付与する
        /// </summary>
        private ResponseInformationOpen InformationOpen(GameServerPlayer player, SendInformationOpen req)
        {
            player.User.time = req.time;
            if (req.information_ids != null)
            {
                foreach (string id in req.information_ids)
                {
                    MasterInformationData info = Master.informations.Find(i => i.information_id == id);
                    if (info == null || player.OpenedInformationIds.Contains(id))
                    {
                        continue;
                    }
                    player.OpenedInformationIds.Add(id);
                    if (info.item != null && !string.IsNullOrEmpty(info.item.item_id) && info.item.count > 0)
                    {
                        player.AddItem(info.item.item_id, info.item.count);
                    }
                }
            }
            return new ResponseInformationOpen { user = player.User, items = player.Items };
        }

        /// <summary>
        /// レシート登録: 商品の金竹(購入分ITEM_PURCHASE、ボーナス分ITEM_GOLD)を付与し、購入を承認する(status 1)。
        /// 特別商品(special_sku_id)ならis_specialを立てる
        /// </summary>
        private ResponseReceiptCreate ReceiptCreate(GameServerPlayer player, SendReceiptCreate req)
        {
            player.User.time = req.time;
            MasterProductData product = Master.products.Find(p => p.sku_id == req.sku_id);
            if (product == null)
            {
                throw new ApiException(400, "unknown sku " + req.sku_id);
            }
            player.AddItem(ItemPurchase, product.purchase_count);
            player.AddItem(ItemGold, product.free_count);
            if (product.sku_id == Master.special_sku_id)
            {
                player.User.is_special = 1;
            }
            player.Receipts.Add(new ReceiptData
            {
                purchased_count = product.purchase_count,
                count = product.purchase_count + product.free_count,
                price = product.price,
                amount = 1,
                purchased_at = FormatTime(Now()),
            });
            return new ResponseReceiptCreate
            {
                user = player.User,
                status = 1,
                transactions = new List<string> { product.sku_id },
                items = player.Items,
            };
        }

        /// <summary>
        /// 今月のレシート一覧
        /// </summary>
        private ResponseReceiptList ReceiptList(GameServerPlayer player, SendReceiptList req)
        {
            player.User.time = req.time;
            DateTime now = Now();
            var monthHead = new DateTime(now.Year, now.Month, 1);
            var list = new List<ReceiptData>();
            foreach (ReceiptData receipt in player.Receipts)
            {
                if (DateTime.Parse(receipt.purchased_at, System.Globalization.CultureInfo.InvariantCulture) >= monthHead)
                {
                    list.Add(receipt);
                }
            }
            return new ResponseReceiptList { user = player.User, receipts = list };
        }

        /// <summary>
        /// ガチャ: コスト(serviceなら1日1回1連だけ無料)を払い、比率で抽選してユニットを付与する
        /// </summary>
        private ResponseUnitGacha UnitGacha(GameServerPlayer player, SendUnitGacha req)
        {
            player.User.time = req.time;
            MasterGachaData gacha = Master.gachas.Find(g => g.gacha_id == req.gacha_id.ToString());
            if (gacha == null)
            {
                throw new ApiException(400, "unknown gacha " + req.gacha_id);
            }
            if (req.count <= 0 || req.count > Master.gacha_count_max)
            {
                throw new ApiException(400, "bad gacha count " + req.count);
            }

            DateTime now = Now();
            if (req.service == 1)
            {
                if (req.count != 1 || now < player.ServiceLastAt.AddDays(1))
                {
                    throw new ApiException(400, "service gacha: one draw a day");
                }
                player.ServiceLastAt = now;
            }
            else
            {
                Spend(player, gacha.cost, req.count);
            }

            var lots = new List<LotData>();
            var gets = new List<GetData>();
            for (int i = 0; i < req.count; i++)
            {
                MasterUnitData unit = DrawUnit(gacha);
                if (unit == null)
                {
                    continue;    // ハズレ: 抽選結果(lots)にも入手(units)にも入らない
                }
                lots.Add(new LotData { r = unit.rarity, o = i, u = unit.unit_id });
                GetData get = gets.Find(g => g.unit_id == unit.unit_id);
                if (get == null)
                {
                    get = new GetData { unit_id = unit.unit_id, rarity = unit.rarity, refunds_id = Master.gacha_refund.item_id };
                    gets.Add(get);
                }
                get.get_count++;
            }

            // 所持上限を超えた分は返還アイテムになる
            foreach (GetData get in gets)
            {
                UnitData owned = player.Units.Find(u => u.unit_id == get.unit_id);
                if (owned == null)
                {
                    owned = new UnitData { unit_id = get.unit_id, count = 0 };
                    player.Units.Add(owned);
                }
                int added = Math.Min(get.get_count, Math.Max(0, Master.unit_count_max - owned.count));
                owned.count += added;
                get.count = owned.count;
                get.over_count = get.get_count - added;
                get.refunds = get.over_count * Master.gacha_refund.count;
                if (get.refunds > 0)
                {
                    player.AddItem(get.refunds_id, get.refunds);
                }
            }

            return new ResponseUnitGacha
            {
                user = player.User,
                lots = lots,
                units = gets,
                items = player.Items,
                service_last_at = FormatTime(player.ServiceLastAt),
            };
        }

        private MasterUnitData DrawUnit(MasterGachaData gacha)
        {
            float total = 0f;
            foreach (MasterGachaRatioData ratio in gacha.ratios)
            {
                total += ratio.ratio;
            }
            double value = Random.NextDouble() * total;
            int rarity = gacha.ratios.Count > 0 ? gacha.ratios[gacha.ratios.Count - 1].rarity : 0;
            foreach (MasterGachaRatioData ratio in gacha.ratios)
            {
                if (value < ratio.ratio)
                {
                    rarity = ratio.rarity;
                    break;
                }
                value -= ratio.ratio;
            }

            // ユニットのいないレアリティ(比率表のハズレ枠)はハズレ
            List<MasterUnitData> candidates = Master.units.FindAll(u => u.rarity == rarity);
            return candidates.Count == 0 ? null : candidates[Random.Next(candidates.Count)];
        }

        /// <summary>
        /// パーフェクト: コストを払い、is_perfectを立てて全ユニットを所持上限にする
        /// </summary>
        private ResponseUnitPerfect UnitPerfect(GameServerPlayer player, SendUnitPerfect req)
        {
            player.User.time = req.time;
            if (player.User.is_perfect == 1)
            {
                throw new ApiException(400, "already perfect");
            }
            Spend(player, Master.cost.perfect_cost, 1);
            player.User.is_perfect = 1;
            foreach (MasterUnitData unit in Master.units)
            {
                UnitData owned = player.Units.Find(u => u.unit_id == unit.unit_id);
                if (owned == null)
                {
                    owned = new UnitData { unit_id = unit.unit_id, count = 0 };
                    player.Units.Add(owned);
                }
                owned.count = Math.Max(owned.count, Master.unit_count_max);
            }
            return new ResponseUnitPerfect { user = player.User, units = player.Units, items = player.Items, stages = player.Stages };
        }

        /// <summary>
        /// 広告視聴: 送られた報酬(広告報酬マスターの最大数まで)を付与し、付与したものを返す。
        /// 同じad_idは一度だけ(2度目はHTTP 423)
        /// </summary>
        private ResponseRewardAd RewardAd(GameServerPlayer player, SendRewardAd req)
        {
            player.User.time = req.time;
            if (!string.IsNullOrEmpty(req.ad_id))
            {
                if (player.AdIds.Contains(req.ad_id))
                {
                    throw new ApiException(423, "duplicated ad_id");
                }
                player.AdIds.Add(req.ad_id);
            }

            var rewards = new List<ItemData>();
            if (req.items != null)
            {
                foreach (ItemData item in req.items)
                {
                    int max = 0;
                    foreach (MasterRewardData reward in Master.rewards)
                    {
                        if (reward.type == "広告" && reward.items != null && reward.items.Count > 0 && reward.items[0].item_id == item.item_id)
                        {
                            max = Math.Max(max, reward.items[0].count);
                        }
                    }
                    int count = Math.Min(item.count, max);
                    if (count > 0)
                    {
                        player.AddItem(item.item_id, count);
                        rewards.Add(new ItemData { item_id = item.item_id, count = count });
                    }
                }
            }
            return new ResponseRewardAd { user = player.User, items = player.Items, rewards = rewards };
        }

        /// <summary>
        /// バトル開始: 解放済みのステージなら戦闘中として記録する
        /// </summary>
        private ResponseRewardBattleStart RewardBattleStart(GameServerPlayer player, SendRewardBattleStart req)
        {
            player.User.time = req.time;
            StageData stage = player.GetStage(req.area_id, req.stage_id);
            if (stage == null || stage.status == StageLocked || (req.re && stage.status == StageOpen))
            {
                throw new ApiException(400, "stage not open");
            }
            player.StageStatus = new StageStatus { area_id = req.area_id, stage_id = req.stage_id, re = req.re, status = 1 };
            return new ResponseRewardBattleStart { user = player.User };
        }

        /// <summary>
        /// バトル終了: 送られたアイテムを付与し、勝利なら初回/周回報酬を付与してステージを進める
        /// </summary>
        private ResponseRewardBattleEnd RewardBattleEnd(GameServerPlayer player, SendRewardBattleEnd req)
        {
            player.User.time = req.time;
            StageData stage = player.GetStage(req.area_id, req.stage_id);
            if (stage == null)
            {
                throw new ApiException(400, "unknown stage");
            }
            if (req.items != null)
            {
                foreach (ItemData item in req.items)
                {
                    if ((item.item_id == ItemGold || item.item_id == ItemResume) && item.count > 0)
                    {
                        player.AddItem(item.item_id, item.count);
                    }
                }
            }

            if (req.win)
            {
                string category = string.Format("{0:d2}-{1}", req.area_id, req.stage_id);
                bool isFirst = req.re ? stage.status == StageCleared : stage.status == StageOpen;
                if (isFirst)
                {
                    AddRewardItems(player, req.re ? "再放送初回" : "初回", category);
                    stage.status = req.re ? StageReCleared : StageCleared;
                    if (!req.re)
                    {
                        StageData next = player.GetNextStage(stage);
                        if (next != null && next.status == StageLocked)
                        {
                            next.status = StageOpen;
                        }
                    }
                }
                AddRewardItems(player, req.re ? "再放送周回" : "周回", category);
            }
            player.StageStatus = new StageStatus { area_id = req.area_id, stage_id = req.stage_id, re = req.re, status = 0 };

            return new ResponseRewardBattleEnd { user = player.User, items = player.Items, stages = player.Stages };
        }

        private void AddRewardItems(GameServerPlayer player, string type, string category)
        {
            MasterRewardData reward = Master.rewards.Find(r => r.type == type && r.category == category);
            if (reward == null || reward.items == null)
            {
                return;
            }
            foreach (ItemData item in reward.items)
            {
                player.AddItem(item.item_id, item.count);
            }
        }

        /// <summary>
        /// cost.count * times を払う。ITEM_GOLDはITEM_GOLD、次にITEM_PURCHASEから払う。足りなければHTTP 400
        /// </summary>
        private static void Spend(GameServerPlayer player, ItemData cost, int times)
        {
            if (cost == null || string.IsNullOrEmpty(cost.item_id))
            {
                return;
            }
            int need = cost.count * times;
            if (cost.item_id == ItemGold)
            {
                int free = player.GetItemCount(ItemGold);
                int paid = player.GetItemCount(ItemPurchase);
                if (free + paid < need)
                {
                    throw new ApiException(400, "not enough gold");
                }
                int fromFree = Math.Min(free, need);
                player.AddItem(ItemGold, -fromFree);
                player.AddItem(ItemPurchase, -(need - fromFree));
            }
            else
            {
                if (player.GetItemCount(cost.item_id) < need)
                {
                    throw new ApiException(400, "not enough " + cost.item_id);
                }
                player.AddItem(cost.item_id, -need);
            }
        }

        private static bool IsInPeriod(MasterInformationData info, DateTime now)
        {
            DateTime time;
            if (DateTime.TryParse(info.start_at, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time) && now < time)
            {
                return false;
            }
            if (DateTime.TryParse(info.last_at, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time) && now > time)
            {
                return false;
            }
            return true;
        }

        // ステージ状態: 0 未解放, 1 解放(未クリア), 2 クリア済み(再放送解放), 3 再放送クリア済み
        public const int StageLocked = 0;
        public const int StageOpen = 1;
        public const int StageCleared = 2;
        public const int StageReCleared = 3;
    }

    /// <summary>
    /// サーバーが覚えているプレイヤー1人分の状態
    /// </summary>
    public class GameServerPlayer
    {
        public UserData User = new UserData();
        public string Secret = string.Empty;
        public string AccessToken = string.Empty;
        public string Uuid = string.Empty;
        public string Agent = string.Empty;
        public List<UnitData> Units = new List<UnitData>();
        public List<ItemData> Items = new List<ItemData>();
        public List<StageData> Stages = new List<StageData>();
        public StageStatus StageStatus = new StageStatus();
        public List<ReceiptData> Receipts = new List<ReceiptData>();
        public HashSet<string> OpenedInformationIds = new HashSet<string>();
        public HashSet<string> AdIds = new HashSet<string>();
        public DateTime ServiceLastAt = new DateTime(2000, 1, 1);

        public int GetItemCount(string itemId)
        {
            ItemData item = Items.Find(i => i.item_id == itemId);
            return item == null ? 0 : item.count;
        }

        /// <summary>
        /// アイテムを増減する(無ければ作る)
        /// </summary>
        public void AddItem(string itemId, int count)
        {
            ItemData item = Items.Find(i => i.item_id == itemId);
            if (item == null)
            {
                item = new ItemData { item_id = itemId, count = 0 };
                Items.Add(item);
            }
            item.count += count;
        }

        public int GetUnitCount(string unitId)
        {
            UnitData unit = Units.Find(u => u.unit_id == unitId);
            return unit == null ? 0 : unit.count;
        }

        public StageData GetStage(int areaId, int stageId)
        {
            return Stages.Find(s => s.area_id == areaId && s.stage_id == stageId);
        }

        /// <summary>
        /// 同じエリアの次のステージ、無ければ次のエリアの最初のステージ
        /// </summary>
        public StageData GetNextStage(StageData stage)
        {
            StageData next = GetStage(stage.area_id, stage.stage_id + 1);
            if (next == null)
            {
                next = GetStage(stage.area_id + 1, 1);
            }
            return next;
        }
    }

    /// <summary>
    /// master.jsonの中身
    /// </summary>
    public class GameServerMaster
    {
        public List<ItemData> initial_items = new List<ItemData>();
        public List<UnitData> initial_units = new List<UnitData>();
        public int initial_age = -1;
        public int is_special = 0;
        public string special_sku_id = string.Empty;
        public int area_count = 6;
        public int stages_per_area = 3;
        public int unit_count_max = 100;
        public int gacha_count_max = 99999;
        public ItemData gacha_refund = new ItemData { item_id = GameServer.ItemResume, count = 1 };
        public string url = string.Empty;
        public CostData cost = new CostData();
        public List<MasterUnitData> units = new List<MasterUnitData>();
        public List<MasterGachaData> gachas = new List<MasterGachaData>();
        public List<MasterProductData> products = new List<MasterProductData>();
        public List<MasterRewardData> rewards = new List<MasterRewardData>();
        public List<StageRewardRule> stage_rewards = new List<StageRewardRule>();
        public List<MasterInformationData> informations = new List<MasterInformationData>();

        /// <summary>
        /// 全ステージ共通の報酬(type: 初回, 周回, 再放送初回, 再放送周回)
        /// </summary>
        public class StageRewardRule
        {
            public string type = string.Empty;
            public List<ItemData> items = new List<ItemData>();
        }

        public static GameServerMaster Load(string path)
        {
            var master = JsonConvert.DeserializeObject<GameServerMaster>(File.ReadAllText(path),
                new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            master.Complete();
            return master;
        }

        /// <summary>
        /// nullのリストを空にし、stage_rewardsを全ステージの報酬(カテゴリ "01-1" 形式)に展開する
        /// </summary>
        public void Complete()
        {
            if (cost == null)
            {
                cost = new CostData();
            }
            if (cost.perfect_cost == null)
            {
                cost.perfect_cost = new ItemData();
            }
            if (cost.continue_cost == null)
            {
                cost.continue_cost = new ItemData();
            }
            foreach (MasterGachaData gacha in gachas)
            {
                if (gacha.ratios == null)
                {
                    gacha.ratios = new List<MasterGachaRatioData>();
                }
                if (gacha.cost == null)
                {
                    gacha.cost = new ItemData();
                }
            }
            foreach (MasterRewardData reward in rewards)
            {
                if (reward.items == null)
                {
                    reward.items = new List<ItemData>();
                }
            }
            foreach (StageRewardRule rule in stage_rewards)
            {
                for (int area = 1; area <= area_count; area++)
                {
                    for (int stage = 1; stage <= stages_per_area; stage++)
                    {
                        string category = string.Format("{0:d2}-{1}", area, stage);
                        if (rewards.Exists(r => r.type == rule.type && r.category == category))
                        {
                            continue;
                        }
                        var items = new List<ItemData>();
                        foreach (ItemData item in rule.items)
                        {
                            items.Add(new ItemData { item_id = item.item_id, count = item.count });
                        }
                        rewards.Add(new MasterRewardData
                        {
                            reward_id = "STAGE_" + category + "_" + rule.type,
                            type = rule.type,
                            category = category,
                            items = items,
                            ratio = 0f,
                        });
                    }
                }
            }
        }
    }
}
