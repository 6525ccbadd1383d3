/*
 * Maps the final battle condition to a result scene: Win and Lose add their scene through
 * SceneSequencer, and Wait or Battle load nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
	public class BattleResultSceneLoader : MonoBehaviour
	{
		private static readonly string WinSceneName = "BattleResultWin";
		private static readonly string LoseSceneName = "BattleResultLose";

		public void LoadResultView(BattleManager.Condition condition)
		{
			switch(condition)
			{
				case BattleManager.Condition.Win:
					SceneSequencer.AddScene(WinSceneName);
					break;
				case BattleManager.Condition.Lose:
					SceneSequencer.AddScene(LoseSceneName);
					break;
				default:
					break;
			}
		}
	}
}
