/*
 * Pushes serialized header, body and alignment into a CommonScrollWindow once, on the first Update
 * after the component becomes active. A non-empty message key replaces the inline body with text
 * from MenuMsgTextHolder.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CommonWindowSetter : MonoBehaviour
    {
        [SerializeField]
        private CommonScrollWindow window;

        [SerializeField]
        private Sprite header;

        [SerializeField]
        [Multiline]
        private string body = string.Empty;
        
        [SerializeField][Header("メッセージテキストキー 値が入っている場合優先")]
        private string bodyMsgKey = string.Empty;

        [SerializeField]
        private bool isAdjustHeight = true;

        [SerializeField]
        private TextAnchor anchor;

        private bool isUpdate = false;

        private void Start()
        {
        }

        private void Update()
        {
            // Runs only once; doing this in Update rather than Start lets the Start methods of
            // objects loaded with it run before the text is requested.
            if (isUpdate == false)
            {
                SetWindow();
                isUpdate = true;
            }
        }

        private void SetWindow()
        {
            if (! string.IsNullOrEmpty(bodyMsgKey))
            {
                //GameDataAssetResourcesにあるメッセージテキストから取得、値は注入される前提
                body = MenuMsgTextHolder.Instance.GetMsgText(bodyMsgKey);
            }
            
            // After a key lookup, the body field keeps the looked-up text.
            window.SetWindow(header, body, isAdjustHeight);
            window.SetAlignment(anchor);
        }
    }
}
