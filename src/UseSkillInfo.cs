/*
 * Serializable pairing of a SkillData asset with a probability, stored as a whole-number
 * percentage.
 */
using UnityEngine;

namespace LORBEVIA
{
	[System.Serializable]
	public class UseSkillInfo
	{
		public SkillData skill;    // スキルの種類（拡張性も含めて外部データを参照する）
		public int probability;    // 発現確率（％）

		public UseSkillInfo(SkillData skill, int probability)
		{
			this.skill = skill;
			this.probability = probability;
		}
	}
}
