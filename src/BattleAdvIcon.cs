/*
 * Controls one reward-ad icon's lifetime using elapsed Time.deltaTime. The icon is shown for 25
 * seconds, then blinks for 5 seconds by swapping its sprite with the clear one. It then fires the
 * DISAPPEAR trigger and asks its BattleAdvCreator to remove it once that animation ends. Clicks go
 * to the creator unless the icon is already disappearing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    /// <summary>
    /// 広告アイコンクラス
    /// </summary>
    public class BattleAdvIcon : MonoBehaviour
    {
        // インスペクタ設定----------

        //　広告アイコンのイメージ
        [SerializeField] private Image mainImage;

        // 広告アイコンの点滅エフェクトイメージ
        [SerializeField] private Image effectImage;

        // クリア表示画像（広告アイコン点滅処理で使用）
        [SerializeField] private Sprite clear;

        // -------------------------
        // 画面上に保持される時間
        private const float TIME_SHOW = 25f;
        // 画面消失前に点滅する時間
        private const float TIME_BLINK = 5f;

        // 広告報酬情報
        [HideInInspector] public BattleAdvCreator.RewardInfo reward;
        // 広告情報
        [HideInInspector] public BattleAdvCreator advCreator;

        // 元の広告画像を保持する（広告アイコンの点滅処理で使用）
        private Sprite srcImage;

        // ANIM_TRIGGER_DISAPPEAR
        private const string ANIM_TRIGGER_DISAPPEAR = "DISAPPEAR";
        // ANIM_TRIGGER_BLINK
        private const string ANIM_TRIGGER_BLINK = "BLINK";
        // アイコン消失アニメーション
        private Animator animator;
        // 表示状態フラグ
        private bool isAlive;

        // 広告アイコンの状態
        private enum State
        {
            Show = 0,   // 表示
            Blink,      // 点滅
            Disappear,  // 消失
        }

        // 広告アイコンの状態
        private State state;

        // 経過秒
        private float time;

        void Start()
        {
            // Setup runs only when a BattleConditionHolder with a BattleManager exists; otherwise
            // animator and srcImage stay unset.
            if (SingletonMonoBehaviour<BattleConditionHolder>.IsNullInstance) { return; }
            BattleManager battleManager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;
            if (battleManager == null) { return; }
            animator = GetComponentInChildren<Animator>();
            srcImage = mainImage.sprite;
            time = 0;
            isAlive = true;
        }

        void Update()
        {
            // Uses scaled delta time, so the timer follows the game's time scale.
            time += Time.deltaTime;

            switch (state)
            {
                // 出現中
                case State.Show:

                    if (time >= TIME_SHOW)
                    {
                        state = State.Blink;
                    }
                    break;

                // 点滅中
                case State.Blink:

                    // Seconds into the blink phase; this is 0 when time reaches TIME_SHOW.
                    float remainTime = time - TIME_SHOW;
                    if (remainTime >= TIME_BLINK)
                    {
                        animator.SetTrigger(ANIM_TRIGGER_DISAPPEAR);    //　アニメーション開始
                        state = State.Disappear;

                        // 消失演出アニメーション見せるために点滅終わり際は画像見せる
                        animator.speed = 1;
                        SetVisibility(true);
                        return;                                         // 画像Visible処理を飛ばす
                    }

                    // Visibility flips every 120 ms for the first 2.5 seconds and every 40 ms
                    // after that. At 0.13 s, 130 / 120 = 1 is odd, so the icon shows; at 0.25 s,
                    // 250 / 120 = 2 is even, so it hides.
                    int remainTimeMs = (int)(remainTime * 1000);
                    bool isShow = true;
                    if (remainTime < TIME_BLINK * 0.5f)
                    {
                        isShow = (remainTimeMs / (120)) % 2 != 0;
                    }
                    else
                    {
                        isShow = (remainTimeMs / (40)) % 2 != 0;
                    }

                    SetVisibility(isShow);
                    break;

                // 消失中-消失演出
                case State.Disappear:

                    // Waits until layer 0 is in a state tagged DISAPPEAR that has played through
                    // once (normalizedTime at least 1). OnDisappear then destroys this object.
                    AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                    if (info.IsTag(ANIM_TRIGGER_DISAPPEAR) && info.normalizedTime >= 1)
                    {
                        advCreator.OnDisappear(this);   //　アイコン削除
                    }
                    break;

            }
        }

        /// <summary>
        /// 広告アイコンをクリックしたとき
        /// </summary>
        public void OnClicked()
        {
            if (advCreator == null) { return; }
            // 消失中はクリックできない
            if (state == State.Disappear) { return; }

            advCreator.OnIconClicked(this);
        }

        void OnDestroy()
        {
            // Clearing the reference makes any later OnClicked return early.
            advCreator = null;
        }

        /// <summary>
        /// 広告アイコンのイメージがイメージが表示されるか否か
        /// </summary>
        private void SetVisibility(bool isShow)
        {
            mainImage.sprite = isShow ? srcImage : clear;
            effectImage.enabled = isShow;
        }

    }
}
