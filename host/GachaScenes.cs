// The host's part of the gacha scenes: the gacha screen ("Gacha": the free, paid and service draws, the ticket
// counts, the daily service timer and the odds), the production scenes that GachaSceneSelector picks by the
// best rarity (their timeline leads to the result list), and the result list ("GachaResult").
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class GachaScenes
    {
        public const string Gacha = "Gacha";
        public const string Result = "GachaResult";
        /// <summary>The production when no unit was drawn (no table for the best rarity).</summary>
        public const string Normal = "GachaNormal";
        /// <summary>The gold of one paid draw, as GachaManager.PaidTicketConsumeCount.</summary>
        public const int PaidGold = 300;
        private static readonly string[] PositionNames = { "後衛", "真ん中", "前衛" };

        /// <summary>The production scene for the best rarity: one for a single draw, one for ten draws or more.</summary>
        public static string Production(int rarity, bool many)
        {
            return "GachaRare" + rarity + (many ? "x10" : "");
        }

        public static void Install()
        {
            Scenes.Builders[Gacha] = s => Lottery();
            Scenes.Builders[Result] = s => ResultList();
            Scenes.Builders[Normal] = s => ProductionTimeline();
            for (int r = 1; r <= PositionNames.Length; r++)
            {
                Scenes.Builders[Production(r, false)] = s => ProductionTimeline();
                Scenes.Builders[Production(r, true)] = s => ProductionTimeline();
            }
        }

        private static Button NewButton(string name, UnityAction onClick, Transform parent = null)
        {
            return Inspector.Create<Button>(name, parent, b => b.onClick.AddListener(onClick));
        }

        private static GameObject Line(string name)
        {
            return Inspector.Prefab<LineContentsSetter>(name, l => l
                .Set("header", Inspector.Create<Text>("Header", l.transform)).Set("contents", Inspector.Create<Text>("Contents", l.transform))).gameObject;
        }

        private static GachaDirectorTableData Director(string scene)
        {
            var table = Inspector.Asset<GachaDirectorTableData>(scene);
            table.table = new[] { new GachaDirectorTableData.Table { probability = 1f, scene = Inspector.SceneList(scene) } };
            return table;
        }

        /// <summary>The ad eye-catch: one in and one out animation played around the service draw's ad.</summary>
        private static AdEyeCatchManager EyeCatch(Transform parent)
        {
            var table = Inspector.Asset<AdEyeCatchTableData>("AdEyeCatchTableData");
            table.table = new[] { new AdEyeCatchTableData.Table {
                inAnimPrefab = Inspector.Prefab<Animator>("AdEyeCatchIn").gameObject, inAnimStateName = "In", inBGMName = "ad_in",
                outAnimPrefab = Inspector.Prefab<Animator>("AdEyeCatchOut").gameObject, outAnimStateName = "Out", outBGMName = "ad_out" } };
            return Inspector.Create<AdEyeCatchManager>("AdEyeCatchManager", parent, a => a.Set("adEyeCatchTableData", table)
                .Set("targetParent", a.transform).Set("skipButton", NewButton("Skip", a.RequestSkip, a.transform).gameObject));
        }

        /// <summary>The gacha screen. Its buttons: free draw, paid draw (after the gold check), service draw, odds.</summary>
        public static GachaManager Lottery()
        {
            Inspector.Create<GachaResultHolder>("GachaResultHolder");
            CharacterPositionDataList positions = BattleScenes.Positions();
            var selector = Inspector.Create<GachaSceneSelector>("GachaSceneSelector", null, s => s
                .Set("normalScene", Inspector.SceneList(Normal))
                .Set("rarityTable", positions.list.Select(p => new GachaSceneSelector.RarityTable {
                    position = p, tableOnce = Director(Production(p.rarity, false)),
                    tableTenth = Director(Production(p.rarity, true)), tableHundred = Director(Production(p.rarity, true)) }).ToArray()));
            var manager = Inspector.Create<GachaManager>("GachaManager", null, m =>
            {
                m.gameObject.AddComponent<ServerConnectionHandler>();
                m.Set("adEyeCatchManager", EyeCatch(m.transform));
                m.onLotteryFinished.AddListener(selector.LoadGachaScene);
            });
            NewButton("FreeGachaButton", manager.CreateFreeGachaDialog);
            var paid = Inspector.Create<GachaConnector>("PaidGacha", null, c => c.Set("gachaManager", manager).Set("lotteryCount", 1));
            var paidChecker = Inspector.Create<GachaTicketsChecker>("PaidTicketsChecker", null, c =>
            {
                c.Set("isPaidTickets", true);
                c.onTicketsEnough.AddListener(paid.CreatePaidGachaMsg);
            });
            NewButton("PaidGachaButton", () => paidChecker.CheckTickets(PaidGold));
            var service = Inspector.Create<GachaConnector>("ServiceGacha", null, c => c.Set("gachaManager", manager));
            Inspector.Create<ServiceGachaChecker>("ServiceGachaChecker", null, c => c
                .Set("serviceGachaWaitTimeText", Inspector.Create<Text>("WaitTime", c.transform))
                .Set("lotteryServiceButton", NewButton("ServiceGachaButton", service.CreateServiceGachaMsg, c.transform)));
            Inspector.Create<GachaFreeCountSetter>("FreeGachaCount", null, f => f
                .Set("numberObjects", new[] { Inspector.Create<Image>("Digit0", f.transform).gameObject, Inspector.Create<Image>("Digit1", f.transform).gameObject })
                .Set("numberTextures", Enumerable.Range(0, 10).Select(i => Resources.Load<Sprite>("Sprites/Gacha/Number" + i)).ToArray()));
            var odds = Inspector.Create<GachaTableViewer>("GachaTableViewer", null, t => t
                .Set("ratioViewParent", Inspector.Create<RectTransform>("Ratios", t.transform))
                .Set("unitListViewParent", Inspector.Create<RectTransform>("Units", t.transform))
                .Set("prefabPositionRatio", Line("RatioLine")).Set("prefabUnitList", Line("UnitLine"))
                .Set("prefabPositionHeader", Inspector.Prefab<Text>("PositionHeader").gameObject)
                .Set("prefabGachaNotice", Inspector.Prefab<Text>("GachaNotice", n => n.gameObject.AddComponent<RectTransform>()).gameObject)
                .Set("positionList", positions).Set("gachaId", "0"));
            odds.gameObject.SetActive(false);
            NewButton("GachaDetailButton", odds.ShowDetail);
            return manager;
        }

        /// <summary>A production scene: its timeline ends by calling the loader (OnControlTimeStart), to the result list.</summary>
        public static GachaTimelineSceneLoader ProductionTimeline()
        {
            return Inspector.Create<GachaTimelineSceneLoader>("GachaTimeline", null, l => l
                .Set("sceneList", Inspector.SceneList(Result)).Set("resultScene", Inspector.SceneList(Result)));
        }

        /// <summary>The result list: the drawn units by position, and the refunds of duplicates.</summary>
        public static GachaResultListView ResultList()
        {
            CharacterPositionDataList positions = BattleScenes.Positions();
            var detail = Inspector.Prefab<GachaResultUnitDetail>("GachaResultUnitDetail", d =>
            {
                foreach (string image in new[] { "unitIcon", "iconFlame", "iconBack" }) d.Set(image, Inspector.Create<Image>(image, d.transform));
                var level = Inspector.Create<RectTransform>("LevelDetail", d.transform);
                d.Set("levelDeailParent", level.gameObject).Set("nameText", Inspector.Create<Text>("Name", d.transform)).Set("newText", Inspector.Create<Text>("New", d.transform))
                 .Set("levelFromText", Inspector.Create<Text>("From", level)).Set("levelToText", Inspector.Create<Text>("To", level));
            });
            return Inspector.Create<GachaResultListView>("GachaResultListView", null, v => v
                .Set("contentsParent", Inspector.Create<RectTransform>("Contents", v.transform))
                .Set("positionPrefab", Inspector.Prefab<RectTransform>("PositionHeader", p => Inspector.Create<Image>("Header", p.transform)).gameObject)
                .Set("detailPrefab", detail.gameObject)
                .Set("positionsOrder", positions.list.AsEnumerable().Reverse().ToArray())
                .Set("spriteData", positions.list.Select(p => new GachaResultListView.PositionSprites {
                    position = p, header = Resources.Load<Sprite>("Sprites/Gacha/Header" + p.rarity),
                    iconBack = Resources.Load<Sprite>("Sprites/Gacha/IconBack" + p.rarity), iconFlame = Resources.Load<Sprite>("Sprites/Gacha/IconFlame" + p.rarity) }).ToArray())
                .Set("positionList", positions)
                .Set("unitCounter", Inspector.Create<Text>("UnitCount", v.transform)).Set("atkCounter", Inspector.Create<Text>("TotalAtk", v.transform)));
        }
    }
}
