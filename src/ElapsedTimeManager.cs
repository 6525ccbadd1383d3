/*
 * Measures real seconds since a reference point. The point is set when the component starts and
 * can be reset at any time.
 */
namespace LORBEVIA
{
    /// <summary>経過時間マネージャー</summary>
    public class ElapsedTimeManager : SingletonMonoBehaviour<ElapsedTimeManager>
    {
        private float startTime;

        /// <summary>ゲーム開始</summary>
        public void Start()
        {
            this.ResetStartTime();
        }
        
        /// <summary>基準時間リセット</summary>
        public void ResetStartTime()
        {
            // Uses unscaled real time, so periods paused through timeScale still count toward
            // GetTime.
            this.startTime = UnityEngine.Time.realtimeSinceStartup;
        }

        /// <summary>基準時間からの経過時間を取得</summary>
        /// <returns>基準時間からの経過時間</returns>
        public float GetTime()
        {
            return UnityEngine.Time.realtimeSinceStartup - this.startTime;
        }
    }
}
