/*
 * Instantiates one effect prefab as a child and raises it by the sprite height read from
 * SpriteCommands, which is fetched lazily and cached.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class UnitEffectCreator : MonoBehaviour
    {
        [SerializeField]
        private GameObject prefab;

        private SpriteCommands spriteCommands;
        private GameObject effectObj;

        private SpriteCommands SpriteInfo
        {
            get
            {
                if (spriteCommands == null)
                {
                    spriteCommands = GetComponent<SpriteCommands>();
                }
                return spriteCommands;
            }
        }

        public void CreateEffect()
        {
            if (prefab == null) { return; }
            // An existing effect blocks a second one.
            if (effectObj != null) { return; }

            effectObj = Instantiate(prefab, transform, false);
            float height = SpriteInfo.GetHeight();
            var pos = effectObj.transform.localPosition;
            // The height is added to the prefab's own local y, e.g. 0.2 + 1.5 gives 1.7.
            pos.y += (height);
            effectObj.transform.localPosition = pos;
        }
    }
}
