/*
 * Builds a message dialog from inspector message IDs and a position, and relays any click on it to
 * onClicked.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;


namespace LORBEVIA
{
    public class MessageDialogCreator : MonoBehaviour
    {
        [SerializeField]
        string headerID = string.Empty;

        [SerializeField]
        string bodyID = string.Empty;

        [SerializeField]
        Vector3 dialogPos = Vector3.zero;

        public UnityEvent onClicked;

        public void CreateDialog() {
            if( SingletonMonoBehaviour<DialogManager>.IsNullInstance ) { return; }

            DialogElement element = new DialogElement();

            // An empty ID leaves the header or body at DialogElement's default.
            if( !string.IsNullOrEmpty( headerID ) ) element.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( headerID );

            if( !string.IsNullOrEmpty( bodyID ) ) element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( bodyID );

            element.pos = dialogPos;

            element.callback = OnClicked;

            SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog( element );
        }

        /// <summary>
        /// The button index is ignored, so every button raises the same event.
        /// </summary>
        void OnClicked( int idx ) {
            onClicked.Invoke();
        }
    }
}
