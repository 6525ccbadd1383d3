/*
 * One gold bamboo drop. SetInfo throws it to its landing spot, FinishAppearance waits two seconds,
 * and MoveToCounter throws it again to the counter. AddGoldBamboo then credits addCount temporary
 * paid tickets, removes the item from the creator's list and destroys the object. The thrower's
 * OnThrowFinished callback is swapped between the two throws to move through these steps.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class DropItemGoldBamboo : MonoBehaviour
    {
        private static readonly string AddGoldSE = "se107";

        [SerializeField]
        private ParabolaThrower thrower = null;

        private DropGoldBambooCreator bambooCreator;
        private Vector3 counterPos = Vector3.zero;
        private int addCount;
        private int groupIndex;

        public void SetInfo(int count, Vector3 dropPos, Vector3 counterPos, DropGoldBambooCreator creator, int groupIndex)
        {
            addCount = count;
            this.counterPos = counterPos;
            bambooCreator = creator;
            // The callback is assigned before Throw so that the end of this throw leads to
            // FinishAppearance.
            thrower.OnThrowFinished = FinishAppearance;
            thrower.Throw(dropPos);
            this.groupIndex = groupIndex;
        }

        private void FinishAppearance()
        {
            // Invoke finds MoveToCounter by its name string, so renaming the method breaks this
            // call without a compile error.
            Invoke("MoveToCounter", 2f);
        }

        private void MoveToCounter()
        {
            thrower.OnThrowFinished = AddGoldBamboo;
            thrower.Throw(counterPos);
        }

        private void AddGoldBamboo()
        {
            SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryPaidTicketCount += addCount;
            PlaySE();
            

            // Leaving the list lets FieldDropItemCount reach zero, which
            // DropItemCreator.IsFinished waits for.
            bambooCreator.FinishDropItem(this);
            Destroy(gameObject);
        }

        private void PlaySE()
        {
            // Only index 0 of each drop group plays the sound, so a multi-item drop plays it once.
            if (groupIndex == 0)
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(AddGoldSE, string.Empty);
            }
        }
    }
}
