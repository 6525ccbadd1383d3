/*
 * Lets a Timeline control clip start a looping sound effect when it begins and stop it when it
 * ends. Both calls pass the same label field, which ties the stop to the loop this clip started.
 * Clips that share the default label therefore address loops under the same label. fadeoutDuration
 * is passed both when starting and when stopping.
 */
namespace LORBEVIA
{
    /// <summary>
    /// タイムラインからループSEを再生
    /// </summary>
    public class TimelinePlayablePlayLoopSE : UnityEngine.MonoBehaviour, UnityEngine.Timeline.ITimeControl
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
        /// ラベル
        /// </summary>
        [UnityEngine.SerializeField]
        private string label = "TimelineLoopSE"; 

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
            // Does nothing if no SEPlayer instance has been cached, so the loop is never started.
            if (SingletonMonoBehaviour<SEPlayer>.IsNullInstance)
            {
                return;
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(fileName, label, fadeinDuration, fadeoutDuration);
        }

        /// <summary>
        /// タイムライン再生が停止した時
        /// </summary>
        public void OnControlTimeStop()
        {
            // Checks for the player again on stop, because the start may have happened in an
            // earlier scene.
            if (SingletonMonoBehaviour<SEPlayer>.IsNullInstance)
            {
                return;
            }

            // Stops by label rather than by file name, so the label must be the same one used in
            // PlayLoop.
            SingletonMonoBehaviour<SEPlayer>.Instance.StopLoop(label, fadeoutDuration);
        }
    }
}
