// The host's part of the gacha scenes: the gacha screen ("Gacha": the free, paid and service draws, the ticket
// counts, the daily service timer, the odds, and the shortage dialogs that offer the shop), the production scenes
// that GachaSceneSelector picks by the best rarity (eggs for one draw, SazaeGachaManager's units for ten; their
// Timeline leads on), the unit productions ("GachaResultProduct": GachaResultManager adds "GachaUnitProduct" for each
// drawn unit) and the result list ("GachaResult", its lines open the unit's detail; Back returns to the gacha).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class GachaScenes
    {
        public const string Gacha = "Gacha";
        public const string Result = "GachaResult";
        /// <summary>The production when no unit was drawn (no table for the best rarity).</summary>
        public const string Normal = "GachaNormal";
        public const string Products = "GachaResultProduct";
        public const string UnitProduct = "GachaUnitProduct";
        public const string ResumeShortageMsg = "GachaShortageResumeMsg";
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
            Scenes.Builders[Normal] = s => Timeline("GachaTimeline", true, 1, ProductionLoader());
            Scenes.Builders[Products] = s => ResultProducts();
            Scenes.Added(UnitProduct, () => UnitProductScene());
            for (int r = 1; r <= PositionNames.Length; r++)
            {
                Scenes.Builders[Production(r, false)] = s => Eggs();
                Scenes.Builders[Production(r, true)] = s => Sazae();
            }
        }

        /// <summary>A director, on a new object, whose Timeline runs the given length and at its end starts the target's control clip.</summary>
        public static PlayableDirector Timeline(string name, bool playOnAwake, double length, Component target, Transform parent = null)
        {
            return Inspector.Create<PlayableDirector>(name, parent, d =>
            {
                d.playOnAwake = playOnAwake;
                d.Timeline(name, 0, (length, 0.1, target.gameObject));
            });
        }

        /// <summary>An animator on the object, playing these states (name, length, next state or null, looping, events).</summary>
        public static Animator Animate(GameObject go, params (string state, float length, string next, bool loop, (float time, string function)[] events)[] states)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Inspector.Controller(go.name, states);
            return animator;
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
                .Set("targetParent", a.transform).Set("skipButton", Scenes.Button("Skip", a.transform, a.RequestSkip).gameObject));
        }

        /// <summary>The gacha screen. Its buttons: free draw, paid draws of one and ten (after the gold check), service draw, odds and their close, the global menu.</summary>
        public static GachaManager Lottery()
        {
            Inspector.Create<GachaResultHolder>("GachaResultHolder");
            HomeScenes.Global();
            CharacterPositionDataList positions = BattleScenes.Positions();
            var selector = Inspector.Create<GachaSceneSelector>("GachaSceneSelector", null, s => s
                .Set("normalScene", Inspector.SceneList(Normal))
                .Set("rarityTable", positions.list.Select(p => new GachaSceneSelector.RarityTable {
                    position = p, tableOnce = Director(Production(p.rarity, false)),
                    tableTenth = Director(Production(p.rarity, true)), tableHundred = Director(Production(p.rarity, true)) }).ToArray()));
            var shop = Inspector.Create<SimpleSceneLoader>("ShopLoader", null, l => l.Set("sceneName", ShopScenes.Shop));
            var goldShortage = Inspector.Create<CommonDialogCreator>("GoldShortageDialog", null, c =>
            {
                c.Set("bodyID", "ShopDialogMsg");
                c.onLeftButtonClicked.AddListener(shop.AddScene);
            });
            var resumeShortage = Inspector.Create<MessageDialogCreator>("ResumeShortageDialog", null, c => c.Set("bodyID", ResumeShortageMsg));
            var manager = Inspector.Create<GachaManager>("GachaManager", null, m =>
            {
                m.gameObject.AddComponent<ServerConnectionHandler>();
                m.Set("adEyeCatchManager", EyeCatch(m.transform));
                m.onLotteryFinished.AddListener(selector.LoadGachaScene);
                m.onShortageResume.AddListener(resumeShortage.CreateDialog);
                m.onShortageGold.AddListener(goldShortage.CreateDialog);
            });
            Scenes.Button("FreeGachaButton", null, manager.CreateFreeGachaDialog);
            foreach (int count in new[] { 1, 10 })    // the paid draws of one and of ten, side by side
            {
                string suffix = count == 1 ? "" : count.ToString();
                var paid = Inspector.Create<GachaConnector>("PaidGacha" + suffix, null, c => c.Set("gachaManager", manager).Set("lotteryCount", count));
                var paidChecker = Inspector.Create<GachaTicketsChecker>("PaidTicketsChecker" + suffix, null, c =>
                {
                    c.Set("isPaidTickets", true);
                    c.onTicketsEnough.AddListener(paid.CreatePaidGachaMsg);
                    c.onTicketsShortage.AddListener(goldShortage.CreateDialog);
                });
                Scenes.Button("PaidGacha" + suffix + "Button", null, () => paidChecker.CheckTickets(PaidGold * count));
            }
            var service = Inspector.Create<GachaConnector>("ServiceGacha", null, c => c.Set("gachaManager", manager));
            Inspector.Create<ServiceGachaChecker>("ServiceGachaChecker", null, c => c
                .Set("serviceGachaWaitTimeText", Inspector.Create<Text>("WaitTime", c.transform))
                .Set("lotteryServiceButton", Scenes.Button("ServiceGachaButton", c.transform, service.CreateServiceGachaMsg)));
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
            Scenes.Button("GachaDetailCloseButton", odds.transform, () => odds.gameObject.SetActive(false));    // OnDisable gives the touch back
            odds.gameObject.SetActive(false);
            Scenes.Button("GachaDetailButton", null, odds.ShowDetail);
            return manager;
        }

        /// <summary>The loader that ends a production: to the unit productions, or when no unit was drawn to the result list.</summary>
        private static GachaTimelineSceneLoader ProductionLoader()
        {
            return Inspector.Create<GachaTimelineSceneLoader>("GachaTimelineSceneLoader", null, l => l
                .Set("sceneList", Inspector.SceneList(Products)).Set("resultScene", Inspector.SceneList(Result)));
        }

        /// <summary>One draw's production: an egg of the drawn rarity; its Timeline fades out (GachaFadeSceneLoader), whose Timeline loads on.</summary>
        public static GachaEggHolder Eggs()
        {
            var fade = Timeline("FadeOut", false, 0.5, ProductionLoader());
            var fader = Inspector.Create<GachaFadeSceneLoader>("GachaFadeSceneLoader", null, f => f.Set("director", fade));
            Timeline("GachaTimeline", true, 1.5, fader);
            return Inspector.Create<GachaEggHolder>("GachaEggHolder", null, h =>
            {
                h.Set("eggData", BattleScenes.Positions().list.Select(p => new GachaEggHolder.EggData { position = p, sprite = Resources.Load<Sprite>("Sprites/Gacha/Egg" + p.rarity) }).ToArray());
                Inspector.Create<GachaProductChanger>("Egg", h.transform, e => e.gameObject.AddComponent<SpriteRenderer>());
            });
        }

        /// <summary>A movement that a unit enters or passes through by; its animation's end tells GachaUnitEventReciver.</summary>
        private static GameObject Movement(string name)
        {
            return Inspector.Prefab<GachaUnitEventReciver>(name, r => Animate(r.gameObject, (name, 0.5f, null, false, new[] { (0.5f, "OnAnimationFinished") }))).gameObject;
        }

        /// <summary>
        /// Ten draws' production: SazaeGachaManager's intro animation starts the units (StartAnimation); each comes in
        /// (a miss passes through), and once all are in its director's Timeline loads on. Skip jumps to that Timeline.
        /// </summary>
        public static SazaeGachaManager Sazae()
        {
            CharacterPositionDataList positions = BattleScenes.Positions();
            var loader = ProductionLoader();
            return Inspector.Create<SazaeGachaManager>("SazaeGachaManager", null, m =>
            {
                Animator animator = Animate(m.gameObject, ("Start", 1f, "Default", false, new[] { (1f, "StartAnimation") }),
                    ("Default", 1f, null, true, null), ("Shake", 0.3f, "Default", false, null));
                m.Set("positionList", positions).Set("gachaAnimator", animator).Set("director", Timeline("GachaTimeline", false, 0.5, loader, m.transform))
                 .Set("gachaUnits", positions.list.Select(p => new SazaeGachaManager.GachaUnit { position = p,
                     prefab = Inspector.Prefab<SpriteRenderer>("GachaUnit" + p.rarity).gameObject }).ToArray())
                 .Set("replaceTable", positions.list.Select(p => new SazaeGachaManager.RarityProbability { position = p, probability = 1 }).ToArray())
                 .Set("unitParent", Inspector.Create<RectTransform>("Units", m.transform)).Set("leftCounter", Inspector.Create<Text>("LeftCount", m.transform))
                 .Set("enterMovementPrefab", Movement("Enter")).Set("throughMovementPrefab", Movement("Through")).Set("onGetUnitSE", "gacha_get");
                Scenes.Button("Skip", m.transform, m.Skip);
            });
        }

        /// <summary>The unit productions: GachaResultManager adds one unit's scene after another, then goes on to the result list.</summary>
        public static GachaResultManager ResultProducts()
        {
            return Inspector.Create<GachaResultManager>("GachaResultManager", null, m =>
            {
                m.Set("gachaResultProductSceneName", "Assets/Scenes/" + UnitProduct + ".unity").Set("backSceneList", Inspector.SceneList(Result));
                Scenes.Button("SkipAll", m.transform, m.SkipAll);
            });
        }

        /// <summary>The unit's detail window (the collection's and the gacha's), hidden until a unit is shown.</summary>
        public static CollectionUnitDetail UnitDetail()
        {
            return HomeScenes.Inactive(Inspector.Create<CollectionUnitDetail>("CollectionUnitDetail", null, d =>
            {
                HomeScenes.Texts(d, "nameText", "kanaText", "positionText", "durationServiceText", "attackText", "commentText")
                    .Set("unitIcon", Inspector.Create<Image>("Icon", d.transform)).Set("positionList", BattleScenes.Positions());
                Scenes.Button("DetailCloseButton", d.transform, () => d.gameObject.SetActive(false));
            }));
        }

        /// <summary>One drawn unit's production: its detail, logo and background; its Timeline plays the SE, and at its end the scene removes itself.</summary>
        public static GachaResultProductManager UnitProductScene()
        {
            CharacterPositionDataList positions = BattleScenes.Positions();
            var sound = Inspector.Create<TimelinePlayablePlaySE>("SE");
            return Inspector.Create<GachaResultProductManager>("GachaResultProductManager", null, m =>
            {
                var loader = m.gameObject.AddComponent<SimpleSceneLoader>();
                m.Set("unitDetail", UnitDetail()).Set("playableDirector", Timeline("ProductTimeline", false, 2, sound, m.transform))
                 .Set("logoImage", Inspector.Create<Image>("Logo", m.transform)).Set("backgroundParent", Inspector.Create<RectTransform>("Background", m.transform))
                 .Set("gachaResultData", positions.list.Select(p => new GachaResultProductManager.GachaResultData { position = p,
                     logo = Resources.Load<Sprite>("Sprites/Gacha/Logo" + p.rarity), prefab = Inspector.Prefab<Image>("Background" + p.rarity).gameObject }).ToArray())
                 .Set("positionList", positions).Set("soundPlayer", sound).Set("normalSE", "gacha_normal").Set("rareSE", "gacha_rare")
                 .Set("rareSoundPosition", positions.list.Last());
                m.endEvent.AddListener(loader.RemoveCurrentScene);
                Scenes.Button("Skip", m.transform, m.Skip);
            });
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
                d.gameObject.AddComponent<Button>().onClick.AddListener(d.OnClick);
            });
            var back = Inspector.Create<SimpleSceneLoader>("BackLoader", null, l => l.Set("sceneList", Inspector.SceneList(Gacha)));
            Scenes.Button("Back", null, back.LoadSceneList);
            return Inspector.Create<GachaResultListView>("GachaResultListView", null, v => v
                .Set("unitDetail", UnitDetail()).Set("contentsParent", Inspector.Create<RectTransform>("Contents", v.transform))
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
