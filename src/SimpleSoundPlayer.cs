/*
 * Plays sounds through SEPlayer. The public methods play the serialized fileName as an effect, a
 * voice or a labelled one-shot, or play the fixed decision and cancel effect names. Each public
 * method forwards to a private overload that returns quietly when the name is empty or no SEPlayer
 * exists.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class SimpleSoundPlayer : MonoBehaviour
    {
        [SerializeField]
        string fileName;

        /// <summary>
        /// Fixed names used by PlayDecisionSE and PlayCancelSE, whatever fileName holds.
        /// </summary>
        readonly string decisionSEName = "se001";
        readonly string cancelSEName = "se001";

        //--------

        /// <summary>
        /// SEを再生する
        /// </summary>
        public void PlaySE() {
            PlaySound( fileName );
        }

        /// <summary>
        /// ボイスとして再生する
        /// </summary>
        public void PlayVoice() {
            // Resolves to the private PlayVoice(string) by argument count, not to itself.
            PlayVoice( fileName );
        }

        /// <summary>
        /// OneShotサウンドとして再生する
        /// </summary>
        /// <param name="label">ラベル</param>
        public void PlayOneShot( string label ) {
            // The label comes from the caller, while the file is always fileName.
            PlayOneShot( fileName, label );
        }

        /// <summary>
        /// 決定SEを再生する
        /// </summary>
        public void PlayDecisionSE() {
            PlaySound( decisionSEName );
        }

        /// <summary>
        /// キャンセルSEを再生する
        /// </summary>
        public void PlayCancelSE() {
            PlaySound( cancelSEName );
        }

        //--------

        /// <summary>
        /// SEの再生
        /// </summary>
        /// <param name="_fileName">再生したいSEのファイル名</param>
        void PlaySound( string _fileName ) {
            // An empty fileName makes every file-based public method a no-op.
            if( string.IsNullOrEmpty( _fileName ) ) return;

            // SEPlayerがなければ終了
            if( SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) return;

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( _fileName );
        }

        /// <summary>
        /// ボイスの再生
        /// </summary>
        /// <param name="_fileName">再生したいSEのファイル名</param>
        void PlayVoice( string _fileName ) {
            if( string.IsNullOrEmpty( _fileName ) ) return;

            // SEPlayerがなければ終了
            if( SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) return;

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice( _fileName );
        }

        /// <summary>
        /// OneShotサウンドの再生
        /// </summary>
        /// <param name="_fileName">再生したいSEのファイル名</param>
        /// <param name="label">ラベル</param>
        void PlayOneShot( string _fileName, string label ) {
            if( string.IsNullOrEmpty( _fileName ) ) return;

            // SEPlayerがなければ終了
            if( SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) return;

            // Passes the label on to SEPlayer's two-argument PlayOneShot.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( _fileName, label );
        }
    }
}
