/*
 * Holds inspector-assigned references to shared battle objects and exposes each one through a
 * read-only property. Command and timeline components reach it through a UnitAnimator's
 * battleUtility field. They use it to toggle the back panel and UI canvases, place effects, pause
 * units, run warp and visibility commands, and query the dialogue trigger. Nothing here is
 * assigned at runtime.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// バトルイベントの共通ユーティリティ
    /// </summary>
    public class BattleEventUtility : MonoBehaviour
    {
        [SerializeField]
        private TextFlame flame;

        [SerializeField]
        private Transform effectLayer;

        [SerializeField]
        private GameObject backPanel;

        /// <summary>
        /// Only its position is exposed, and it is read again on each access, so moving this
        /// transform moves where center effects appear.
        /// </summary>
        [SerializeField]
        private Transform characterUnitCenter;

        /// <summary>
        /// TimelineBattleUtilityCommand hides this canvas and the gauge canvas during its timeline
        /// clips and restores them afterwards.
        /// </summary>
        [SerializeField]
        private GameObject damageUICanvas;

        [SerializeField]
        private GameObject gaugeUICanvas;

        [SerializeField]
        private BattlePauseManager pauseManager;

        [SerializeField]
        private CutinCreator cutinCreator;

        [SerializeField]
        private CharacterRootComands rootCommands;

        /// <summary>
        /// TimelineBattleWaitCommand reads IsOnEvent through this reference to decide whether to
        /// resume the battle.
        /// </summary>
        [SerializeField]
        private BattleEventTrigger eventTrigger;

        [SerializeField]
        private RecycleEffectPool effectPool;

        /// <summary>
        /// テキストフレーム
        /// </summary>
        public TextFlame Flame { get { return flame; } }

        /// <summary>
        /// エフェクトを表示するレイヤー
        /// </summary>
        public Transform EffectLayer { get { return effectLayer; } }

        /// <summary>
        /// 背景パネル
        /// </summary>
        public GameObject BackPanel { get { return backPanel; } }

        /// <summary>
        /// キャラ全体重心ポジション
        /// </summary>
        public Vector3 CharacterUnitsCenter { get { return characterUnitCenter.position; } }

        /// <summary>
        /// ダメージUIキャンバス
        /// </summary>
        public GameObject DamageUICanvas { get { return damageUICanvas; } }

        /// <summary>
        /// ゲージUIキャンバス
        /// </summary>
        public GameObject GaugeUICanvas { get { return gaugeUICanvas; } }

        /// <summary>
        /// タイムコントロールアクセス用
        /// </summary>
        public BattlePauseManager PauseManager { get { return pauseManager; } }

        /// <summary>
        /// カットインクリエイター
        /// </summary>
        public CutinCreator Cutin { get { return cutinCreator; } }

        /// <summary>
        /// 演出用キャラ共通コマンド
        /// </summary>
        public CharacterRootComands RootCommands { get { return rootCommands; } }

        /// <summary>
        /// 教官台詞発火端子
        /// </summary>
        public BattleEventTrigger EventTrigger { get { return eventTrigger; } }

        public RecycleEffectPool EffectPool { get { return effectPool; } }
    }
}
