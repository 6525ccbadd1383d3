/*
 * Fills the unit detail panel for one unit ID using the master data, the server unit data and the
 * character repository. SetCondition shows an owned unit, with its duplicate count and its attack
 * calculated at the default level from that count. SetGachaProductData shows a unit without
 * ownership data, with a fixed no-service text and the master minimum attack. Both methods
 * activate the panel and fire OnActive before filling the fields, then load the large icon from
 * Resources.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CollectionUnitDetail : MonoBehaviour
    {
        /// <summary>
        /// Prefix of the Resources path; a resource name "abc" gives
        /// "Textures/UnitIconLarge/abc_large".
        /// </summary>
        private static readonly string LargeIconPath = "Textures/UnitIconLarge/";

        [SerializeField] private Image unitIcon;
        [SerializeField] private Text nameText;
        [SerializeField] private Text kanaText;
        [SerializeField] private Text positionText;
        [SerializeField] private Text durationServiceText;
        [SerializeField] private Text attackText;
        [SerializeField] private Text commentText;
        [SerializeField] private CharacterPositionDataList positionList;

        /// <summary>
        /// Invoked each time the panel is filled, right after it is activated.
        /// </summary>
        public UnityEvent OnActive;

        public void SetCondition(string unitID)
        {
            BambooUnitData characterData = SingletonMonoBehaviour<CharacterDataRepository>.Instance.GetCharacterData(unitID);
            string name = string.Empty;
            string kanaName = string.Empty;
            string comment = string.Empty;
            int duplicatedCount = 0;
            int atk = 0;
            CharacterPositionData positionData = null;

            ServerDataBaseFormat.MasterUnitData unitMaster = ServerDataBaseUtility.GetMasterUnitData(unitID);
            // Both lookups are used below without null checks, so the unit must exist in both
            // master and server data. Buttons call this only when unlocked, and CollectionViewer
            // unlocks them only when server data exists with a nonzero count.
            ServerDataBaseFormat.UnitData unit = ServerDataBaseUtility.GetUnitData(unitID);

            name = unitMaster.name;
            kanaName = unitMaster.kana;
            // Rarity is mapped to a position entry, and that entry's position text is shown.
            positionData = positionList.ConvertToPositionData(unitMaster.rarity);
            duplicatedCount = CharacterUnitCondition.ConvertToDuplicatedCount(unit.count);
            comment = unitMaster.word;

            CharacterUnitData.GrowthType growthType = CharacterUnitData.ConvertToGrowthType(unitMaster.type);
            int atkMin = unitMaster.atk_min;
            int atkMax = unitMaster.atk_max;
            int level = CharacterUnitCondition.DefaultLevel;
            int levelMax = CharacterUnitCondition.MaxLevel;
            // Attack is evaluated at DefaultLevel with MaxLevel as the cap, combining the growth
            // type, the master attack range and the owned count through CalcAttack.
            atk = CharacterUnitCondition.CalcAttack(growthType, atkMin, atkMax, unit.count, level, levelMax);

            // 表示された瞬間に演出を走らせる
            gameObject.SetActive(true);
            // The object is activated before OnActive runs, so listeners act on an active panel;
            // the fields are written afterwards in the same call.
            OnActive.Invoke();

            // 大きい画像を読み込む
            string path = string.Format("{0}{1}_large", LargeIconPath, characterData.recourceName);
            // Resources.Load returns null if no sprite exists at the path; SetNativeSize then
            // sizes the image to whatever sprite was assigned.
            Sprite iconLarge = Resources.Load<Sprite>(path);
            unitIcon.sprite = iconLarge;
            unitIcon.SetNativeSize();

            nameText.text = name;
            kanaText.text = kanaName;
            positionText.text = positionData.position;

            // 総勤務を更新
            string totalServiceFormat = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("CollectionDurationServiceFormat");
            string tagNewFace = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("CollectionNewFaceText");
            // A duplicate count of zero or less shows the new-face text instead of the formatted
            // count.
            string totalService = duplicatedCount <= 0 ? tagNewFace : string.Format(totalServiceFormat, duplicatedCount);
            durationServiceText.text = totalService;

            // 攻撃力を更新
            string attackFormat = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("CollectionAttackFormat");
            attackText.text = string.Format(attackFormat, atk);

            // コメント更新
            commentText.text = comment;
        }

        public void SetGachaProductData(string unitID)
        {
            // Uses only master data and the repository, so it works for units the player has not
            // obtained.
            BambooUnitData characterData = SingletonMonoBehaviour<CharacterDataRepository>.Instance.GetCharacterData(unitID);
            string name = string.Empty;
            string kanaName = string.Empty;
            string comment = string.Empty;
            int atkMin = 0;
            CharacterPositionData positionData = null;

            ServerDataBaseFormat.MasterUnitData unitMaster = ServerDataBaseUtility.GetMasterUnitData(unitID);

            name = unitMaster.name;
            kanaName = unitMaster.kana;
            positionData = positionList.ConvertToPositionData(unitMaster.rarity);
            comment = unitMaster.word;
            atkMin = unitMaster.atk_min;

            // 表示された瞬間に演出を走らせる
            gameObject.SetActive(true);
            OnActive.Invoke();

            // 大きい画像を読み込む
            string path = string.Format("{0}{1}_large", LargeIconPath, characterData.recourceName);
            Sprite iconLarge = Resources.Load<Sprite>(path);
            unitIcon.sprite = iconLarge;
            unitIcon.SetNativeSize();

            nameText.text = name;
            kanaText.text = kanaName;
            positionText.text = positionData.position;

            // 総勤務を更新
            durationServiceText.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("CollectionDurationNone");

            // 攻撃力を更新
            string attackFormat = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("CollectionAttackFormat");
            // Shows the minimum attack from master data, with no growth calculation.
            attackText.text = string.Format(attackFormat, atkMin);

            // コメント更新
            commentText.text = comment;
        }
    }
}
