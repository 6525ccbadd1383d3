/*
 * Lets a Timeline control clip start background music. When the clip begins, it calls
 * BGMPlayer.Play with the serialized file name, fades, delay and loop flag. SetTime and
 * OnControlTimeStop do nothing, so scrubbing the timeline has no effect and the music keeps
 * playing after the clip ends.
 */
namespace LORBEVIA
{
    /// <summary>
    /// タイムラインからBGMを再生
    /// </summary>
    public class TimelinePlayablePlayBGM : UnityEngine.MonoBehaviour, UnityEngine.Timeline.ITimeControl
    {
        /// <summary>
        /// 再生するファイル名
        /// </summary>
        [UnityEngine.SerializeField]
        private string fileName;

        /// <summary>
        /// ディレイ
        /// </summary>
        [UnityEngine.SerializeField]
        private float fadeinDelay;

        /// <summary>
        /// フェードインにかかる時間
        /// </summary>
        [UnityEngine.SerializeField]
        private float fadeinDuration = 1.0f;

        /// <summary>
        /// フェードアウトにかかる時間
        /// </summary>
        [UnityEngine.SerializeField]
        private float fadeoutDuration = 1.0f;

        /// <summary>
        /// ループフラグ
        /// </summary>
        [UnityEngine.SerializeField]
        private bool isLoop = true;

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
            // Checks the cached singleton instead of calling Instance, so the clip silently does
            // nothing if no BGMPlayer has run Awake, and it never triggers a scene search.
            if(SingletonMonoBehaviour<BGMPlayer>.IsNullInstance)
            {
                return;
            }

            // The argument order is file name, fade-in, fade-out, delay, loop; the delay comes
            // after the two durations here, unlike the order of the fields.
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, fadeinDuration, fadeoutDuration, fadeinDelay, isLoop);
        }

        /// <summary>
        /// タイムライン再生が停止した時
        /// </summary>
        public void OnControlTimeStop()
        {

        }
    }
}
