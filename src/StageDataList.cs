/*
 * Asset list of StageData assets, keyed by importName through MakeDictionary.
 */
using UnityEngine;

namespace LORBEVIA
{
    [CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/StageDataList")]
    public class StageDataList : ImportableObjectList<StageData>
    {

    }
}
