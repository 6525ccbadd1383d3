/*
 * Switches between fever and normal visuals: starting fever hides the stage background object and
 * shows this object, and finishing does the reverse.
 */
using LORBEVIA;
using UnityEngine;

namespace LORBEVIA
{
    public class FeverTimeView : MonoBehaviour
    {
        [SerializeField]
        private BattleStageLoader stageLoader;

        public void StartFever()
        {
            stageLoader.BackGroundObj.SetActive(false);
            gameObject.SetActive(true);
        }

        public void FinishFever()
        {
            stageLoader.BackGroundObj.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
