/*
 * Groups the three drop creators for a battle and runs their drops together each time an enemy is
 * attacked. IsFinished looks only at gold bamboo items still on the field.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class DropItemCreator : MonoBehaviour
    {
        [SerializeField]
        private BattleAdvCreator advCreator = null;

        [SerializeField]
        private DropGoldBambooCreator goldBambooCreator = null;

        [SerializeField]
        private DropResumeCreator dropResumeCreator = null;

        public BattleAdvCreator AdvCreator { get { return advCreator; } }

        public DropGoldBambooCreator GoldBambooCreator { get { return goldBambooCreator; } }

        public void DestroyAllItem()
        {
            advCreator.DestroyAllIcons();
        }

        public void InitDropItemCondition()
        {
            // Resets the per-battle drop counters so the maximum limits apply anew.
            advCreator.DroppedCount = 0;
            goldBambooCreator.DroppedCount = 0;
        }

        public bool IsFinished()
        {
            return (goldBambooCreator.FieldDropItemCount <= 0);
        }

        public void LotteryDropItemOnAttack(UnityEngine.Vector3 dropEnemyPos)
        {
            // ドロップ決定したらレジューム付与
            SingletonMonoBehaviour<GachaTicketHolder>.Instance.TemporaryNormalTicketsCount
                += (SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode) ? 2 : 1;

            dropResumeCreator.CreateDropResume(dropEnemyPos);

            if (advCreator.AdvDropLottery())
            {
                advCreator.CreateAdv(dropEnemyPos);
            }

            if (goldBambooCreator.DropLottery())
            {
                goldBambooCreator.CreateGoldBamboo(dropEnemyPos);
            }
        }

        public void SetAdvDelegate(Action func)
        {
            advCreator.SetAdvDelegate(func);
        }

    }
}
