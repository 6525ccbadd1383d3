// The host's part of the special-mode download, the expansion-file check, the ending and the support links:
// the decryption settings in Resources, the device's first scene (ObbDownloader), the ending scene, and the
// objects of the help pages that open links.
using UnityEngine;

namespace LORBEVIA.Host
{
    public static class DownloadScenes
    {
        public const string Obb = "ObbDownload";
        public const string Ending = "Ending";

        public static void Install()
        {
            Resources.Register("AESConfig", Inspector.Asset<AESConfig>("AESConfig"));
            Scenes.Builders[Obb] = s => Inspector.Create<ObbDownloader>("ObbDownloader");
            Scenes.Builders[Ending] = s => EndingScene();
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

        /// <summary>The home's shop window (no special-item object): it downloads the special-mode files once the complete form asks.</summary>
        public static ShopWindow HomeShop()
        {
            return Inspector.Create<ShopWindow>("ShopWindow");
        }

        /// <summary>A link button's OpenURL, its Android URL set.</summary>
        public static OpenURL Link(string url)
        {
            return Inspector.Create<OpenURL>("OpenURL", null, o => o.Set("urlNameForAndroid", url));
        }

        /// <summary>A help page's tweet button, its message key set.</summary>
        public static RunHelpTweet Tweet(string messageKey)
        {
            return Inspector.Create<RunHelpTweet>("RunHelpTweet", null, t => t.Set("messageKey", messageKey));
        }
    }
}
