// The host's part of the debug screens a developer build offers: the objects each screen's code looks up, with
// the serialized fields the inspector would give them. They are made in the active scene, next to the Common
// scene's singletons (Scenes.Common).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class DebugScenes
    {
        /// <summary>The debug overlay: IMGUIWindowOwner, the windows that register on it, and the FPS text.</summary>
        public static Text Overlay()
        {
            Inspector.Create<IMGUIWindowOwner>("IMGUIWindowOwner");
            Inspector.Create<FreeDebugSwitch>("FreeDebugSwitch");
            Inspector.Create<GameTimeScaleMonitor>("GameTimeScaleMonitor");
            Inspector.Create<SaveDataDebugWindow>("SaveDataDebugWindow");
            Inspector.Create<BattleConditionHolder>("BattleConditionHolder");
            return Inspector.Create<Text>("FPSText", null, t => { t.gameObject.AddComponent<CalculateFPS>(); t.gameObject.AddComponent<FPSDrawer>(); });
        }

        /// <summary>A Text with the info screen T on it, whose "text" field points at it.</summary>
        public static Text InfoText<T>() where T : MonoBehaviour
        {
            return Inspector.Create<Text>(typeof(T).Name, null, t => t.gameObject.AddComponent<T>().Set("text", t));
        }

        /// <summary>The build time stamp: BuildInformation in Resources and the Text that BuildTimeStampDrawer fills.</summary>
        public static Text BuildTimeStamp(string revision, string date)
        {
            var info = Inspector.Asset<BuildInformation>(BuildInformation.resourcePath);
            info.revision = revision;
            info.date = date;
            Resources.Register(BuildInformation.resourcePath, info);
            return Inspector.Create<Text>("BuildTimeStamp", null, t => t.gameObject.AddComponent<BuildTimeStampDrawer>());
        }

        /// <summary>A UI element that logs its world position, with the main camera.</summary>
        public static void ScreenToWorld(Vector3 position)
        {
            Inspector.Create<Camera>("Main Camera");
            Inspector.Create<RectTransform>("Marker", null, r => { r.position = position; r.gameObject.AddComponent<ScreenToWorldCoverter>(); });
        }

        /// <summary>The battle's stage holder and the setter that gives it the front or back stage.</summary>
        public static BattleStageHolder StageSetter(StageData front, StageData back, bool isFront)
        {
            // Common holds one; a scene without Common gets its own.
            var holder = BattleStageHolder.Instance != null ? BattleStageHolder.Instance : Inspector.Create<BattleStageHolder>("BattleStageHolder");
            Inspector.Create<DebugBattleStageSetter>("DebugBattleStageSetter", null, s => s.Set("frontStageData", front).Set("backStageData", back).Set("isFrontStage", isFront));
            return holder;
        }

        /// <summary>A unit with one animated character and an enemy with an attack marker, as UnitAnimationTester looks them up.</summary>
        public static Animator AnimationTester()
        {
            var unit = Inspector.Create<UnitController>("Unit");
            Animator animator = Inspector.Create<Animator>("Character", unit.transform, a => a.gameObject.AddComponent<CharacterUnitAnimator>());
            var enemy = Inspector.Create<UnitController>("Enemy");
            var body = new GameObject("Body");
            body.transform.SetParent(enemy.transform, false);
            Inspector.Create<TargetMarker>("AttackMarker", body.transform);
            var utility = Inspector.Create<BattleEventUtility>("BattleEventUtility");
            Inspector.Create<UnitAnimationTester>("UnitAnimationTester", null, t => t.Set("unit", unit).Set("enemy", enemy).Set("utility", utility));
            return animator;
        }

        /// <summary>
        /// ParameterTest on one unit: its master data in the save (growth type, attack range, rarity), the unit and
        /// position lists of CharacterDataRepository, and the line and text it draws on.
        /// </summary>
        public static LineRenderer AttackGrowth(string unitId, string growth, int atkMin, int atkMax, out Text info)
        {
            var save = GameData.Instance.GetSaveLoadManager().GetSaveData;
            save.serverDataMasterUnits.Add(new ServerDataBaseFormat.MasterUnitData { unit_id = unitId, type = growth, atk_min = atkMin, atk_max = atkMax, rarity = 1 });
            var bamboo = Inspector.Asset<BambooUnitData>(unitId);
            bamboo.id = unitId;
            var position = Inspector.Asset<CharacterPositionData>("Position1");
            position.rarity = 1;
            var units = Inspector.Asset<BambooUnitDataList>("BambooUnitDataList");
            units.list = new List<BambooUnitData> { bamboo };
            var positions = Inspector.Asset<CharacterPositionDataList>("CharacterPositionDataList");
            positions.list = new List<CharacterPositionData> { position };
            Inspector.Create<CharacterDataRepository>("CharacterDataRepository", null, r => r.Set("unitList", units).Set("positionList", positions));

            var data = Inspector.Asset<CharacterUnitData>(unitId);
            data.id = unitId;
            data.defaultAttack = atkMin;
            data.maxAttack = atkMax;
            Text text = info = Inspector.Create<Text>("AtkInfo");
            var line = Inspector.Create<LineRenderer>("Line");
            Inspector.Create<ParameterTest>("ParameterTest", null, p => p.Set("drawer", line).Set("atkInfoText", text).Set("testData", data).Set("count", 1));
            return line;
        }

        /// <summary>
        /// The sound and purchase test screen: its texts and damage text prefab, the sample data it lists, its own
        /// "GameManager" with a SaveLoadManager, and the pause and billing singletons its buttons call; the sounds it plays (by Resources path), which SEPlayer and BGMPlayer load untyped.
        /// </summary>
        public static TestEvleraScene Evlera(string[] sounds, params string[] samples)
        {
            foreach (string path in sounds) Resources.Register(path, Resources.Load<AudioClip>(path));
            var list = Inspector.Asset<SampleExcelDataList>("SampleExcelDataList");
            foreach (string s in samples)
            {
                var item = Inspector.Asset<SampleExcelData>(s);
                item.stringValue = s;
                list.list.Add(item);
            }
            Inspector.Create<SaveLoadManager>("GameManager");
            Inspector.Create<PauseManager>("PauseManager");
            Inspector.Create<Purchaser>("Purchaser");
            return Inspector.Create<TestEvleraScene>("TestEvleraScene", null, t => t
                .Set("sampleExcelDataList", list)
                .Set("text", Inspector.Create<Text>("Text", t.transform))
                .Set("elapsedTimeText", Inspector.Create<Text>("ElapsedTime", t.transform))
                .Set("damageText", Inspector.Create<Text>("DamageText").gameObject));
        }

        /// <summary>The iTween sample scene: a moving cube, a rotating cube and the info text.</summary>
        public static (Transform move, Transform rotate) TweenSamples()
        {
            var move = Inspector.Create<MoveSample>("MoveCube");
            var rotate = Inspector.Create<RotateSample>("RotateCube");
            Inspector.Create<SampleInfo>("SampleInfo");
            return (move.transform, rotate.transform);
        }

        /// <summary>The server API test scene: DataBaseTest with its connection, texts and send buttons, each button wired to its send.</summary>
        public static DataBaseTest ServerApiTest(out Dictionary<string, Button> buttons)
        {
            var wired = new Dictionary<string, Button>();
            var scene = Inspector.Create<DataBaseTest>("DataBaseTest", null, d =>
            {
                d.gameObject.AddComponent<ServerConnectionHandler>();
                System.Func<string, UnityEngine.Events.UnityAction, Button> button = (name, send) =>
                {
                    var b = Inspector.Create<Button>(name, d.transform);
                    b.onClick.AddListener(send);
                    wired[name] = b;
                    return b;
                };
                d.Set("userCreateButton", button("user/create", d.SendUserCreate)).Set("userLoginButton", button("user/login", d.SendUserLogin));
                d.Set("otherButtons", new[]
                {
                    button("user/age", d.SendUserAge), button("user/continue", d.SendUserContinue), button("information/list", d.SendInformationList),
                    button("information/open", d.SendInformationOpen), button("receipt/create", d.SendReceiptCreate), button("receipt/list", d.SendReceiptList),
                    button("unit/gacha", d.SendUnitGacha), button("unit/perfect", d.SendUnitPerfect), button("reward/ad", d.SendRewardAd),
                    button("reward/battle_start", d.SendRewardBattleStart), button("reward/battle_end", d.SendRewardBattleEnd),
                });
                foreach (string text in new[] { "responseUserInfoText", "responseUserDataText", "responseInformationListText", "responseUnitGachaText" })
                {
                    d.Set(text, Inspector.Create<Text>(text, d.transform));
                }
            });
            buttons = wired;
            return scene;
        }

        /// <summary>
        /// The battle's debug menu and unit info overlay, on the battle scene's objects: the window with its closed menu
        /// and the fever, drop and HP controllers it calls, and the overlay with its info text prefab.
        /// </summary>
        public static BattleDebugWindow BattleDebugMenu(BattleManager manager, out CharacterInfoViewer info)
        {
            GameObject text = Inspector.Prefab<Text>("CharacterInfoText", t => t.gameObject.AddComponent<CharacterInfoText>().Set("infoText", t)).gameObject;
            info = Inspector.Create<CharacterInfoViewer>("CharacterInfoViewer", null, v => v.Set("battleManager", manager).Set("textPrefab", text));
            return Inspector.Create<BattleDebugWindow>("BattleDebugWindow", null, w =>
            {
                var menu = Inspector.Create<RectTransform>("DebugMenu", w.transform).gameObject;
                menu.SetActive(false);
                w.Set("debugMenu", menu).Set("feverCondition", manager.FeverCondition).Set("dropItemCreator", manager.DropItems)
                 .Set("battleManager", manager).Set("hitPointController", manager.Get("enemyHP"));
            });
        }
    }
}
