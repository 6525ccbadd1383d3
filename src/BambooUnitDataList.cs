/*
 * Asset list of bamboo unit records, looked up by ID through a dictionary that is built from the
 * list on first use, with a fallback record returned on a miss.
 */
namespace LORBEVIA
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/BambooUnitDataList")]
	public class BambooUnitDataList : ImportableObjectList<BambooUnitData>
	{
		private Dictionary<CharacterPositionData, List<BambooUnitData>> positionUnits
						= new Dictionary<CharacterPositionData, List<BambooUnitData>>();
		Dictionary<string, BambooUnitData> unitDictionary = new Dictionary<string, BambooUnitData>();

		/// <summary>
		/// ユニットデータ取得
		/// </summary>
		/// <param name="id">ユニットID</param>
		/// <returns>ID指定のユニットデータ</returns>
		public BambooUnitData GetUnitData(string id)
		{
			// The dictionary is built only while it is empty, so records added to the list after
			// the first lookup are not seen. An empty list is rebuilt on every call.
			if (unitDictionary.Count <= 0)
			{
				CreateUnitDictionary();
			}

			BambooUnitData data;
			if (!string.IsNullOrEmpty(id) && unitDictionary.TryGetValue(id, out data))
			{
				return data;
			}

			Utility.DebugLogAssertion("Could not get value. [ID] : " + id + "\nReturn [Unit10001] data instead.");
			// The fallback is the entry at index 1, the second record; a list with fewer than two
			// records makes this throw.
			return list[1];
		}

		public List<BambooUnitData> GetActiveUnits()
		{
			// Returns a new list holding every record, so callers can change it without touching
			// the asset's own list.
			List<BambooUnitData> result = new List<BambooUnitData>();
			foreach (BambooUnitData charaData in list)
			{
				result.Add(charaData);
			}
			return result;
		}

		/// <summary>
		/// ユニットデータ辞書を作成
		/// </summary>
		private void CreateUnitDictionary()
		{
			unitDictionary.Clear();
			foreach (BambooUnitData data in list)
			{
				// Add throws on a duplicate or null id, so IDs in the list must be unique and set.
				unitDictionary.Add(data.id, data);
			}
		}
	}
}
