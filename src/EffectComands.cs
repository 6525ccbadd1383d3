/*
 * Animation-event handlers that spawn effect prefabs under the shared effect layer, placed at each
 * target, at the characters' center or at the attacker and always shifted by the same offset;
 * another handler toggles the back panel.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class EffectComands : CommandBase
    {
        [SerializeField]
        /// <summary>
        /// 表示位置のオフセット(Inspectorでの調整のため公開)
        /// </summary>
        private Vector3 offset = new Vector3(0, 0.6f, 0);

        /// <summary>
        /// 背景パネルのオンオフ
        /// </summary>
        /// <param name="sign">0以上でON 負数でOFF</param>
        public void SwitchPanelOn(int sign)
        {
            // Any non-negative value shows the panel, so 0 or 1 turns it on and -1 turns it off.
            var set = (sign >= 0);
            Animator.battleUtility.BackPanel.SetActive(set);
        }

        /// <summary>
        /// 敵キャラにエフェクトを生成
        /// </summary>
        /// <param name="effectPrefab"></param>
        public void CreateEffectToTargets(GameObject effectPrefab)
        {
            // Spawns one instance per target in the current BattleEvent; an empty target array
            // spawns nothing.
            var targets = BattleInfo.TargetUnits;

            for (int i = 0; i < targets.Length; i++)
            {
                var pos = targets[i].gameObject.transform.position;

                var parent = Animator.battleUtility.EffectLayer;
                // The parent is set first and the world position afterwards, so the effect lands
                // at the target position plus the offset whatever the layer's own transform is;
                // for example, a target at (1, 0, 0) with the default offset gives (1, 0.6, 0).
                var effect = Instantiate(effectPrefab, parent);
                effect.transform.position = pos + offset;
            }
        }

        /// <summary>
        /// キャラの中央にエフェクトを生成(全体攻撃など)
        /// </summary>
        /// <param name="effectPrefab"></param>
        public void CreateEffectToCenter(GameObject effectPrefab)
        {
            var pos = Animator.battleUtility.CharacterUnitsCenter;
            var parent = Animator.battleUtility.EffectLayer;
            var effect = Instantiate(effectPrefab, parent);
            effect.transform.position = pos + offset;
        }

        /// <summary>
        /// キャストしたキャラにエフェクトを生成(回復など)
        /// </summary>
        /// <param name="effectPrefab"></param>
        public void CreateEffectToOwnself(GameObject effectPrefab)
        {
            var pos = BattleInfo.AttackUnit.transform.position;
            var parent = Animator.battleUtility.EffectLayer;
            var effect = Instantiate(effectPrefab, parent);
            effect.transform.position = pos + offset;
        }
    }
}
