/*
 * Drives a test screen that calls each server endpoint and shows the replies in UI text fields.
 * Start restores a saved user ID and secret, if any, and picks whether the create or the login
 * button is clickable. Each Send method builds a JSON body with the current Unix time. It passes
 * that body to ServerConnectionHandler.SendData with an endpoint path, a key, the user ID, time,
 * version and OS, plus a success callback and OnCompleteFailure. Success callbacks parse the JSON
 * into a response type, overwrite the cached fields and redraw the text panels. The calls must run
 * in order: create, then login (which sets access_token), then any other request; Update unlocks
 * the other buttons once a token exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
    /// <summary>
    /// サーバーDB系メソッドをテストするためのスクリプト
    /// </summary>
    public class DataBaseTest : MonoBehaviour
    {
        // User
        [SerializeField]
        private Button userCreateButton = null;
        /// <summary>
        /// Clickable only once a user ID is known, whether restored from save data in Start or
        /// returned by the create call; it is disabled again after a successful login.
        /// </summary>
        [SerializeField]
        private Button userLoginButton = null;
        /// <summary>
        /// Buttons for requests that need a session. Start disables them and Update enables them
        /// once access_token is non-empty.
        /// </summary>
        [SerializeField]
        private Button[] otherButtons = null;
        /// <summary>
        /// Redrawn by UpdateResponseUserInfoText after almost every response, so it always shows
        /// the latest user and login state.
        /// </summary>
        [SerializeField]
        private Text responseUserInfoText = null;
        [SerializeField]
        private Text responseUserDataText = null;
        [SerializeField]
        private Text responseInformationListText = null;
        [SerializeField]
        private Text responseUnitGachaText = null;

        // Server Connection
        private ServerConnectionHandler serverConnectionHandler;

        // サーバー情報
        [SerializeField]
        private UserData user = null;
        /// <summary>
        /// Every request after create passes this as the SendData key. Start restores it from save
        /// data, and the create response replaces it and saves it.
        /// </summary>
        [SerializeField]
        //debugでの通信時に推奨値で入力しておく
        private string secret = string.Empty;		//暗号化に使うキー、作成と取得のタイミングで保存、ローカルに保存
        /// <summary>
        /// Stays empty until login succeeds. Whether it is empty decides the login label and
        /// whether Update unlocks otherButtons. Each post-login request copies it into its body.
        /// </summary>
        [SerializeField]
        private string access_token = string.Empty;	//ログイン成功時に取得
        [SerializeField]
        private string url = string.Empty;				//ログイン成功時に取得
        /// <summary>
        /// Only stored from the login response and shown in the data text; nothing else here reads
        /// it.
        /// </summary>
        [SerializeField]
        private bool encryption = false;	//暗号化するかどうか

        // マスター系
        [SerializeField]
        private List<MasterRewardData> master_rewards = null;	//ログイン成功時に取得
        /// <summary>
        /// The four master lists are replaced only when the login response carries a non-empty
        /// list. Otherwise they keep their previous contents.
        /// </summary>
        [SerializeField]
        private List<MasterUnitData> master_units = null;	//ログイン成功時に取得
        [SerializeField]
        private List<MasterProductData> master_products = null;	//ログイン成功時に取得
        [SerializeField]
        private List<MasterGachaData> master_gachas = null;	//ログイン成功時に取得
        /// <summary>
        /// Set from the login response; nothing else here reads it.
        /// </summary>
        [SerializeField]
        public CostData cost;   //魔法石の消費量

        // ユーザー情報１
        [SerializeField]
        private List<UnitData> units = null;	//ユニットデータ配列
        /// <summary>
        /// Many callbacks replace this wholesale: login, continue, notice open, receipt create,
        /// gacha, perfect, ad and battle end. Its last value is whatever the latest of those
        /// returned.
        /// </summary>
        [SerializeField]
        private List<ItemData> items = null;	//アイテムデータ配列
        [SerializeField]
        private List<ServerDataBaseFormat.StageData> stages = null;	//ステージデータ配列

        // お知らせ
        [SerializeField]
        private List<MasterInformationData> informations = null;	// お知らせデータ配列

        // ガチャ
        [SerializeField]
        private List<LotData> lots = null;                      // 抽選情報
        /// <summary>
        /// Holds the per-unit results of the latest gacha call. It is kept separate from units, so
        /// the owned-unit list is not touched by a gacha.
        /// </summary>
        [SerializeField]
        private List<GetData> gachaUnits = null;                // 当選情報
        /// <summary>
        /// Only the ad reward callback fills this, and nothing here displays it.
        /// </summary>
        [SerializeField]
        private List<ItemData> rewards = null;                  // 獲得報酬

        // 課金
        [SerializeField]
        private List<ReceiptData> receipts = null;              // レシートデータ配列

        //エラー情報
        public void OnCompleteFailure(string errorMsg)
        {
            //エラー表示
            Utility.DebugLog("Error : " + errorMsg);
        }

        //テスト用
        private void Start()
        {
            // The handler must sit on the same GameObject. If it is missing this field is null,
            // and every Send method that uses it throws when it calls SendData.
            serverConnectionHandler = this.GetComponent<ServerConnectionHandler>();
            // Login stays locked until a user ID exists; the saved-data check below or the create
            // callback unlocks it.
            userLoginButton.interactable = false;
            if (otherButtons != null)
            {
                // All session-only buttons start locked; Update unlocks them after login.
                foreach (Button button in otherButtons)
                {
                    button.interactable = false;
                }
            }

            // A non-empty saved user ID means a create call succeeded earlier. Only user_id and
            // secret are restored, so the other UserData fields keep their defaults until login
            // fills them.
            if (!string.IsNullOrEmpty(GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id))
            {
                user = new UserData();
                user.user_id = GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id;
                secret = GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataSecret;
                // With a saved user, create is blocked so a second account isn't made on this
                // device, and login is offered instead.
                userCreateButton.interactable = false;
                userLoginButton.interactable = true;
                // Shows the restored ID and key straight away, before any request is sent.
                UpdateResponseUserInfoText();
            }
        }

        private void Update()
        {
            // Polls every frame. Once a token exists it enables any disabled button in
            // otherButtons, and it never disables them again.
            if (otherButtons != null && !(string.IsNullOrEmpty(access_token)))
            {
                foreach (Button button in otherButtons)
                {
                    // Skips buttons that are already enabled, so the property is written at most
                    // once per button.
                    if (!button.interactable)
                    {
                        button.interactable = true;
                    }
                }
            }
        }

        /// <summary>
        /// ユーザー情報表示テキストを更新する
        /// 
        /// </summary>
        private void UpdateResponseUserInfoText()
        {
            Text infoText = responseUserInfoText;
            // Before create or restore, user is null and only a placeholder line is shown.
            if (user == null)
            {
                infoText.text = "ユーザー情報未生成";
            }
            else
            {
                // Converts the server's Unix timestamp in user.time to a DateTime for display.
                DateTime dataTime = Utility.UnixTimeTOSystemTime(user.time);
                // Clears first, then appends one labelled line per field.
                infoText.text = string.Empty;
                infoText.text += "ユーザーID : " + user.user_id + "\n";
                infoText.text += "年齢 : " + user.age + "\n";
                infoText.text += "サーバ時間 : " + dataTime + "\n";
                infoText.text += "最終ログイン : " + user.logined_at + "\n";
                infoText.text += "暗号化キー : " + secret + "\n";
                // The login label is derived from access_token alone, so it flips to logged in as
                // soon as the login callback stores a token.
                if (string.IsNullOrEmpty(access_token))
                {
                    infoText.text += "未ログイン" + "\n";
                }
                else
                {
                    infoText.text += "ログイン済み" + "\n";
                }
            }
        }

        /// <summary>
        /// ユーザーデータ表示テキスト
        /// </summary>
        private void UpdateResponseUserDataText()
        {
            Text dataText = responseUserDataText;
            // Rebuilds the whole text each call. It reads Count on every master and user list, so
            // each of those lists must be non-null when this runs.
            dataText.text = string.Empty;
            dataText.text += "アクセストークン : " + access_token + "\n";
            dataText.text += "通信先URL : " + url + "\n";
            dataText.text += "暗号化要求 : " + encryption + "\n";
            dataText.text += "暗号化キー : " + secret + "\n";
            dataText.text += "報酬マスター : " + master_rewards.Count + "\n";
            dataText.text += "ユニット情報マスター : " + master_units.Count + "\n";
            dataText.text += "商品マスター : " + master_products.Count + "\n";
            dataText.text += "ガチャ情報配列 : " + master_gachas.Count + "\n";
            dataText.text += "所持ユニット情報配列 : " + units.Count + "\n";
            dataText.text += "所持アイテム情報配列 : " + items.Count + "\n";
            // One line per owned item, after the item count line. For two items the text gets two
            // "ID / count" lines.
            foreach (ItemData item in items)
            {
                dataText.text += "アイテムID : " + item.item_id + " / ";
                dataText.text += "所持数 : " + item.count + "\n";
            }
            dataText.text += "ステージ状況配列 : " + stages.Count + "\n";
            // One line per stage, showing area, stage and status.
            foreach (ServerDataBaseFormat.StageData stage in stages)
            {
                dataText.text += "エリアID : " + stage.area_id + " / ";
                dataText.text += "ステージID : " + stage.stage_id + " / ";
                dataText.text += "状況 : " + stage.status + "\n";
            }
        }


        /// <summary>
        /// ユーザー新規作成送信
        /// </summary>
        public void SendUserCreate()
        {
            // Create has no user ID yet, so the slot other calls fill with user_id carries this
            // fixed platform value.
            var platform = "0";
            // The time goes both into the request arguments as a string and into the body as an
            // int; each comes from a separate GetNowUnixTime call.
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // No token exists before login, so access_token is sent empty. The device ID and model
            // identify the installation.
            var json = JsonUtility.ToJson(
                new SendUserCreate
                {
                    time = (int)Utility.GetNowUnixTime(),
                    access_token = string.Empty,
                    uuid = SystemInfo.deviceUniqueIdentifier,
                    agent = SystemInfo.deviceModel
                }
                , true
            );

            // Create can't use secret because the secret comes back in this response, so the fixed
            // initial key from EncryptUtility is used instead.
            serverConnectionHandler.SendData("user/create", EncryptUtility.InitEncryptKey, platform, time, version, os, json, OnCompleteSendUserCreate, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUserCreate(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUserCreate");
            Utility.DebugLog(json);
            // resultCode and msg are not checked; the body is parsed directly into the create
            // response type.
            ResponseUserCreate response = JsonUtility.FromJson<ResponseUserCreate>(json);
            this.user = response.user;
            this.secret = response.secret;
            // Persisting the user and secret lets the next Start skip create and go straight to
            // login.
            GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataUser = this.user;
            GameData.Instance.GetSaveLoadManager().GetSaveData.serverDataSecret = this.secret;
            // Saves right away, so the account survives even if the app closes before login.
            GameData.Instance.GetSaveLoadManager().Save();
            // After create, only login is offered; the other buttons wait for a token.
            userCreateButton.interactable = false;
            userLoginButton.interactable = true;
            UpdateResponseUserInfoText();
        }

        /// <summary>
        /// ログイン送信
        /// </summary>
        public void SendUserLogin()
        {
            // Requires user to be non-null, so create or a restored save must come first.
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // master_init is 1 and the token is empty, because login is what issues the token and
            // master data.
            var json = JsonUtility.ToJson(
                new SendUserLogin
                {
                    time = (int)Utility.GetNowUnixTime(),
                    access_token = string.Empty,
                    master_init = 1,
                    uuid = SystemInfo.deviceUniqueIdentifier,
                    agent = SystemInfo.deviceModel
                }
                , true
            );

            var password = secret;
            // Sent with secret as the key and the real user ID, unlike create.
            serverConnectionHandler.SendData("user/login", password, user_id, time, version, os, json, OnCompleteSendUserLogin, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUserLogin(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUserLogin");
            Utility.DebugLog(json);
            // One response carries the session, the master data and the user's units, items and
            // stages.
            ResponseUserLogin response = JsonUtility.FromJson<ResponseUserLogin>(json);
            user = response.user;
            // Setting access_token here is what lets Update unlock the other buttons on the next
            // frame.
            access_token = response.access_token;
            url = response.url;
            encryption = response.encryption;
             // An empty or missing master list in the response leaves the cached list as is, so a
             // login that returns no masters keeps the earlier ones.
             if (!Utility.IsNullOrEmpty(response.master_rewards))
            {
                master_rewards = response.master_rewards;
            }
            if (!Utility.IsNullOrEmpty(response.master_units))
            {
                master_units = response.master_units;
            }
            if (!Utility.IsNullOrEmpty(response.master_products))
            {
                master_products = response.master_products;
            }
            if (!Utility.IsNullOrEmpty(response.master_gachas))
            {
                master_gachas = response.master_gachas;
            }
            // Unlike the masters, cost and the user's lists are overwritten even when the response
            // leaves them null.
            cost = response.cost;
            units = response.units;
            items = response.items;
            stages = response.stages;
            // Login is locked after success, so the same session isn't requested again from this
            // screen.
            userLoginButton.interactable = false;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// 年齢認証送信
        /// </summary>
        public void SendUserAge()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Always sends age 20 with the current token.
            var json = JsonUtility.ToJson(
            new SendUserAge
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                age = 20
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("user/age", password, user_id, time, version, os, json, OnCompleteSendUserAge, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUserAge(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUserAge");
            Utility.DebugLog(json);
            ResponseUserAge response = JsonUtility.FromJson<ResponseUserAge>(json);
            // Only user is replaced, so only the info panel is redrawn.
            user = response.user;
            UpdateResponseUserInfoText();
        }

        /// <summary>
        /// ゲーム中断送信
        /// </summary>
        public void SendUserContinue()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Always sends area 1, stage 1 with re set to false.
            var json = JsonUtility.ToJson(
            new SendUserContinue
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                area_id = 1,
                stage_id = 1,
                re = false
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("user/continue", password, user_id, time, version, os, json, OnCompleteSendUserContinue, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUserContinue(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUserContinue");
            Utility.DebugLog(json);
            ResponseUserContinue response = JsonUtility.FromJson<ResponseUserContinue>(json);
            // Replaces user and items, then redraws both panels so the new item counts show.
            user = response.user;
            items = response.items;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// お知らせ取得送信
        /// </summary>
        public void SendInformationList()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Sets all to true with the current token.
            var json = JsonUtility.ToJson(
            new SendInformationList
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                all = true
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("information/list", password, user_id, time, version, os, json, OnCompleteSendInformationList, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendInformationList(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendInformationList");
            Utility.DebugLog(json);
            ResponseInformationList response = JsonUtility.FromJson<ResponseInformationList>(json);
            user = response.user;
            // The list stored here is what SendInformationOpen later sends back as IDs.
            informations = response.informations;
            UpdateResponseUserInfoText();
            // Redraws the notice panel from the new list; its Count must be non-null.
            UpdateResponseInformationListText();
        }

        /// <summary>
        /// お知らせリストテキスト更新
        /// </summary>
        private void UpdateResponseInformationListText()
        {
            Text infoText = responseInformationListText;
            // An empty list shows the no-notices message and leaves the previous entries cleared.
            if (informations.Count > 0)
            {
                {
                    infoText.text = string.Empty;
                    foreach (MasterInformationData data in informations)
                    {
                        infoText.text += "お知らせID : " + data.information_id + "\n";
                        infoText.text += "タイトル : " + data.title + "\n";
                        infoText.text += "内容テキスト : " + data.body + "\n";
                        // Each notice's item must be non-null, since its ID and count are printed.
                        infoText.text += "付与アイテムID : " + data.item.item_id + "\n";
                        infoText.text += "個数 : " + data.item.count + "\n";
                    }
                }
            }
            else
            {
                infoText.text = "お知らせはありません";
            }
        }

        /// <summary>
        /// お知らせ開封送信
        /// </summary>
        public void SendInformationOpen()
        {
            // Nothing is sent until a notice list has been fetched and holds at least one entry.
            if (informations != null && informations.Count > 0)
            {
                var user_id = user.user_id;
                var time = Utility.GetNowUnixTime().ToString();
                var version = Application.version;
                var os = Utility.GetOSString();

                var data = new SendInformationOpen();
                data.time = (int)Utility.GetNowUnixTime();
                data.access_token = access_token;
                List<string> ids = new List<string>();
                // Collects the ID of every fetched notice, so all of them are opened in one
                // request; three fetched notices send three IDs.
                foreach (MasterInformationData masterData in informations)
                {
                    ids.Add(masterData.information_id);
                }
                data.information_ids = ids;
                var json = JsonUtility.ToJson(data, true);
                var password = secret;
                // The request uses the same argument order as the other post-login calls.
                serverConnectionHandler.SendData("information/open", password, user_id, time, version, os, json, OnCompleteSendInformationOpen, OnCompleteFailure, ConnectionErrorDialogType.None, true);
            }
        }


        public void OnCompleteSendInformationOpen(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendInformationOpen");
            Utility.DebugLog(json);
            ResponseInformationOpen response = JsonUtility.FromJson<ResponseInformationOpen>(json);
            user = response.user;
            // The response returns the updated item list, which replaces the cached one before the
            // data panel is redrawn.
            items = response.items;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// レシート情報登録送信
        /// </summary>
        public void SendReceiptCreate()
        {
            // A fixed SKU and receipt string are sent, so every run posts the same purchase.
            var sku_Id = "jp_velmelia_obsaria_lorbevia_kintake_a";
            var receipt = "YOUR_TEST_RECEIPT_BASE64";
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            // This value goes in the sixth SendData argument, where the other requests pass the OS
            // string.
            var platform = "2";

            var json = JsonUtility.ToJson(
            new SendReceiptCreate
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                sku_id = sku_Id,
                receipt = receipt
            }
            , true
            );
            var password = secret;
            // Fetches the handler again from the same GameObject instead of using the cached
            // field.
            var connect = this.GetComponent<ServerConnectionHandler>();
            connect.SendData("receipt/create", password, user_id, time, version, platform, json, OnCompleteSendReceiptCreate, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendReceiptCreate(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendReceiptCreate");
            Utility.DebugLog(json);
            ResponseReceiptCreate response = JsonUtility.FromJson<ResponseReceiptCreate>(json);
            user = response.user;
            // items is replaced but only the info panel is redrawn, so the data panel keeps
            // showing the previous items until another call refreshes it.
            items = response.items;
            UpdateResponseUserInfoText();

            int status = response.status;
            List<string> transactions = response.transactions;
        }

        /// <summary>
        /// レシート情報確認送信
        /// </summary>
        public void SendReceiptList()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // The body holds only time and the token.
            var json = JsonUtility.ToJson(
            new SendReceiptList
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("receipt/list", password, user_id, time, version, os, json, OnCompleteSendReceiptList, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendReceiptList(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendReceiptList");
            Utility.DebugLog(json);
            ResponseReceiptList response = JsonUtility.FromJson<ResponseReceiptList>(json);
            user = response.user;
            // Stored for inspection in the editor; no panel displays receipts.
            receipts = response.receipts;
            UpdateResponseUserInfoText();
        }

        #region ガチャ

        /// <summary>
        /// ユニットガチャ送信
        /// </summary>
        public void SendUnitGacha()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Always requests gacha 1, count 1, service 0.
            var json = JsonUtility.ToJson(
            new SendUnitGacha
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                gacha_id = 1,
                count = 1,
                service = 0
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("unit/gacha", password, user_id, time, version, os, json, OnCompleteSendUnitGacha, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUnitGacha(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUnitGacha");
            Utility.DebugLog(json);
            // The response is split into three lists: lots, the per-unit results kept as
            // gachaUnits, and the updated items.
            ResponseUnitGacha response = JsonUtility.FromJson<ResponseUnitGacha>(json);
            user = response.user;
            lots = response.lots;
            gachaUnits = response.units;
            items = response.items;
            // サーバーの最終アクセス時間からどれだけたっているか時間を取る
            var date1 = System.DateTime.Parse(response.service_last_at);
            System.TimeSpan ts = System.DateTime.Now.Subtract(date1);
            // User info, then the gacha results, then the data panel; the data panel needs every
            // cached list to be non-null.
            UpdateResponseUserInfoText();
            UpdateResponseUnitGachaText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// ユニットガチャ応答テキスト更新
        /// </summary>
        private void UpdateResponseUnitGachaText()
        {
            Text dataText = responseUnitGachaText;
            dataText.text = string.Empty;

            // Rebuilds from scratch: a header, one block per lot entry, then one block per unit
            // result. Both lists must be non-null.
            dataText.text += "ガチャ抽選結果\n";
            foreach (LotData lotData in lots)
            {
                dataText.text += "ユニットID : " + lotData.u + "\n";
                dataText.text += "レアリティ : " + lotData.r + "\n";
                dataText.text += "当選順番 : " + lotData.o + "\n";
            }
            
            dataText.text += "\n";
            dataText.text += "ガチャ入手情報\n";
            // Each result shows the new owned count, how many were gained, the overflow count and
            // the refund item and amount.
            foreach (GetData getData in gachaUnits)
            {
                dataText.text += "ユニットID : " + getData.unit_id + "\n";
                dataText.text += "レアリティ : " + getData.rarity + "\n";
                dataText.text += "新所持数 : " + getData.count + "\n";
                dataText.text += "入手個数 : " + getData.get_count + "\n";
                dataText.text += "オーバーフロー : " + getData.over_count + "\n";
                dataText.text += "払い戻しアイテムID : " + getData.refunds_id + "\n";
                dataText.text += "払い戻しアイテム個数 : " + getData.refunds + "\n";
            }
        }

        /// <summary>
        /// ユニット完凸送信
        /// </summary>
        public void SendUnitPerfect()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // The body holds only time and the token.
            var json = JsonUtility.ToJson(
            new SendUnitPerfect
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("unit/perfect", password, user_id, time, version, os, json, OnCompleteSendUnitPerfect, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendUnitPerfect(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendUnitPerfect");
            Utility.DebugLog(json);
            ResponseUnitPerfect response = JsonUtility.FromJson<ResponseUnitPerfect>(json);
            user = response.user;
            // Replaces units, items and stages but redraws only the info panel.
            units = response.units;
            items = response.items;
            stages = response.stages;
            UpdateResponseUserInfoText();
        }

        #endregion ガチャ

        #region 報酬

        /// <summary>
        /// 報酬広告送信
        /// </summary>
        public void SendRewardAd()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            var data = new SendRewardAd();
            data.time = (int)Utility.GetNowUnixTime();
            data.access_token = access_token;
            // Joins the user ID, the request time string and a fixed suffix. For user "abc" at
            // time "123" it starts with "abc123", so the ID changes from one second to the next.
            data.ad_id = user_id + time + "z1382e46bfa8771c79fda40968be9228c30";
            // This local list hides the items field; the cached field is untouched until the
            // response arrives.
            List<ItemData> items = new List<ItemData>();
            ItemData item = new ItemData();
            item.item_id = "ITEM_GOLD";
            item.count = 1;
            // Sends two fixed entries, ITEM_GOLD x1 and ITEM_RESUME x100.
            items.Add(item);
            ItemData item2 = new ItemData();
            item2.item_id = "ITEM_RESUME";
            item2.count = 100;
            items.Add(item2);
            data.items = items;
            var json = JsonUtility.ToJson(data, true);
            var password = secret;
            serverConnectionHandler.SendData("reward/ad", password, user_id, time, version, os, json, OnCompleteSendRewardAd, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendRewardAd(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendRewardAd");
            Utility.DebugLog(json);
            ResponseRewardAd response = JsonUtility.FromJson<ResponseRewardAd>(json);
            user = response.user;
            items = response.items;
            // The earned rewards are stored apart from the full items list.
            rewards = response.rewards;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// 報酬バトル開始送信
        /// </summary>
        public void SendRewardBattleStart()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Uses the same area 1, stage 1, re false values as continue.
            var json = JsonUtility.ToJson(
            new SendRewardBattleStart
            {
                time = (int)Utility.GetNowUnixTime(),
                access_token = access_token,
                area_id = 1,
                stage_id = 1,
                re = false
            }
            , true
            );
            var password = secret;
            serverConnectionHandler.SendData("reward/battle_start", password, user_id, time, version, os, json, OnCompleteSendRewardBattleStart, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendRewardBattleStart(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendRewardBattleStart");
            Utility.DebugLog(json);
            ResponseRewardBattleStart response = JsonUtility.FromJson<ResponseRewardBattleStart>(json);
            // Only user changes, so the data panel is redrawn with the lists it already holds.
            user = response.user;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        /// <summary>
        /// 報酬バトル終了送信
        /// </summary>
        public void SendRewardBattleEnd()
        {
            var user_id = user.user_id;
            var time = Utility.GetNowUnixTime().ToString();
            var version = Application.version;
            var os = Utility.GetOSString();

            // Sends a win for area 1, stage 1, not a retry, with the same two reward items as the
            // ad request.
            var data = new SendRewardBattleEnd();
            data.time = (int)Utility.GetNowUnixTime();
            data.access_token = access_token;
            data.area_id = 1;
            data.stage_id = 1;
            data.re = false;
            data.win = true;
            // A local list again hides the items field until the response replaces it.
            List<ItemData> items = new List<ItemData>();
            ItemData item = new ItemData();
            item.item_id = "ITEM_GOLD";
            item.count = 1;
            items.Add(item);
            ItemData item2 = new ItemData();
            item2.item_id = "ITEM_RESUME";
            item2.count = 100;
            items.Add(item2);
            data.items = items;
            var json = JsonUtility.ToJson(data, true);
            var password = secret;
            serverConnectionHandler.SendData("reward/battle_end", password, user_id, time, version, os, json, OnCompleteSendRewardBattleEnd, OnCompleteFailure, ConnectionErrorDialogType.None, true);
        }


        public void OnCompleteSendRewardBattleEnd(string resultCode, string msg, string json)
        {
            Utility.DebugLog("OnCompleteSendRewardBattleEnd");
            Utility.DebugLog(json);
            ResponseRewardBattleEnd response = JsonUtility.FromJson<ResponseRewardBattleEnd>(json);
            user = response.user;
            items = response.items;
            // The stage list is replaced so the data panel shows the updated stage status.
            stages = response.stages;
            UpdateResponseUserInfoText();
            UpdateResponseUserDataText();
        }

        #endregion 報酬
    }
}
