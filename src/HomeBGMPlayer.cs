/*
 * Lets any code replay the home screen BGM through a static call, using the player registered by
 * the last HomeBGMPlayer to start.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// ホーム画面起動時のBGMを再生
    /// 
    /// 勝利記念BGMなどから復帰した場合に、適切なBGMを再生してくれるように
    /// 開始時のBGMを保持している
    /// </summary>
    public class HomeBGMPlayer : MonoBehaviour
    {
        /// <summary>
        /// This field is static so that Play works without a reference. It keeps the most recently
        /// started instance's player, even after that instance is destroyed.
        /// </summary>
        static ConditionedBGMPlayer singletonBgmPlayer = null;

        [SerializeField]
        ConditionedBGMPlayer mainBgmPlayer;

        void Start() {
            singletonBgmPlayer = mainBgmPlayer;
        }

        /// <summary>
        /// BGM再生
        /// </summary>
        public static void Play() {
            // Does nothing until some HomeBGMPlayer has run Start.
            if( singletonBgmPlayer != null ) {
                singletonBgmPlayer.PlayBGM();
            }
        }
    }
}
