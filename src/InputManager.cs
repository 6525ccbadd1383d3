using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 入力操作を取得するクラス
    /// 
    /// 最終的に、実際のアクションが記載されているクラスに移行する
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// アプリケーションのタップ操作を取得するかどうか
        /// </summary>
        /// <returns>アプリケーションのタップ操作が取得されたかどうか</returns>
        public static bool IsTap() {
            return Input.GetMouseButtonDown( 0 );
        }
    }
}
