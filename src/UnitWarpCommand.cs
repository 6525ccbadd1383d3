/*
 * Instantly moves every unit on one side to the local positions held in the alignment data.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// ユニットの座標ワープ用コマンド
    /// </summary>
    public class UnitWarpCommand : MonoBehaviour
    {
        [SerializeField]
        /// <summary>表示　戦闘マネージャー</summary>
        private BattleManager battlemanager;
		[SerializeField]
        /// <summary>trueなら敵、 falseならキャラクター</summary>
        private bool isEnemy = false;
        [SerializeField]
        /// <summary>位置情報 データ</summary>
		private AlignmentData warpAlignment;

		/// <summary>
		/// ワープ実行
		/// </summary>
		public void Warp()
		{
			var units = (isEnemy) ? battlemanager.Enemy : battlemanager.Characters;

			// Unit i takes positions[i], so three characters use positions 0 to 2; the data needs
			// at least as many positions as there are units.
			for (int i = 0; i < units.Length; i++)
			{
				var pos = warpAlignment.positions[i];
				units[i].gameObject.transform.localPosition = pos;
			}
		}
    }
}
