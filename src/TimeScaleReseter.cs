/*
 * When it starts, clears any additional time scale left in TimeScaleManager, which brings back the
 * normal speed.
 */
namespace LORBEVIA
{
    /// <summary>
    /// 開始時に追加倍率をリセットするクラス
    /// </summary>
    public class TimeScaleReseter : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Instance finds the manager in the scene if it is not cached yet; if there is none, this
        /// line throws.
        /// </summary>
        private void Start()
        {
            SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
        }

        private void Update()
        {

        }
    }
}
