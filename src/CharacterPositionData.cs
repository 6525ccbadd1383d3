/*
 * Asset record tying a position label to a rarity and an in-service flag.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu (menuName = "LORBEVIA/Data/CharacterPositionData")]
	public class CharacterPositionData : ImportableObjectBase{
		// 後衛・真ん中・前衛
		public string position;
		// 実装中であるかどうか
		public bool isActive;
		// 星の数（ユニットのレア度）
		public int rarity;
	}
}
