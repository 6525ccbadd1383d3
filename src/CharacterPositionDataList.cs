/*
 * Asset list of position records, with a lookup by rarity.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu (menuName = "LORBEVIA/Data/Lists/CharacterPositionDataList")]
	public class CharacterPositionDataList : ImportableObjectList<CharacterPositionData>{

		public CharacterPositionData ConvertToPositionData(int rarity)
		{
			// The first record with a matching rarity wins. A miss only logs, with no assertion,
			// and returns null.
			foreach (CharacterPositionData data in list)
			{
				if (data.rarity == rarity)
				{
					return data;
				}
			}

			Utility.DebugLog("Could not convert position data. [Rarity] : " + rarity);
			return null;
		}
	}

}
