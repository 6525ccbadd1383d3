/*
 * A reusable resume drop item. It is thrown toward a landing point while fading from opaque to
 * transparent with iTween. When the throw finishes, the object deactivates so DropResumeCreator
 * can reuse it.
 */
using System.Collections;
using UnityEngine;

namespace LORBEVIA
{
    public class DropItemResume : MonoBehaviour
    {
        [SerializeField]
        private ParabolaThrower thrower = null;

        private SpriteRenderer spriteRender = null;

        [SerializeField]
        private float fadeTime = 0.6f;

        public SpriteRenderer Renderer
        {
            get
            {
                // The SpriteRenderer is looked up on first use and cached.
                if(spriteRender == null) { spriteRender = GetComponent<SpriteRenderer>(); }
                return spriteRender;
            }
        }

        public void SetInfo(Vector3 dropPos)
        {
            thrower.OnThrowFinished = OnFinishAppearance;
            thrower.Throw(dropPos);

            // A reused object may still have a fade running, so that tween is stopped and alpha
            // reset to 1 before the new fade.
            iTween.Stop(gameObject);
            SetAlpha(1f);
            // フェードアウト
            iTween.ValueTo(gameObject,
                new Hashtable
                {
                    {"from", 1f },
                    {"to", 0f },
                    {"time", fadeTime },
                    {"easetype", iTween.EaseType.easeInCubic },
                    {"onupdate", "SetAlpha" },
                    {"onupdatetarget", gameObject }
                });
        }

        private void OnFinishAppearance()
        {
            gameObject.SetActive(false);
        }

        private void SetAlpha(float a)
        {
            Color col = Renderer.color;
            col.a = a;
            Renderer.color = col;
        }
    }
}
