/*
 * Singleton that reports ticket counts and notifies listeners when they change. The held normal
 * and paid counts are read live from GameData on every access. The temporary and reward counts are
 * stored here, and each of their setters fires onTicketCountUpdate, even when the value is
 * unchanged.
 */
using System;

namespace LORBEVIA
{
    public class GachaTicketHolder : SingletonMonoBehaviour<GachaTicketHolder>
    {
        int temporaryNormalTicketCount;
        int temporaryPaidTicketCount;
        int rewardNormalTicketCount;
        int rewardPaidTicketCount;

        /// <summary>
        /// チケット数に変更が生じたときに発行されます
        /// </summary>
        public Action onTicketCountUpdate;

        /// <summary>
        /// ノーマルチケットの所持数
        /// </summary>
        public int NormalTicketCount { get { return SingletonMonoBehaviour<GameData>.Instance.GetItemResumeCount(); } }

        /// <summary>
        /// ゴールドチケットの所持数
        /// </summary>
        public int PaidTicketCount { get { return SingletonMonoBehaviour<GameData>.Instance.GetItemGoldCount(); } }

        public int TemporaryNormalTicketsCount { get { return temporaryNormalTicketCount; } set { temporaryNormalTicketCount = value; OnTicketCountUpdate(); } }
        public int TemporaryPaidTicketCount { get { return temporaryPaidTicketCount; } set { temporaryPaidTicketCount = value; OnTicketCountUpdate(); } }
        public int RewardNormalTicketCount { get { return rewardNormalTicketCount; } set { rewardNormalTicketCount = value; OnTicketCountUpdate(); } }
        public int RewardPaidTicketCount { get { return rewardPaidTicketCount; } set { rewardPaidTicketCount = value; OnTicketCountUpdate(); } }

        public void TicketCountUpdate() {
            OnTicketCountUpdate();
        }

        /// <summary>
        /// The fields are written directly so that listeners are notified once instead of four
        /// times.
        /// </summary>
        public void ResetTemporaryData() {
            temporaryNormalTicketCount = 0;
            temporaryPaidTicketCount = 0;
            rewardNormalTicketCount = 0;
            rewardPaidTicketCount = 0;

            TicketCountUpdate();
        }

        /// <summary>
        /// Unity calls this in the editor when inspector values change, so listeners refresh while
        /// editing.
        /// </summary>
        void OnValidate() {
            OnTicketCountUpdate();
        }

        void OnTicketCountUpdate() {
            // With no subscribers the delegate is null, and nothing is invoked.
            if( onTicketCountUpdate != null ) onTicketCountUpdate();
        }
    }
}
