/*
 * Holds the comparison delegates that order the collection's unit buttons in place with List.Sort.
 * Each sort type except Id has a pair of comparisons that work the same way: locked units go after
 * unlocked ones, the chosen stat is compared with the arguments swapped between the two orders,
 * and CompareToUnitID breaks ties when the stat is equal. The Id pair has no lock check and only
 * swaps the argument order. Each public method just applies one delegate, and CollectionViewer
 * picks the method from a SortType and SortOrder.
 */
using System.Collections.Generic;

namespace LORBEVIA
{
    public class CollectionSortHelper
    {
        /// <summary>
        /// CollectionSortViewer cycles these values modulo Num and uses them as icon-array indexes,
        /// so the four real types must stay 0 to 3 and Num must stay last.
        /// </summary>
        public enum SortType
        {
            Rarity = 0,             // レアリティ
            Attack = 1,             // 攻撃力
            Count = 2,              // 数
            Id = 3,                 // ID

            /// <summary>
            /// Num counts the real entries and is not a sort type; CollectionViewer's switch sends
            /// it to its default branch.
            /// </summary>
            Num,
        }

        /// <summary>
        /// Num is the number of orders (2) and is used for wrap-around stepping, not as an order.
        /// </summary>
        public enum SortOrder
        {
            Ascending = 0,          // 昇順
            Descending = 1,         // 降順

            Num,
        }

        private static System.Comparison<CollectionUnitButton> comparisonByAtkAscendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            // List.Sort places a after b on a positive result, so returning 1 when only a is
            // locked moves locked buttons behind unlocked ones. When both or neither are locked,
            // the stat comparison decides.
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            // b is passed first here, the reverse of the descending comparison, which inverts the
            // attack order between the two.
            int comparisonResult = CharacterUnitConditionComparator.CompareToAtk(b.Condition, a.Condition);

            // 等しい場合はIDで比較する
            if(comparisonResult == 0) 
            {
                // The ID tie-break passes a before b in both attack orders, so units with equal
                // attack keep the same ID order whichever way attack is sorted.
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        private static System.Comparison<CollectionUnitButton> comparisonByAtkDescendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            int comparisonResult = CharacterUnitConditionComparator.CompareToAtk(a.Condition, b.Condition);

            // 等しい場合はIDで比較する
            if (comparisonResult == 0)
            {
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        /// <summary>
        /// Unlike the other pairs, the ID comparisons ignore the lock state, so locked and unlocked
        /// buttons interleave by ID.
        /// </summary>
        private static System.Comparison<CollectionUnitButton> comparisonByIdAscendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            return CharacterUnitConditionComparator.CompareToUnitID(b.Condition, a.Condition);
        };

        private static System.Comparison<CollectionUnitButton> comparisonByIdDescendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            return CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
        };

        private static System.Comparison<CollectionUnitButton> comparisonByCountAscendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            // Count is compared with b first, the reverse of the descending comparison; ties again
            // fall back to ID in a fixed direction.
            int comparisonResult = CharacterUnitConditionComparator.CompareToCount(b.Condition, a.Condition);

            // 等しい場合はIDで比較する
            if (comparisonResult == 0)
            {
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        private static System.Comparison<CollectionUnitButton> comparisonByCountDescendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            int comparisonResult = CharacterUnitConditionComparator.CompareToCount(a.Condition, b.Condition);

            // 等しい場合はIDで比較する
            if (comparisonResult == 0)
            {
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        private static System.Comparison<CollectionUnitButton> comparisonByRarityAscendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            // Rarity follows the same pattern: lock check first, swapped arguments for ascending,
            // and ID for ties.
            int comparisonResult = CharacterUnitConditionComparator.CompareToRarity(b.Condition, a.Condition);

            // 等しい場合はIDで比較する
            if (comparisonResult == 0)
            {
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        private static System.Comparison<CollectionUnitButton> comparisonByRarityDescendingOrder = (CollectionUnitButton a, CollectionUnitButton b) =>
        {
            if (a.IsLocked && !b.IsLocked) { return 1; }
            if (b.IsLocked && !a.IsLocked) { return -1; }

            int comparisonResult = CharacterUnitConditionComparator.CompareToRarity(a.Condition, b.Condition);

            // 等しい場合はIDで比較する
            if (comparisonResult == 0)
            {
                comparisonResult = CharacterUnitConditionComparator.CompareToUnitID(a.Condition, b.Condition);
            }
            return comparisonResult;
        };

        /// <summary>
        /// 攻撃力が高い順で並び替える
        /// </summary>
        public static void SortByAtkInAscendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            // Sorts the caller's list in place. List.Sort is unstable, so elements that still
            // compare equal after the tie-break may change their relative position.
            unitButtonList.Sort(comparisonByAtkAscendingOrder);
        }

        /// <summary>
        /// 攻撃力が低い順で並び替える
        /// </summary>
        public static void SortByAtkInDescendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            unitButtonList.Sort(comparisonByAtkDescendingOrder);
        }

        /// <summary>
        /// IDが高い順で並び替える
        /// </summary>
        public static void SortByIDInAscendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            // Sorts in place with the delegate that passes b before a to CompareToUnitID.
            unitButtonList.Sort(comparisonByIdAscendingOrder);
        }

        /// <summary>
        /// IDが低い順で並び替える
        /// </summary>
        public static void SortByIDInDescendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            unitButtonList.Sort(comparisonByIdDescendingOrder);
        }

        /// <summary>
        /// Countが高い順で並び替える
        /// </summary>
        public static void SortByCountInAscendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            unitButtonList.Sort(comparisonByCountAscendingOrder);
        }

        /// <summary>
        /// Countが低い順で並び替える
        /// </summary>
        public static void SortByCountInDescendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            unitButtonList.Sort(comparisonByCountDescendingOrder);
        }

        /// <summary>
        /// Rarityが良い順で並び替える
        /// </summary>
        public static void SortByRarityInAscendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            unitButtonList.Sort(comparisonByRarityAscendingOrder);
        }

        /// <summary>
        /// Rarityが悪い順で並び替える
        /// </summary>
        public static void SortByRarityInDescendingOrder(List<CollectionUnitButton> unitButtonList)
        {
            // Every public method changes the passed list itself; a null list throws at the Sort
            // call.
            unitButtonList.Sort(comparisonByRarityDescendingOrder);
        }
    }
}
