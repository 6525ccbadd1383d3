/*
 * Holds one gacha draw's results across scenes as a singleton. SetResult stores the drawn lots and
 * results, then builds a queue of unit lots that the result presentation reads front to back
 * through GetProduct and RemoveProduct. Lots whose unitID equals IgnoreUnitID stay in LotData but
 * are left out of the queue, so LotteryCount can be larger than the queue length.
 * IsPlayingResultProduct and the two total-attack values are plain shared state that this class
 * only stores for its callers.
 */
using System.Collections.Generic;

namespace LORBEVIA
{
    public class GachaResultHolder : SingletonMonoBehaviour<GachaResultHolder>
    {
        #region consts

        /// <summary>
        /// Lots with this unitID are not units, so they are skipped when the queue is built.
        /// </summary>
        static readonly string IgnoreUnitID = "Unit00000";

        #endregion

        #region variables

        // ガチャの結果情報.
        GachaLotData[] lotData;
        GachaResultData[] getData;

        // ガチャを引いた回数.
        int lotteryCount;

        /// <summary>
        /// Queue of unit lots still to be shown, with the next one at index 0.
        /// </summary>
        List<GachaLotData> gachaCharacterList = new List<GachaLotData>();

        bool isPlayingResultProduct = false;

        int previousTotalAtk;
        int currentTotalAtk;

        #endregion

        #region function

        public int LotteryCount { get { return lotteryCount; } }
        public GachaLotData[] LotData { get { return lotData; } }
        public GachaResultData[] ResultData { get { return getData; } }

        public int PreviousTotalAtk { get { return previousTotalAtk; } set { previousTotalAtk = value; } }
        public int CurrentTotalAtk { get { return currentTotalAtk; } set { currentTotalAtk = value; } }



        /// <summary>
        /// ガチャ結果を設定.
        /// </summary>
        /// <param name="lotData"></param>
        /// <param name="getData"></param>
        public void SetResult( GachaLotData[] lotData, GachaResultData[] getData ) {
            // The count comes from lotData, so a draw of 10 where 3 lots are non-units still
            // reports 10.
            lotteryCount = lotData.Length;
            this.lotData = lotData;
            this.getData = getData;

            // Rebuilding here clears any entries left from an earlier draw before the new ones are
            // queued.
            CreateResultViewData();
        }

        /// <summary>
        /// 表示すべきユニットが存在しているかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsExistUnitData() {
            return ( gachaCharacterList.Count > 0 );
        }

        /// <summary>
        /// 生成されたオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        public GachaLotData GetProduct() {
            // Returns null when the queue is empty. The entry stays in place until RemoveProduct
            // is called.
            if( gachaCharacterList.Count <= 0 ) { return null; }

            return gachaCharacterList[0];
        }

        /// <summary>
        /// 生成オブジェクト情報を削除
        /// </summary>
        public void RemoveProduct() {
            if( gachaCharacterList.Count <= 0 ) { return; }

            gachaCharacterList.RemoveAt( 0 );
        }

        /// <summary>
        /// 生成オブジェクト情報を削除
        /// </summary>
        public void RemoveAllProducts() {
            if( gachaCharacterList.Count <= 0 ) { return; }

            gachaCharacterList.Clear();
        }


        public bool IsPlayingResultProduct { get { return isPlayingResultProduct; } set { isPlayingResultProduct = value; } }

        #endregion

        #region private function

        /// <summary>
        /// 結果演出に必要なデータを作成
        /// </summary>
        void CreateResultViewData() {
            gachaCharacterList.Clear();
            // Keeps draw order, so lots [A, ignored, B] give a queue of [A, B].
            foreach( var it in lotData ) {
                // ユニット以外を排除
                if( it.unitID == IgnoreUnitID ) { continue; }

                gachaCharacterList.Add( it );
            }
        }

        #endregion
    }
}
