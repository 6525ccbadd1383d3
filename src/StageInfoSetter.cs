/*
 * Passes the stage data assigned in the inspector to the shared battle stage holder when SetInfo
 * is called.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class StageInfoSetter : MonoBehaviour
    {
        [SerializeField]
        private StageData stageData;

        public void SetInfo()
        {
            // メニューに飛ばす前に値を保存しておく。
            SingletonMonoBehaviour<BattleStageHolder>.Instance.SetStage(stageData);
        }
    }
}
