/*
 * Keeps the runtime battle state in a singleton: the active flag, the current BattleManager and
 * the result-sent flag. It also reads the saved battle record through GameData's save manager.
 * StartBattle and FinishBattle both discard that saved record, so SetStageData and
 * IsExistsBattleData see it only before a battle starts.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class BattleConditionHolder : SingletonMonoBehaviour<BattleConditionHolder>
    {
        private bool isOnBattle;
        private bool isSendResult;
        private BattleManager battleManager;
        
        public bool IsOnBattle
        {
            get { return isOnBattle; }
        }

        public BattleManager Manager
        {
            get { return battleManager; }
        }
        public bool IsSendResult
        {
            get { return isSendResult; }
            set { isSendResult = value; }
        }

        public bool IsExistsBattleData()
        {
            // Reads the flag from the save record, not the runtime isOnBattle field.
            return GetBattleData().isOnBattle;
        }
        
        public BattleSaveData GetBattleData()
        {
            SaveLoadManager saveLoader = GameData.Instance.GetSaveLoadManager();
            return saveLoader.GetSaveData.battleSaveData;
        }

        public void SetStageData()
        {
            var data = GetBattleData();
            if (data.isOnBattle)
            {
                // Restores the stage from the saved area, stage number and re-air flag. With no
                // saved battle, the current stage stays as it is.
                BattleStageHolder.Instance.SetStage(data.areaNo, data.stageNo, data.isReAir);
            }
        }

        public void DisposeBattleData()
        {
            var data = GetBattleData();
            data.DisposeData();
        }

        public void StartBattle(BattleManager manager,bool isContinue, bool isResume = false)
        {
            this.battleManager = manager;
            isOnBattle = true;
            
            // A resumed battle keeps the existing result-sent flag, while a new battle clears it.
            if (!isResume)
            {
                isSendResult = false;
            }
            
            DisposeBattleData();
        }

        public void SetBattleResultSendFlag()
        {
            isSendResult = true;
        }

        public void FinishBattle()
        {
            this.battleManager = null;
            isOnBattle = false;
            isSendResult = false;
            DisposeBattleData();
        }
    }
}
