/*
 * Asset list of unit records with three lookups. By ID, it uses a dictionary built on first use
 * and returns a fallback record on a miss. It also returns the records whose position is marked
 * active, and the records for a given position, cached on first request.
 */
namespace LORBEVIA
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[CreateAssetMenu (menuName = "LORBEVIA/Data/Lists/CharacterUnitDataList")]
	public class CharacterUnitDataList : ImportableObjectList<CharacterUnitData>{
		private Dictionary<CharacterPositionData, List<CharacterUnitData>> positionUnits
						= new Dictionary<CharacterPositionData, List<CharacterUnitData>>();
		Dictionary<string, CharacterUnitData> unitDictionary = new Dictionary<string, CharacterUnitData>();

		/// <summary>
		/// ユニットデータ取得
		/// </summary>
		/// <param name="id">ユニットID</param>
		/// <returns>ID指定のユニットデータ</returns>
		public CharacterUnitData GetUnitData(string id)
		{
			// The dictionary is built only while it is empty, so list changes made after the first
			// lookup are not seen.
			if (unitDictionary.Count <= 0)
			{
				CreateUnitDictionary();
			}

			CharacterUnitData data;
			if (!string.IsNullOrEmpty(id) && unitDictionary.TryGetValue(id, out data))
			{
				return data;
			}

			Utility.DebugLogAssertion("Could not get value. [ID] : " + id + "\nReturn [Unit10001] data instead.");
			// The fallback is index 1, the second record; a list with fewer than two records makes
			// this throw.
			return list[1];
		}

		public List<CharacterUnitData> GetActiveUnits()
		{
			List<CharacterUnitData> result = new List<CharacterUnitData>();
			foreach (CharacterUnitData charaData in list)
			{
				// A record with no position assigned throws here.
				if (charaData.position.isActive)
				{
					result.Add(charaData);
				}
			}
			return result;
		}

		public List<CharacterUnitData> GetUnitFromPosition(CharacterPositionData position)
		{
			// Each position's list is built once and then reused, and a null position throws in
			// ContainsKey. Callers get the cached list itself, so changing it changes later
			// results.
			if (!positionUnits.ContainsKey(position))
			{
				List<CharacterUnitData> units = new List<CharacterUnitData>();
				foreach (CharacterUnitData unit in list)
				{
					if (unit.position == position)
					{
						units.Add(unit);
					}
				}
				positionUnits.Add(position, units);
			}
			return positionUnits[position];
		}

		/// <summary>
		/// ユニットデータ辞書を作成
		/// </summary>
		private void CreateUnitDictionary()
		{
			unitDictionary.Clear();
			foreach (CharacterUnitData data in list)
			{
				// Add throws on a duplicate or null id.
				unitDictionary.Add(data.id, data);
			}
		}
	}
}
