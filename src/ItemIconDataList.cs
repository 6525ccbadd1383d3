/*
 * Asset list of item icon records, with a lookup by item ID.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/ItemIconDataList")]
	public class ItemIconDataList : ImportableObjectList<ItemIconData>
	{
		/// <summary>
		/// アイテムIDのアイコンデータを所得する
		/// </summary>
		/// <param name="itemID"></param>
		/// <returns></returns>
		public ItemIconData GetIconData(string itemID)
		{
			foreach (ItemIconData data in list)
			{
				// Null entries are skipped and the first match wins. A miss logs an assertion and
				// returns null.
				if (data != null && data.itemID == itemID)
				{
					return data;
				}
			}

			Utility.DebugLogAssertion("Not found icon data. [ItemID] : " + itemID);

			return null;
		}
	}
}
