/*
 * Lets a Timeline control clip fade out the current background music when the clip begins; nothing
 * happens when it ends. The fade length comes from the serialized fadeoutDuration.
 */
namespace LORBEVIA
{
    /// <summary>
    /// タイムラインからBGMを停止
    /// </summary>
    public class TimelinePlayableStopBGM : UnityEngine.MonoBehaviour, UnityEngine.Timeline.ITimeControl
    {
        /// <summary>
        /// フェードアウトにかかる時間
        /// </summary>
        [UnityEngine.SerializeField]
        private float fadeoutDuration = 1.0f;

        /// <summary>
        /// 外部から時間に応じた制御をさせてはいけない
        /// </summary>
        /// <param name="time"></param>
        public void SetTime(double time)
        {

        }

        /// <summary>
        /// タイムライン再生が開始した時
        /// </summary>
        public void OnControlTimeStart()
        {
            // Does nothing if no BGMPlayer instance has been cached.
            if (SingletonMonoBehaviour<BGMPlayer>.IsNullInstance)
            {
                return;
            }

            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(fadeoutDuration);
        }

        /// <summary>
        /// タイムライン再生が停止した時
        /// </summary>
        public void OnControlTimeStop()
        {

        }
    }
}
