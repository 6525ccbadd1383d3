/*
 * Displays a ticket total through CountUpViewer, refreshing once at Start and on every
 * onTicketCountUpdate from the ticket holder; without a holder the display is never updated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class BattleTicketCountViewer : MonoBehaviour
	{
		[SerializeField] private CountUpViewer viewer = null;

		[SerializeField] private bool isFreeTickets = false;

		void Start()
		{
			if(SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance == false)
			{
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate += UpdateCount;
			}

			UpdateCount();
		}

		/// <summary>
		/// Unsubscribes so the holder does not call back into a destroyed viewer.
		/// </summary>
		void OnDestroy()
		{
			if(SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance == false)
			{
				SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate -= UpdateCount;
			}
		}

		void UpdateCount()
		{
			if(SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance)
			{
				return;
			}
			var number = 0;
			// isFreeTickets sums temporary and reward normal tickets, otherwise the paid ones;
			// e.g. 4 temporary plus 1 reward gives 5.
			if(isFreeTickets)
			{
				number = number + SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount;
				number = number + SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardNormalTicketCount;
			}
			else
			{
				number = number + SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount;
				number = number + SingletonMonoBehaviour<GachaTicketHolder>.Instance.RewardPaidTicketCount;
			}
			viewer.SetNumber(number);
		}
	}
}
