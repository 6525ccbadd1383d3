/*
 * Plays one name chosen at random from fileName, as a sound effect or a voice depending on
 * soundTag.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class RandomSoundPlayer : MonoBehaviour
    {
        [SerializeField]
        string[] fileName;

        [SerializeField]
        SEPlayer.Tag soundTag;

        public void Play() {
            // The integer overload of Random.Range excludes its upper bound, so with three names
            // the index is 0, 1 or 2.
            string file = fileName[Random.Range( 0, fileName.Length )];

            PlaySound( file );
        }


        /// <summary>
        /// SE再生
        /// </summary>
        void PlaySound( string _fileName ) {
            // An empty entry in the array plays nothing.
            if( string.IsNullOrEmpty( _fileName ) ) return;

            // SEPlayerがなければ終了
            if( SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) return;

            // Any tag other than SE plays as a voice.
            if( soundTag == SEPlayer.Tag.SE ) {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( _fileName );
            }
            else {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice( _fileName );

            }
        }

    }
}
