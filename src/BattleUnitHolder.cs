/*
 * Keeps the queue of player units waiting to enter battle, plus a separate count of units still in
 * play, queued or on the field. Initialize and ResurrectionAllUnits refill the queue from the
 * current server unit list in random order, while SetUnits restores a given queue. Each of these
 * paths ends in SetActiveUnitCount, which raises onUpdateCount so listeners can refresh. Callers
 * check IsNextSpawn before Deque, since Dequeue on an empty queue throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class BattleUnitHolder : MonoBehaviour
    {
        [SerializeField]
        public UnityEvent onUpdateCount;

        private Queue<CharacterUnitCondition> unitQueue = new Queue<CharacterUnitCondition>();
        /// <summary>
        /// Counts units not yet dead, including those already dequeued onto the field. OnUnitDead
        /// lowers it, but Deque does not.
        /// </summary>
        private int activeUnitCount = 0;
        public int ActiveUnitCount { get { return activeUnitCount; } }
        public int LeftUnitCount { get { return unitQueue.Count; } }
        // 残りのユニット全員のスキルを撃たせるために実装
        public CharacterUnitCondition[] LeftUnits { get { return unitQueue.ToArray(); } }

        public void Initialize()
        {
            unitQueue.Clear();

            CharacterUnitCondition[] dataBase = ServerDataBaseUtility.GetCurrentUnitCondition().ToArray();
            EnqueUnitsWithRandomFilter(dataBase);
            SetActiveUnitCount(unitQueue.Count);
        }

        public void SetUnits(CharacterUnitCondition[] waitingUnits, int sortieUnitsCount)
        {
            unitQueue.Clear();
            foreach (var unit in waitingUnits)
            {
                unitQueue.Enqueue(unit);
            }
            // sortieUnitsCount adds the units already on the field: 3 waiting and 2 sortied gives
            // 5.
            SetActiveUnitCount(unitQueue.Count + sortieUnitsCount);
        }

        public void ResurrectionAllUnits(CharacterUnitCondition[] exclusionUnits)
        {
            unitQueue.Clear();

            List<CharacterUnitCondition> units = ServerDataBaseUtility.GetCurrentUnitCondition();

            if (exclusionUnits != null)
            {
                for (int i = 0; i < exclusionUnits.Length;i++)
                {
                    // Remove drops one matching entry per excluded unit; excluded units not in the
                    // list are ignored.
                    units.Remove(exclusionUnits[i]);
                }
            }
            EnqueUnitsWithRandomFilter(units.ToArray());
            // Excluded units are added back into the active count, so 4 requeued plus 2 excluded
            // gives 6.
            SetActiveUnitCount(unitQueue.Count + ((exclusionUnits != null) ? exclusionUnits.Length : 0));
        }


        public void OnUnitDead()
        {
            int count = activeUnitCount - 1;
            SetActiveUnitCount(count);
        }

        public bool IsNextSpawn()
        {
            return (unitQueue.Count) > 0;
        }

        public CharacterUnitCondition Deque()
        {
            return unitQueue.Dequeue();
        }

        private void SetActiveUnitCount(int count)
        {
            // Clamped at zero, so extra OnUnitDead calls leave the count at 0 and still fire the
            // event.
            activeUnitCount = Mathf.Max(0, count);
            onUpdateCount.Invoke();
        }

        private void EnqueUnitsWithRandomFilter(CharacterUnitCondition[] units)
        {
            CharacterUnitCondition[] filteredUnits;
            // filterCount equals the input length, so RandomFilter acts as a full shuffle of every
            // unit.
            BattleUnitFilter.RandomFilter(units, out filteredUnits, units.Length);

            for (int i = 0; i < filteredUnits.Length; i++)
            {
                unitQueue.Enqueue(filteredUnits[i]);
            }
        }
    }
}
