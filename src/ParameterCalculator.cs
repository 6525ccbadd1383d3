using UnityEngine;


namespace LORBEVIA
{
    public class ParameterCalculator
    {
        private static readonly float NormalPOW = 1f;
        private static readonly float PrecociousPOW = 1.1f; // 早熟
        private static readonly float LatePOW = 1.1f; // 晩成
        private static readonly float DamageSpread = 0.2f;


        /// <summary>
        /// 攻撃力に乱数のばらつきを加えたダメージを算出
        /// </summary>
        public static int CalculateDamage( int attack ) {
            // 乱数発生
            float spread = Random.Range( -DamageSpread, DamageSpread );
            return ( int )( attack * ( 1f + spread ) );
        }

        /// <summary>
        /// Calculate the default attack values from the current level.
        /// </summary>
        /// <param name="defaultAtk">Default attack value.</param>
        /// <param name="maxAtk">Max attack value.</param>
        /// <param name="currentLevel">Current level value.</param>
        /// <param name="defaultLevel">Default level value.</param>
        /// <param name="maxLevel">Max level value.</param>
        public static int CalcAttackOfNormal( int defaultAtk, int maxAtk, int currentLevel, int defaultLevel, int maxLevel ) {
            return CalcAttack( defaultAtk, maxAtk, currentLevel, defaultLevel, maxLevel, NormalPOW );
        }

        /// <summary>
        /// Calculate the default attack values from the current level.
        /// </summary>
        /// <param name="defaultAtk">Default attack value.</param>
        /// <param name="maxAtk">Max attack value.</param>
        /// <param name="currentLevel">Current level value.</param>
        /// <param name="defaultLevel">Default level value.</param>
        /// <param name="maxLevel">Max level value.</param>
        public static int CalcAttackOfPrecocious( int defaultAtk, int maxAtk, int currentLevel, int defaultLevel, int maxLevel ) {
            return CalcAttack( defaultAtk, maxAtk, currentLevel, defaultLevel, maxLevel, PrecociousPOW );
        }

        /// <summary>
        /// Calculate the default attack values from the current level.
        /// </summary>
        /// <param name="defaultAtk">Default attack value.</param>
        /// <param name="maxAtk">Max attack value.</param>
        /// <param name="currentLevel">Current level value.</param>
        /// <param name="defaultLevel">Default level value.</param>
        /// <param name="maxLevel">Max level value.</param>
        public static int CalcAttackOfLate( int defaultAtk, int maxAtk, int currentLevel, int defaultLevel, int maxLevel ) {
            float levelRatio = ( float )( currentLevel - defaultLevel ) / ( maxLevel - defaultLevel );

            float calcedValue = Mathf.Pow( levelRatio, LatePOW );
            calcedValue *= ( maxAtk - defaultAtk );

            return Mathf.RoundToInt( defaultAtk + calcedValue );
        }

        static int CalcAttack( int defaultAtk, int maxAtk, int currentLevel, int defaultLevel, int maxLevel, float pow ) {
            float levelRatio = ( ( float )( currentLevel - maxLevel ) / ( defaultLevel - maxLevel ) );
            float calcedValue = Mathf.Pow( levelRatio, pow );
            calcedValue *= ( maxAtk - defaultAtk );

            return Mathf.RoundToInt( maxAtk - calcedValue );
        }
    }
}
