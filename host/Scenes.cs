// The host's part of the scenes: the objects that the scripts look up in the boot scene and in the "Common"
// scene, with the serialized fields the inspector would give them. Unity's scenes hold no content here: a
// scene's objects are created when SceneManager reports it loaded.
using System;
using System.Collections.Generic;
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

        /// <summary>A new start of the player on the given data folder: the boot scene's objects, and the builders installed.</summary>
        public static GameStarter Boot(string persistentDataPath, bool debugBuild = false)
        {
            HostPlayer.Reset();
            HostPlayer.PersistentDataPath = persistentDataPath;
            HostPlayer.IsDebugBuild = debugBuild;
            Resources.RegisterFolder("Audios/", typeof(AudioClip));
            Builders.Clear();
            Builders[BootScene] = s => BootObjects();
            Builders[SceneSequencer.CommonSceneName] = s => Common();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Action<Scene> build;
                if (Builders.TryGetValue(scene.name, out build)) build(scene);
            };
            SceneManager.LoadScene(BootScene);
            HostPlayer.RunUntil(() => SceneManager.GetActiveScene().name == BootScene, 60);
            return UnityEngine.Object.FindObjectOfType<GameStarter>();
        }

        /// <summary>The boot scene: GameStarter, and the TransitionScreen it shows the loading on.</summary>
        public static void BootObjects()
        {
            Inspector.Create<TransitionScreen>("TransitionScreen", null, t =>
                t.gameObject.AddComponent<TransitionFade>().Set("image", Inspector.Create<Image>("FadeImage", t.transform)));
            Inspector.Create<GameStarter>("GameStarter", null, g => g.Set("scenes", new[] { Inspector.SceneList(Title) }));
        }

        /// <summary>The title scene lottery table: table[0] is the normal title.</summary>
        public static TitleSceneRateTableData TitleTable(params (string scene, float ratio)[] rows)
        {
            var table = Inspector.Asset<TitleSceneRateTableData>("TitleSceneRateTableData");
            if (rows.Length == 0) rows = new[] { (Title, 1f) };
            table.table = Array.ConvertAll(rows, r => new TitleSceneRateTableData.Table { scene = Inspector.SceneList(r.scene), ratio = r.ratio });
            return table;
        }

        /// <summary>The "Common" scene: the singletons that the scripts look up.</summary>
        public static void Common()
        {
            ServerConnectionHandler handler = null;
            Inspector.Create<SceneSequencer>("SceneSequencer", null, s =>
            {
                handler = s.gameObject.AddComponent<ServerConnectionHandler>();
                s.Set("titleSceneRateTableData", TitleTable()).Set("conditionedTitleScene", Inspector.SceneList(Title));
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
            Inspector.Create<TouchControlManager>("TouchControlManager");
            Inspector.Create<DialogManager>("DialogManager", null, Dialogs.Install);
            Inspector.Create<MenuMsgTextHolder>("MenuMsgTextHolder", null, m => m.Set("menuMsgTextList", Dialogs.MsgTexts()));
            Inspector.Create<AssetBundleManager>("AssetBundleManager");
            Inspector.Create<CommonServerConnectionHandler>("CommonServerConnectionHandler", null, c => c.Set("handler", handler));
        }
    }
}
