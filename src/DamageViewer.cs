/*
 * Shows a damage number: it takes a pooled object under the parent transform, writes the damage
 * value into its Text component and moves it to the given world position.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class DamageViewer : MonoBehaviour
    {
        private static readonly string DamageFormat = "{0}";

        [SerializeField]
        private Transform parent;
        [SerializeField]
        private RecycleEffectPool effectPool;

        public void CreateDamageUI(Vector3 pos, int damage)
        {
            GameObject obj = effectPool.GetEffectObj(parent);
            Text text = obj.GetComponent<Text>();
            text.text = string.Format(DamageFormat, damage);
            obj.transform.position = pos;
        }
    }
}
