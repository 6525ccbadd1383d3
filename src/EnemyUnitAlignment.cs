/*
 * Positions the enemy objects for the current stage according to how many enemies the stage has.
 * This happens once at Start and again whenever BattleStageHolder raises OnStageChanged. OnDestroy
 * unsubscribes, so the holder stops calling into this component after it is gone.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class EnemyUnitAlignment : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] enemyControllers = null;

        [SerializeField]
        private AlignmentData[] alignmentData = null;

        private void Start()
        {
            Alignment();

            SingletonMonoBehaviour<BattleStageHolder>.Instance.OnStageChanged += Alignment;
        }

        private void OnDestroy()
        {
            if (SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
            {
                return;
            }
            SingletonMonoBehaviour<BattleStageHolder>.Instance.OnStageChanged -= Alignment;
        }

        private void Alignment()
        {
            if (SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
            {
                Utility.DebugLogAssertion("BattleStageHolder is null.");
                return;
            }

            StageData data = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            int enemyCount = data.enemyData.Length;
            // Indexed by enemy count minus one: a stage with 3 enemies uses alignmentData[2]. The
            // loop follows that entry's positions, so enemyControllers needs at least as many
            // objects.
            AlignmentData alignment = alignmentData[enemyCount - 1];

            for (int i = 0; i < alignment.positions.Length; i++)
            {
                Vector3 pos = alignment.positions[i];
                enemyControllers[i].transform.position = pos;
            }
        }
    }
}
