/*
 * Shakes the object's position once on Start: iTween offsets it up to range on each axis for time
 * seconds. With the default zero range, there is no visible motion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
    public class TweenShake : MonoBehaviour {
        //----------------インスペクタ設定項目---------------
        [SerializeField] private Vector3 range = Vector3.zero;
        [SerializeField] private float time = 10.0f;

        // Use this for initialization
        void Start() {
            Shake();
        }

        void Shake() {
            Hashtable ht = new Hashtable();
            ht.Add("x", range.x);
            ht.Add("y", range.y);
            ht.Add("z", range.z);
            ht.Add("time", time);
            iTween.ShakePosition(this.gameObject, ht);
        }
    }
}
