/*
 * Asset list of menu text records, with no members of its own.
 */
namespace LORBEVIA
{
	using UnityEngine;


	[CreateAssetMenu (menuName = "LORBEVIA/Data/Lists/MenuMsgTextList")]
	public class MenuMsgTextList : ImportableObjectList<MenuMsgText>  {
	}
}
