/*
 * Import asset giving the first-clear and circling reward counts for one combination of area,
 * stage and isReAir.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/Data/StageClearRewardData")]
    public class StageClearRewardData : ImportableObjectBase
    {
		public int areaNo = 0;
		public int stageNo = 0;
		public bool isReAir = false;
		public int firstClearRewardsCount = 0;
		public int circlingRewardsCount = 0;
    }
}
