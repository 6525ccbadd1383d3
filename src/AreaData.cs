/*
 * Asset record pairing an area number with its display name.
 */
namespace LORBEVIA
{
	using UnityEngine;
	
	[CreateAssetMenu (menuName = "LORBEVIA/Data/AreaData")]
	public class AreaData : ImportableObjectBase{
		public int areaNo;
		public string areaName;
	}
}
