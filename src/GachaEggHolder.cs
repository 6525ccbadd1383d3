/*
 * Shows a gacha product as an egg sprite chosen by the rarity of the next lot in the inherited
 * dischargedUnitQueue. Awake fills state through the base class's GetDischargedUnits before
 * SetProduct is used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class GachaEggHolder : GachaProductHolder
	{

		[System.Serializable]
		public class EggData
		{
			public CharacterPositionData position;
			public Sprite sprite;
		}

		[SerializeField]
		private EggData[] eggData;

		void Awake()
		{
			GetDischargedUnits();
		}

		public override void SetProduct(GachaProductChanger product)
		{
			// When no queued lots remain, the product keeps whatever sprite it already has.
			if (dischargedUnitQueue.Count <= 0)
			{
				return;
			}

			GachaLotData unitData = dischargedUnitQueue.Dequeue();

			EggData eggdata = GetEggData(unitData.rarity);

			product.ProductRenderer.sprite = eggdata.sprite;
		}

		/// <summary>
		/// Returns the first entry whose position rarity matches. If none matches, it logs an
		/// assertion and falls back to the first entry.
		/// </summary>
		private EggData GetEggData(int rarity)
		{
			foreach (EggData data in eggData)
			{
				if (data.position.rarity == rarity)
				{
					return data;
				}
			}

			Utility.DebugLogAssertion("Not found positions data.");
			return eggData[0];
		}
	}
}
