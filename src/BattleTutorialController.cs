/*
 * Disables the escape Button component on Start while the tutorial is unfinished, and leaves it
 * alone afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
	public class BattleTutorialController : MonoBehaviour
	{
		[SerializeField]
		private Button escapeButton;

		private void Start()
		{
			var isTutorialFinished = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
			if(isTutorialFinished)
			{
				return;
			}

			escapeButton.enabled = false;
		}
	}
}
