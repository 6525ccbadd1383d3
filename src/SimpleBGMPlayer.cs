/*
 * Plays or stops background music through BGMPlayer using inspector settings. This happens on
 * Start when isPlayOnStart is set, or whenever PlayBGM is called.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 単純にBGMを再生する
    /// </summary>
    public class SimpleBGMPlayer : MonoBehaviour
    {
        public string BgmFileName { get { return bgmFileName; } }

        //--------

        /// <summary>
        /// 開始時に呼び出す
        /// </summary>
        void Start() {
            if( isPlayOnStart ) {
                PlayBGM();
            }
        }

        //--------

        /// <summary>
        /// 再生するBGM名
        /// 
        /// 空の場合にはBGMは停止される
        /// </summary>
        [SerializeField]
        string bgmFileName = string.Empty;

        /// <summary>
        /// BGMのフェードインにかかる時間
        /// </summary>
        [SerializeField]
        float bgmFadeinDuration = 1.0f;

        /// <summary>
        /// BGMのフェードアウトにかかる時間
        /// </summary>
        [SerializeField]
        float bgmFadeoutDuration = 1.0f;

        /// <summary>
        /// BGMのフェードインが開始されるまでの時間
        /// </summary>
        [SerializeField]
        float bgmFadeinDelay = 0f;

        /// <summary>
        /// BGMをループ再生するかどうか
        /// </summary>
        [SerializeField]
        bool bgmLoop = true;

        /// <summary>
        /// 起動時にBGMを再生するかどうか
        /// </summary>
        [SerializeField]
        bool isPlayOnStart;

        /// <summary>
        /// BGMを再生する
        /// </summary>
        public void PlayBGM() {
            // Without a BGMPlayer nothing happens, not even a stop.
            if( SingletonMonoBehaviour<BGMPlayer>.IsNullInstance ) { return; }

            // An empty name means silence, so the current BGM is stopped with bgmFadeoutDuration
            // instead.
            if( !string.IsNullOrEmpty( bgmFileName ) ) {
                // Every setting comes from the inspector. bgmLoop defaults to true, so a track
                // meant to play once needs it turned off.
                SingletonMonoBehaviour<BGMPlayer>.Instance.Play( bgmFileName, bgmFadeinDuration, bgmFadeoutDuration, bgmFadeinDelay, bgmLoop );
            }
            else {
                SingletonMonoBehaviour<BGMPlayer>.Instance.Stop( bgmFadeoutDuration );
            }
        }

    }
}
