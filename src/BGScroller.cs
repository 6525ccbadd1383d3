/*
 * Scrolls a RawImage's texture by moving its uvRect offset every frame at serialized per-axis
 * speeds, wrapping each offset back into the unit range. A second component points its Canvas at
 * the main camera on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class BGScroller : MonoBehaviour
    {
        [SerializeField]
        private RawImage bgImage;

        [SerializeField]
        private float bgVerticalScrollSpeed = 0.1f;
        [SerializeField]
        private float bgHorizontalScrollSpeed = 0.1f;

        private Rect bgRect = new Rect(0, 0, 1, 1);

        private void Update()
        {
            bgRect.y += bgVerticalScrollSpeed * Time.deltaTime;
            // A single step of 1 wraps the offset, e.g. 0.98 + 0.05 = 1.03 becomes 0.03, which
            // keeps values in range while the per-frame change stays below 1.
            bgRect.y = bgRect.y > 1 ? bgRect.y - 1 : bgRect.y < 0 ? bgRect.y + 1 : bgRect.y;

            bgRect.x += bgHorizontalScrollSpeed * Time.deltaTime;
            bgRect.x = bgRect.x > 1 ? bgRect.x - 1 : bgRect.x < 0 ? bgRect.x + 1 : bgRect.x;

            bgImage.uvRect = bgRect;
        }
    }
}

public class CanvasCameraResolver : MonoBehaviour
{
    private void Awake()
    {
        Canvas canvas = GetComponent<Canvas>();
        
        canvas.worldCamera = Camera.main;
    }
}
