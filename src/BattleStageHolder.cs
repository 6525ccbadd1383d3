/*
 * Holds the currently selected StageData in a singleton, looking it up by area, stage number and
 * re-air flag in the serialized stage list. It raises OnStageChanged whenever a stage is assigned.
 */
using UnityEngine;

namespace LORBEVIA
{
    //ステージデータを一時保持するクラス
    public class BattleStageHolder : SingletonMonoBehaviour<BattleStageHolder>
    {
        public System.Action OnStageChanged;
        [SerializeField]
        public StageDataList stageDataList;
        [SerializeField]
        private StageClearRewardDataList clearRewardList;
        
        private StageData stage;

        public bool IsFrontStage()
        {
            if (stage == null)
            {
                // With no stage set yet, the stage counts as a front stage.
                return true;
            }
            return !stage.isReAir;
        }
        
        public void SetStage(int areaNo, int stageNo, bool isReAir)
        {
            
            // List.Find returns the first entry matching all three keys, or null.
            StageData stageInfo = stageDataList.list.Find(delegate (StageData element)
            {
                return (element.areaNo == areaNo && element.stageNo == stageNo && element.isReAir == isReAir);
            });

            if (stageInfo == null)
            {
                Utility.DebugLogAssertion("Not found stageData. AreaNo: " + areaNo);
                // An unknown key logs an assertion and keeps the previous stage, without raising
                // OnStageChanged.
                return;
            }
            
            SetStage(stageInfo);
        }

        public void SetStage(StageData data)
        {
            
            stage = data;
            
            if (OnStageChanged != null)
            {
                OnStageChanged();
            }
        }
        
        public StageData GetCurrentStageinfo()
        {
            return stage;
        }
        
    }
}
