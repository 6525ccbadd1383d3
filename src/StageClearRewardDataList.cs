/*
 * Asset list of StageClearRewardData. GetRewardData returns the first entry in list order that
 * matches area, stage and isReAir. With no match it logs an assertion and returns null, so callers
 * must handle null.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/StageClearRewardDataList")]
    public class StageClearRewardDataList : ImportableObjectList<StageClearRewardData>
    {
		public StageClearRewardData GetRewardData(int areaNo, int stageNo, bool isReAir)
		{
			foreach(StageClearRewardData data in this.list)
			{
				if(data.areaNo != areaNo)
					continue;

				if(data.stageNo != stageNo)
					continue;

				if(data.isReAir != isReAir)
					continue;

				return data;
			}

			Utility.DebugLogAssertion("Not found RewardData");

			return null;
		}
    }
}
