/*
 * Asset record for a unit called by bamboo, holding its ID, a resource name, its prefab and its
 * icon.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "LORBEVIA/Data/BambooUnitData")]
	public class BambooUnitData : ImportableObjectBase
	{
		// 竹呼びユニットID
		public string id;
		// サーバーのプレハブディレクトリ内を検索できるようにするプレハブの名前
		public string recourceName;
		// ユニットプレハブ実体
		public GameObject unitPrefab;
		// アイコン実体
		public Sprite icon;

		/// <summary>
		/// プレハブ名を返す
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string GetUnitRecourceString(BambooUnitData data)
		{
			// Static accessor for the resource name; passing a null record throws here.
			return data.recourceName;
		}
	}
}
