/*
 * Value object for one reward: a RewardType plus gold bamboo and normal ticket counts.
 * IsExistsReward is true when either count is above zero, so two zero or negative counts mean no
 * reward.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class RewardData
	{
		public enum RewardType
		{
			FirstClear,
			CirclingClear,
			BattleItem,
			AdvReward
			}

		public RewardType rewardType;

		public int goldBambooCount;
		public int normalTicketCount;

		public RewardData(RewardType rewardType, int goldBambooCount, int normalTicketCount)
		{
			this.rewardType = rewardType;

			this.goldBambooCount = goldBambooCount;
			this.normalTicketCount = normalTicketCount;
		}
		
		public bool IsExistsReward()
		{
			return goldBambooCount > 0 || normalTicketCount > 0;
		}
	}
}
