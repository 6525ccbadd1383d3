/*
 * Picks a subset of character unit conditions at battle start: either a random sample or the units
 * with the highest Attack. Both public filters clamp the requested count to the input length. They
 * work on a copy, so the caller's array keeps its order, and return the result through an out
 * array of exactly the clamped length.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class BattleUnitFilter
    {
        //--------------------------------------------------
        // ゲーム開始時のフィルター関数
        //--------------------------------------------------
        // ランダムにサンプルを取り出す
        public static void RandomFilter(
            CharacterUnitCondition[] baseData,
            out CharacterUnitCondition[] outData,
            int filterCount)
        {
            // Clamp: asking for 5 units from 3 yields an output of length 3 instead of reading
            // past the end of the copy.
            if (baseData.Length < filterCount)
            {
                filterCount = baseData.Length;
            }

            outData = new CharacterUnitCondition[filterCount];
            // サンプルに順番を付ける
            CharacterUnitCondition[] tmp = new CharacterUnitCondition[baseData.Length];
            // The shuffle runs on a copy so the caller's array is not reordered.
            Array.Copy(baseData, tmp, baseData.Length);

            for (int i = 0; i < filterCount; i++)
            {
                // Partial Fisher–Yates shuffle: the int overload of Range excludes its upper
                // bound, so index lies in [i, Length-1]. After step i, the first i+1 slots hold a
                // uniform draw without repeats. With 4 units and filterCount 2, only two swaps
                // happen.
                int index = UnityEngine.Random.Range(i, tmp.Length);
                CharacterUnitCondition work = tmp[i];
                tmp[i] = tmp[index];
                tmp[index] = work;
            }

            // 結果をまとめる
            for (int j = 0; j < filterCount; j++)
            {
                outData[j] = tmp[j];
            }
        }

        //--------------------------------------------------
        // 攻撃力でフィルター(攻撃力高い順)
        //--------------------------------------------------
        public static void AtkFilterDescending(
            CharacterUnitCondition[] baseData,
            out CharacterUnitCondition[] outData,
            int filterCount)
        {
            if (baseData.Length < filterCount)
            {
                filterCount = baseData.Length;
            }


            outData = new CharacterUnitCondition[filterCount];
            CharacterUnitCondition[] sorted;
            // The helper returns a new sorted copy, and the first filterCount entries are taken
            // from it.
            AtkSortDescending(baseData, out sorted);

            // 結果をまとめる
            for (int i = 0; i < filterCount; i++)
            {
                outData[i] = sorted[i];
            }
        }

        //--------------------------------------------------
        // 攻撃力でソート
        //--------------------------------------------------
        private static void AtkSortDescending(
            CharacterUnitCondition[] baseData,
            out CharacterUnitCondition[] outData)
        {
            outData = new CharacterUnitCondition[baseData.Length];
            Array.Copy(baseData, outData, baseData.Length);

            // The comparison b - a puts higher Attack first. For Attack 30 against 10 it gives
            // -20, so 30 sorts before 10. Array.Sort is not stable, so units with equal Attack may
            // come out in any order.
            Array.Sort(outData, (a, b) => b.Attack - a.Attack);
        }

    }
}
