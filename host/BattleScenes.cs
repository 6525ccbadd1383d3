// The host's part of the stage select and battle scenes: the stage select ("StageSelect"), the tutorial's intro
// ("TutorialBattle"), the battle ("Battle", with its ads) and its rest window ("BattleRestWindow"), with what their
// scripts look up and the Buttons a player presses; the battle's data assets (areas, stages with their normal/special
// songs, the enemy and its skills, the enemy's lines, the player's units), built in code; the battle's singletons in
// the Common scene and the eye-catch transition on the boot scene's TransitionScreen; the timed data of their
// Animators (start jingle, cut-in, units, enemy, fever button) and of the enemy's attack Timelines, which the engine
// plays.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class BattleScenes
    {
        public const string StageSelect = "StageSelect";
        public const string RestWindow = "BattleRestWindow";
        public const string WinResult = "BattleResultWin";
        public const string LoseResult = "BattleResultLose";
        public const int AreaCount = 2;
        public const int StagesPerArea = 3;
        public const int CharacterSlots = 3;
        public const int StageHP = 100;    // area 1; area 2 has ten times as much

        public static StageDataList Stages { get; private set; }
        public static AreaDataList Areas { get; private set; }
        public static EnemySerifDataList Lines { get; private set; }
        public static StageData TutorialStage { get; private set; }
        public static CharacterUnitData Enemy { get; private set; }

        /// <summary>Builds the data assets and installs the builders of the stage select, tutorial intro, battle and rest window scenes.</summary>
        public static void Install()
        {
            BuildData();
            StageSelectManager.SetDefaultArea(0, true);    // a new start of the player is a new process: the static starts anew
            Scenes.Builders[StageSelect] = s => StageSelectScene();
            Scenes.Builders[TitleScenes.Tutorial] = s => TutorialIntro();
            Scenes.Builders[TitleScenes.Battle] = s => Battle();
            Scenes.Added(RestWindow, () => Rest());
        }

        /// <summary>The special-mode songs of AssetBundleManager's table, the special songs of the stages.</summary>
        public static readonly string[] SpecialBgm = { "bgm001", "bgm005", "bgm019" };

        public static StageData Stage(int area, int stage, bool isReAir = false)
        {
            return Stages.list.Find(d => d.areaNo == area && d.stageNo == stage && d.isReAir == isReAir);
        }

        // ---------------- data ----------------

        private static void BuildData()
        {
            var skills = new[] { Skill("Slap", 1), Skill("Sweep", CharacterSlots) };
            Enemy = Inspector.Asset<CharacterUnitData>("Enemy01");
            Enemy.id = "Enemy01";
            Enemy.prefabName = "Enemy01";
            Enemy.characterName = "Enemy";
            Enemy.attackInterval = 6f;
            Enemy.attackDelay = 1f;
            Enemy.unitType = CharacterUnitData.UnitType.Employee;
            Enemy.skills = new[] { new UseSkillInfo(skills[0], 70), new UseSkillInfo(skills[1], 30) };
            Resources.Register(Enemy.UnitPrefabPath, EnemyPrefab(Enemy.prefabName, skills));
            Resources.Register("Prefabs/BG/BG01", Inspector.Prefab<SpriteRenderer>("BG01").gameObject);

            Stages = Inspector.Asset<StageDataList>("StageDataList");
            Areas = Inspector.Asset<AreaDataList>("AreaDataList");
            Lines = Inspector.Asset<EnemySerifDataList>("EnemySerifDataList");
            for (int area = 1; area <= AreaCount; area++)
            {
                var areaData = Inspector.Asset<AreaData>("Area" + area);
                areaData.areaNo = area;
                areaData.areaName = "Area " + area;
                Areas.list.Add(areaData);
                for (int stage = 1; stage <= StagesPerArea; stage++)
                {
                    foreach (bool re in new[] { false, true })
                    {
                        Stages.list.Add(NewStage(area, stage, re));
                        AddLines(area, stage, re, EnemySerifData.TriggerType.OnAppearance, EnemySerifData.TriggerType.OnDamage_50, EnemySerifData.TriggerType.OnDead);
                    }
                }
            }
            TutorialStage = NewStage(0, 0, false);
            AddLines(0, 0, false, EnemySerifData.TriggerType.OnAppearance, EnemySerifData.TriggerType.OnTuttorialEvent_1, EnemySerifData.TriggerType.OnTuttorialEvent_2);
        }

        private static SkillData Skill(string name, int targets)
        {
            var skill = Inspector.Asset<SkillData>(name);
            skill.skillName = name;
            skill.targetCount = targets;
            return skill;
        }

        private static StageData NewStage(int area, int stage, bool re)
        {
            var data = Inspector.Asset<StageData>(string.Format("Stage{0}-{1}{2}", area, stage, re ? "Re" : ""));
            data.stageName = data.name;
            data.areaNo = area;
            data.stageNo = stage;
            data.isReAir = re;
            data.backGroundPrefabName = "BG01";
            data.enemyData = new[] { Enemy };
            data.hp = area == 1 ? StageHP : StageHP * 10;    // area 2's enemy outlasts a few units
            data.bgm = area == 0 ? "bgm_battle" : "bgm_battle/" + SpecialBgm[(stage - 1) % SpecialBgm.Length];    // normal/special
            data.stageBanner = Resources.Load<Sprite>("Sprites/Banners/" + data.name);
            return data;
        }

        private static void AddLines(int area, int stage, bool re, params EnemySerifData.TriggerType[] triggers)
        {
            foreach (var trigger in triggers)
            {
                var lines = Inspector.Asset<EnemySerifData>(string.Format("Serif{0}-{1}{2}{3}", area, stage, re ? "Re" : "", trigger));
                lines.areaNo = area;
                lines.stageNo = stage;
                lines.isReAir = re;
                lines.trigger = trigger;
                lines.serif = new[] { trigger + " line" };
                lines.viewTime = 0.5f;
                Lines.list.Add(lines);
            }
        }

        /// <summary>The game's unit data: one for each unit of the server's master, on one unit prefab.</summary>
        public static BambooUnitDataList Units()
        {
            var list = Inspector.Asset<BambooUnitDataList>("BambooUnitDataList");
            GameObject prefab = Inspector.Prefab<CharacterUnitAnimator>("Unit", a =>
            {
                a.gameObject.AddComponent<Animator>().runtimeAnimatorController = Inspector.Controller("Unit", ("Wait", 1f, null, true, null),
                    ("Attack", 0.5f, "Wait", false, new[] { (0.25f, "OnAttackEvent"), (0.5f, "OnFinishEvent") }),
                    ("Dead", 0.5f, null, false, new[] { (0.5f, "OnFinishEvent") }), ("Win", 1f, null, true, null));
                a.gameObject.AddComponent<SpriteRenderer>();
                a.gameObject.AddComponent<SortingGroup>();
                a.gameObject.AddComponent<NormalAppearance>();
            }).gameObject;
            for (int i = 1; i <= 9; i++)
            {
                var unit = Inspector.Asset<BambooUnitData>(string.Format("Unit{0:d5}", i));
                unit.id = unit.importName = unit.recourceName = unit.name;
                unit.icon = Resources.Load<Sprite>("Textures/UnitIcon/" + unit.id);
                unit.unitPrefab = prefab;
                list.list.Add(unit);
            }
            return list;
        }

        /// <summary>The positions by rarity 1 to 3: back, middle, front.</summary>
        public static CharacterPositionDataList Positions()
        {
            var list = Inspector.Asset<CharacterPositionDataList>("CharacterPositionDataList");
            string[] names = { "後衛", "真ん中", "前衛" };
            for (int rarity = 1; rarity <= names.Length; rarity++)
            {
                var position = Inspector.Asset<CharacterPositionData>(names[rarity - 1]);
                position.position = names[rarity - 1];
                position.rarity = rarity;
                position.isActive = true;
                list.list.Add(position);
            }
            return list;
        }

        /// <summary>The enemy: its animator, the blink before an attack, and a Timeline for each skill whose clips call the attack and its end.</summary>
        private static GameObject EnemyPrefab(string name, SkillData[] skills)
        {
            return Inspector.Prefab<EnemyUnitAnimator>(name, a =>
            {
                a.gameObject.AddComponent<Animator>();
                a.Set("animatorController", Inspector.Controller(name, ("Wait", 1f, null, true, null),
                    ("Attack", 1f, "Wait", false, new[] { (0.5f, "OnAttackEvent"), (1f, "OnFinishEvent") }), ("EnemyEscape", 1f, null, false, null)));
                a.gameObject.AddComponent<SpriteRenderer>();
                a.gameObject.AddComponent<BlinkAnimation>();
                var time = a.gameObject.AddComponent<TimeCommands>();
                // Each skill's Timeline hits at 0.5 s and ends at 1 s; a skill on all units also holds the battle and the others' animations meanwhile.
                a.gameObject.AddComponent<AttackAnimationSelector>().SkillAnimData = Array.ConvertAll(skills, skill => new AttackAnimationSelector.AnimationInfo
                {
                    skillData = skill,
                    director = Inspector.Create<PlayableDirector>(skill.skillName, a.transform, d => d.Timeline(skill.skillName, 0, new[] {
                        (0.0, 0.5, Inspector.Create<TimelineAttackEvent>("Attack", d.transform, e => e.Set("enemyUnitAnimator", a)).gameObject),
                        (0.5, 0.5, Inspector.Create<TimelineFinishEvent>("Finish", d.transform, e => e.Set("enemyUnitAnimator", a)).gameObject),
                        (0.0, 1.0, Inspector.Create<TimelineTimeCommands>("Hold", d.transform, c => c.Set("command", time).gameObject.AddComponent<TimelineBattleWaitCommand>()).gameObject),
                    }.Take(skill.targetCount > 1 ? 3 : 2).ToArray())),
                });
            }).gameObject;
        }

        // ---------------- the boot and Common scenes' part ----------------

        /// <summary>The eye-catch transition on the boot scene's TransitionScreen: an animation to play (its picture set upright as it starts) and its table.</summary>
        public static void EyeCatch(TransitionScreen screen)
        {
            var table = Inspector.Asset<TransitionEyeCatchTableData>("TransitionEyeCatchTableData");
            table.table = new[] { new TransitionEyeCatchTableData.Table { frontAnimStateName = "Front", backAnimStateName = "Back", frontVoiceName = "v_front", backVoiceName = "v_back" } };
            screen.gameObject.AddComponent<TransitionEyeCatch>().Set("transitionEyeCatchTableData", table).Set("targetParent", screen.transform)
                .Set("animPrefab", Inspector.Prefab<Animator>("EyeCatch", a => a.gameObject.AddComponent<EyeCatchInitializer>()
                    .Set("targetObject", new[] { Inspector.Create<RectTransform>("Picture", a.transform).gameObject })).gameObject);
        }

        /// <summary>The Common scene's battle singletons: the stage holder, the battle's ticket counts, pause, the unit data.</summary>
        public static void CommonObjects()
        {
            Inspector.Create<BattleStageHolder>("BattleStageHolder", null, h => h.Set("stageDataList", Stages));
            Inspector.Create<PauseManager>("PauseManager");
            Inspector.Create<CharacterDataRepository>("CharacterDataRepository", null, r => r.Set("unitList", Units()).Set("positionList", Positions()));
        }

        // ---------------- scenes ----------------

        private static SimpleSceneLoader Loader(string name, Transform parent, SceneList list = null, string scene = null)
        {
            return Inspector.Create<SimpleSceneLoader>(name, parent, l => l.Set("sceneList", list).Set("sceneName", scene ?? ""));
        }

        private static Image Image(string name, Transform parent)
        {
            return Inspector.Create<Image>(name, parent);
        }

        /// <summary>The stage select: the area panels, and for each area a view prefab whose panels hold a front and a back stage.</summary>
        public static StageSelectManager StageSelectScene()
        {
            return Inspector.Create<StageSelectManager>("StageSelectManager", null, m =>
            {
                m.gameObject.AddComponent<ServerConnectionHandler>();
                var view = Inspector.Create<MoveUnit>("View", m.transform);
                var areas = Inspector.Create<RectTransform>("Areas", view.transform);
                foreach (AreaData area in Areas.list)
                {
                    Inspector.Create<AreaSelectPanel>("Area" + area.areaNo, areas, p =>
                    {
                        p.gameObject.AddComponent<Button>().onClick.AddListener(p.SelectArea);
                        p.Set("areaData", area).Set("lockedFlame", Image("Locked", p.transform));
                    });
                }
                GameObject panel = Inspector.Prefab<StageSelectPanel>("StagePanel", p =>
                {
                    p.gameObject.AddComponent<Button>().onClick.AddListener(p.SelectStage);
                    foreach (string field in new[] { "bannerFlame", "lockedFlame", "reAirIcon", "clearIcon" }) p.Set(field, Image(field, p.transform));
                }).gameObject;
                m.Set("stageSelectPrefabs", Areas.list.Select(area => Inspector.Prefab<StageSelectPanelCreator>("StageView" + area.areaNo, c =>
                    c.Set("contentsParent", c.transform).Set("panelPrefab", panel).Set("stages", Enumerable.Range(1, StagesPerArea).Select(s =>
                        new StageSelectPanelCreator.StageDataSet { frontStage = Stage(area.areaNo, s), backStage = Stage(area.areaNo, s, true) }).ToArray())).gameObject).ToArray());
                m.Set("viewParent", view).Set("areaContentsView", areas.gameObject).Set("battleScene", Inspector.SceneList(TitleScenes.Battle));
                var broadcast = Scenes.Button("Broadcast", m.transform, m.OnReverseClicked).gameObject.AddComponent<Image>();
                m.Set("flagChecker", m.gameObject.AddComponent<UnlockFlagChecker>()).Set("broadcastButton", broadcast);
                Scenes.Button("Back", m.transform, m.OnBackClicked);
                Scenes.Button("Home", m.transform, Loader("HomeLoader", m.transform, Inspector.SceneList(TitleScenes.Home)).LoadSceneList);
                TicketCounter("FreeTickets", m.transform, true);
                TicketCounter("PaidTickets", m.transform, false);
                m.Set("broadcastIcons", new[] { Resources.Load<Sprite>("Sprites/Broadcast/Front"), Resources.Load<Sprite>("Sprites/Broadcast/Back") });
            });
        }

        /// <summary>The player's tickets, as the menus show them.</summary>
        private static TicketCountViewer TicketCounter(string name, Transform parent, bool free)
        {
            return Inspector.Create<TicketCountViewer>(name, parent, v => v.Set("countText", Inspector.Create<Text>("Count", v.transform)).Set("isFreeTickets", free));
        }

        /// <summary>The tutorial's intro: its Timeline plays, then the tutorial stage is set and the battle scene loads.</summary>
        public static TutorialIntroSequencer TutorialIntro()
        {
            return Inspector.Create<TutorialIntroSequencer>("TutorialIntroSequencer", null, t =>
            {
                var intro = Inspector.Create<PlayableDirector>("Intro", t.transform, d => d.Timeline("Intro", 2).playOnAwake = true);
                t.Set("finishCheckEventAnimations", new[] { intro }).Set("nextSceneLoader", Loader("BattleLoader", t.transform, Inspector.SceneList(TitleScenes.Battle)));
                t.OnFinished.AddListener(t.gameObject.AddComponent<StageInfoSetter>().Set("stageData", TutorialStage).SetInfo);
            });
        }

        /// <summary>A unit's slot, with the gauge of its attack interval under the gauges' layer.</summary>
        private static T UnitSlot<T>(string name, Transform parent, Transform gauges, GameObject gauge) where T : UnitController
        {
            return Inspector.Create<T>(name, parent, u =>
            {
                u.gameObject.AddComponent<CharacterUnit>();
                u.Set("orderSetter", u.gameObject.AddComponent<SortOrderSetter>());
                u.gameObject.AddComponent<IntervalGauge>().Set("parent", gauges).Set("unit", u).Set("gaugePrefab", gauge);
            });
        }

        /// <summary>
        /// The battle: the unit slots, the enemy's HP and lines, fever, drops, the start jingle, the rest button and the debug window. The objects
        /// are made under an inactive root whose activation wakes them together, as a scene's objects wake.
        /// </summary>
        public static BattleManager Battle()
        {
            var root = new GameObject("Battle");
            root.SetActive(false);
            Transform t = root.transform;
            Func<string, Transform> node = name => Inspector.Create<RectTransform>(name, t);

            Transform characterParent = node("Characters");
            Transform enemyParent = node("Enemies");
            Transform gauges = node("IntervalGauges");
            GameObject intervalGauge = Inspector.Prefab<IntervalGaugeSetter>("IntervalGauge", g => g.Set("gauge", Image("Fill", g.transform)).Set("hook", Image("Hook", g.transform))).gameObject;
            UnitController[] characters = Enumerable.Range(1, CharacterSlots).Select(i => (UnitController)UnitSlot<CharacterUnitController>("Character" + i, characterParent, gauges, intervalGauge)).ToArray();
            UnitController[] enemies = { UnitSlot<EnemyUnitController>("Enemy", enemyParent, gauges, intervalGauge) };
            var manager = Inspector.Create<BattleManager>("BattleManager", t);

            var pause = Inspector.Create<BattlePauseManager>("BattlePauseManager", t, p => p.Set("characterUnitParent", characterParent.gameObject).Set("enemyUnitParent", enemyParent.gameObject));
            GameObject cutinPrefab = Inspector.Prefab<CutinController>("Cutin", c =>
            {
                c.gameObject.AddComponent<SortingGroup>();
                // The clip's end: the cut-in is over and its object hides (SimpleEventReciver deactivates it), so the next cut-in plays again.
                c.gameObject.AddComponent<SimpleEventReciver>();
                c.gameObject.AddComponent<Animator>().runtimeAnimatorController = Inspector.Controller("Cutin", ("Cutin", 1f, null, false, new[] { (1f, "OnFinishedAnimation"), (1f, "ReciveEvent") }));
                c.Set("soundPlayer", c.gameObject.AddComponent<SimpleSoundPlayer>());
            }).gameObject;
            var cutin = Inspector.Create<CutinCreator>("CutinCreator", t, c => c.Set("battlePauseManager", pause)
                .Set("cutinList", new[] { new CutinCreator.CutinInfo { unitType = CharacterUnitData.UnitType.Employee, cutinPrefab = cutinPrefab } }));
            var skillFlame = Inspector.Create<TextFlame>("SkillFlame", t, f => Inspector.Create<Text>("Text", f.transform));
            var serifFlame = Inspector.Create<TextFlame>("SerifFlame", t, f => Inspector.Create<Text>("Text", f.transform));
            var trigger = Inspector.Create<BattleEventTrigger>("BattleEventTrigger", t, e => e.Set("battleManager", manager)
                .Set("backPanel", node("SerifBackPanel").gameObject).Set("textFlame", serifFlame).Set("serifDataList", Lines));
            var utility = Inspector.Create<BattleEventUtility>("BattleEventUtility", t, u => u.Set("flame", skillFlame).Set("effectLayer", node("EffectLayer"))
                .Set("pauseManager", pause).Set("cutinCreator", cutin).Set("eventTrigger", trigger));

            var hp = Inspector.Create<HitPointController>("EnemyHP", t);
            Inspector.Create<HitPointEventTrigger>("HitPointEventTrigger", t, h => h.Set("reciver", trigger).Set("enemy", hp));
            var damage = Inspector.Create<DamageViewer>("DamageViewer", t, d => d.Set("parent", d.transform)
                .Set("effectPool", d.gameObject.AddComponent<RecycleEffectPool>().Set("effectPrefab", Inspector.Prefab<Text>("Damage").gameObject)));

            var stageLoader = Inspector.Create<BattleStageLoader>("BattleStageLoader", t, l => l.Set("parent", l.transform));
            var feverView = Inspector.Create<FeverTimeView>("FeverTimeView", t, v => v.Set("stageLoader", stageLoader));
            var feverButton = Inspector.Create<Button>("FeverButton", t);
            var gauge = Inspector.Create<SkillGaugeUI>("SkillGauge", t, g => g.Set("skillButton", feverButton)
                .Set("gauge", g.gameObject.AddComponent<GaugeSetter>().Set("gauge", Image("Fill", g.transform))));
            var tapView = Inspector.Create<FeverTimeTapReciver>("TapView", t, r => r.Set("battleManager", manager).gameObject.AddComponent<Button>().onClick.AddListener(r.OnTap)).gameObject;
            tapView.SetActive(false);
            var fever = Inspector.Create<FeverPointCondition>("FeverPointCondition", t, f => f.Set("battleManager", manager).Set("gauge", gauge)
                .Set("feverView", feverView).Set("tapView", tapView).Set("cutinCreator", cutin).Set("bgmName", "bgm_fever"));
            var feverAnimator = feverButton.gameObject.AddComponent<Animator>();
            feverAnimator.runtimeAnimatorController = Inspector.Controller("FeverButton", ("Default", 1f, null, true, null), ("OnGaugeTap", 0.5f, null, false, null));
            feverButton.onClick.AddListener(feverButton.gameObject.AddComponent<FeverTimeButton>().Set("battleManager", manager).Set("feverPointCondition", fever).Set("animator", feverAnimator).OnClicked);

            Transform dropLayer = node("DropItemLayer");
            GameObject resume = Inspector.Prefab<DropItemResume>("DropResume", d =>
            {
                d.gameObject.AddComponent<SpriteRenderer>();
                d.Set("thrower", d.gameObject.AddComponent<ParabolaThrower>());
            }).gameObject;
            GameObject gold = Inspector.Prefab<DropItemGoldBamboo>("DropGoldBamboo", d => d.Set("thrower", d.gameObject.AddComponent<ParabolaThrower>())).gameObject;
            var unitHolder = manager.gameObject.AddComponent<BattleUnitHolder>();
            var drops = Inspector.Create<DropItemCreator>("DropItemCreator", t, d => d
                .Set("advCreator", AdvCreator(d.gameObject, dropLayer, node("AdvWindows"), manager, unitHolder, fever))
                .Set("goldBambooCreator", d.gameObject.AddComponent<DropGoldBambooCreator>().Set("itemPrefab", gold).Set("dropItemLayer", dropLayer).Set("counterPos", new Vector3(-3f, 6f, 0f)))
                .Set("dropResumeCreator", d.gameObject.AddComponent<DropResumeCreator>().Set("itemPrefab", resume).Set("dropItemLayer", dropLayer)
                    .Set("spawnBaseOffset", new Vector3(0f, 1f, 0f)).Set("dropBaseOffset", new Vector3(1.5f, -2f, 0f))));

            var jingle = Inspector.Create<SimpleEventReciver>("StartJingle", t, j => j.gameObject.AddComponent<Animator>().runtimeAnimatorController =
                Inspector.Controller("StartJingle", ("Jingle", 1.5f, null, false, new[] { (1.5f, "ReciveEvent") })));
            jingle.gameObject.SetActive(false);
            // On the manager's object: the result scenes look the sequencer up there.
            var sequencer = manager.gameObject.AddComponent<BattleSequencer>().Set("battleManager", manager).Set("battleEventTrigger", trigger)
                .Set("homeScene", Inspector.SceneList(TitleScenes.Home)).Set("startJingle", jingle);

            var leftUnits = Inspector.Create<LeftUnitCounter>("LeftUnitCounter", t, c => c.Set("unitHolder", unitHolder).Set("textView", Inspector.Create<Text>("Count", c.transform)));
            unitHolder.onUpdateCount.AddListener(leftUnits.UpdateCount);
            BattleTicketCounter("BattleFreeTickets", t, true);
            BattleTicketCounter("BattlePaidTickets", t, false);

            var rest = Inspector.Create<Button>("RestButton", t);
            rest.onClick.AddListener(rest.gameObject.AddComponent<SimpleSceneLoader>().Set("sceneName", RestWindow).AddScene);
            Inspector.Create<BattleTutorialController>("BattleTutorialController", t, c => c.Set("escapeButton", rest));

            manager.Set("characters", characters).Set("enemy", enemies).Set("enemyHP", hp).Set("damgeViewer", damage)
                .Set("resultLoader", manager.gameObject.AddComponent<BattleResultSceneLoader>()).Set("unitHolder", unitHolder)
                .Set("feverPointCondition", fever).Set("battleUtility", utility).Set("dropItemCreator", drops).Set("battleSequencer", sequencer);
            DebugScenes.BattleDebugMenu(manager, t);
            root.SetActive(true);
            return manager;
        }

        /// <summary>The tickets earned in this battle so far, in three digits that count up.</summary>
        private static BattleTicketCountViewer BattleTicketCounter(string name, Transform parent, bool free)
        {
            return Inspector.Create<BattleTicketCountViewer>(name, parent, v => v.Set("isFreeTickets", free).Set("viewer", v.gameObject.AddComponent<CountUpViewer>()
                .Set("digitTexts", Enumerable.Range(0, 3).Select(i => Inspector.Create<Text>("Digit" + i, v.transform)).ToArray())));
        }

        /// <summary>
        /// The battle's ads: an icon that drops, whose Button opens the reward window and whose Animator's disappearing clip
        /// ends it when it is left alone; the window's Buttons play the ad
        /// (MovieRewardSequencer, behind its eye-catch) or cancel; the rewards each ad type gives.
        /// </summary>
        private static BattleAdvCreator AdvCreator(GameObject go, Transform dropLayer, Transform windows, BattleManager manager, BattleUnitHolder unitHolder, FeverPointCondition fever)
        {
            var back = Inspector.Create<RectTransform>("AdvBackPanel", windows).gameObject;
            back.SetActive(false);
            GameObject icon = Inspector.Prefab<BattleAdvIcon>("AdvIcon", i =>
            {
                i.gameObject.AddComponent<ParabolaThrower>();
                i.gameObject.AddComponent<Button>().onClick.AddListener(i.OnClicked);
                i.Set("mainImage", i.gameObject.AddComponent<Image>()).Set("effectImage", Image("Effect", i.transform));
                Inspector.Create<Animator>("Animator", i.transform).runtimeAnimatorController =
                    Inspector.Controller("AdvIcon", ("Show", 1f, null, true, null), ("DISAPPEAR", 0.5f, null, false, null));    // the trigger DISAPPEAR plays its state, tagged DISAPPEAR
            }).gameObject;
            GameObject window = Inspector.Prefab<AdvRewardWindow>("AdvRewardWindow", w =>
            {
                w.Set("rewardsIcon", Image("Icon", w.transform)).Set("contentsText", Inspector.Create<Text>("Contents", w.transform));
                Scenes.Button("AdvPlay", w.transform, w.Play, w.DestroySelf);
                Scenes.Button("AdvCancel", w.transform, w.Cancel, w.DestroySelf);
            }).gameObject;
            var rewards = new[] { BattleAdvCreator.RewardType.GoldBamboo, BattleAdvCreator.RewardType.FreeTickets, BattleAdvCreator.RewardType.FeverGaugeMax };
            return go.AddComponent<BattleAdvCreator>().Set("advIconParent", dropLayer).Set("dropPos", dropLayer).Set("advWindowParent", windows).Set("backPanel", back)
                .Set("advIconPrefab", icon).Set("advWindowPrefab", window)
                .Set("battleAdvRewards", go.AddComponent<BattleAdvRewards>().Set("battleManager", manager).Set("unitHolder", unitHolder).Set("feverPointCondition", fever))
                .Set("movieRewardSequencer", Inspector.Create<MovieRewardSequencer>("MovieRewardSequencer", windows, m =>
                {
                    m.gameObject.AddComponent<ServerConnectionHandler>();
                    m.Set("adEyeCatchManager", ShopScenes.EyeCatch(m.transform));
                }))
                .Set("rewardsInfo", Array.ConvertAll(rewards, r => new BattleAdvCreator.RewardWindowStruct { rewardType = r, icon = Resources.Load<Sprite>("Sprites/Adv/" + r), msgID = "AdvReward" + r }));
        }

        /// <summary>The rest window, added over the battle: the stage, the items earned so far, its resume and finish Buttons, and where finishing leads.</summary>
        public static BattleRestWindow Rest()
        {
            return Inspector.Create<BattleRestWindow>("BattleRestWindow", null, w =>
            {
                w.gameObject.AddComponent<ServerConnectionHandler>();
                Scenes.Button("Resume", w.transform, w.UnPause, w.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
                Scenes.Button("Finish", w.transform, w.FinishBattle);
                w.Set("stageInfoText", Inspector.Create<Text>("StageInfo", w.transform)).Set("areaTitle", Inspector.Create<Text>("AreaTitle", w.transform))
                 .Set("itemsBody", Inspector.Create<Text>("ItemsBody", w.transform)).Set("areaDataList", Areas)
                 .Set("itemWindw", Inspector.Create<ItemScrollWindow>("ItemWindow", w.transform, i => i.Set("contentsParent", i.transform).Set("iconList", Scenes.ItemIcons())))
                 .Set("itemPrefab", Inspector.Prefab<Image>("Item", i => Inspector.Create<Text>("Text", i.transform)).gameObject);
                var onFinish = new UnityEvent();
                onFinish.AddListener(Loader("StageSelectLoader", w.transform, Inspector.SceneList(StageSelect)).LoadSceneList);
                w.Set("onFinish", onFinish);
            });
        }
    }
}
