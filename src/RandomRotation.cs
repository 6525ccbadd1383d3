/*
 * Gives the object a random rotation about the z axis, between 0 and 360 degrees, once in Awake.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class RandomRotation : MonoBehaviour
    {
        private void Awake()
        {
            float z = UnityEngine.Random.Range(0f, 360f);

            transform.rotation = Quaternion.AngleAxis(z, Vector3.forward);
        }
    }
}
