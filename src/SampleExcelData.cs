/*
 * Import asset carrying one bool, float, int and string value, with defaults false, 0, 0 and
 * empty.
 */
using UnityEngine;

namespace LORBEVIA
{
    [CreateAssetMenu(menuName = "LORBEVIA/Data/SampleExcelData")]
    public class SampleExcelData : ImportableObjectBase
    {
        public bool booleanValue = false;
        public float floatValue = 0.0f;
        public int integerValue = 0;
        public string stringValue = string.Empty;

    }
}
