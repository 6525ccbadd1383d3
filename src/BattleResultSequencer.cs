/*
 * Picks the scene to change to after a result: the SceneList bound to the current stage in
 * bindScenes, or normalScene when no binding matches or when no BattleStageHolder instance exists.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class BattleResultSequencer : MonoBehaviour
	{
		[SerializeField]
		private ResultViewProcessor resultProc;

		[SerializeField]
		private SceneList normalScene;

		[SerializeField]
		private BindScene[] bindScenes;

		[System.Serializable]
		public class BindScene
		{
			public StageData stage;
			public SceneList scene;
		}

		public void LoadSceneFirstClear()
		{
			LoadScene();
		}

		public void LoadScene()
		{
			if(SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(normalScene);
				return;
			}

			var currentStage = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
			var scene = GetScene(currentStage);
			SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(scene);
		}

		/// <summary>
		/// The first binding whose stage equals the current stage wins.
		/// </summary>
		private SceneList GetScene(StageData stage)
		{
			foreach(var bind in bindScenes)
			{
				if(bind.stage == stage)
				{
					return bind.scene;
				}
			}
			return normalScene;
		}

		/// <summary>
		/// Needs a BackStageSetter on the same GameObject; the current stage is set before the
		/// scene change starts.
		/// </summary>
		public void OnBattleFinish()
		{
			GetComponent<BackStageSetter>().SetCurrentStage();
			GetComponent<BattleResultSequencer>().LoadSceneFirstClear();
		}
	}
}
