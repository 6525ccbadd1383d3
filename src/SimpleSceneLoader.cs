/*
 * Scene changes for inspector wiring. LoadScene uses Unity's SceneManager directly. The other
 * methods hand sceneList, sceneName or the object's own scene to SceneSequencer for full, seamless
 * or additive changes and for returning to the title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace LORBEVIA
{
    /// <summary>
    /// 単純にシーン変更する
    /// </summary>
    public class SimpleSceneLoader : MonoBehaviour
    {
        /// <summary>
        /// 開始するシーン名
        /// </summary>
        [SerializeField]
        string sceneName;

        /// <summary>
        /// 開始するシーン名
        /// </summary>
        /// <value>The name of the scene.</value>
        public string SceneName { get { return sceneName; } }

        /// <summary>
        /// シーンを表すリスト
        /// </summary>
        [SerializeField]
        SceneList sceneList;

        /// <summary>
        /// シーンを表すリスト
        /// </summary>
        /// <value>The scene list.</value>
        public SceneList SceneList { get { return sceneList; } }


        //--------

        public void LoadScene() {
            // Single mode unloads every open scene. This bypasses SceneSequencer, so its scene
            // list is not touched here.
            SceneManager.LoadScene( sceneName, LoadSceneMode.Single );
        }

        public void LoadSceneList() {
            // シーン切り替え
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( sceneList );
        }

        public void LoadSceneListSeamless() {
            // シーン切り替え
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeSceneSeamless( sceneList );
        }

        /// <summary>
        /// Takes the scene names from the caller instead of the inspector fields.
        /// </summary>
        public void ChangeLoadedSceneSeamless( List<string> sceneNameList ) {
            // シーン切り替え
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeLoadedSceneSeamless( sceneNameList );
        }

        /// <summary>
        /// シーンを追加する
        /// </summary>
        public void AddScene() {
            // AddScene and RemoveScene are static on SceneSequencer and take the serialized
            // sceneName.
            SceneSequencer.AddScene( sceneName );
        }

        /// <summary>
        /// シーンを削除する
        /// </summary>
        public void RemoveScene() {
            SceneSequencer.RemoveScene( sceneName );
        }

        /// <summary>
        /// 自身の属するシーンを削除する
        /// </summary>
        public void RemoveCurrentScene() {
            // Uses the scene this GameObject lives in, so one prefab can close whichever scene it
            // is placed in.
            SceneSequencer.RemoveScene( this.gameObject.scene.name );
        }

        public void StartTitle() {
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
        }
    }
}
