/*
 * Asset list of area records, with a lookup from area number to record.
 */
namespace LORBEVIA
{
	using UnityEngine;
	
	[CreateAssetMenu (menuName = "LORBEVIA/Data/Lists/AreaDataList")]
	public class AreaDataList : ImportableObjectList<AreaData>{

		/// <summary>
		/// エリアNoからエリアデータを取得する
		/// </summary>
		/// <param name="areaNo">エリアNo</param>
		/// <returns>エリアデータ</returns>
		public AreaData GetAreaData(int areaNo)
		{
			// Linear scan, so when several records share a number the first one in list order
			// wins. A miss logs an assertion and returns null.
			foreach (AreaData data in list)
			{
				if (data.areaNo == areaNo)
				{
					return data;
				}
			}

			Utility.DebugLogAssertion("Not found areaData. [AreaNo] : " + areaNo);

			return null;
		}
	}

}
