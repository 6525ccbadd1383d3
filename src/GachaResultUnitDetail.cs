/*
 * Fills one row of the result list: the icon sprites, the unit name, and either a "new" marker or
 * a before-and-after duplicate level. OnClick opens the shared unit detail view for the stored
 * unit ID.
 */
using UnityEngine;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA {
    public class GachaResultUnitDetail : MonoBehaviour {
        private static readonly string NewIcon = "?";
        private static readonly string NewFaceTag = "\\";

        [SerializeField] private Image unitIcon = null;
        [SerializeField] private Image iconFlame = null;
        [SerializeField] private Image iconBack = null;
        [SerializeField] private GameObject levelDeailParent = null;
        [SerializeField] private Text nameText = null;
        [SerializeField] private Text levelFromText = null;
        [SerializeField] private Text levelToText = null;
        [SerializeField] private Text newText = null;

        private CollectionUnitDetail unitDetail = null;
        private string unitID = string.Empty;

        /// <summary>
        /// Does nothing until SetDetailView has been called with a view.
        /// </summary>
        public void OnClick() {
            if (unitDetail != null) {
                unitDetail.SetCondition(unitID);
            }
        }

        public void SetDetailView(CollectionUnitDetail detail) {
            unitDetail = detail;
        }

        public void SetIcon(Sprite flame, Sprite back, Sprite icon) {
            unitIcon.sprite = icon;
            iconFlame.sprite = flame;
            iconBack.sprite = back;
        }

        public void SetData(GachaResultData result) {
            unitID = result.unitID;
            var isFirst = result.isNew;
            // Rebuilds the owned total from before this draw. With count 5, get_count 2 and
            // over_count 0, that gives 3, which is then converted to a duplicate level.
            var before = result.count - result.get_count + result.over_count;
            before = CharacterUnitCondition.ConvertToDuplicatedCount(before);
            var after = result.count;
            after = CharacterUnitCondition.ConvertToDuplicatedCount(after);

            MasterUnitData data = ServerDataBaseUtility.GetMasterUnitData(unitID);
            nameText.text = data.name;

            // A unit that is new and owned at most once shows only the NewIcon marker and hides
            // the level texts.
            var newFlag = isFirst && result.count <= 1;
            levelDeailParent.SetActive(!newFlag);
            newText.gameObject.SetActive(newFlag);

            if (newFlag) {
                newText.text = NewIcon;
                return;
            }

            var fromText = string.Format("{0}", before);

            // A new unit with count above 1 shows NewIcon as its starting level. Otherwise a
            // converted before value of 0 or less shows NewFaceTag.
            if (isFirst) {
                fromText = NewIcon;
            } else if (before <= 0) {
                fromText = NewFaceTag;
            }

            var toText = string.Format("{0}", after);
            levelFromText.text = fromText;
            levelToText.text = toText;
        }
    }
}
