/*
 * Defines the data shapes exchanged with the game server: master data for notices, gacha, units,
 * products and rewards; the player's user, unit, item, receipt and stage records; and one Send
 * class per request with a matching Response class. The classes hold only public fields and no
 * logic, and each is marked [System.Serializable] so Unity's serializer can read and write it.
 * Field names follow the snake_case keys shown in the sample values. Small types such as ItemData,
 * UnitData and StageData are reused across many requests and responses. Every Send class carries
 * time and access_token, and every Response class returns the updated UserData in user.
 */
using System.Collections.Generic;

namespace LORBEVIA
{
    /// <summary>
    /// Acts only as a container. It has no state of its own, and each nested class is reached as
    /// ServerDataBaseFormat.Name, as ServerDataBaseUtility does. String fields start as
    /// string.Empty, while List, ItemData and other nested-object fields have no initializer, so a
    /// newly constructed object holds null there until they are filled. MasterRewardData.category
    /// is compared against keys such as "03-12" that ServerDataBaseUtility builds, and its type
    /// against the four strings named in its comment. UserData.is_special starts at 1; the other
    /// int fields start at 0.
    /// </summary>
    public class ServerDataBaseFormat
    {
        /// <summary>
        /// お知らせマスターデータ
        /// </summary>
        [System.Serializable]
        public class MasterInformationData
        {
            /// <summary>
            /// 「INFO_」から始まるお知らせID
            /// </summary>
            public string information_id = string.Empty;

            /// <summary>
            /// お知らせタイトル
            /// </summary>
            public string title = string.Empty;

            /// <summary>
            /// お知らせ本文
            /// </summary>
            public string body = string.Empty;

            /// <summary>
            /// お知らせ掲載開始
            /// </summary>
            public string start_at = string.Empty;    //"2000-01-01T00:00:00.0+09"

            /// <summary>
            /// お知らせ掲載終了
            /// </summary>
            public string last_at = string.Empty; // "2000-01-01T00:00:00.0+09"

            /// <summary>
            /// アイテムデータ
            /// </summary>
            public ItemData item;
        }

        /// <summary>
        /// ガチャマスターデータ
        /// </summary>
        [System.Serializable]
        public class MasterGachaData
        {
            /// <summary>
            /// ガチャID
            /// </summary>
            public string gacha_id = string.Empty;

            /// <summary>
            /// ガチャ名
            /// </summary>
            public string name = string.Empty;

            /// <summary>
            /// ガチャ排出比率データ
            /// </summary>
            public List<MasterGachaRatioData> ratios;

            /// <summary>
            /// ガチャ消費アイテムデータ
            /// </summary>
            public ItemData cost;
        }

        /// <summary>
        /// ガチャ排出比率データ
        /// </summary>
        [System.Serializable]
        public class MasterGachaRatioData
        {
            /// <summary>
            /// カテゴリ
            /// </summary>
            public string category = string.Empty;

            /// <summary>
            /// レア度
            /// </summary>
            public int rarity;

            /// <summary>
            /// 比率
            /// </summary>
            public float ratio;
        }

        /// <summary>
        /// ユニットマスターデータ
        /// </summary>
        [System.Serializable]
        public class MasterUnitData
        {
            /// <summary>
            /// キャラのID
            /// </summary>
            public string unit_id = string.Empty;

            /// <summary>
            /// キャラ名
            /// </summary>
            public string name = string.Empty;

            /// <summary>
            /// キャラ名（かな）
            /// </summary>
            public string kana = string.Empty;

            /// <summary>
            /// キャラの台詞データ
            /// </summary>
            public string word = string.Empty;

            /// <summary>
            /// キャラの属性
            /// </summary>
            public string type = string.Empty;

            /// <summary>
            /// 最大攻撃力
            /// </summary>
            public int atk_max;

            /// <summary>
            /// 最小攻撃力
            /// </summary>
            public int atk_min;

            /// <summary>
            /// キャラの攻撃後の待ち時間
            /// </summary>
            public float wait_time;

            /// <summary>
            /// レア度
            /// </summary>
            public int rarity;
        }

        /// <summary>
        /// 商品マスターデータ(ベース)
        /// </summary>
        [System.Serializable]
        public class MasterProductData
        {
            /// <summary>
            /// SKU IDは各プラットフォームで決められた課金アイテムのIDを設定する
            /// </summary>
            public string sku_id = string.Empty;

            /// <summary>
            /// 	商品表記名
            /// </summary>
            public string name = string.Empty;

            /// <summary>
            /// 購入数
            /// </summary>
            public int purchase_count;

            /// <summary>
            /// ボーナス数
            /// </summary>
            public int free_count;

            /// <summary>
            /// 価格
            /// </summary>
            public int price;
        }

        /// <summary>
        /// 報酬マスターデータ
        /// </summary>
        [System.Serializable]
        public class MasterRewardData
        {
            /// <summary>
            /// 報酬ID
            /// </summary>
            public string reward_id = string.Empty;

            /// <summary>
            /// 報酬タイプ。「初回」「周回」「再放送初回」「再放送周回」
            /// </summary>
            public string type = string.Empty;

            /// <summary>
            /// カテゴリ。「エリア-ステージ」の形式
            /// </summary>
            public string category = string.Empty;

            /// <summary>
            /// 報酬アイテムリスト
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// 比率
            /// </summary>
            public float ratio;
        }

        /// <summary>
        /// コストデータ
        /// </summary>
        [System.Serializable]
        public class CostData
        {
            /// <summary>
            /// パーフェクトに必要なアイテム
            /// </summary>
            public ItemData perfect_cost;

            /// <summary>
            /// コンティニューに必要なアイテム
            /// </summary>
            public ItemData continue_cost;
        }

        /// <summary>
        /// ユーザーデータ
        /// </summary>
        [System.Serializable]
        public class UserData
        {
            /// <summary>
            /// ユーザーID
            /// </summary>
            public string user_id = string.Empty;      // "user_id":"4"

            /// <summary>
            /// 特別フラグ
            /// </summary>
            public int is_special = 1;

            /// <summary>
            /// 年号設定
            /// </summary>
            public int age;            // "age":1

            /// <summary>
            /// 時刻
            /// </summary>
            public int time;           // "time":200

            /// <summary>
            /// パーフェクトフラグ
            /// </summary>
            public int is_perfect;

            /// <summary>
            /// 最終ログイン日時
            /// </summary>
            public string logined_at = string.Empty;  // "logined_at":"2017-12-07T01:36:20.9+09"
        }

        /// <summary>
        /// ユニットデータ
        /// </summary>
        [System.Serializable]
        public class UnitData
        {
            /// <summary>
            /// 所持しているキャラのID
            /// </summary>
            public string unit_id = string.Empty;

            /// <summary>
            /// 所持数
            /// </summary>
            public int count;           // "count":1
        }

        /// <summary>
        /// 所持アイテムデータ
        /// </summary>
        [System.Serializable]
        public class ItemData
        {
            /// <summary>
            /// アイテムのID
            /// </summary>
            public string item_id = string.Empty;               // "item_id":"ITEM_SILVER"

            /// <summary>
            /// 所持しているアイテムの数
            /// </summary>
            public int count;           // "count":2
        }

        /// <summary>
        /// 購入レシートデータ
        /// </summary>
        [System.Serializable]
        public class ReceiptData
        {
            /// <summary>
            /// いくつ購入したか
            /// </summary>
            public int purchased_count;

            /// <summary>
            /// オマケ分を含めていくつ購入したか
            /// </summary>
            public int count;

            /// <summary>
            /// いくらか
            /// </summary>
            public int price;

            /// <summary>
            /// 合計金額
            /// </summary>
            public int amount;

            /// <summary>
            /// 時刻。"2017-11-20T14:09:40.0+09"
            /// </summary>
            public string purchased_at = string.Empty;
        }

        /// <summary>
        /// 抽選結果を格納するデータ(ベース)
        /// </summary>
        [System.Serializable]
        public class LotData
        {
            /// <summary>
            /// 排出されたキャラのレア度
            /// </summary>
            public int r;

            /// <summary>
            /// オマケ枠かどうか
            /// </summary>
            public int o;

            /// <summary>
            /// キャラのID
            /// </summary>
            public string u = string.Empty;
        }

        /// <summary>
        /// ガチャ結果後のデータ(ベース)
        /// </summary>
        [System.Serializable]
        public class GetData
        {
            // unit.json

            /// <summary>
            /// キャラのID
            /// </summary>
            public string unit_id = string.Empty;

            /// <summary>
            /// キャラのレア度
            /// </summary>
            public int rarity = 0;

            /// <summary>
            /// キャラの所持数
            /// </summary>
            public int count = 0;

            // Additional.

            /// <summary>
            /// ガチャで引いたキャラ数
            /// </summary>
            public int get_count = 0;

            /// <summary>
            /// 規定数をオーバーした数
            /// </summary>
            public int over_count = 0;

            /// <summary>
            /// 返還数
            /// </summary>
            public int refunds;

            /// <summary>
            /// 返還アイテムID
            /// </summary>
            public string refunds_id = string.Empty;
        }

        /// <summary>
        /// ステージデータ
        /// </summary>
        [System.Serializable]
        public class StageData
        {
            /// <summary>
            /// エリアID
            /// </summary>
            public int area_id;

            /// <summary>
            /// ステージID
            /// </summary>
            public int stage_id;

            /// <summary>
            /// ステータス
            /// </summary>
            public int status;
        }

        /// <summary>
        /// ステージ状態
        /// </summary>
        [System.Serializable]
        public class StageStatus
        {
            /// <summary>
            /// エリアID
            /// </summary>
            public int area_id;

            /// <summary>
            /// ステージID
            /// </summary>
            public int stage_id;

            /// <summary>
            /// 再放送かどうか
            /// </summary>
            public bool re;

            /// <summary>
            /// ステータス
            /// </summary>
            public int status;
        }

        /// <summary>
        /// ユーザー新規作成リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUserCreate
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time = 0;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;

            /// <summary>
            /// 端末ID
            /// </summary>
            public string uuid = string.Empty;

            /// <summary>
            /// 端末モデル
            /// </summary>
            public string agent = string.Empty;
        }

        /// <summary>
        /// ユーザーログインリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUserLogin
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// マスターデータ初期化フラグ
            /// </summary>
            public int master_init;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;

            /// <summary>
            /// 端末ID
            /// </summary>
            public string uuid = string.Empty;

            /// <summary>
            /// 端末モデル
            /// </summary>
            public string agent = string.Empty;
        }

        /// <summary>
        /// ユーザー年号変更リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUserAge
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// 年号設定
            /// </summary>
            public int age;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// バトルコンティニューリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUserContinue
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// エリアID
            /// </summary>
            public int area_id;

            /// <summary>
            /// ステージID
            /// </summary>
            public int stage_id;

            /// <summary>
            /// 再放送かどうか
            /// </summary>
            public bool re;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// お知らせリスト取得リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendInformationList
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// 全件取得するか
            /// </summary>
            public bool all;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// お知らせ開封リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendInformationOpen
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// INFO_から始まるお知らせIDリスト
            /// </summary>
            public List<string> information_ids;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// レシート情報登録リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendReceiptCreate
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;

            /// <summary>
            /// 商品SKU_ID
            /// </summary>
            public string sku_id = string.Empty;

            /// <summary>
            /// 商品情報文字列
            /// </summary>
            public string receipt = string.Empty;

            /// <summary>
            /// 検証用情報文字列
            /// </summary>
            public string signature = string.Empty;
        }

        /// <summary>
        /// 購入取引レシート情報リストリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendReceiptList
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// ガチャリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUnitGacha
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// ガチャＩＤ
            /// </summary>
            public int gacha_id;

            /// <summary>
            /// ガチャの実行回数
            /// </summary>
            public int count;

            /// <summary>
            /// 無料枠を使う場合は1
            /// </summary>
            public int service;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// パーフェクト報告のリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendUnitPerfect
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// 広告視聴リクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendRewardAd
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// 報酬アイテムリスト
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;

            /// <summary>
            /// 広告ID
            /// </summary>
            public string ad_id = string.Empty;
        }

        /// <summary>
        /// バトル開始報告のリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendRewardBattleStart
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// エリアID
            /// </summary>
            public int area_id;

            /// <summary>
            /// ステージID
            /// </summary>
            public int stage_id;

            /// <summary>
            /// 再放送かどうか
            /// </summary>
            public bool re;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// バトル終了報告のリクエストデータ
        /// </summary>
        [System.Serializable]
        public class SendRewardBattleEnd
        {
            /// <summary>
            /// 時刻
            /// </summary>
            public int time;

            /// <summary>
            /// エリアID
            /// </summary>
            public int area_id;

            /// <summary>
            /// ステージID
            /// </summary>
            public int stage_id;

            /// <summary>
            /// 再放送かどうか
            /// </summary>
            public bool re;

            /// <summary>
            /// 勝敗
            /// </summary>
            public bool win;

            /// <summary>
            /// 報酬アイテムリスト
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;
        }

        /// <summary>
        /// ユーザー新規作成レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUserCreate
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 新規登録されたユーザーのシークレット文字列
            /// </summary>
            public string secret = string.Empty;
        }

        /// <summary>
        /// ユーザーログインレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUserLogin
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 暗号化されているか
            /// </summary>
            public bool encryption = false;

            /// <summary>
            /// 報酬データマスター
            /// </summary>
            public List<MasterRewardData> master_rewards;

            /// <summary>
            /// キャラ情報マスターデータ
            /// </summary>
            public List<MasterUnitData> master_units;

            /// <summary>
            /// 商品一覧マスターデータ
            /// </summary>
            public List<MasterProductData> master_products;

            /// <summary>
            /// ガチャ情報マスターデータ
            /// </summary>
            public List<MasterGachaData> master_gachas;

            /// <summary>
            /// コストデータ
            /// </summary>
            public CostData cost;

            /// <summary>
            /// キャラ別の所持状況
            /// </summary>
            public List<UnitData> units;

            /// <summary>
            /// 所持アイテムリスト
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// バトルステージ解禁状態リスト
            /// </summary>
            public List<StageData> stages;

            /// <summary>
            /// ステージ状態
            /// </summary>
            public StageStatus stage_status;

            /// <summary>
            /// アクセストークン
            /// </summary>
            public string access_token = string.Empty;

            /// <summary>
            /// URL
            /// </summary>
            public string url = string.Empty;
        }

        /// <summary>
        /// ユーザー年号変更レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUserAge
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;
        }

        /// <summary>
        /// バトルコンティニューレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUserContinue
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;
        }

        /// <summary>
        /// お知らせリスト取得レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseInformationList
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// お知らせデータリスト
            /// </summary>
            public List<MasterInformationData> informations;
        }

        /// <summary>
        /// お知らせ開封レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseInformationOpen
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;
        }

        /// <summary>
        /// レシート情報登録レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseReceiptCreate
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// ステータス
            /// </summary>
            public int status;

            /// <summary>
            /// 取引のSKU_ID一覧
            /// </summary>
            public List<string> transactions;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;
        }

        /// <summary>
        /// 購入取引レシート情報リストレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseReceiptList
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 取引レシート情報リストデータ
            /// </summary>
            public List<ReceiptData> receipts;
        }

        /// <summary>
        /// ガチャレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUnitGacha
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 抽選結果データ
            /// </summary>
            public List<LotData> lots;

            /// <summary>
            /// ガチャ結果によるキャラ入手データ
            /// </summary>
            public List<GetData> units;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// 無料ガチャを使用した最終日時
            /// </summary>
            public string service_last_at = string.Empty;
        }

        /// <summary>
        /// パーフェクト報告のレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseUnitPerfect
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// キャラ所持データ
            /// </summary>
            public List<UnitData> units;

            /// <summary>
            /// 報酬アイテムリストデータ
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// バトルステージ解禁状態リストデータ
            /// </summary>
            public List<StageData> stages;
        }

        /// <summary>
        /// 広告視聴確認レスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseRewardAd
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// 報酬データ
            /// </summary>
            public List<ItemData> rewards;
        }

        /// <summary>
        /// バトル開始報告のレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseRewardBattleStart
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;
        }

        /// <summary>
        /// バトル終了報告のレスポンス
        /// </summary>
        [System.Serializable]
        public class ResponseRewardBattleEnd
        {
            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public UserData user;

            /// <summary>
            /// 所持アイテムリストデータ
            /// </summary>
            public List<ItemData> items;

            /// <summary>
            /// バトルステージ解禁状態リストデータ
            /// </summary>
            public List<StageData> stages;
        }
    }
}
