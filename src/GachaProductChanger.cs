/*
 * Keeps this sprite object's renderer and its parent's GachaProductHolder, both looked up lazily
 * and cached. Each time the object is enabled, it hands itself to that holder's SetProduct.
 */
using UnityEngine;

namespace LORBEVIA {
    public class GachaProductChanger : MonoBehaviour {
        private SpriteRenderer productRenderer = null;
        private GachaProductHolder productHolder = null;

        public SpriteRenderer ProductRenderer {
            get {
                if (productRenderer == null) {
                    productRenderer = GetComponent<SpriteRenderer>();
                }

                return productRenderer;
            }
        }

        public GachaProductHolder ProductHolder {
            get {
                if (productHolder == null) {
                    // The holder is read from the direct parent, so this object must sit under an
                    // object that has a GachaProductHolder component.
                    productHolder = transform.parent.GetComponent<GachaProductHolder>();
                }

                return productHolder;
            }
        }

        private void OnEnable() {
            ProductHolder.SetProduct( this );
        }
    }
}
