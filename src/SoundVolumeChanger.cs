/*
 * Sets the master volume of one sound channel chosen in the inspector. BGM goes to BGMPlayer,
 * while SE and Voice go to separate volume properties on SEPlayer.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// BGMとSE
    /// </summary>
    public class SoundVolumeChanger : MonoBehaviour
    {
        public enum SoundType
        {
            BGM,
            SE,
            Voice,
        }

        //---

        [SerializeField]
        SoundType soundType;

        //
        // Functions
        //

        /// <summary>
        /// 音量を有効にするかどうか
        /// </summary>
        /// <param name="isEnable">If set to <c>true</c> is enable.</param>
        public void ChangeVolume( bool isEnable ) {
            // Toggle form: true gives full volume 1.0, and false mutes with 0.0.
            float volume = isEnable ? 1.0f : 0.0f;
            SetVolume( volume );
        }

        /// <summary>
        /// The float is passed through as given, with no clamping here.
        /// </summary>
        public void SetVolume( float volume ) {
            switch( soundType ) {
                case SoundType.BGM:
                    // If the player is missing, the call is a no-op rather than an error.
                    if( !SingletonMonoBehaviour<BGMPlayer>.IsNullInstance ) {
                        SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume = volume;
                    }
                    break;
                case SoundType.SE:
                    if( !SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) {
                        SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume = volume;
                    }
                    break;
                case SoundType.Voice:
                    if( !SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) {
                        SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume = volume;
                    }
                    break;
                // No branch exists for values outside the three defined members; they do nothing.
                default:
                    break;
            }
        }

    }
}
