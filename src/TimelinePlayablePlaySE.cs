/*
 * Lets a Timeline control clip fire a one-shot sound effect when it begins. Nothing happens when
 * the clip stops, and the sound plays to its end.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// タイムラインからSEを再生
    /// </summary>
    public class TimelinePlayablePlaySE : MonoBehaviour, ITimeControl
    {
        /// <summary>
        /// 再生するファイル名
        /// </summary>
        [SerializeField]
        private string fileName;

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            // Setting FileName from code changes which sound plays the next time the clip starts;
            // a sound already playing is not affected.
            get { return fileName; }
            set { fileName = value; }
        }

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
            // Returns without playing if no SEPlayer instance has been cached.
            if(SingletonMonoBehaviour<SEPlayer>.IsNullInstance)
            {
                return;
            }

            // OneShotなので内部で停止はしない
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(fileName);
        }

        /// <summary>
        /// タイムライン再生が停止した時
        /// </summary>
        public void OnControlTimeStop()
        {

        }
    }
}
