/*
 * Builds the collection grid at start and re-sorts it on request. CreateView walks the active
 * units from the serialized list and makes one button per unit from server and master data,
 * choosing either the locked prefab or a prefab matched to the unit's rarity position. It also
 * counts unlocked units for the counter. Sort applies one CollectionSortHelper delegate to the
 * button list, then reorders the buttons' transforms to match the list, switching their labels to
 * attack only for attack sorting. The total attack line sums the unlocked units once, after the
 * grid is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CollectionViewer : MonoBehaviour
    {
        private static readonly string TotalAtkFormat = "CollectionTotalAtkFormat";

        /// <summary>
        /// Chooses the text each button shows: the duplicate count in Normal mode or the attack
        /// value in Attack mode.
        /// </summary>
        public enum LevelDispMode
        {
            Normal = 0,
            Attack,
        }

		/// <summary>
		/// Pairs a position with the prefab used for unlocked units of that position; GetPrefab
		/// looks entries up here.
		/// </summary>
		[System.Serializable]
		public class CollectionPrefab
		{
			public CharacterPositionData position;
			public GameObject prefab;
		}

        [SerializeField] private BambooUnitDataList unitList;   // ユニット一覧
        [SerializeField] private Transform unitIconParent;      // ユニットアイコンの親となるオブジェクト
        [SerializeField] private CollectionUnitDetail unitDetail;   // ユニットクリック時に表示するオブジェクト
        [SerializeField] private Text unitCounterCurrent;       // 現在の取得済みユニット数
        [SerializeField] private Text unitCounterMax;           // 全ユニット数
        [SerializeField] private CollectionPrefab[] prefabs;
        [SerializeField] private GameObject lockedPrefab;
        [SerializeField] private CharacterPositionDataList positionList;
        [SerializeField] private Text totalAtkView;             // 攻撃力の合計を表示する

        /// <summary>
        /// CreateServerUnitsView fills this in creation order and Sort reorders it in place; it
        /// also feeds the total attack.
        /// </summary>
        private List<CollectionUnitButton> unitButtonList = new List<CollectionUnitButton>();

        //=========================================================
        // パブリック
        //=========================================================

        /// <summary>
        /// ソートを行う
        /// </summary>
        public void Sort(CollectionSortHelper.SortType sortType, CollectionSortHelper.SortOrder sortOrder)
        {
            // Every sort except Attack leaves the buttons in Normal mode, so moving from attack to
            // another type switches the labels back to counts.
            LevelDispMode dispMode = LevelDispMode.Normal;
            switch (sortType)
            {
                case CollectionSortHelper.SortType.Attack:
                    if (sortOrder == CollectionSortHelper.SortOrder.Ascending)
                    {
                        CollectionSortHelper.SortByAtkInAscendingOrder(unitButtonList);
                    }
                    else
                    {
                        CollectionSortHelper.SortByAtkInDescendingOrder(unitButtonList);
                    }
                    dispMode = LevelDispMode.Attack;
                    break;

                case CollectionSortHelper.SortType.Id:
                    if (sortOrder == CollectionSortHelper.SortOrder.Ascending)
                    {
                        CollectionSortHelper.SortByIDInAscendingOrder(unitButtonList);
                    }
                    else
                    {
                        CollectionSortHelper.SortByIDInDescendingOrder(unitButtonList);
                    }
                    break;

				case CollectionSortHelper.SortType.Count:
                    if (sortOrder == CollectionSortHelper.SortOrder.Ascending)
                    {
                        CollectionSortHelper.SortByCountInAscendingOrder(unitButtonList);
                    }
                    else
                    {
                        CollectionSortHelper.SortByCountInDescendingOrder(unitButtonList);
                    }
                    break;

				case CollectionSortHelper.SortType.Rarity:
                    if (sortOrder == CollectionSortHelper.SortOrder.Ascending)
                    {
                        CollectionSortHelper.SortByRarityInAscendingOrder(unitButtonList);
                    }
                    else
                    {
                        CollectionSortHelper.SortByRarityInDescendingOrder(unitButtonList);
                    }
                    break;

                // SortType.Num, or any other value, leaves the order unchanged but still realigns
                // the buttons and resets their labels to Normal.
                default:
                    break;
            }
            AlignmentList(dispMode);
        }
		
		//=========================================================
		// プライベート
		//=========================================================

		//------------------------------------
		// Unity
		//------------------------------------

        private void Start()
        {
            // The view must exist before the total is computed, because CalcTotalAtk reads the
            // button list.
            CreateView();
            SetTotalAtkText();
        }
		
		//------------------------------------
		// Utility
		//------------------------------------

        /// <summary>
        /// 総攻撃力を計算する
        /// </summary>
        private int CalcTotalAtk()
        {
            int atk = 0;
            foreach(CollectionUnitButton button in unitButtonList)
            {
                // Locked units are skipped: unlocked attacks of 120 and 80 plus one locked unit
                // give a total of 200.
                if (button.IsLocked) { continue; }
                atk += button.Condition.Attack;
            }
            return atk;
        }

        /// <summary>
        /// 攻撃力をテキストにセット
        /// </summary>
        private void SetTotalAtkText()
        {
            string format = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(TotalAtkFormat);
            // The format text comes from MenuMsgTextHolder, which returns null for an unknown key.
            totalAtkView.text = string.Format(format, CalcTotalAtk());
        }

        private void AlignmentList(LevelDispMode dispMode)
        {
            foreach (CollectionUnitButton unitButton in unitButtonList)
            {
                unitButton.SetLevelText(dispMode);
                // Moving each button to the last sibling, in list order, leaves the children in
                // the same order as the sorted list.
                unitButton.transform.SetAsLastSibling();
            }
        }

        private void CreateView()
        {
            // Without the repository nothing is built, and the counters and list stay empty.
            if (SingletonMonoBehaviour<CharacterDataRepository>.IsNullInstance) { Utility.DebugLogAssertion("CharacterDataRepository is null."); return; }

            List<BambooUnitData> unitList = this.unitList.GetActiveUnits();
            int unlockUnitCount = 0;
            foreach (BambooUnitData unit in unitList)
            {
                // サーバ側のデータを表示する
                bool isLocked = true;
                // The out value replaces the initial true; only units with a nonzero server count
                // add to the unlocked count.
                CreateServerUnitsView(unit.id, out isLocked);
                if (!isLocked)
                {
                    unlockUnitCount++;
                }
            }
            // The maximum is the number of active units, locked ones included.
            SetUnitCounter(unlockUnitCount, unitList.Count);
        }

        private void CreateServerUnitsView(string unitID, out bool isLocked)
        {
            ServerDataBaseFormat.UnitData unit = ServerDataBaseUtility.GetUnitData(unitID);
            ServerDataBaseFormat.MasterUnitData unitMaster = ServerDataBaseUtility.GetMasterUnitData(unitID);

            // A unit missing from the server data stays locked with a count of 0; a count of 0
            // locks it as well.
            isLocked = true;
            int count = 0;
            if (unit != null)
            {
                isLocked = (unit.count == 0);
                count = unit.count;
            }
            // Missing master data falls back to rarity 0 for the position lookup.
            int rarity = (unitMaster != null) ? unitMaster.rarity : 0;
            CharacterPositionData position = positionList.ConvertToPositionData(rarity);
            // Locked units always use lockedPrefab, whatever their rarity.
            GameObject unitPrefab = isLocked ? lockedPrefab : GetPrefab(position);
            GameObject view = Instantiate(unitPrefab, unitIconParent, false);
            CollectionUnitButton unitButton = view.GetComponent<CollectionUnitButton>();
            // All buttons share the single detail panel.
            unitButton.UnitDetail = unitDetail;
            unitButton.SetIsLocked(isLocked);

            CharacterUnitCondition condition = new CharacterUnitCondition(unitID, count);
            // Locked buttons still get their condition, so sorting and the total can read it.
            unitButton.SetUnitInfo(condition, LevelDispMode.Normal);
            unitButtonList.Add(unitButton);
        }

        private void SetUnitCounter(int current, int max)
        {
            unitCounterCurrent.text = current.ToString();
            unitCounterMax.text = max.ToString();
        }

        private GameObject GetPrefab(CharacterPositionData position)
        {
            foreach (CollectionPrefab prefab in prefabs)
            {
                // The first entry whose position equals the rarity's position wins; if none
                // matches, an error is logged and the locked prefab is used.
                if (prefab.position == position)
                {
                    return prefab.prefab;
                }
            }
            Utility.DebugLogError("Not found position.");
            return lockedPrefab;
        }
    }
}
