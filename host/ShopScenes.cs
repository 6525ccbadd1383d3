// The host's part of the shop and the rewarded ads: Common's purchaser (woken by BootPurchaser), ad service and
// ticket holder; the shop scene ("Shop") and the home's shop module (ShopWindow); the eye-catch of the battle's ads
// (their BattleAdvCreator is the battle scene's); the store's prices.
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class ShopScenes
    {
        public const string Shop = "Shop";
        public const string SpecialItemId = "kintake_h";
        /// <summary>The store's price of each coin product, in Purchaser.CoinProductID order.</summary>
        private static readonly decimal[] Prices = { 120, 360, 600, 1200, 2400, 4800, 9800 };

        /// <summary>Installs the shop scene's builder and the store's prices.</summary>
        public static void Install()
        {
            // A new start of the player is a new process: static fields start empty (Purchaser's store, the ad sequencer's events).
            Fresh(typeof(Purchaser), "storeController", "extensionProvider");
            Fresh(typeof(MovieRewardSequencer), "onStartCallback", "onRewardCallback", "onClosedCallback");
            for (int i = 0; i < Prices.Length; i++) UnityPurchasing.Prices[Purchaser.CoinProductID[i]] = Prices[i];
            Scenes.Added(Shop, () => ShopWindow(false));
        }

        private static void Fresh(System.Type type, params string[] fields)
        {
            foreach (string f in fields) type.GetField(f, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Common's part: BootPurchaser with the purchaser it wakes (inactive till then), the ad service, the ticket holder.</summary>
        public static void Common()
        {
            var purchaser = new GameObject("Purchaser");
            purchaser.SetActive(false);
            purchaser.AddComponent<ServerConnectionHandler>();
            purchaser.AddComponent<Purchaser>();
            Inspector.Create<BootPurchaser>("BootPurchaser", null, b => b.Set("purchaserObject", purchaser));
            Inspector.Create<MovieReward>("MovieReward", null, m => m.gameObject.AddComponent<AdfurikunMovieRewardUtility>());
            Inspector.Create<GachaTicketHolder>("GachaTicketHolder");
        }

        /// <summary>
        /// The shop's window: a button for each coin product and one for the special item, the purchase information and
        /// a close button; home: the home's purchase module (no special item object, no texts, no buttons).
        /// </summary>
        public static ShopWindow ShopWindow(bool home)
        {
            return Inspector.Create<ShopWindow>(home ? "ShopModule" : "ShopWindow", null, w =>
            {
                Transform t = w.transform;
                w.gameObject.AddComponent<ServerConnectionHandler>();
                w.Set("excessDialogCreator", Inspector.Create<MessageDialogCreator>("ExcessDialog", t, c => c.Set("headerID", "PurchaseExcessHeader").Set("bodyID", "PurchaseExcessMsg")));
                w.Set("specialItemId", SpecialItemId).Set("specialItemDialogObject", Scenes.DialogPrefab<CommonDialogSetter>("SpecialItemDialog"));
                w.Set("reloadSceneList", Inspector.SceneList(TitleScenes.Home));
                if (home) return;
                var special = Inspector.Create<RectTransform>("SpecialItem", t);
                Scenes.Button("SpecialItemButton", special, w.ShowSpecialItemDialog);
                w.Set("specialItemObject", special.gameObject);
                w.Set("numTexts", Texts(t, "Num", 6)).Set("priceTexts", Texts(t, "Price", 6));
                for (int i = 0; i < 6; i++)
                {
                    string id = Purchaser.CoinProductID[i];
                    Scenes.Button(id + "Button", t, () => w.Purchase(id));
                }
                var info = HomeScenes.Inactive(Inspector.Create<PurchaseInfoManager>("PurchaseInfo", t, m => HomeScenes.Texts(m,
                    "freeGoldCounter", "purchaseGoldCounter", "totalGoldCounter", "paidItemHeadText", "freeItemHeadText", "totalItemHeadText", "msgText"))).gameObject;
                Scenes.Button("PurchaseInfoCloseButton", info.transform, () => info.SetActive(false));
                Scenes.Button("PurchaseInfoButton", t, () => info.SetActive(true));
                Scenes.Button("CloseButton", t, w.gameObject.AddComponent<SimpleSceneLoader>().RemoveCurrentScene);
            });
        }

        private static Text[] Texts(Transform parent, string name, int count)
        {
            var texts = new Text[count];
            for (int i = 0; i < count; i++) texts[i] = Inspector.Create<Text>(name + i, parent);
            return texts;
        }

        /// <summary>The ad eye-catch played around a battle's ad.</summary>
        public static AdEyeCatchManager EyeCatch(Transform parent)
        {
            var table = Inspector.Asset<AdEyeCatchTableData>("AdEyeCatchTableData");
            table.table = new[] { new AdEyeCatchTableData.Table { inAnimPrefab = EyeCatchAnim("EyeCatchIn"), outAnimPrefab = EyeCatchAnim("EyeCatchOut"),
                inAnimStateName = "In", outAnimStateName = "Out", inBGMName = "eyecatch_in", outBGMName = "eyecatch_out" } };
            return Inspector.Create<AdEyeCatchManager>("AdEyeCatchManager", parent, e => e.Set("adEyeCatchTableData", table).Set("targetParent", e.transform));
        }

        // The eye-catch plays while the battle is paused, so its animation runs on unscaled time.
        private static GameObject EyeCatchAnim(string name)
        {
            Animator a = Inspector.Prefab<Animator>(name);
            a.updateMode = AnimatorUpdateMode.UnscaledTime;
            return a.gameObject;
        }
    }
}
