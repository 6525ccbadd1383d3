/*
 * Asset record tying an item ID and name to its icon sprite.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "LORBEVIA/ObjectData/ItemData")]
	// アイテムアイコンを格納したオブジェクト
	public class ItemIconData : ImportableObjectBase
	{
		public Sprite icon;
		public string itemName;
		public string itemID;
	}

}
