/*
 * Spawns gold bamboo drop items at an enemy position. Start sums the ratio of each GameData drop
 * entry into dropRatio. DropLottery rolls a percent against that total while droppedCount is below
 * the configured maximum. LotteryGoldCount then picks how many items to spawn with a weighted draw
 * over the same entries. Spawned items stay in dropItemList until each calls FinishDropItem, so
 * FieldDropItemCount reports the items still moving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class DropGoldBambooCreator : MonoBehaviour
    {
        [SerializeField]
        private GameObject itemPrefab = null;

        [SerializeField]
        private Vector3 counterPos = Vector3.zero;

        [SerializeField]
        private float dropSpread = 0.5f;

        [SerializeField]
        private Transform dropItemLayer = null;

        private List<DropItemGoldBamboo> dropItemList = new List<DropItemGoldBamboo>();
        private float dropRatio;
        private int droppedCount = 0;

        public int DroppedCount
        {
            get { return droppedCount; }
            set { droppedCount = value; }
        }

        public int FieldDropItemCount { get { return dropItemList.Count; } }

        public bool DropLottery()
        {
            if (!CanCreateDropItem()) { return false; }

            var result = UnityEngine.Random.Range(0f, 100f);

            // dropRatio is used as a percent: entries summing to 25 give a 25% drop chance, and a
            // total above 100 always passes.
            return (result < dropRatio);
        }

        public void CreateGoldBamboo(Vector3 enemyPos)
        {
            int loopCount = LotteryGoldCount();

            for (int i = 0; i < loopCount; i++)
            {
                GameObject obj = Instantiate(itemPrefab, dropItemLayer);
                // The item starts at the enemy, and SetInfo then throws it to dropPos.
                obj.transform.position = enemyPos;

                Vector3 dropOffset = new Vector3(
                    UnityEngine.Random.Range(-dropSpread, dropSpread),
                    UnityEngine.Random.Range(-2f, -1f),
                    0f);

                Vector3 dropPos = enemyPos + dropOffset;

                DropItemGoldBamboo item = obj.GetComponent<DropItemGoldBamboo>();
                // Each item carries a count of 1. The loop index lets only the first item of a
                // group play the sound.
                item.SetInfo(1, dropPos, counterPos, this, i);

                dropItemList.Add(item);
            }

            // droppedCount counts items, not lotteries, so one draw of 3 items uses 3 of the
            // maximum. The maximum is checked only before the lottery, so the last draw can take
            // the total past it.
            droppedCount += loopCount;
        }

        public void FinishDropItem(DropItemGoldBamboo item)
        {
            dropItemList.Remove(item);
        }

        private void Start()
        {
            dropRatio = 0f;
            var dropList = SingletonMonoBehaviour<GameData>.Instance.GetDropGoldData();

            foreach (var dropData in dropList)
            {
                dropRatio += dropData.ratio;
            }
        }

        private bool CanCreateDropItem()
        {
            return (droppedCount < SingletonMonoBehaviour<GameData>.Instance.GetDropGoldMax());
        }

        private int LotteryGoldCount()
        {
            var dropList = SingletonMonoBehaviour<GameData>.Instance.GetDropGoldData();
            var result = UnityEngine.Random.Range(0f, dropRatio);

            float upper = 0f;
            foreach (var dropData in dropList)
            {
                // Weighted pick: with entries (ratio 10, count 1) and (ratio 15, count 3),
                // dropRatio is 25. A roll of 12 misses [0,10) and matches [10,25), giving 3 items.
                if ((upper <= result) && (result < (upper + dropData.ratio)))
                {
                    return dropData.count;
                }
                upper += dropData.ratio;
            }

            // Reached when no range matches, for example when the roll equals dropRatio, which
            // float Range can return; no items are spawned then.
            Utility.DebugLogAssertion("Not found match rario. [R] : " + result);
            return 0;
        }

    }
}
