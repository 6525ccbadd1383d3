/*
 * Read-only record of one attack that pairs the attacking unit with the units it targets;
 * BattleEventCreator builds it and stores it on the attacker's Battle property.
 */
namespace LORBEVIA
{
    /// <summary>
    /// バトル時の情報です
    /// </summary>
    public class BattleEvent
    {
        private UnitController attackUnit;
        private UnitController[] targetUnits;

        public BattleEvent(UnitController attackUnit, UnitController[] targetUnits)
        {
            this.attackUnit = attackUnit;
            // The array reference is stored as given, so callers share the same array.
            this.targetUnits = targetUnits;
        }

        /// <summary>
        /// アタックしてるキャラ
        /// </summary>
        public UnitController AttackUnit { get { return attackUnit; } }

        /// <summary>
        /// ターゲットキャラ　配列
        /// </summary>
        public UnitController[] TargetUnits { get { return targetUnits; } }
    }
}
