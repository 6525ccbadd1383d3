/*
 * Exposes its GameObject's current world position, read from the transform on each access.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class TargetMarker : MonoBehaviour
    {
        /// <summary>
        /// 位置をVector3で返す
        /// </summary>
        public Vector3 Position { get { return transform.position; } }
    }
}
