/*
 * Shows the free or paid ticket count from GachaTicketHolder, chosen by isFreeTickets. It
 * refreshes whenever the holder signals a count change, and shows nothing new if the holder does
 * not exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
    public class TicketCountViewer : MonoBehaviour {
        private static readonly string TextFormat = "{0}";

        [SerializeField] private Text countText = null;
        [SerializeField] private bool isFreeTickets = true;

        /// <summary>
        /// Subscribes before the first UpdateCount, so the text is set immediately and then kept
        /// current through the event.
        /// </summary>
        void Start() {
            if (!SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance) {
                SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate += UpdateCount;
            }

            UpdateCount();
        }

        /// <summary>
        /// Unsubscribes so the holder does not keep calling into a destroyed viewer.
        /// </summary>
        void OnDestroy() {
            if (!SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance) {
                SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate -= UpdateCount;
            }
        }

        private void UpdateCount() {
            if (SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance) {
                return;
            }

            var count = 0;

            if (isFreeTickets) {
                count = SingletonMonoBehaviour<GachaTicketHolder>.Instance.NormalTicketCount;
            } else {
                count = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
            }

            countText.text = string.Format(TextFormat, count);
        }
    }
}
