/*
 * Asset list of enemy line records; it adds no members of its own.
 */
namespace LORBEVIA
{
	using UnityEngine;

	[CreateAssetMenu (menuName = "LORBEVIA/Data/Lists/EnemySerifDataList")]
	public class EnemySerifDataList : ImportableObjectList<EnemySerifData>{
	}
	
}
