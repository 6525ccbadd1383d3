/*
 * Swaps this object's SpriteRenderer sprite by name, using a list set in the inspector. The
 * renderer is cached in Awake, so SetSprite needs Awake to have run first.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class SpriteChanger : MonoBehaviour {
        [System.Serializable]
        public class SpriteInfo
        {
            public string spriteName;
            public UnityEngine.Sprite sprite;
        }

        [SerializeField]
        private SpriteInfo[] sprites;

        private SpriteRenderer spriteRenderer;

        public void SetSprite(string name)
        {
            spriteRenderer.sprite = GetSprite(name);
        }

        private UnityEngine.Sprite GetSprite(string name)
        {
            // The first entry with an equal name wins. If none matches, it logs a warning and
            // returns null, and SetSprite then assigns null, clearing the sprite.
            foreach(SpriteInfo info in sprites)
            {
                if(info.spriteName == name)
                {
                    return info.sprite;
                }
            }

            Utility.DebugLogWarning("Not found sprite.");
            return null;
        }

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
