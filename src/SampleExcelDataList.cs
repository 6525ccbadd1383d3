/*
 * Asset list of SampleExcelData that inherits lookup building from ImportableObjectList.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/Data/Lists/SampleExcelDataList")]
    public class SampleExcelDataList : ImportableObjectList<SampleExcelData>
    {

    }
}
