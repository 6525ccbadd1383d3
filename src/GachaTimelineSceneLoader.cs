using UnityEngine;

namespace LORBEVIA {
    public class GachaTimelineSceneLoader : TimelineSceneLoader {
        [SerializeField] [Header("全部ハズレの場合の遷移先")]
        protected SceneList resultScene;

        protected override void ChangeScene() {
            var isExit = SingletonMonoBehaviour<GachaResultHolder>.Instance.IsExistUnitData();

            if (isExit) {
                base.ChangeScene();
            } else {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(resultScene);
            }
        }
    }
}
