/*
 * Plots a test character's attack values as a LineRenderer graph and prints a text summary. Start
 * steps the condition's Count up by one per point and samples CalcAttack at each step. SetAtkInfo
 * then puts Count back to the Inspector value and reports the growth type, the attack range and
 * the current attack.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    /// <summary>
    /// ParameterTest.
    /// </summary>
    public class ParameterTest : MonoBehaviour
    {
        // 開始位置.
        [SerializeField]
        private Vector2 start = new Vector2(-2f, 0f);

        // 終了位置.
        [SerializeField]
        private Vector2 end = new Vector2(2f, 2f);

        // 変数描画用.
        [SerializeField]
        private LineRenderer drawer;

        [SerializeField]
        private Text atkInfoText;

        [SerializeField]
        private CharacterUnitData testData;

        // プレイヤーのキャラクター所持枚数.
        [SerializeField]
        [Header("現在の所持枚数")]
        private int count;

        // プレイヤーのキャラクタレベル.
        [SerializeField]
        private int levelMin = 1;

        [SerializeField]
        private int levelMax = 100;

        /// <summary>
        /// Never assigned here, so it stays 0 and both the loop and the point indexes start at 0.
        /// </summary>
        private int duplicatedMin;

        // テストデータ用プレイヤーステータス
        private CharacterUnitCondition condition;

        public void SetAtkInfo()
        {
            // Replaces whatever Count the Start loop left behind, so the report uses the Inspector
            // value.
            this.condition.Count = count;

            int atkMin = this.testData.defaultAttack;
            int atkMax = this.testData.maxAttack;

            int current = this.condition.CalcAttack(levelMin, levelMax);

            atkInfoText.text = "タイプ: " + this.condition.GrowthType.ToString() + "\n";

            atkInfoText.text += "初期攻撃力： " + atkMin + "\n";
            atkInfoText.text += "最大攻撃力： " + atkMax + "\n";
            atkInfoText.text += "現在の攻撃力: " + current + "\n";

            atkInfoText.text += "所持枚数: " + this.condition.Count + "\n";
        }

        // Use this for initialization
        private void Start()
        {
            Vector2 length = this.end - this.start;

            int atkMax = this.testData.maxAttack - this.testData.defaultAttack;
            // Local count shadows the field and is the number of graph segments; with defaults 1
            // and 100 it is 99, giving 100 points.
            int count = this.levelMax - this.levelMin - this.duplicatedMin;

            this.condition = new CharacterUnitCondition(this.testData.id, 1);

            this.drawer.positionCount = count + 1;
            for (int i = this.duplicatedMin; i <= count; i++)
            {
                int atk = this.condition.CalcAttack(this.levelMin, this.levelMax);

                // Raising Count after sampling means the next CalcAttack sees one more owned copy.
                this.condition.Count += 1;

                // x spreads points evenly from start.x to end.x; y maps atk from
                // defaultAttack..maxAttack onto start.y..end.y, so an atk halfway between lands
                // halfway up.
                float x = this.start.x + (length.x / count) * i;
                float y = this.start.y + ((float)(atk - this.testData.defaultAttack) / atkMax) * length.y;

                Vector2 pos = new Vector2(x, y);

                this.drawer.SetPosition(i - duplicatedMin, pos);
            }

            // Runs after the loop so the text shows the Inspector count rather than the last
            // plotted one.
            SetAtkInfo();
        }
    }
}
