/*
 * Base class for animation-event command components. It gives subclasses lazily cached access to
 * the sibling SpriteCommands and UnitAnimator components and to the current attack's BattleEvent.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// アニメイベント用コマンドの基底
    /// </summary>
    public class CommandBase : MonoBehaviour
    {
        /// <summary>
        /// ユニットスプライトコマンド
        /// </summary>
        private SpriteCommands unitSprite;

        /// <summary>
        /// ユニットスプライトコマンド
        /// </summary>
        protected SpriteCommands UnitSprite
        {
            get
            {
                // The component is looked up on the same GameObject the first time it is used; if
                // it is missing, null is returned and the lookup repeats on every access.
                if(unitSprite == null)
                {
                    unitSprite = GetComponent<SpriteCommands>();
                }
                return unitSprite;
            }
        }

        /// <summary>
        /// アニメーター
        /// </summary>
        private UnitAnimator animator;

        /// <summary>
        /// アニメーター
        /// </summary>
        protected UnitAnimator Animator
        {
            get
            {
                if(animator == null)
                {
                    animator = GetComponent<UnitAnimator>();
                }
                return animator;
            }
        }

        /// <summary>
        /// アタック情報
        /// </summary>
        protected BattleEvent BattleInfo { get { return Animator.battleEvent; } }
    }
}
