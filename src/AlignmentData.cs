using UnityEngine;

namespace LORBEVIA
{
    // 整列化データ
    [CreateAssetMenu(menuName = "LORBEVIA/ObjectData/AlignmentData")]
    public class AlignmentData : ScriptableObject
    {
        // 位置リスト
        public Vector3[] positions;

    }
}
