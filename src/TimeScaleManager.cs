/*
 * Owns Time.timeScale and sets it every frame in Update. An additional scale of zero or more
 * overrides everything else. Otherwise the user's PlaySpeed is used, and in debug builds a base
 * scale other than 1 replaces it. The additional scale stays in effect until
 * RemoveAdditionalTimeScale restores the -1 marker.
 */
namespace LORBEVIA
{
    /// <summary>
    /// ゲーム内のTime.timeScaleを変更するクラス
    /// ゲーム内で時間を一時停止したりスローにしたりするのは
    /// このクラスでやる。
    /// </summary>
    public class TimeScaleManager : SingletonMonoBehaviour<TimeScaleManager>
    {
        /// <summary>
        ///  基本倍率
        /// </summary>
        private float baseTimeScale = 1.0f;

        /// <summary>
        /// 追加倍率
        /// </summary>
        /// 
        /// 演出などで再生速度を調整したい場合はこちらを使う
        /// 0未満の場合は無視される。
        private float additionalTimeScale = -1.0f;

        /// <summary>
        /// 基本倍率の設定
        /// </summary>
        /// <param name="scale"></param>
        public void SetBaseTimeScale(float scale)
        {
            // Calling Update directly applies the change in the same frame, instead of waiting for
            // the next Update.
            this.baseTimeScale = scale;
            Update();
        }

        /// <summary>
        /// 追加倍率を設定
        /// </summary>
        /// <param name="scale"></param>
        public void SetAdditionalTimeScale(float scale)
        {
            // Takes effect at the next Update. Any value of zero or more wins over the user and
            // base scales; for example, 0 pauses, because Time.timeScale 0 stops scaled time.
            additionalTimeScale = scale;
        }
        

        /// <summary>
        /// 追加倍率のリセット
        /// </summary>
        public void RemoveAdditionalTimeScale()
        {
            // Setting -1 returns control to the user's play speed in the next Update.
            additionalTimeScale = -1.0f;
        }

        /// <summary>
        /// 計算されたタイムスケールを現在の設定から取得
        /// </summary>
        /// <returns></returns>
        public float GetTimeScale()
        {
            // ユーザーの再生速度設定
            var timeScale = SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed;
            
            // デバッグビルドで基本倍率が設定されている場合はそちらを優先する
            if (UnityEngine.Debug.isDebugBuild)
            {
                // Outside debug builds the base scale is never used. In a debug build with
                // PlaySpeed 2, a base of 0.5 gives 0.5, while a base of 1 leaves 2.
                if (baseTimeScale != 1.0f)
                {
                    timeScale = this.baseTimeScale;
                }
            }

            return timeScale;
        }

        /// <summary>
        /// 常に全体の再生倍率を調整する
        /// </summary>
        private void Update()
        {
            // 追加倍率が設定されている場合、その倍速で動作する
            if (additionalTimeScale >= 0f)
            {
                UnityEngine.Time.timeScale = additionalTimeScale;
            }
            else
            {
                // Reached only when no additional scale is set. The user speed is re-read every
                // frame, so a changed setting applies in the next frame.
                var timeScale = GetTimeScale();
            
                // 計算された情報に基づきタイムスケールを調整
                UnityEngine.Time.timeScale = timeScale;
            }
        }
    }
}
