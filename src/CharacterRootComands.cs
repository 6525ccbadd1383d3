using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 登場キャラクターの演出用コマンドをまとめています
    /// </summary>
    public class CharacterRootComands : MonoBehaviour
    {
        /// <summary>
        /// キャラの初期位置
        /// </summary>
        public UnitWarpCommand characterDefaultAlignment;

        /// <summary>
        /// キャラが中央に集まる位置
        /// </summary>
        public UnitWarpCommand characterGatherCenter;

        /// <summary>
        /// 教官を隠す
        /// </summary>
        public UnitInvisibleCommand enemyInvisible;
    }
}
