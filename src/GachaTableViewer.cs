/*
 * Fills the gacha details panel with the rates and the unit list. It is built once, on the first
 * ShowDetail. The rate rows come from the normal gacha's master data and, if configured, the
 * confirmed gacha's master data. The rarities found in the normal gacha's rates decide which unit
 * groups appear. Master units, minus the ignore list, are listed under a position header for each
 * of those rarities. A notice text goes under the confirmed table when a confirmed ID is set, and
 * under the normal table otherwise. Touch control is turned off while the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA {
    public class GachaTableViewer : MonoBehaviour {
        /// <summary>
        /// Five decimal places; a ratio of 0.5 displays as 0.50000%.
        /// </summary>
        private static readonly string RatioFormat = "{0:f5}%";

        [SerializeField] private Transform ratioViewParent = null;
        [SerializeField] private Transform confirmedRatioViewParent = null;
        [SerializeField] private Transform unitListViewParent = null;

        [SerializeField] private GameObject prefabPositionRatio = null;
        [SerializeField] private GameObject prefabPositionHeader = null;
        [SerializeField] private GameObject prefabUnitList = null;

        [SerializeField] private CharacterPositionDataList positionList = null;
        [SerializeField] private GameObject prefabGachaNotice = null;

        [SerializeField] [Header("通常のガチャID")]
        private string gachaId = string.Empty;
        [SerializeField] [Header("確定テーブルガチャID")]
        private string confirmedGachaId = string.Empty;

        [SerializeField] [Header("排出リストから除外するユニットID")]
        private string[] ignoreUnitId = null;

        /// <summary>
        /// Guards against building the lists again, since ShowDetail can be called each time the
        /// panel is opened.
        /// </summary>
        private bool isInitDetail = false;

        public void ShowDetail() {
            gameObject.SetActive(true);

            if (isInitDetail) {
                return;
            }

            isInitDetail = true;

            // Stays empty when the normal gacha is not found, and then no unit list is built at
            // all.
            HashSet<int> rarityTable = new HashSet<int>();

            var gacha = GetMasterGachaData(gachaId);

            if (gacha != null) {
                rarityTable = CreateGachaRatioTable(gacha, ratioViewParent);
            }

            var confirmedGacha = GetMasterGachaData(confirmedGachaId);

            if (confirmedGacha != null && confirmedRatioViewParent != null) {
                // Rarities from the confirmed table are discarded, so only rarities in the normal
                // gacha's rates produce unit groups.
                CreateGachaRatioTable(confirmedGacha, confirmedRatioViewParent);
            }

            // Chosen by whether the ID is set, not by whether the confirmed parent exists.
            CreateNoticeText(string.IsNullOrEmpty(confirmedGachaId) ? ratioViewParent : confirmedRatioViewParent);

            /* ガチャのレアリティが高い順で表示したいのでテーブルで回す */
            var unitList = GetFilteredUnitData();

            // Units whose rarity is not among the normal gacha's rates are never listed.
            foreach (var r in rarityTable) {
                bool isFirst = true;
                foreach (var data in unitList) {
                    if (data.rarity != r) {
                        continue;
                    }

                    // Creates the position header only before the first unit of that rarity, so
                    // rarities without units get no header.
                    if (isFirst) {
                        var obj = Instantiate(prefabPositionHeader, unitListViewParent);
                        var pos = positionList.ConvertToPositionData(r);
                        obj.GetComponent<Text>().text = pos.position;
                        isFirst = false;
                    }

                    CreateLineText(prefabUnitList, unitListViewParent, data.name, string.Empty);
                }
            }
        }

        private void CreateLineText(GameObject prefab, Transform parent, string header, string contents) {
            var obj = Instantiate(prefab, parent);
            var line = obj.GetComponent<LineContentsSetter>();
            line.SetText(header, contents);
        }

        /// <summary>
        /// Adds one rate row for each entry and collects the distinct rarities; repeated rarities
        /// collapse into one set entry.
        /// </summary>
        private HashSet<int> CreateGachaRatioTable(MasterGachaData gachaData, Transform parent) {
            var rarityTable = new HashSet<int>();
            foreach (var ratio in gachaData.ratios) {
                var formattedRatio = string.Format(RatioFormat, ratio.ratio);
                CreateLineText(prefabPositionRatio, parent, ratio.category, formattedRatio);
                rarityTable.Add(ratio.rarity);
            }

            return rarityTable;
        }

        private void CreateNoticeText(Transform parent) {
            var obj = Instantiate(prefabGachaNotice, parent);
            var text = obj.GetComponent<Text>();
            text.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("GachaNoticeMsg");
            // Sizes the rectangle to the text's preferred size plus 50 units of height.
            text.GetComponent<RectTransform>().sizeDelta = new Vector2( text.preferredWidth, text.preferredHeight + 50.0f );
            text.GetComponent<RectTransform>().sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight + 50.0f);
        }

        /// <summary>
        /// Returns null for an empty ID, a missing master list, or an ID with no match, logging in
        /// the last two cases.
        /// </summary>
        private MasterGachaData GetMasterGachaData(string id) {
            if (string.IsNullOrEmpty(id)) {
                return null;
            }

            var gachaList = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataMasterGachas;
            if( gachaList == null ) {
                Utility.DebugLogAssertion( "MasterGachaDataList is null.");
                return null;
            }

            foreach (var g in gachaList) {
                if (g.gacha_id == id) {
                    return g;
                }
            }

            Utility.DebugLog("Not found GachaData. [ID] : " + id);
            return null;
        }

        /// <summary>
        /// Returns an empty list when the master unit list is missing.
        /// </summary>
        private List<MasterUnitData> GetFilteredUnitData() {
            var unitData = new List<MasterUnitData>();
            var unitList = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataMasterUnits;
            if (unitList != null) {
                foreach (var unit in unitList) {
                    if (IsIgnoreUnit(unit.unit_id)) {
                        continue;
                    }

                    unitData.Add(unit);
                }
            }

            return unitData;
        }

        /// <summary>
        /// Exact, case-sensitive ID comparison against each entry.
        /// </summary>
        private bool IsIgnoreUnit(string id) {
            foreach (var igu in ignoreUnitId) {
                if (id == igu) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Touch control stays off for as long as this panel is enabled and comes back on when it
        /// is disabled.
        /// </summary>
        void OnEnable() {
            SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = true;
        }

        void OnDisable() {
            SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = false;
        }
    }
}
