// The host's part of the scenes: the objects that the scripts look up in the boot scene and in the "Common"
// scene, with the serialized fields the inspector would give them. Unity's scenes hold no content here: a
// scene's objects are created when SceneManager reports it loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class Scenes
    {
        public const string BootScene = "GameStart";
        public const string Title = "Title";

        /// <summary>Scene builders by scene name; tests add their own for the scenes a job needs.</summary>
        public static readonly Dictionary<string, Action<Scene>> Builders = new Dictionary<string, Action<Scene>>();

        /// <summary>
        /// A new start of the player on the given data folder: the builders installed, then the first scene: the one told, else the
        /// device's first, the expansion-file check (which loads the boot scene) when the device has an expansion folder, else the boot scene.
        /// </summary>
        public static GameStarter Boot(string persistentDataPath, bool debugBuild = false, string firstScene = null)
        {
            HostPlayer.Reset();
            HostPlayer.PersistentDataPath = persistentDataPath;
            HostPlayer.IsDebugBuild = debugBuild;
            Builders.Clear();
            Builders[BootScene] = s => BootObjects();
            Builders[SceneSequencer.CommonSceneName] = s => Common();
            TitleScenes.Install();
            DownloadScenes.Install();
            GachaScenes.Install();
            HomeScenes.Install();
            ShopScenes.Install();
            OptionScenes.Install();
            BattleScenes.Install();
            ResultScenes.Install();
            DebugScenes.Install();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Action<Scene> build;
                if (Builders.TryGetValue(scene.name, out build)) build(scene);
            };
            SceneManager.LoadScene(firstScene ?? (string.IsNullOrEmpty(GooglePlayDownloader.GetExpansionFilePath()) ? BootScene : DownloadScenes.Obb));
            HostPlayer.RunUntil(() => SceneManager.GetActiveScene().name == BootScene, 60);
            return UnityEngine.Object.FindObjectOfType<GameStarter>();
        }

        /// <summary>The boot scene: GameStarter with its debug menu's scene lists (the title, then the test scenes), and the TransitionScreen it shows the loading on.</summary>
        public static void BootObjects()
        {
            var screen = Inspector.Create<TransitionScreen>("TransitionScreen", null, t =>
                t.gameObject.AddComponent<TransitionFade>().Set("image", Inspector.Create<Image>("FadeImage", t.transform)));
            BattleScenes.EyeCatch(screen);
            Inspector.Create<GameStarter>("GameStarter", null, g => g.Set("scenes", new[] { Inspector.SceneList(Title) }.Concat(DebugScenes.Lists()).ToArray()));
        }

        /// <summary>Installs the builder of a scene that SceneSequencer.AddScene opens over another, with its SeparatedSceneSequencer: the scene leaves with the next scene change.</summary>
        public static void Added(string scene, Action build)
        {
            Builders[scene] = s => { Inspector.Create<SeparatedSceneSequencer>("SeparatedSceneSequencer"); build(); };
        }

        /// <summary>A Button whose onClick calls the given handlers, as the inspector wires it.</summary>
        public static Button Button(string name, Transform parent, params UnityEngine.Events.UnityAction[] handlers)
        {
            return Inspector.Create<Button>(name, parent, b => { foreach (var handler in handlers) b.onClick.AddListener(handler); });
        }

        /// <summary>
        /// A dialog prefab: the setter with its header and body texts, and its buttons "DialogButton0", "DialogButton1"
        /// (one for a single dialog): a press is the setter's OnClicked(index), and the dialog closes. Of two, the first
        /// cancels: it passes -1 (as CommonDialogCreator and ResultViewProcessor tell a cancel by idx &lt; 0).
        /// </summary>
        public static GameObject DialogPrefab<T>(string name, Action<T> setup = null, int buttons = 2) where T : CommonDialogSetter
        {
            return Inspector.Prefab<T>(name, d =>
            {
                d.Set("header", Inspector.Create<Text>("Header", d.transform)).Set("body", Inspector.Create<Text>("Body", d.transform));
                for (int i = 0; i < buttons; i++)
                {
                    int index = buttons > 1 && i == 0 ? -1 : i;
                    Button("DialogButton" + i, d.transform, () => d.OnClicked(index), d.DestroySelf);
                }
                if (setup != null) setup(d);
            }).gameObject;
        }

        /// <summary>The game's menu texts, from MenuMsgText.json (key to text) beside the host.</summary>
        public static MenuMsgTextList MenuTexts()
        {
            var list = Inspector.Asset<MenuMsgTextList>("MenuMsgTextList");
            string json = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "MenuMsgText.json"));
            foreach (var pair in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json))
            {
                var text = Inspector.Asset<MenuMsgText>(pair.Key);
                text.importName = pair.Key;
                text.msgText = pair.Value;
                list.list.Add(text);
            }
            return list;
        }

        /// <summary>The item icons: one for each item id of the game.</summary>
        public static ItemIconDataList ItemIcons()
        {
            var list = Inspector.Asset<ItemIconDataList>("ItemIconDataList");
            foreach (string id in new[] { "ITEM_RESUME", "ITEM_GOLD", "ITEM_PURCHASE", "ITEM_SILVER", "ITEM_MAX" })
            {
                var icon = Inspector.Asset<ItemIconData>(id);
                icon.itemID = id;
                icon.itemName = id;
                icon.icon = Resources.Load<Sprite>("Sprites/Items/" + id);
                list.list.Add(icon);
            }
            return list;
        }

        /// <summary>The title scene lottery table: table[0] is the normal title.</summary>
        public static TitleSceneRateTableData TitleTable(params (string scene, float ratio)[] rows)
        {
            var table = Inspector.Asset<TitleSceneRateTableData>("TitleSceneRateTableData");
            table.table = Array.ConvertAll(rows, r => new TitleSceneRateTableData.Table { scene = Inspector.SceneList(r.scene), ratio = r.ratio });
            return table;
        }

        /// <summary>The "Common" scene: the singletons that the scripts look up, and the debug overlays.</summary>
        public static void Common()
        {
            ServerConnectionHandler handler = null;
            Inspector.Create<SceneSequencer>("SceneSequencer", null, s =>
            {
                handler = s.gameObject.AddComponent<ServerConnectionHandler>();
                s.Set("titleSceneRateTableData", TitleTable((Title, 0.9f), (TitleScenes.Splash, 0.1f))).Set("conditionedTitleScene", Inspector.SceneList(Title));
            });
            Inspector.Create<SaveLoadManager>("GameData", null, s => s.gameObject.AddComponent<GameData>());
            Inspector.Create<UserDataHolder>("UserDataHolder");
            Inspector.Create<ElapsedTimeManager>("ElapsedTimeManager");
            Inspector.Create<BattleConditionHolder>("BattleConditionHolder");
            Inspector.Create<BGMPlayer>("BGMPlayer");
            Inspector.Create<SEPlayer>("SEPlayer");
            Inspector.Create<TimeScaleManager>("TimeScaleManager");
            Inspector.Create<InteractableCanvasController>("InteractableCanvas", null, c =>
            {
                c.Set("bgImage", Inspector.Create<Image>("Background", c.transform));
                c.Set("connecting", Inspector.Create<RectTransform>("Connecting", c.transform).gameObject);
            });
            Inspector.Create<TouchControlManager>("TouchControlManager", null, t => t.Set("isEnableFlick", true));
            Inspector.Create<DialogManager>("DialogManager", null, d =>
            {
                d.Set("parent", d.transform).Set("backPanel", Inspector.Create<RectTransform>("BackPanel", d.transform).gameObject);
                d.Set("commonDialog", DialogPrefab<CommonDialogSetter>("CommonDialog"));
                d.Set("singleDialog", DialogPrefab<CommonDialogSetter>("SingleDialog", null, 1));
                d.Set("okCloseDialog", DialogPrefab<CommonDialogSetter>("OkCloseDialog"));
                d.Set("itemScrollDialog", DialogPrefab<ScrollDialogSetter>("ItemScrollDialog", s =>
                    s.Set("contentsParent", Inspector.Create<RectTransform>("Contents", s.transform)).Set("iconList", ItemIcons())
                     .Set("itemContentsPrefab", Inspector.Prefab<Image>("ItemContents", i => Inspector.Create<Text>("Text", i.transform)).gameObject)));
            });
            Inspector.Create<MenuMsgTextHolder>("MenuMsgTextHolder", null, m => m.Set("menuMsgTextList", MenuTexts()));
            Inspector.Create<AssetBundleManager>("AssetBundleManager");
            Inspector.Create<CommonServerConnectionHandler>("CommonServerConnectionHandler", null, c => c.Set("handler", handler));
            Inspector.Create<MaintenanceStarter>("MaintenanceStarter", null, m => m.Set("maintenanceScene", Inspector.SceneList(TitleScenes.Maintenance)));
            ShopScenes.Common();
            BattleScenes.CommonObjects();
            DebugScenes.Common();
        }
    }
}
