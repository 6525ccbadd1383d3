/*
 * Runs the in-battle reward-ad flow. When AdvDropLottery passes, CreateAdv draws a weighted reward
 * and throws a single icon toward dropPos. Clicking the icon opens a reward window and adds a time
 * scale of 0. PlayAdv subscribes to MovieRewardSequencer's static callbacks and starts the movie.
 * The reward callback only raises a flag; the close callback grants the reward, destroys the
 * clicked icon and opens a result dialog, and closing that dialog removes the added time scale.
 * The handlers are detached on the next Update.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace LORBEVIA
{
    /// <summary>
    /// 動画広告のセットアップクラス
    /// </summary>
    public class BattleAdvCreator : MonoBehaviour
    {
        // インスペクタ設定----------------

        // 動画広告リワードを管理するクラス
        [SerializeField] private BattleAdvRewards battleAdvRewards;

        // 動画広告の再生制御クラス
        [SerializeField] private MovieRewardSequencer movieRewardSequencer;

        // 広告アイコンの親オブジェクト
        [SerializeField] private Transform advIconParent;
        //　広告アイコンの配置位置
        [SerializeField] private Transform dropPos;
        // 広告リワード表示UI親オブジェクト
        [SerializeField] private Transform advWindowParent;

        // 広告リワード表示時に表示する背景
        [SerializeField] private GameObject backPanel;

        // 広告アイコンのプレハブ
        [SerializeField] private GameObject advIconPrefab;
        // 広告リワード表示UIのプレハブ
        [SerializeField] private GameObject advWindowPrefab;

        // リワードごとに表示される情報
        [SerializeField] private RewardWindowStruct[] rewardsInfo;

        // ---------------------------------

        // 広告アイコンのリスト
        private List<BattleAdvIcon> advIconList = new List<BattleAdvIcon>();
        // プレイヤーがクリックした広告アイコン
        private BattleAdvIcon clickedIcon;
        // 広告抽選確率
        private float dropRatio;
        // 広告から得られた報酬数
        private int droppedCount;
        // コールバック破棄フラグ
        private bool isRequestRemoveAdvCollback;
        // 報酬適用フラグ
        private bool isRequestApplyRewards;
        // 広告で開始時発生する処理を差し替える
        private System.Action advDelegate;

        // 定数定義-------------------------
        // 同一画面に配置可能な広告アイコンの最大数。
        private static readonly int AdvIconMax = 1;
        // GameViewの報酬名表示ID
        private static readonly string RewardHeaderID = "GetRewardHeader";

        // 広告ドロップ時のSE
        private static readonly string AdvDropSE = "se106";

        // フィーバーゲージ最大報酬のアイテムID
        private const string MAX_ITEM_ID = "ITEM_MAX";
        // 報酬ダイアログのアイテム表示フォーマット
        private const string ITEM_NAME_FORMAT = "{0} × {1}";

        // プロパティ--------------------------
        
        /// <summary> 広告で得た報酬数 </summary>
        public int DroppedCount
        {
            // Counts icons made by CreateAdv, not rewards actually earned. CanCreateAdvIcon blocks
            // new icons once this count reaches GameData's GetDropAdMax.
            get { return this.droppedCount; }
            set { this.droppedCount = value; }
        }

        /// <summary>
        /// 出現している広告アイコン
        /// </summary>
        public BattleAdvIcon[] AdvIcons
        {
            // Returns a copy, so changing the array does not change the tracked list.
            get { return advIconList.ToArray(); }
        }

        /// <summary>
        /// 報酬の種類
        /// </summary>
        public enum RewardType
        {
            None = -1,      // 報酬なし（抽選か再生失敗 or 広告見ない）
            GoldBamboo,     // 金の竹：アプリ内ガチャチケット
            FreeTickets,    // 無料回復：通常ガチャチケット
            FeverGaugeMax,  // バトル中フィーバーゲージを最大量にする
        }

        /// <summary>
        /// リワード表示される情報
        /// </summary>
        [System.Serializable]
        public class RewardWindowStruct
        {
            public RewardType rewardType;
            public Sprite icon;
            public string msgID;
        }

        /// <summary>
        /// 広告で受け取った報酬クラス
        /// </summary>
        [System.Serializable]
        public class RewardInfo
        {
            public RewardType rewardType;
            public int count;

            public RewardInfo(RewardType rewardType, int count)
            {
                this.rewardType = rewardType;
                this.count = count;
            }
        }


        // 定義ここまで---------------------------


        void Start()
        {
            // Read once here. It is a percentage that LotteryDrop compares against Random.Range(0,
            // 100).
            dropRatio = SingletonMonoBehaviour<GameData>.Instance.GetDropAdRatio();

        }

        void Update()
        {
            // Detaching is moved here from OnAdvClosedCallback. Until this runs, the three
            // handlers stay attached to the static events.
            if(isRequestRemoveAdvCollback)
            {
                MovieRewardSequencer.onStartCallback -= OnAdvStartCallback;
                MovieRewardSequencer.onRewardCallback -= OnAdvRewardCallback;
                MovieRewardSequencer.onClosedCallback -= OnAdvClosedCallback;
                isRequestRemoveAdvCollback = false;
            }
        }


        /// <summary>
        /// 広告報酬アイコンの生成に必要な抽選処理
        /// </summary>
        /// <returns>報酬が発生したか否かのフラグ</returns>
        public bool AdvDropLottery()
        {
            // The checks run in this order: the drop limit and the one-icon limit (AdvIconMax is
            // 1), then whether the MovieReward singleton reports the Battle zone ready (skipped
            // when no instance exists), then the random roll.
            if (!CanCreateAdvIcon())
            {
                return false;
            }

            if (SingletonMonoBehaviour<MovieReward>.Instance != null &&
                !SingletonMonoBehaviour<MovieReward>.Instance.IsReady(MovieReward.Zone.Battle))
            {
                return false;
            }

            return LotteryDrop();
        }

        /// <summary>
        /// 広告アイコンの表示に必要な準備処理
        /// </summary>
        /// <param name="pos">ドロップ開始位置</param>
        public void CreateAdv(Vector3 pos)
        {
            RewardInfo reward = LotRewardType();

            // The world position is converted to a screen point with the main camera and used
            // directly as the icon's start position.
            Vector2 uiPos = RectTransformUtility.WorldToScreenPoint(Camera.main, pos);

            CreateAdvButton(reward, uiPos);
            // Counted here when the icon is created, whether or not the player later watches the
            // ad.
            droppedCount++;

            // SE
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(AdvDropSE, string.Empty);
        }


        /// <summary>
        /// 広告ボタンの生成
        /// </summary>
        /// <param name="reward">報酬情報</param>
        /// <param name="pos">ドロップ開始位置</param>
        /// <param name="isDrop">ドロップ処理を行うか否か</param>
        public void CreateAdvButton(RewardInfo reward, Vector3 pos, bool isDrop = true)
        {
            GameObject obj = Instantiate(advIconPrefab, advIconParent);
            obj.transform.position = pos;

            BattleAdvIcon advIcon = obj.GetComponent<BattleAdvIcon>();
            // The icon keeps its reward and a reference back to this creator, so its click reaches
            // OnIconClicked and its timeout reaches OnDisappear.
            advIcon.reward = reward;
            advIcon.advCreator = this;

            advIconList.Add(advIcon);

            // With isDrop, ParabolaThrower flies the icon from pos to dropPos. Otherwise the icon
            // is placed at dropPos at once, so pos has no lasting effect.
            if (isDrop)
            {
                ParabolaThrower thrower = obj.GetComponent<ParabolaThrower>();
                thrower.Throw(dropPos.position);
            }
            else
            {
                obj.transform.position = dropPos.position;
            }
        }

        /// <summary>
        /// ゲーム再始動時や意図的なアイコンの削除
        /// </summary>
        public void DestroyAllIcons()
        {
            // Destroys every tracked icon and empties the list. droppedCount and clickedIcon are
            // not changed.
            foreach (BattleAdvIcon icon in advIconList)
            {
                Destroy(icon.gameObject);
            }

            advIconList.Clear();
        }

        /// <summary>
        /// 広告アイコンクリック時に呼ばれるコールバック
        /// </summary>
        /// <param name="icon">クリックした広告アイコン情報</param>
        public void OnIconClicked(BattleAdvIcon icon)
        {
            // Only one window can be open at a time. Later clicks are ignored until CloseWindow or
            // the close callback clears clickedIcon.
            if (clickedIcon != null) { return; }

            clickedIcon = icon;
            GameObject obj = Instantiate(advWindowPrefab, advWindowParent);
            AdvRewardWindow window = obj.GetComponent<AdvRewardWindow>();
            RewardWindowStruct info = GetWindowStruct(icon.reward.rewardType);
            window.SetRewardInfo(info, icon.reward, this);
            backPanel.SetActive(true);
            // The added zero time scale is removed by CloseWindow or, after an ad, by
            // OnRewardDialogClosed.
            SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale(0);
        }

        /// <summary> バトル画面時の広告削除コールバック </summary>
        public void OnDisappear(BattleAdvIcon icon)
        {
            RemoveAdvIcon(icon);
        }

        /// <summary> 動画広告再生開始 </summary>
        public void PlayAdv(RewardInfo reward)
        {
            // The action set through SetAdvDelegate runs before the handlers are attached and the
            // movie starts.
            if (advDelegate != null)
            {
                advDelegate();
            }

            // These are static events. They are detached one frame after the close callback,
            // through isRequestRemoveAdvCollback.
            MovieRewardSequencer.onStartCallback += OnAdvStartCallback;
            MovieRewardSequencer.onRewardCallback += OnAdvRewardCallback;
            MovieRewardSequencer.onClosedCallback += OnAdvClosedCallback;

            int ticketPaid = 0;
            int ticketNormal = 0;
            
            // Only ticket rewards pass counts to the sequencer; other types send 0 and 0. The
            // fever reward is instead granted locally in ApplyRewards.
            switch (reward.rewardType)
            {
                case RewardType.GoldBamboo:
                    ticketPaid = reward.count;
                    break;
                case RewardType.FreeTickets:
                    ticketNormal = reward.count;
                    break;
                default:
                    break;
            }

            // Cleared so that a flag left over from an earlier movie cannot grant this reward
            // without a new reward callback.
            this.isRequestApplyRewards = false;

            movieRewardSequencer.Play(ticketPaid, ticketNormal, -1);
        }

        /// <summary> 広告再生ウィンドウのクローズ </summary>
        public void CloseWindow()
        {
            clickedIcon = null;
            backPanel.SetActive(false);

            SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
        }

        /// <summary> 広告再生コールバック </summary>
        private void OnAdvStartCallback()
        {

        }

        /// <summary> 広告報酬コールバック </summary>
        private void OnAdvRewardCallback()
        {
            // Only records that the reward was earned. Granting waits for the close callback,
            // which reads clickedIcon.
            this.isRequestApplyRewards = true;

            // デバッグ用の広告回数更新
            if (Debug.isDebugBuild)
            {
                SaveLoadManager.SaveData savedata = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
                if (savedata.debugShowAdCounts.Count > GameData.Instance.ProgressingStageIdxMax())
                {
                    int stage = GameData.Instance.ProgressingStageIdx();
                    savedata.debugShowAdCounts[stage - 1]++;
                }
            }

        }

        /// <summary> 広告を閉じたときのコールバック </summary>
        private void OnAdvClosedCallback()
        {
            // Saved before the flag is reset, so the dialog can tell a completed view from an
            // unfinished one.
            bool isRewarded = isRequestApplyRewards;
            if (isRequestApplyRewards)
            {
                // Relies on clickedIcon having been set by OnIconClicked. The icon is removed
                // below whether or not the reward was earned.
                var reward = clickedIcon.reward;
                ApplyRewards(reward);
                isRequestApplyRewards = false;
            }

            backPanel.SetActive(false);

            // The type is read before the icon is destroyed and the field is cleared.
            RewardType rewardType = clickedIcon.reward.rewardType;
            advIconList.Remove(clickedIcon);
            Destroy(clickedIcon.gameObject);
            clickedIcon = null;

            CreateRewardDialog(rewardType, isRewarded);

            isRequestRemoveAdvCollback = true;
        }

        /// <summary> リワードを獲得した旨のダイアログを作成 </summary>
        private void CreateRewardDialog(RewardType rewardType, bool isApply)
        {

            // Either a dialog is built with OnRewardDialogClosed as its callback, or
            // OnRewardDialogClosed(0) is called directly. Either way, the zero time scale is
            // lifted for fever and ticket rewards.
            DialogElement de = new DialogElement();
            string header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(RewardHeaderID);
            de.header = header;
            de.callback = OnRewardDialogClosed;

            ScrollDialogSetter setter = null;

            switch (rewardType)
            {
                case RewardType.FeverGaugeMax:

                    // A fever reward that was not earned shows no dialog.
                    if (!isApply)
                    {
                        OnRewardDialogClosed(0);
                        break;
                    }

                    setter = SingletonMonoBehaviour<DialogManager>.Instance.CreateItemScrollDialog(de);
                    setter.AddItem(MAX_ITEM_ID, 1, ITEM_NAME_FORMAT);
                    break;

                // チケットガチャ
                case RewardType.GoldBamboo:
                case RewardType.FreeTickets:

                    List<ServerDataBaseFormat.ItemData> rewards = movieRewardSequencer.RewardList;
                    // Ticket items shown in the dialog come from the sequencer's RewardList. A
                    // null list shows no dialog.
                    if (rewards == null)
                    {
                        OnRewardDialogClosed(0);
                        break;
                    }

                    setter = SingletonMonoBehaviour<DialogManager>.Instance.CreateItemScrollDialog(de);
                    foreach (ServerDataBaseFormat.ItemData reward in rewards)
                    {
                        setter.AddItem(reward.item_id, reward.count, ITEM_NAME_FORMAT);
                    }
                    break;
            }
        }

        private void OnRewardDialogClosed(int idx)
        {
            // Undoes the zero time scale added in OnIconClicked.
            SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
        }

        private void ApplyRewards(RewardInfo reward)
        {
            switch (reward.rewardType)
            {
                case RewardType.FeverGaugeMax: // フィーバーゲージ最大
                    battleAdvRewards.RewardMaxFeverGauge();
                    break;

                // チケットガチャ
                case RewardType.GoldBamboo:
                case RewardType.FreeTickets:
                    // Counts are summed by item id. For example, [ITEM_GOLD 1, ITEM_GOLD 2,
                    // ITEM_RESUME 1] adds 3 paid tickets and 1 normal ticket. Other ids are
                    // ignored.
                    List<ServerDataBaseFormat.ItemData> rewards = movieRewardSequencer.RewardList;
                    if (rewards != null)
                    {
                        int ticketGoldCount = 0;
                        int ticketSilverCount = 0;
                        foreach (ServerDataBaseFormat.ItemData data in rewards)
                        {
                            if(data.item_id == "ITEM_GOLD")
                            {
                                ticketGoldCount += data.count;
                            }
                            else if (data.item_id == "ITEM_RESUME")
                            {
                                ticketSilverCount += data.count;
                            }
                        }
                        SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount += ticketGoldCount;
                        SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount += ticketSilverCount;
                    }
                    break;
            }
        }

        /// <summary>
        /// 広告アイコンを表示できるかどうかの判定
        /// </summary>
        /// <returns>表示可否</returns>
        private bool CanCreateAdvIcon()
        {
            // 獲得数の上限値確認
            if (this.droppedCount >= SingletonMonoBehaviour<GameData>.Instance.GetDropAdMax())
            {
                // For example, with GetDropAdMax at 3, no further icons appear after three
                // CreateAdv calls until DroppedCount is lowered.
                return false;
            }

            // アイコンの上限値確認
            return advIconList.Count < AdvIconMax;
        }

        /// <summary>
        /// 広告抽選ロジック
        /// </summary>
        /// <returns>報酬を得られたか否か</returns>
        private bool LotteryDrop()
        {
            // With dropRatio 30, values in [0, 30) succeed, which is about 30 percent of rolls.
            float val = Random.Range(0f, 100f);
            return val < dropRatio;
        }

        /// <summary>
        /// 広告で得る報酬種類の抽選ロジック
        /// </summary>
        /// <returns>報酬情報</returns>
        private RewardInfo LotRewardType()
        {

            List<GameData.MovieRewardData> advList = SingletonMonoBehaviour<GameData>.Instance.GetMovieRewardData();
            float totalRatio = 0f;

            foreach (GameData.MovieRewardData data in advList)
            {
                totalRatio += data.ratio;
            }

            // Example: with ratios 50, 30 and 20 the total is 100. A draw of 65 misses [0, 50),
            // falls in [50, 80) and picks the second entry.
            float lotResult = Random.Range(0f, totalRatio);
            float tmpRatio = 0;

            foreach (GameData.MovieRewardData data in advList)
            {
                if (tmpRatio <= lotResult && lotResult < tmpRatio + data.ratio)
                {
                    return new RewardInfo(data.rewardType, data.count); // 報酬情報生成
                }
                tmpRatio += data.ratio;
            }

            // Reached when the draw lands exactly on totalRatio, because the float Random.Range
            // can return its upper bound and every range excludes its top. In that case the last
            // entry is used.
            GameData.MovieRewardData rewardData = advList.LastOrDefault();
            // ここまで来ることはないが、万が一バグった時用のフォールバック
            return new RewardInfo(rewardData.rewardType, rewardData.count);
        }

        /// <summary>
        /// 各リワード情報ヘルパー
        /// </summary>
        private RewardWindowStruct GetWindowStruct(RewardType reward)
        {
            // Returns the first matching entry. If none matches, it logs an assertion and returns
            // null.
            foreach (RewardWindowStruct rewardInfo in rewardsInfo)
            {
                if (rewardInfo.rewardType == reward)
                {
                    return rewardInfo;
                }
            }

            Utility.DebugLogAssertion("Not found reward type.");
            return null;
        }

        // 広告アイコンの削除
        private void RemoveAdvIcon(BattleAdvIcon icon)
        {
            advIconList.Remove(icon);
            Destroy(icon.gameObject);
        }

        /// <summary> 広告アイコンが開始時に発生する処理を差し替える </summary>
        public void SetAdvDelegate(System.Action func)
        {
            // Replaces any earlier action. Passing null means PlayAdv runs nothing extra.
            advDelegate = func;
        }

    }
}
