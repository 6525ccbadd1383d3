/*
 * Fills the item scroll window with reward sections: the window is shown and titled from the
 * message keyed by headerID. Each RewardData then adds a header image chosen by its reward type,
 * followed by rows for its gold and normal ticket counts. Rows for counts of zero or less are left
 * out, so a reward with neither yields a bare header.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class BattleRewardSetter : MonoBehaviour
	{
		[SerializeField] private ItemScrollWindow itemWindw = null;
		[SerializeField] private GameObject headerPrefab = null;
		[SerializeField] private GameObject itemPrefab = null;
		[SerializeField] private HeaderData[] headerData = null;
		[SerializeField] private string headerID = string.Empty; 

		private static readonly string ItemGoldID = "ITEM_GOLD";
		private static readonly string ItemResumeID = "ITEM_RESUME";

		public void SetRewards(RewardData[] rewardData)
		{
			itemWindw.gameObject.SetActive (true);
			var titleText = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(headerID);
			itemWindw.SetTitleText(titleText);

			foreach(var data in rewardData)
			{
				AddHeaderItem(GetSprite(data.rewardType));
				SetRewardItem(data.goldBambooCount, data.normalTicketCount);
			}
		}

		/// <summary>
		/// Returns the sprite of the first headerData entry with a matching type; with no match it
		/// logs a warning and the header gets a null sprite.
		/// </summary>
		private Sprite GetSprite(RewardData.RewardType rewardType)
		{
			foreach(var data in headerData)
			{
				if(data.rewardType == rewardType)
				{
					return data.headerSprite;
				}
			}

			Utility.DebugLogWarning("Not found sprite.");
			return null;
		}

		private void SetRewardItem(int goldBambooCount, int normalTicketCount)
		{
			if(goldBambooCount > 0)
			{
				AddGoldBambooItem(goldBambooCount);
			}

			if(normalTicketCount > 0)
			{
				AddNormalTicketItem(normalTicketCount);
			}
		}

		private void AddHeaderItem(Sprite sprite)
		{
			var header = Instantiate(headerPrefab);
			header.GetComponent<Image>().sprite = sprite;
			itemWindw.AddContents(header);
		}

		private void AddNormalTicketItem(int count)
		{
			var item = Instantiate(itemPrefab);
			itemWindw.AddItem(item, ItemResumeID, count, "{0} × {1}");
		}

		private void AddGoldBambooItem(int count)
		{
			var item = Instantiate(itemPrefab);
			itemWindw.AddItem(item, ItemGoldID, count, "{0} × {1}");
		}

		/// <summary>
		/// Inspector pairing of a reward type with its header sprite.
		/// </summary>
		[System.Serializable]
		public class HeaderData
		{
			public RewardData.RewardType rewardType;
			public Sprite headerSprite;
		}
	}
}
