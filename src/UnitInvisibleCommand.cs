/*
 * Turns the renderers of every unit on one side on or off; the objects stay active, so only
 * drawing changes.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// ユニットの透明化　用コマンド
    /// </summary>
    public class UnitInvisibleCommand : MonoBehaviour
    {
        [SerializeField]
        private BattleManager battleManager;
        [SerializeField]
        /// <summary>
        /// trueなら敵、 falseならキャラクター
        /// </summary>
        private bool isEnemy = false;

        /// <summary>
        /// Applies the same value to each unit of the side chosen by isEnemy, dead units included.
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            var units = (isEnemy) ? battleManager.Enemy : battleManager.Characters;
            foreach (var unit in units)
            {
                unit.UnitRenderer.enabled = isVisible;
            }
        }
    }
}
