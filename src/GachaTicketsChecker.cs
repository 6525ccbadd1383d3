/*
 * Compares the held tickets of one kind against a required count and raises either onTicketsEnough
 * or onTicketsShortage.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class GachaTicketsChecker : MonoBehaviour
    {
        [SerializeField]
        bool isPaidTickets;

        public UnityEvent onTicketsShortage;
        public UnityEvent onTicketsEnough;

        public void CheckTickets( int count ) {

            int heldTicketCount = 0;

            // isPaidTickets chooses which held count from GachaTicketHolder is compared.
            if( isPaidTickets ) {
                heldTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.PaidTicketCount;
            }
            else {
                heldTicketCount = SingletonMonoBehaviour<GachaTicketHolder>.Instance.NormalTicketCount;
            }

            // Equal counts pass: holding 5 with count 5 is enough, while count 6 is a shortage.
            if( heldTicketCount >= count ) {
                onTicketsEnough.Invoke();
            }
            else {
                onTicketsShortage.Invoke();
            }
        }
    }
}
