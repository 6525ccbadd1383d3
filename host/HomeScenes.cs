// The host's part of the home scenes: the home ("Home": notices check, menu, gacha pane, completion form,
// global menu that the gacha shares, BGM, the shop module, and the buttons that lead to every screen and back to
// the title), the notice dialog, the age verification dialog and the collection, with what their scripts look up.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class HomeScenes
    {
        public const string Notice = "InformationDialog";
        public const string AgeVerfication = "AgeVerfication";
        public const string Collection = "Collection";
        public const string Shop = "Shop";
        public const string HomeBgm = "bgm002";
        public const string SpecialHomeBgm = "bgm003";

        /// <summary>Installs the builders of the home, notice, age verification and collection scenes.</summary>
        public static void Install()
        {
            Scenes.Builders[TitleScenes.Home] = s => Home();
            Scenes.Added(Notice, () => NoticeDialog());
            Scenes.Added(AgeVerfication, () => AgeVerficationDialog());
            Scenes.Builders[Collection] = s => CollectionScene();
        }

        private static T Connected<T>(string name, Action<T> setup) where T : MonoBehaviour
        {
            return Inspector.Create<T>(name, null, c => { c.gameObject.AddComponent<ServerConnectionHandler>(); setup(c); });
        }

        public static void Home()
        {
            var noticeLoader = Inspector.Create<SimpleSceneLoader>("InformationDialogLoader", null, l => l.Set("sceneName", Notice));
            // Both add the notice scene when notices come; the menu's Update runs first, so its forced show sets the request flag before the check reads it.
            var menu = Connected<MenuManager>("MenuManager", m => m.Set("informationDialogLoader", noticeLoader));
            Connected<HomeInformationCheck>("HomeInformationCheck", h => h.Set("informationDialogLoader", noticeLoader));
            // The purchase module of the gacha pane's special item and of the completion form (Common's BootPurchaser wakes the purchaser).
            ShopWindow shop = ShopScenes.ShopWindow(true);
            var viewer = Connected<HomeGachaViewer>("HomeGachaViewer", v => v.Set("shopModule", shop).Set("gachaViewList", new[] { "TutorialView", "GachaView", "SpecialView" }
                .Select(name => Inactive(Inspector.Create<MoveUnit>(name, v.transform))).ToArray()));    // Start shows the player's views
            var form = Inspector.Create<CompleteFormManager>("CompleteFormManager", null, c => c.Set("gachaViewer", viewer).Set("msgScrollDialog", MsgScrollDialog()).Set("shopModule", shop));
            Scenes.Button("SpecialPurchaseButton", viewer.transform.Find("SpecialView"), viewer.OnSpecialPurchase);
            Scenes.Button("CompleteFormButton", viewer.transform.Find("GachaView"), form.CreateFirstDialog);
            Transform t = menu.transform;
            Scenes.Button("InformationButton", t, menu.ShowInfomation);
            Scenes.Button("OptionButton", t, TitleScenes.Loader("OptionLoader", t, null, OptionScenes.Option).AddScene);
            Scenes.Button("HelpButton", t, TitleScenes.Loader("HelpLoader", t, null, DownloadScenes.Help).AddScene);
            Scenes.Button("BackToTitleButton", t, menu.BackToTitle);
            Global();
            Inspector.Create<HomeBGMPlayer>("HomeBGMPlayer", null, h => h.Set("mainBgmPlayer", h.gameObject.AddComponent<ConditionedBGMPlayer>()
                .Set("isPlayOnStart", true).Set("bgmFileName", HomeBgm).Set("conditionedBgmFileName", SpecialHomeBgm)));
        }

        /// <summary>The global menu of home and the gacha: its Buttons lead to the stage select, the gacha, the collection and home, and add the shop.</summary>
        public static GlobalMenu Global()
        {
            return Inspector.Create<GlobalMenu>("GlobalMenu", null, g =>
            {
                Transform t = g.transform;
                foreach (string scene in new[] { BattleScenes.StageSelect, GachaScenes.Gacha, Collection, TitleScenes.Home })
                    Scenes.Button(scene + "Button", t, TitleScenes.Loader(scene + "Loader", t, Inspector.SceneList(scene)).LoadSceneList);
                Scenes.Button("ShopButton", t, TitleScenes.Loader("ShopLoader", t, null, Shop).AddScene);
            });
        }

        internal static T Inactive<T>(T component) where T : Component
        {
            component.gameObject.SetActive(false);
            return component;
        }

        /// <summary>The completion form's dialog: a common dialog whose body is a Text in a scroll view.</summary>
        private static GameObject MsgScrollDialog()
        {
            return Scenes.DialogPrefab<CommonDialogSetter>("MsgScrollDialog", d =>
            {
                Transform t = d.transform;
                foreach (string name in new[] { "Dialog", "Scroll View", "Viewport", "Content" }) t = Inspector.Create<RectTransform>(name, t);
                d.Set("body", Inspector.Create<Text>("Text", t, x => x.gameObject.AddComponent<RectTransform>()));
            });
        }

        public static NoticeDialogManager NoticeDialog()
        {
            return Connected<NoticeDialogManager>("NoticeDialogManager", n =>
            {
                n.Set("window", Inspector.Create<CommonScrollWindow>("Window", n.transform, w =>
                    w.Set("contentsView", Inspector.Create<Text>("Contents", w.transform)).Set("header", Inspector.Create<Image>("Header", w.transform))));
                n.Set("header", Resources.Load<Sprite>("Sprites/NoticeHeader")).Set("title", Inspector.Create<Text>("Title", n.transform));
                Scenes.Button("CloseButton", n.transform, n.CloseEvent, n.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
            });
        }

        public static AgeVerficationWindow AgeVerficationDialog()
        {
            return Connected<AgeVerficationWindow>("AgeVerficationWindow", a =>
            {
                a.Set("msgText", Inspector.Create<Text>("Message", a.transform));
                // The scene closes itself when the age is set, as the inspector wires it.
                a.onSetAgeProcFinished.AddListener(a.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
                // One button for each age band of the spending caps (under 16, under 20, 20 and over); SetAge asks to confirm.
                foreach (int age in new[] { 15, 19, 20 }) Scenes.Button("Age" + age + "Button", a.transform, () => a.SetAge(age));
            });
        }

        private static GameObject UnitButton(string name)
        {
            return Inspector.Prefab<CollectionUnitButton>(name, b =>
            {
                var button = b.gameObject.AddComponent<Button>();
                button.onClick.AddListener(b.OnClick);
                b.Set("iconImage", Inspector.Create<Image>("Icon", b.transform)).Set("nameText", Inspector.Create<Text>("Name", b.transform))
                 .Set("levelText", Inspector.Create<Text>("Level", b.transform)).Set("button", button);
            }).gameObject;
        }

        /// <summary>A Text for each named field of the target, under it.</summary>
        internal static T Texts<T>(T target, params string[] fields) where T : Component
        {
            foreach (string field in fields) target.Set(field, Inspector.Create<Text>(field, target.transform));
            return target;
        }

        public static CollectionViewer CollectionScene()
        {
            var units = BattleScenes.Units();
            var positions = BattleScenes.Positions();
            var detail = GachaScenes.UnitDetail();
            var viewer = Inspector.Create<CollectionViewer>("CollectionViewer", null, v =>
                Texts(v, "unitCounterCurrent", "unitCounterMax", "totalAtkView").Set("unitList", units).Set("positionList", positions)
                    .Set("unitDetail", detail).Set("unitIconParent", Inspector.Create<RectTransform>("Grid", v.transform)).Set("lockedPrefab", UnitButton("LockedUnit"))
                    .Set("prefabs", positions.list.ConvertAll(p => new CollectionViewer.CollectionPrefab { position = p, prefab = UnitButton("Unit" + p.rarity) }).ToArray()));
            var sort = Inspector.Create<CollectionSortViewer>("CollectionSortViewer", null, s => s.Set("collectionView", viewer)
                .Set("sortTypeImg", Inspector.Create<Image>("SortType", s.transform)).Set("sortOrderImg", Inspector.Create<Image>("SortOrder", s.transform))
                .Set("sortTypeIcons", new[] { "Rarity", "Attack", "Count", "Id" }.Select(n => Resources.Load<Sprite>("Sprites/Sort/" + n)).ToArray())
                .Set("sortOrderIcons", new[] { "Ascending", "Descending" }.Select(n => Resources.Load<Sprite>("Sprites/Sort/" + n)).ToArray()));
            Scenes.Button("SortTypePrevButton", sort.transform, () => sort.ChangeSortType(-1));
            Scenes.Button("SortTypeNextButton", sort.transform, () => sort.ChangeSortType(1));
            Scenes.Button("SortOrderButton", sort.transform, () => sort.ChangeSortOrder(1));
            Scenes.Button("HomeButton", viewer.transform, TitleScenes.Loader("HomeLoader", viewer.transform, Inspector.SceneList(TitleScenes.Home)).LoadSceneList);
            return viewer;
        }
    }
}
