// The host's part of the title scenes: the title ("Title"), the splash that the title lottery may draw instead
// ("TitleSplash"), the terms-of-service dialog scene and the maintenance scene, with what their scripts look up
// and the Buttons the player presses there.
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class TitleScenes
    {
        public const string Splash = "TitleSplash";
        public const string SplashButton = "SplashButton";
        public const string TermsOfService = "TermsOfServiceDialog";
        public const string Maintenance = "Maintenance";
        public const string Home = "Home";
        public const string Tutorial = "TutorialBattle";
        public const string Battle = "Battle";
        public const string TitleButton = "TitleButton";
        public const string AgreeButton = "AgreeButton";
        public const string RetryButton = "RetryButton";

        /// <summary>Installs the builders of the title, terms-of-service and maintenance scenes.</summary>
        public static void Install()
        {
            Scenes.Builders[Scenes.Title] = s => Title();
            Scenes.Builders[Splash] = s => TitleSplash();
            Scenes.Added(TermsOfService, () => TermsDialog());
            Scenes.Builders[Maintenance] = s => Inspector.Create<MaintenanceSequencer>("MaintenanceSequencer", null, m =>
            {
                m.gameObject.AddComponent<ServerConnectionHandler>();
                Scenes.Button(RetryButton, m.transform, m.OnClick);
            });
        }

        internal static SimpleSceneLoader Loader(string name, Transform parent, SceneList list = null, string scene = null)
        {
            return Inspector.Create<SimpleSceneLoader>(name, parent, l => l.Set("sceneList", list).Set("sceneName", scene ?? ""));
        }

        public static TitleSequencer Title()
        {
            return Inspector.Create<TitleSequencer>("TitleSequencer", null, t =>
            {
                t.gameObject.AddComponent<ServerConnectionHandler>();
                t.Set("homeSceneLoader", Loader("HomeLoader", t.transform, Inspector.SceneList(Home)));
                t.Set("firstSceneLoader", Loader("FirstLoader", t.transform, Inspector.SceneList(Tutorial)));
                t.Set("termsOfServiceDialogLoader", Loader("TermsLoader", t.transform, null, TermsOfService));
                t.Set("resumeBattleSequencer", Inspector.Create<ResumeBattleSequencer>("ResumeBattleSequencer", t.transform, r => r.Set("battleScene", Inspector.SceneList(Battle))));
                t.Set("firstBootSE", Inspector.Create<SimpleSoundPlayer>("FirstBootVoice", t.transform, p => p.Set("fileName", "v_first_boot")));
                Inspector.Create<Text>("VersionText", t.transform, x => x.gameObject.AddComponent<VersionTextSetter>());
                Inspector.Create<Text>("UserIDText", t.transform, x => x.gameObject.AddComponent<UserIDTextSetter>());
                // The full-screen Button: a tap anywhere on the title goes on.
                Scenes.Button(TitleButton, t.transform, t.GoToNextSequence);
            });
        }

        /// <summary>The splash: its song (played once), then its picture's clip, then the title; a tap anywhere skips to the title.</summary>
        public static TitleSplashManager TitleSplash()
        {
            return Inspector.Create<TitleSplashManager>("TitleSplashManager", null, m =>
            {
                m.Set("bgmPlayer", Inspector.Create<SimpleBGMPlayer>("SplashBGM", m.transform, p => p.Set("bgmFileName", "title_splash").Set("bgmLoop", false)));
                var splash = Inspector.Create<Animator>("Splash", m.transform, a => a.runtimeAnimatorController = Inspector.Controller("Splash", ("Splash", 2f, null, false, null)));
                m.Set("splashObj", splash.gameObject).Set("splashAnimator", splash);
                m.Set("sceneLoader", Loader("TitleLoader", m.transform, Inspector.SceneList(Scenes.Title)));
                Scenes.Button(SplashButton, m.transform, m.SkipSplash);
            });
        }

        public static TermsOfServiceDialog TermsDialog()
        {
            return Inspector.Create<TermsOfServiceDialog>("TermsOfServiceDialog", null, d =>
            {
                d.gameObject.AddComponent<ServerConnectionHandler>();
                d.Set("msgText", Inspector.Create<Text>("Message", d.transform));
                Scenes.Button(AgreeButton, d.transform, d.Agree);
                // The scene closes itself when the sequence ends, as the inspector wires it.
                d.onScequenceProcFinished.AddListener(d.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
            });
        }
    }
}
