/*
 * Lets a Timeline control clip play a voice line when it begins, filtered by which stage layer is
 * in front. It needs both SEPlayer and BattleStageHolder instances. Unless isForce is set, the
 * clip plays only when the stage's front state matches isFrontStageVoice. All voices share
 * BattleEventTrigger.VoiceLabel, so isAllowOverlap decides whether a voice that is still playing
 * blocks a new one.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
    /// <summary>
    /// タイムラインから描画レイヤーを指定して
    /// ボイスを再生
    /// </summary>
    public class TimelinePlayablePlayVoice : MonoBehaviour, ITimeControl
    {
        /// <summary>
        /// フォワードボイスかの指定を無視したい時はtrueを指定してください
        /// </summary>
        [SerializeField]
        private bool isForce;

        /// <summary>
        /// 重複して鳴らすかの指定
        /// </summary>
        [SerializeField]
        private bool isAllowOverlap;

        /// <summary>
        /// 再生するファイル名。拡張子は含めない。
        /// </summary>
        [SerializeField]
        private string fileName;

        /// <summary>
        /// フォワードボイスか
        /// </summary>
        [SerializeField]
        private bool isFrontStageVoice = true;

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
            // Both singletons must already be cached; if either is missing, the clip is silent and
            // nothing is searched for.
            if (SingletonMonoBehaviour<SEPlayer>.IsNullInstance)
            {
                return;
            }
            if (SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
            {
                return;
            }

            var isFront = SingletonMonoBehaviour<BattleStageHolder>.Instance.IsFrontStage();

            // 強制フラグがないなら描画レイヤー確認
            if (!isForce)
            {
                // With isFrontStageVoice true and the stage currently not in front, a clip without
                // isForce returns here and plays nothing.
                if (isFront != isFrontStageVoice)
                {
                    return;
                }
            }

            // If overlap is not allowed and any voice under the shared label is still playing,
            // this start is dropped, not queued.
            if (isAllowOverlap || !SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(BattleEventTrigger.VoiceLabel))
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice(fileName, BattleEventTrigger.VoiceLabel);
            }
        }

        /// <summary>
        /// タイムライン再生が停止した時
        /// </summary>
        public void OnControlTimeStop()
        {

        }
    }
}
