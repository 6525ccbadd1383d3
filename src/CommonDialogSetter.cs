/*
 * Base component of an instantiated dialog. It shows header and body text and places itself. On a
 * button press it notifies DialogManager, runs the callback once and unregisters from the
 * manager's list. While enabled it turns touch control off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CommonDialogSetter : MonoBehaviour
    {
        [SerializeField]
        protected Text header;
        [SerializeField]
        protected Text body;

        protected System.Action<int> callback;

        protected DialogManager dialogParent;

        public virtual void SetElement(DialogElement element, DialogManager manager)
        {
            // Either text component may be left unassigned; the matching string is then ignored.
            if (header)
            {
                header.text = element.header;
            }
            if (body)
            {
                body.text = element.body;
            }
            callback = element.callback;
            transform.localPosition = element.pos;

            dialogParent = manager;
        }

        // ボタン押したら呼ばれるようにして
        public void OnClicked(int idx)
        {
            if (!SingletonMonoBehaviour<DialogManager>.IsNullInstance)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.OnClicked();
            }

            if (callback != null)
            {
                callback(idx);
                // Clearing the callback makes a second click on the same dialog skip it.
                callback = null;
            }

            // Unregistering does not destroy the object; DestroySelf does that.
            dialogParent.RemoveDialog(this);
        }

        public void DestroySelf()
        {
            Destroy(this.gameObject);
        }

        private void OnEnable()
        {
            SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = true;
        }

        private void OnDisable()
        {
            if(SingletonMonoBehaviour<TouchControlManager>.Instance != null)
                SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = false;
        }
    }
}
