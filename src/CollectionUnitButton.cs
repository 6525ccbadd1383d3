/*
 * One cell of the collection grid. It shows a unit's icon and name plus either its duplicate count
 * or its attack, and on click it hands the unit's ID to the shared CollectionUnitDetail.
 * CollectionViewer injects the detail panel, the lock state and the condition, and the sort
 * helpers read Condition and IsLocked back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class CollectionUnitButton : MonoBehaviour
	{
        private static readonly string LevelFormat = "@{0}";
        /// <summary>
        /// Shown instead of a number when the converted duplicate count is zero or below.
        /// </summary>
        private static readonly string NewFaceTag = "\\";

        [SerializeField] private Image iconImage;           // アイコン画像
        [SerializeField] private Text nameText;             // 名前テキスト
        [SerializeField] private Text levelText;            // レベルテキスト（ATKの値 or 重複数）
        [SerializeField] private Button button;             // ボタン本体

        private CollectionUnitDetail unitDetail;            // 選択時にユニット情報を更新するオブジェクト
        private CharacterUnitCondition unitCondition;       // ユニット情報
        /// <summary>
        /// Starts as true, so a button ignores clicks until SetIsLocked unlocks it.
        /// </summary>
        private bool isLocked = true;                       // 未解放か

        //=========================================================
        // プロパティ
        //=========================================================

        public CharacterUnitCondition Condition { get { return unitCondition; } }

        public bool IsLocked { get { return isLocked; } }

        public string UnitID
        {
            get
            {
                // Returns an empty string until SetUnitInfo has run.
                if (unitCondition == null) { return string.Empty; }
                return unitCondition.UnitID;
            }
        }

        public CollectionUnitDetail UnitDetail
        {
            set { unitDetail = value; }
        }

        //=========================================================
        // パブリック
        //=========================================================

        /// <summary>
		/// クリックされた時の処理
		/// </summary>
		public void OnClick()
        {
            // Locked or empty buttons do nothing; the interactable flag already blocks clicks on
            // locked buttons, and this check also covers direct calls.
            if (isLocked || unitCondition == null) { return; }
            if (unitDetail == null)
            {
                Utility.DebugLogAssertion("UnitDetail is null.");
                return;
            }
            unitDetail.SetCondition(UnitID);
        }

        public void SetUnitInfo(CharacterUnitCondition condition, CollectionViewer.LevelDispMode dispMode)
        {
            unitCondition = condition;
            // The repository is queried by the condition's UnitID, so condition must not be null.
            // The icon comes from the repository entry and the name from the condition.
            BambooUnitData characterData = SingletonMonoBehaviour<CharacterDataRepository>.Instance.GetCharacterData(unitCondition.UnitID);
            iconImage.sprite = characterData.icon;
            nameText.text = condition.CharacterName;
            SetLevelText(dispMode);
        }

        public void SetLevelText(CollectionViewer.LevelDispMode dispMode)
        {
            if (dispMode == CollectionViewer.LevelDispMode.Normal)
            {
                // Normal mode shows the duplicate count converted from the raw Count; Attack mode
                // shows the condition's attack value as a plain number.
                int count = CharacterUnitCondition.ConvertToDuplicatedCount(unitCondition.Count);
                if (count > 0)
                {
                    levelText.text = string.Format(LevelFormat, count);
                }
                else
                {
                    levelText.text = NewFaceTag;
                }
            }
            else
            {
                levelText.text = unitCondition.Attack.ToString();
            }
        }

        public void SetIsLocked(bool isLocked)
        {
            this.isLocked = isLocked;
            // Keeps the button's interactable state the opposite of the lock flag.
            button.interactable = !isLocked;
        }
		
		//=========================================================
		// プライベート
		//=========================================================

        private void OnDestroy()
        {
            // Drops the reference to the shared detail panel.
            unitDetail = null;
        }
    }
}
