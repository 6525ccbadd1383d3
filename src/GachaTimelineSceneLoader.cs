/*
 * Changes scene at the end of a timeline. It uses the normal target when the gacha produced unit
 * data, and goes straight to resultScene otherwise.
 */
using UnityEngine;

namespace LORBEVIA {
    public class GachaTimelineSceneLoader : TimelineSceneLoader {
        [SerializeField] [Header("全部ハズレの場合の遷移先")]
        protected SceneList resultScene;

        protected override void ChangeScene() {
            var isExist = SingletonMonoBehaviour<GachaResultHolder>.Instance.IsExistUnitData();

            if (isExist) {
                base.ChangeScene();
            } else {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(resultScene);
            }
        }
    }
}
