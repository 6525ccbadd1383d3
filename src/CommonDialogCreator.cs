/*
 * Builds a common dialog from serialized message-text keys and a position, and forwards the
 * pressed button index to one of two UnityEvents. It does nothing when no DialogManager exists.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class CommonDialogCreator : MonoBehaviour
    {
        [SerializeField]
        private string headerID = string.Empty;
        [SerializeField]
        private string bodyID = string.Empty;
        [SerializeField]
        private Vector3 dialogPos = Vector3.zero;

        public UnityEngine.Events.UnityEvent onRightButtonClicked;
        public UnityEngine.Events.UnityEvent onLeftButtonClicked;

        public void CreateDialog()
        {
            if (SingletonMonoBehaviour<DialogManager>.IsNullInstance)
            {
                return;
            }
            DialogElement element = new DialogElement();
            // An empty key leaves the element's default empty header; the body works the same way.
            if (!string.IsNullOrEmpty(headerID))
            {
                element.header = MenuMsgTextHolder.Instance.GetMsgText(headerID);
            }

            if (!string.IsNullOrEmpty(bodyID))
            {
                element.body = MenuMsgTextHolder.Instance.GetMsgText(bodyID);
            }

            element.pos = dialogPos;

            element.callback = OnClicked;
            DialogManager.Instance.CreateCommonDialog(element);
        }

        void OnClicked(int idx)
        {
            // Negative indexes go to the right-button event, and zero or above to the left-button
            // event. CloseAllDialog passes 0, so closing that way fires the left event.
            if (idx < 0)
            {
                onRightButtonClicked.Invoke();
            }
            else
            {
                onLeftButtonClicked.Invoke();
            }
        }
    }
}
