/*
 * Answers unlock and clear questions from the server stage statuses in the save data. An area
 * counts as unlocked by its stage 1, and the re-air flag makes each stage test stricter by also
 * excluding the Open status.
 */
using System.Collections.Generic;
using UnityEngine;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
    public class UnlockFlagChecker : MonoBehaviour
    {
        public bool IsAreaUnlocked(int areaNo)
        {
            List<ServerDataBaseFormat.StageData> serverStageDatas = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.serverDataStages;
            if(serverStageDatas != null) {
                foreach(var serverStageData in serverStageDatas) {
                    if(serverStageData.area_id == areaNo && serverStageData.stage_id == 1) {
                        // The first stage 1 entry for the area decides; if there is no such entry
                        // or no list, the area counts as locked.
                        return serverStageData.status != (int)StageStatus.Locked;
                    }
                }
            }

            return false;
        }

        public bool IsStageUnlocked(ServerDataBaseFormat.StageData serverStageData, bool isReAir)
        {
            if(isReAir) {
                // In re-air mode Open also counts as locked; otherwise only Locked does.
                return serverStageData.status != (int)StageStatus.Locked && serverStageData.status != (int)StageStatus.Open;
            }
            else {
                return serverStageData.status != (int)StageStatus.Locked;
            }
        }

        public bool IsStageCleared(ServerDataBaseFormat.StageData serverStageData, bool isReAir)
        {
            if(isReAir) {
                // リエアの場合はクリア後は常にCleared。
                return serverStageData.status == (int)StageStatus.Cleared;
            }
            else {
                // Outside re-air mode, any status other than Locked or Open counts as cleared.
                return serverStageData.status != (int)StageStatus.Locked && serverStageData.status != (int)StageStatus.Open;
            }
        }
    }
}
