// The host's part of what a developer build offers: Common's debug overlays (which a release build destroys), the
// battle's debug window, and the test scenes that GameStarter's debug menu jumps to, each with the objects its code
// looks up and the serialized fields the inspector would give them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class DebugScenes
    {
        public const string ServerApi = "DataBaseTest";
        public const string Evlera = "TestEvleraScene";
        public const string TweenSample = "iTweenSample";
        public const string AnimationTester = "UnitAnimationTester";
        public const string Parameter = "ParameterTest";
        public const string StageSetter = "DebugBattleStageSetter";
        public const string ScreenToWorld = "ScreenToWorldCoverter";

        /// <summary>Installs the test scenes' builders.</summary>
        public static void Install()
        {
            Scenes.Builders[ServerApi] = s => ServerApiTest();
            Scenes.Builders[Evlera] = s => EvleraScene();
            Scenes.Builders[TweenSample] = s => TweenSamples();
            Scenes.Builders[AnimationTester] = s => AnimationTesterScene();
            Scenes.Builders[Parameter] = s => AttackGrowth();
            Scenes.Builders[StageSetter] = s => StageSetterScene();
            Scenes.Builders[ScreenToWorld] = s => ScreenToWorldScene();
        }

        /// <summary>GameStarter's debug menu: a scene list for each test scene (the stage setter's with the battle it sets).</summary>
        public static SceneList[] Lists()
        {
            return new[]
            {
                Inspector.SceneList(ServerApi), Inspector.SceneList(Evlera), Inspector.SceneList(TweenSample), Inspector.SceneList(AnimationTester),
                Inspector.SceneList(Parameter), Inspector.SceneList(StageSetter, TitleScenes.Battle), Inspector.SceneList(ScreenToWorld),
            };
        }

        /// <summary>
        /// Common's debug overlays: IMGUIWindowOwner with the windows that register on it, and under it the FPS, play data,
        /// system and build stamp texts; the build's BuildInformation (the host's revision and build time) in Resources.
        /// </summary>
        public static void Common()
        {
            Assembly host = typeof(DebugScenes).Assembly;
            string version = host.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            var info = Inspector.Asset<BuildInformation>(BuildInformation.resourcePath);
            info.revision = version.Substring(version.IndexOf('+') + 1);
            info.date = File.GetLastWriteTimeUtc(host.Location).ToString("yyyy/MM/dd HH:mm");
            Resources.Register(BuildInformation.resourcePath, info);
            Inspector.Create<IMGUIWindowOwner>("IMGUIWindowOwner", null, o =>
            {
                o.gameObject.AddComponent<FreeDebugSwitch>();
                o.gameObject.AddComponent<GameTimeScaleMonitor>();
                o.gameObject.AddComponent<SaveDataDebugWindow>();
                Inspector.Create<Text>("FPSText", o.transform, t => { t.gameObject.AddComponent<CalculateFPS>(); t.gameObject.AddComponent<FPSDrawer>(); });
                Inspector.Create<Text>("DebugInfo", o.transform, t => t.gameObject.AddComponent<ShowDebugInfo>().Set("text", t));
                Inspector.Create<Text>("SystemInfo", o.transform, t => t.gameObject.AddComponent<ShowSystemInfo>().Set("text", t));
                Inspector.Create<Text>("BuildTimeStamp", o.transform, t => t.gameObject.AddComponent<BuildTimeStampDrawer>());
            });
        }

        /// <summary>
        /// The battle's debug window (a release build hides it), on the battle's objects: its button opens the menu, whose
        /// buttons call its handlers and show the unit info overlay with its info text prefab.
        /// </summary>
        public static BattleDebugWindow BattleDebugMenu(BattleManager manager, Transform parent)
        {
            GameObject text = Inspector.Prefab<Text>("CharacterInfoText", t => t.gameObject.AddComponent<CharacterInfoText>().Set("infoText", t)).gameObject;
            return Inspector.Create<BattleDebugWindow>("BattleDebugWindow", parent, w =>
            {
                var info = Inspector.Create<CharacterInfoViewer>("CharacterInfoViewer", w.transform, v => v.Set("battleManager", manager).Set("textPrefab", text));
                Transform menu = Inspector.Create<RectTransform>("DebugMenu", w.transform);
                menu.gameObject.SetActive(false);
                w.Set("debugMenu", menu.gameObject).Set("feverCondition", manager.FeverCondition).Set("dropItemCreator", manager.DropItems)
                 .Set("battleManager", manager).Set("hitPointController", manager.Get("enemyHP"));
                Scenes.Button("DebugMenuButton", w.transform, w.SwitchDebugMenu);
                Scenes.Button("FeverMax", menu, w.SetFeverGaugeMax);
                Scenes.Button("InvincibleEnemy", menu, w.SwitchInvincibleEnemy);
                Scenes.Button("InvincibleCharacter", menu, w.SwitchInvincibleCharacter);
                Scenes.Button("DropAdv", menu, w.CreateDropAdvItem);
                Scenes.Button("DropGoldBamboo", menu, w.CreateDropGoldBamboo);
                for (int i = 0; i < 6; i++)
                {
                    int index = i;
                    Scenes.Button("EnemyHP" + i, menu, () => w.SetEnemyHP(index));
                }
                Scenes.Button("FriendlyFire", menu, w.FriendlyFire);
                Scenes.Button("CharacterInfo", menu, info.ChangeVisible);
            });
        }

        /// <summary>The server API test scene: DataBaseTest with its connection, texts and send buttons, each button named after its API and wired to its send.</summary>
        public static DataBaseTest ServerApiTest()
        {
            return Inspector.Create<DataBaseTest>("DataBaseTest", null, d =>
            {
                d.gameObject.AddComponent<ServerConnectionHandler>();
                Func<string, UnityAction, Button> button = (name, send) => Scenes.Button(name, d.transform, send);
                d.Set("userCreateButton", button("user/create", d.SendUserCreate)).Set("userLoginButton", button("user/login", d.SendUserLogin));
                d.Set("otherButtons", new[]
                {
                    button("user/age", d.SendUserAge), button("user/continue", d.SendUserContinue), button("information/list", d.SendInformationList),
                    button("information/open", d.SendInformationOpen), button("receipt/create", d.SendReceiptCreate), button("receipt/list", d.SendReceiptList),
                    button("unit/gacha", d.SendUnitGacha), button("unit/perfect", d.SendUnitPerfect), button("reward/ad", d.SendRewardAd),
                    button("reward/battle_start", d.SendRewardBattleStart), button("reward/battle_end", d.SendRewardBattleEnd),
                });
                HomeScenes.Texts(d, "responseUserInfoText", "responseUserDataText", "responseInformationListText", "responseUnitGachaText");
            });
        }

        /// <summary>
        /// The sound and purchase test screen: its texts and damage text prefab, the sample data it lists, its own
        /// "GameManager" with a SaveLoadManager and its own purchaser (Common's sleeps till the home wakes it); its
        /// buttons, with the sounds they name.
        /// </summary>
        public static TestEvleraScene EvleraScene()
        {
            var list = Inspector.Asset<SampleExcelDataList>("SampleExcelDataList");
            foreach (string s in new[] { "Sample1", "Sample2" })
            {
                var item = Inspector.Asset<SampleExcelData>(s);
                item.stringValue = s;
                list.list.Add(item);
            }
            Inspector.Create<SaveLoadManager>("GameManager");
            Inspector.Create<Purchaser>("Purchaser");
            return Inspector.Create<TestEvleraScene>("TestEvleraScene", null, t =>
            {
                t.Set("sampleExcelDataList", list).Set("text", Inspector.Create<Text>("Text", t.transform))
                 .Set("elapsedTimeText", Inspector.Create<Text>("ElapsedTime", t.transform)).Set("damageText", Inspector.Prefab<Text>("DamageText").gameObject);
                Scenes.Button("PlaySE", t.transform, () => t.PlaySE("se_attack,se_damage"));
                Scenes.Button("PlayLoopSE", t.transform, () => t.PlayLoopSE("se_loop"));
                Scenes.Button("StopLoopSE", t.transform, t.StopLoopSE);
                Scenes.Button("PlayBGM", t.transform, () => t.PlayBGM("bgm_title"));
                Scenes.Button("PlayBGMCross", t.transform, () => t.PlayBGMCross("bgm_battle"));
                Scenes.Button("StopBGM", t.transform, t.StopBGM);
                Scenes.Button("Pause", t.transform, t.Pause);
                Scenes.Button("UnPause", t.transform, t.UnPause);
                Scenes.Button("HightSpeed", t.transform, t.HightSpeed);
                Scenes.Button("LowSpeed", t.transform, t.LowSpeed);
                Scenes.Button("Purchase", t.transform, t.Purchase);
            });
        }

        /// <summary>The iTween sample scene: a moving cube, a rotating cube and the info text.</summary>
        public static void TweenSamples()
        {
            Inspector.Create<MoveSample>("MoveCube");
            Inspector.Create<RotateSample>("RotateCube");
            Inspector.Create<SampleInfo>("SampleInfo");
        }

        /// <summary>A unit with one animated character, an enemy with an attack marker, and the tester's buttons, as UnitAnimationTester looks them up.</summary>
        public static UnitAnimationTester AnimationTesterScene()
        {
            var unit = Inspector.Create<UnitController>("Unit");
            Inspector.Create<Animator>("Character", unit.transform, a => a.gameObject.AddComponent<CharacterUnitAnimator>());
            var enemy = Inspector.Create<UnitController>("Enemy");
            var body = new GameObject("Body");
            body.transform.SetParent(enemy.transform, false);
            Inspector.Create<TargetMarker>("AttackMarker", body.transform);
            var utility = Inspector.Create<BattleEventUtility>("BattleEventUtility");
            return Inspector.Create<UnitAnimationTester>("UnitAnimationTester", null, t =>
            {
                t.Set("unit", unit).Set("enemy", enemy).Set("utility", utility);
                Scenes.Button("Attack", t.transform, t.Attack);
                Scenes.Button("Dead", t.transform, t.Dead);
                Scenes.Button("Win", t.transform, t.WinAnim);
            });
        }

        /// <summary>
        /// ParameterTest on the game's first unit (its growth and attack range come from the master data that the login
        /// saved), with the line and text it draws on.
        /// </summary>
        public static ParameterTest AttackGrowth()
        {
            var data = Inspector.Asset<CharacterUnitData>("Unit00001");
            data.id = data.name;
            data.defaultAttack = 12;
            data.maxAttack = 120;
            return Inspector.Create<ParameterTest>("ParameterTest", null, p => p.Set("drawer", Inspector.Create<LineRenderer>("Line", p.transform))
                .Set("atkInfoText", Inspector.Create<Text>("AtkInfo", p.transform)).Set("testData", data).Set("count", 1));
        }

        /// <summary>The setter that gives Common's stage holder the front stage 1-1 (or its back stage) before the battle loads.</summary>
        public static DebugBattleStageSetter StageSetterScene()
        {
            return Inspector.Create<DebugBattleStageSetter>("DebugBattleStageSetter", null, s =>
                s.Set("frontStageData", BattleScenes.Stage(1, 1)).Set("backStageData", BattleScenes.Stage(1, 1, true)).Set("isFrontStage", true));
        }

        /// <summary>A UI element that logs its world position, with the main camera.</summary>
        public static void ScreenToWorldScene()
        {
            Inspector.Create<Camera>("Main Camera");
            Inspector.Create<RectTransform>("Marker", null, r => { r.position = new Vector3(1, 2, 0); r.gameObject.AddComponent<ScreenToWorldCoverter>(); });
        }
    }
}
