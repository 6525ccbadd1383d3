/*
 * Keeps the collection's current sort type and order, starting at Id and Descending. When the UI
 * asks, it steps either one, re-sorts CollectionViewer with both values and swaps the two
 * indicator sprites to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CollectionSortViewer : MonoBehaviour
    {
        [SerializeField] private CollectionViewer collectionView;
        [SerializeField] private Image sortTypeImg;
        [SerializeField] private Image sortOrderImg;
        [SerializeField] private Sprite[] sortTypeIcons;
        [SerializeField] private Sprite[] sortOrderIcons;

        // ソートする項目
        private CollectionSortHelper.SortType currentSortType = CollectionSortHelper.SortType.Id;
        // ソートの順序（昇順、降順）
        private CollectionSortHelper.SortOrder currentSortOrder = CollectionSortHelper.SortOrder.Descending;
		
		//=========================================================
		// パブリック
		//=========================================================

        /// <summary>
        /// ソートを行う項目を指定
        /// </summary>
        public void ChangeSortType(int sign)
        {
            // Steps the type with wrap-around; adding num keeps the sum non-negative for a sign of
            // -1. With four types, Id (3) plus 1 gives (3+1+4)%4 = 0, which is Rarity, and Rarity
            // (0) minus 1 gives (0-1+4)%4 = 3, which is Id.
            int idx = (int)currentSortType;
            int num = (int)CollectionSortHelper.SortType.Num;
            idx = (idx + sign + num) % num;

            currentSortType = (CollectionSortHelper.SortType)idx;
            collectionView.Sort(currentSortType, currentSortOrder);
            UpdateIcons();
        }

        /// <summary>
        /// ソートの順序を変更
        /// </summary>
        public void ChangeSortOrder(int sign)
        {
            int idx = (int)currentSortOrder;
            int num = (int)CollectionSortHelper.SortOrder.Num;
            // The same wrap-around with two orders, so a sign of 1 or -1 toggles between Ascending
            // and Descending.
            idx = (idx + sign + num) % num;

            currentSortOrder = (CollectionSortHelper.SortOrder)idx;
            collectionView.Sort(currentSortType, currentSortOrder);
            UpdateIcons();
        }
		
		//=========================================================
		// プライベート
		//=========================================================

        private void Start()
        {
            // Only the icons are set at start; the first list order comes from CollectionViewer's
            // creation order, not from a Sort call here.
            UpdateIcons();
        }

        /// <summary>
        /// アイコンの表示を更新
        /// </summary>
        private void UpdateIcons()
        {
            int typeIdx = (int)currentSortType;
            int orderIdx = (int)currentSortOrder;

            // The enum values index the sprite arrays directly, so sortTypeIcons needs four
            // entries and sortOrderIcons two, both in enum order.
            sortTypeImg.sprite = sortTypeIcons[typeIdx];
            sortOrderImg.sprite = sortOrderIcons[orderIdx];
        }
    }
}
