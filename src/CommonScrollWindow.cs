/*
 * Fills a scroll window with a header sprite at its native size and body text, and can resize the
 * text rect to fit the text's height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CommonScrollWindow : MonoBehaviour
    {
        [SerializeField]
        private Text contentsView;
        [SerializeField]
        private Image header;

        public void SetWindow(Sprite header, string body, bool isAdjustHeight = true)
        {
            this.header.sprite = header;
            this.header.SetNativeSize();

            contentsView.text = body;

            if (isAdjustHeight)
            {
                Vector2 size = contentsView.rectTransform.sizeDelta;
                // Adds 10 units of padding, e.g. a preferred height of 240 gives 250.
                size.y = contentsView.preferredHeight + 10f;
                contentsView.rectTransform.sizeDelta = size;
            }
        }

        public void SetAlignment(TextAnchor alignment)
        {
            contentsView.alignment = alignment;
        }
    }
}
