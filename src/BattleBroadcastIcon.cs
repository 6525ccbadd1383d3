/*
 * Shows the icon only when a stage holder exists and reports that the current stage is not the
 * front one.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class BattleBroadcastIcon : MonoBehaviour
	{
		[SerializeField] private GameObject iconObj = null;

		private void Start()
		{
			if(SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
			{
				iconObj.SetActive(false);
				return;
			}

			var isFront = SingletonMonoBehaviour<BattleStageHolder>.Instance.IsFrontStage();
			iconObj.SetActive(!isFront);
		}
	}
}
