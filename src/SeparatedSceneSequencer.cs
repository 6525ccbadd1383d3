/*
 * Ties a scene to SceneSequencer's scene list. If the scene is already among CurrentSceneNames,
 * the component removes itself. Otherwise it subscribes to OnDestroyedScenes so that, when that
 * event fires, its own scene is removed through SceneSequencer.RemoveScene.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 特定シーン以外が開始したときにインスタンスを破棄する
    /// </summary>
    public class SeparatedSceneSequencer : MonoBehaviour
    {
        void Start() {
            // すでにシーンリストに登録されていたら削除
            if( IsManagedScene() ) {
                // Only this component is destroyed, not the GameObject. OnDestroy still runs, and
                // removing a handler that was never added does nothing.
                Destroy( this );
                return;
            }

            // Nullチェックしている理由は、ゲーム終了時にDestroyが飛ぶとエラーが出るから
            if( !SingletonMonoBehaviour<SceneSequencer>.IsNullInstance ) {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes += RemoveCurrentScene;
            }
        }

        void OnDestroy() {
            // Nullチェックしている理由は、ゲーム終了時にDestroyが飛ぶとエラーが出るから
            if( !SingletonMonoBehaviour<SceneSequencer>.IsNullInstance ) {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes -= RemoveCurrentScene;
            }
        }

        /// <summary>
        /// 現在指定されているシーンリストからシーンを削除
        /// </summary>
        void RemoveCurrentScene() {
            if( SingletonMonoBehaviour<SceneSequencer>.IsNullInstance ) { return; }

            // Uses the scene this GameObject belongs to, so the same component works in any scene.
            SceneSequencer.RemoveScene( this.gameObject.scene.name );
        }

        /// <summary>
        /// 管理下のシーンかどうか
        /// </summary>
        /// <returns><c>true</c>なら管理下、それ以外なら<c>false</c></returns>
        bool IsManagedScene() {
            // With no sequencer the scene counts as unmanaged, and Start moves on to its own
            // null-checked subscription.
            if( SingletonMonoBehaviour<SceneSequencer>.IsNullInstance ) { return false; }

            var currentSceneNames = SingletonMonoBehaviour<SceneSequencer>.Instance.CurrentSceneNames;
            var thisSceneName = this.gameObject.scene.name;

            // Uses an exact, case-sensitive name match.
            foreach( var sceneName in currentSceneNames ) {
                if( sceneName == thisSceneName ) {
                    return true;
                }
            }

            return false;
        }
    }
}
