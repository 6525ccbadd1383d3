/*
 * Picks the scene for the gacha presentation from the highest rarity drawn and the number of
 * draws, then starts the scene change. The rarity table for the top rarity supplies a director
 * table for the draw size. A scene is chosen from it by weighted random, and normalScene is the
 * fallback when no table applies.
 */
using System.Linq;
using UnityEngine;

namespace LORBEVIA {
    public class GachaSceneSelector : MonoBehaviour {
        [System.Serializable]
        public class RarityTable {
            public CharacterPositionData position;
            public GachaDirectorTableData tableOnce;
            public GachaDirectorTableData tableTenth;
            public GachaDirectorTableData tableHundred;

            /// <summary>
            /// At 100 draws or more it returns the hundred table, at 10 to 99 the tenth table, and
            /// below that the single table; 10 draws uses tableTenth.
            /// </summary>
            public GachaDirectorTableData GetTable(int lotCount) {
                if (lotCount >= 100) {
                    return tableHundred;
                } else if (lotCount >= 10) {
                    return tableTenth;
                }

                return tableOnce;
            }
        }

        [SerializeField] [Header("通常演出")] private SceneList normalScene;
        [SerializeField] [Header("レアリティ毎の演出テーブル")] private RarityTable[] rarityTable;

        public void LoadGachaScene() {
            var scene = SelectScene();
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(scene);
        }

        private SceneList SelectScene() {
            if (rarityTable == null) {
                return normalScene;
            }

            var lotCount = SingletonMonoBehaviour<GachaResultHolder>.Instance.LotteryCount;
            var maxRarity = GetMaxRarity();

            var directorTable = SelectRarityTable(lotCount, maxRarity);

            // A null result means no rarity entry matched the top rarity, or that entry's table
            // for this draw count was unset.
            return (directorTable != null) ? LotSceneFromTable(directorTable) : normalScene;
        }

        /// <summary>
        /// Each entry takes a half-open slice [current, current + probability). With weights 30 and
        /// 70 and a denominator of 100, a roll of 45 misses [0,30) and picks the second entry.
        /// </summary>
        private SceneList LotSceneFromTable(GachaDirectorTableData table) {
            var denominator = table.CalcDenominator();
            // Unity's float Random.Range can return the maximum itself; such a roll matches no
            // slice and falls through to the last entry.
            var rand = Random.Range(0.0f, denominator);
            var current = 0.0f;
            foreach (var t in table.table) {
                if (current <= rand && rand < current + t.probability) {
                    return t.scene;
                }

                current += t.probability;
            }

            /* 振り分け値に問題があるとここに落ち着く. */
            return table.table.Last().scene;
        }

        /// <summary>
        /// Matches rarity exactly, so a top rarity with no entry falls back to the normal scene.
        /// </summary>
        private GachaDirectorTableData SelectRarityTable(int lotCount, int maxRarity) {
            foreach (var r in rarityTable) {
                if (r.position.rarity == maxRarity) {
                    return r.GetTable(lotCount);
                }
            }

            return null;
        }

        private int GetMaxRarity() {
            // Starts at 0, so an empty result gives rarity 0.
            var max = 0;
            var lotData = SingletonMonoBehaviour<GachaResultHolder>.Instance.ResultData;

            foreach (var l in lotData) {
                if (l.rarity > max) {
                    max = l.rarity;
                }
            }

            return max;
        }
    }
}
