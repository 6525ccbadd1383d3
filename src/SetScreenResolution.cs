/*
 * Runs once at startup. It sets the screen resolution to the 1080×1920 reference size, scaled to
 * the device's current height and never above it, and then removes itself.
 */
namespace LORBEVIA
{
    /// <summary>
    /// 全画面にあわせた解像度にする為に初期化時にスクリーン解像度を設定する
    /// Canvasは長さ（width or height）どちらかでScaleしているが、
    /// それだけだと黒マージンが発生するので、画面サイズにあわせて解像度設定を行う。
    /// </summary>
    public class SetScreenResolution : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 基準となる画面横サイズ
        /// </summary>
        private float width = 1080;

        /// <summary>
        /// 基準となる画面高さサイズ
        /// </summary>
        private float height = 1920;

        /// <summary>
        /// フルスクリーンフラグ
        /// </summary>
        private bool isFullScreen = true;

        private void Start()
        {
            // 現在のウィンドウに最大化する場合の倍率
            var rate = UnityEngine.Screen.height / height;
            if (rate > 1.0f)
            {
                rate = 1.0f;
            }

            UnityEngine.Screen.SetResolution((int)(width * rate), (int)(height * rate), isFullScreen);

            // 役目が終わったら削除
            // Destroying "this" removes only this component, not its GameObject.
            UnityEngine.Object.Destroy(this);
        }
    }
}
