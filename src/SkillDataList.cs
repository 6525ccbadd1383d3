/*
 * Asset list of SkillData assets, keyed by importName through MakeDictionary.
 */
using UnityEngine;

// スキルデータのリスト
namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/SkillDataList")]
    public class SkillDataList : ImportableObjectList<SkillData>
    {

    }
}
