// The host's part of the special-mode download, the expansion-file check, the ending and the support links:
// the decryption settings in Resources, the device's first scene (ObbDownloader), the ending scene, and the help
// menu over home ("Help") whose buttons open the links.
using UnityEngine;

namespace LORBEVIA.Host
{
    public static class DownloadScenes
    {
        public const string Obb = "ObbDownload";
        public const string Ending = "Ending";
        public const string Help = "Help";
        public const string FaqUrl = "https://help.example/faq";

        public static void Install()
        {
            Resources.Register("AESConfig", Inspector.Asset<AESConfig>("AESConfig"));
            Scenes.Builders[Obb] = s => Inspector.Create<ObbDownloader>("ObbDownloader");
            Scenes.Builders[Ending] = s => EndingScene();
            Scenes.Added(Help, () => HelpMenu());
        }

        /// <summary>The ending: its animation reserves the end dialog (shown on the next fade-in); its Timeline then leads home.</summary>
        public static EndingManager EndingScene()
        {
            var loader = Inspector.Create<TimelineSceneLoader>("TimelineSceneLoader", null, l => l.Set("sceneList", Inspector.SceneList(TitleScenes.Home)));
            GachaScenes.Timeline("EndingTimeline", true, 3, loader);
            return Inspector.Create<EndingManager>("EndingManager", null, e =>
                GachaScenes.Animate(e.gameObject, ("Ending", 3f, null, false, new[] { (1f, "ReserveEndDialog") })));
        }

        /// <summary>A scene's BGM: the normal track, or in special mode the special one (a downloaded bundle's), from Start.</summary>
        public static ConditionedBGMPlayer Bgm(string bgm, string specialBgm)
        {
            return Inspector.Create<ConditionedBGMPlayer>("ConditionedBGMPlayer", null, b =>
                b.Set("isPlayOnStart", true).Set("bgmFileName", bgm).Set("conditionedBgmFileName", specialBgm));
        }

        /// <summary>The help menu over home: its links (the FAQ page, the support mail) and its tweet, and a close button.</summary>
        public static OpenURL HelpMenu()
        {
            return Inspector.Create<OpenURL>("HelpMenu", null, o =>
            {
                Transform t = o.transform;
                o.Set("urlNameForAndroid", FaqUrl);
                Scenes.Button("FaqButton", t, o.Run);
                Scenes.Button("ContactButton", t, o.BootContact);
                Scenes.Button("TweetButton", t, Inspector.Create<RunHelpTweet>("RunHelpTweet", t, r => r.Set("messageKey", "HelpTweetMsg")).Run);
                Scenes.Button("CloseButton", t, o.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
            });
        }
    }
}
