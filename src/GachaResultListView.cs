/*
 * Builds the gacha result screen from the data in GachaResultHolder. It first fills in the unit
 * count and the attack totals before and after the draw. An empty result shows a message dialog
 * and stops there. Otherwise it lists the units grouped by position: each group gets a header
 * followed by one detail row per unit. Refund items from the listed units are summed per refund ID
 * and shown afterwards in a single scrolling dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA {
    public class GachaResultListView : MonoBehaviour {
        private static readonly string RefundsMsg = "RefundsMsg";
        private static readonly string GachaNothingMsg = "FreeGachaAllNothingMsg";
        private static readonly string GetUnitsFormatMsg = "GachaResultGetUnitFormat";
        private static readonly string TotalAtkFormatMsg = "GachaResultTotalAtkFormat";

        /// <summary>
        /// One set of header and icon sprites for a position; GetSprites picks the set by position.
        /// </summary>
        [System.Serializable]
        public class PositionSprites {
            public CharacterPositionData position;
            public Sprite header;
            public Sprite iconBack;
            public Sprite iconFlame;
        }

        [SerializeField] private Transform contentsParent = null;
        [SerializeField] private GameObject positionPrefab = null;
        [SerializeField] private GameObject detailPrefab = null;
        /// <summary>
        /// Sets the order of the groups on screen. Results whose rarity maps to a position not in
        /// this array are neither listed nor counted toward refunds.
        /// </summary>
        [SerializeField] private CharacterPositionData[] positionsOrder = null;
        [SerializeField] private PositionSprites[] spriteData = null;

        [SerializeField] private CollectionUnitDetail unitDetail = null;
        [SerializeField] private CharacterPositionDataList positionList = null;

        [SerializeField] private Text unitCounter = null;
        [SerializeField] private Text atkCounter = null;

        /// <summary>
        /// Running refund totals keyed by refunds_id, filled by CheckRefundsItem while rows are
        /// built.
        /// </summary>
        private Dictionary<string, int> refundsDic = new Dictionary<string, int>();

        void Start() {
            CreateView();
        }

        private void CreateView() {
            var resultData = SingletonMonoBehaviour<GachaResultHolder>.Instance.ResultData;
            var unitsCount = CalcUnitsGetCount(resultData);
            var previousTotalAtk = SingletonMonoBehaviour<GachaResultHolder>.Instance.PreviousTotalAtk;
            var currentTotalAtk = SingletonMonoBehaviour<GachaResultHolder>.Instance.CurrentTotalAtk;
            // The counters are set before the empty check, so an empty draw still shows a unit
            // count of 0.
            SetResultCount(unitsCount, previousTotalAtk, currentTotalAtk);

            if (resultData.Length <= 0) {
                var element = new DialogElement();
                var body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(GachaNothingMsg);
                element.body = body;
                SingletonMonoBehaviour<DialogManager>.Instance.CreateMessageDialog(element);
                return;
            }

            // Each position scans every result, so the work grows as positions times results. The
            // output follows positionsOrder rather than the order the server returned the results
            // in.
            foreach (var position in positionsOrder) {
                int count = 0;
                var sprites = GetSprites(position);

                foreach (var datum in resultData) {
                    var pos = positionList.ConvertToPositionData(datum.rarity);
                    if (pos == position) {
                        // The header is created only on the first match, so a position with no
                        // results gets no header at all.
                        if (count == 0) {
                            var pObject = Instantiate(positionPrefab);
                            pObject.GetComponentInChildren<Image>().sprite = sprites.header;
                            pObject.transform.SetParent(contentsParent, false);
                        }

                        var unitData = SingletonMonoBehaviour<CharacterDataRepository>.Instance.GetCharacterData(datum.unitID);
                        
                        var obj = Instantiate(detailPrefab);
                        var detail = obj.GetComponent<GachaResultUnitDetail>();
                        detail.SetIcon(sprites.iconFlame, sprites.iconBack, unitData.icon);
                        detail.SetData(datum);
                        detail.SetDetailView(unitDetail);
                        // worldPositionStays false keeps the prefab's local layout under the
                        // content parent.
                        obj.transform.SetParent(contentsParent, false);

                        CheckRefundsItem(datum.refunds_id, datum.refunds);

                        count++;
                    }
                }
            }

            // For example, two results with refunds_id "A" and refunds 3 and 2 produce a single
            // line for "A" with 5.
            if (refundsDic.Count > 0) {
                var element = new DialogElement();
                var header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(RefundsMsg);
                element.header = header;
                var dialog = SingletonMonoBehaviour<DialogManager>.Instance.CreateItemScrollDialog(element);
                foreach (var refund in refundsDic) {
                    dialog.AddItem(refund.Key, refund.Value, "{0} × {1}");
                }
            }
        }

        /// <summary>
        /// Returns the first set whose position matches, or null after logging.
        /// </summary>
        private PositionSprites GetSprites(CharacterPositionData position) {
            foreach (var cpSprites in spriteData) {
                if (cpSprites.position == position) {
                    return cpSprites;
                }
            }

            Utility.DebugLog("Not found sprites.");

            return null;
        }

        /// <summary>
        /// Counts of zero or below are ignored, so a result with no refund never creates a
        /// dictionary key.
        /// </summary>
        private void CheckRefundsItem(string refundsId, int count) {
            if (count <= 0) {
                return;
            }

            if (refundsDic.ContainsKey(refundsId)) {
                refundsDic[refundsId] += count;
            } else {
                refundsDic.Add(refundsId, count);
            }
        }

        /// <summary>
        /// The unit format takes a single argument, the count. The attack format takes the old
        /// total as {0} and the new total as {1}.
        /// </summary>
        private void SetResultCount(int getCount, int oldAtk, int newAtk) {
            var format = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(GetUnitsFormatMsg);
            unitCounter.text = string.Format(format, getCount);
            format = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(TotalAtkFormatMsg);
            atkCounter.text = string.Format(format, oldAtk, newAtk);
        }

        /// <summary>
        /// Adds up get_count across all results rather than counting entries, so one entry can add
        /// several units.
        /// </summary>
        private int CalcUnitsGetCount(GachaResultData[] result) {
            int count = 0;
            foreach (var r in result) {
                count += r.get_count;
            }

            return count;
        }
    }
}
