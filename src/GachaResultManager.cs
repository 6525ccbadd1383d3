/*
 * Drives the result presentation from the holder's queue. On Start, a coroutine checks each frame
 * whether units remain or a presentation is playing. Whenever nothing is playing, it raises the
 * holder's playing flag and adds the presentation scene. Once the queue is empty and the flag is
 * down, it changes to backSceneList. SkipAll cuts this short by stopping the coroutine, emptying
 * the queue, removing the presentation scene and changing scene directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace LORBEVIA
{
    public class GachaResultManager : MonoBehaviour
    {
        #region variable

        /// <summary>
        /// ガチャの演出シーン名
        /// </summary>
        [SerializeField]
        string gachaResultProductSceneName;

        [SerializeField]
        SceneList backSceneList;

        #endregion

        #region local variable

        Coroutine coroutine;

        #endregion

        #region public function

        // スキップ
        public void SkipAll() {
            // Skip only applies while the loop is running, a presentation is showing and units
            // remain.
            if( this.coroutine == null ) { return; }
            if( SingletonMonoBehaviour<GachaResultHolder>.Instance.IsPlayingResultProduct == false ) { return; }
            if( SingletonMonoBehaviour<GachaResultHolder>.Instance.IsExistUnitData() == false ) { return; }

            // The coroutine is stopped first so that CheckProduct cannot issue its own scene
            // change after the queue is cleared.
            StopCoroutine( this.coroutine );
            this.coroutine = null;

            SingletonMonoBehaviour<GachaResultHolder>.Instance.RemoveAllProducts();
            SceneSequencer.RemoveScene( gachaResultProductSceneName );
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( backSceneList );
        }

        #endregion

        #region local function

        // Use this for initialization
        void Start() {
            this.coroutine = StartCoroutine( CheckProduct() );
        }

        void OnDestroy() {
            this.coroutine = null;
        }

        /// <summary>
        /// 呼び出し元からのユニットデータの呼び出し
        /// ユニットが空になったら呼び出し元に戻る
        /// </summary>
        /// <returns></returns>
        IEnumerator CheckProduct() {
            // Apart from SkipAll, this class never lowers the playing flag or dequeues units, so
            // the loop waits on whatever code does.
            while( SingletonMonoBehaviour<GachaResultHolder>.Instance.IsExistUnitData() || SingletonMonoBehaviour<GachaResultHolder>.Instance.IsPlayingResultProduct ) {
                if( SingletonMonoBehaviour<GachaResultHolder>.Instance.IsPlayingResultProduct == false ) {
                    // The flag is set before the scene is added so that later frames do not add
                    // the scene again.
                    SingletonMonoBehaviour<GachaResultHolder>.Instance.IsPlayingResultProduct = true;
                    SceneSequencer.AddScene( gachaResultProductSceneName );
                }
                yield return null;
            }

            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( backSceneList );
        }

        #endregion

    }
}
