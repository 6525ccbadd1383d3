/*
 * Shows an ending message dialog after the next scene fade-in finishes: ReserveEndDialog
 * subscribes CreateDialog to the static fade-in event, and CreateDialog unsubscribes itself so it
 * runs once per reservation.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class EndingManager : MonoBehaviour
    {
        private static readonly string EndingMsg = "EndingDialogMsg";

        public void ReserveEndDialog()
        {
            SceneSequencer.OnFadeInFinished += CreateDialog;
        }

        private void CreateDialog()
        {
            // Unsubscribing first stops a later fade-in from opening another dialog, even when no
            // dialog manager exists.
            SceneSequencer.OnFadeInFinished -= CreateDialog;

            if(SingletonMonoBehaviour<DialogManager>.IsNullInstance) {
                return;
            }

            string msg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(EndingMsg);
            var dialogElement = new DialogElement();
            dialogElement.body = msg;

            SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(dialogElement);
        }
    }    
}
