/*
 * Decides who acts on whom for one turn. For an enemy attacker, CreateBattleEvent first draws a
 * skill from weighted probabilities using the shared enemyRandom, then picks that skill's number
 * of random living targets from the opposite side. It stores the result as a BattleEvent on the
 * attacker. Player-side attackers skip the skill draw and always get one target. Target choice
 * uses UnityEngine.Random, and enemyRandom is used only for the skill draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORBEVIA
{
    /// <summary>
    /// バトル時の情報を生成します
    /// </summary>
    public class BattleEventCreator
    {
        public BattleEventCreator(UnitController[] characters, UnitController[] enemy, RandomStateWrapper enemyRandom)
        {
            this.characters = characters;
            this.enemy = enemy;
            this.enemyRandom = enemyRandom;
        }

        private UnitController[] characters;
        private UnitController[] enemy;

        private RandomStateWrapper enemyRandom;

        /// <summary>
        /// 敵AI用ランダムインスタンス
        /// </summary>
        public RandomStateWrapper EnemyRandom { get { return enemyRandom; } }

        /// <summary>
        /// 敵AIの内部シードを更新する
        /// </summary>
        public void UpdateEnemyRandom()
        {
            enemyRandom.UpdateState();
        }

        /// <summary>
        /// ターゲット抽選
        /// </summary>
        /// <param name="atkUnit"></param>
        public void CreateBattleEvent(UnitController atkUnit)
        {
            // キャラのスキル抽選はサーバー通信後に実施
            if (atkUnit.IsEnemy)
            {
                // 敵の技抽選
                DecideEnemySkill(atkUnit);
            }

            // Enemies attack the characters array, and characters attack the enemy array.
            var side = (atkUnit.IsEnemy) ? characters : enemy;

            // 何人にアタックするか
            int targetCount = 1;
            // This runs after DecideEnemySkill, so UseSkill already holds this turn's skill when
            // its targetCount is read; the cast assumes every unit flagged IsEnemy is an
            // EnemyUnitController.
            if (atkUnit.IsEnemy)
            {
                var enemyUnit = (EnemyUnitController)atkUnit;
                targetCount = enemyUnit.UseSkill.targetCount;
            }

            // ターゲット選抜
            var targetUnits = SelectTarget(side, targetCount);

            atkUnit.Battle = new BattleEvent(atkUnit, targetUnits);
        }

        /// <summary>
        /// ユニットをランダムに選出
        /// </summary>
        /// <param name="units"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private UnitController[] SelectTarget(UnitController[] units, int count)
        {
            // 倒れてないキャラのリストを作成する
            var remains = new List<UnitController>();
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i].CurrentState != UnitController.UnitState.Dead)
                    remains.Add(units[i]);
            }

            var result = new List<UnitController>();

            // Picks without replacement, because each chosen unit is removed from remains. If
            // fewer units are alive than count, the loop stops early: a count of 3 with 2 alive
            // returns 2 units, and with none alive it returns an empty array.
            for (int i = 0; i < count; i++)
            {
                if (remains.Count <= 0) break;

                var r = UnityEngine.Random.Range(0, remains.Count);
                result.Add(remains[r]);
                remains.RemoveAt(r);
            }

            return result.ToArray();
        }

        /// <summary>
        /// 使用するスキルを決定
        /// </summary>
        /// <param name="unit"></param>
        private void DecideEnemySkill(UnitController unit)
        {
            var enemyUnit = (EnemyUnitController)unit;

            var skills = enemyUnit.UnitParam.Skills;

            // maxRange is the sum of all skill weights; for example, weights 30, 50 and 20 give
            // 100.
            var maxRange = 0;
            foreach (var skill in skills)
            {
                maxRange += skill.probability;
            }

            int r = enemyRandom.Range(0, maxRange);

            var decideSkill = SelectSkill(skills, r);

            enemyUnit.UseSkill = decideSkill.skill;
        }

        /// <summary>
        /// スキル内部抽選処理
        /// </summary>
        /// <param name="skills"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        private UseSkillInfo SelectSkill(UseSkillInfo[] skills, int r)
        {
            // 確率を積み上げて、どの範囲に抽選数値が入ったかで判定
            int start = 0;

            // Walks the cumulative ranges. With weights 30, 50 and 20 the ranges are [0,30),
            // [30,80) and [80,100), so r = 45 selects the second skill.
            foreach (var skill in skills)
            {
                if (start <= r && r < start + skill.probability)
                {
                    return skill;
                }

                start += skill.probability;
            }

            // ここに来てしまったら大間違い
            Utility.DebugLogAssertion("Not found probability.");
            // Reached when r falls in no range, for example when every weight is zero; the first
            // skill is then used after the assertion is logged.
            return skills[0];
        }
    }
}
