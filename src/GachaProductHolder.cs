/*
 * Base for gacha animation holders. The SetProduct hook does nothing by default, and
 * GetDischargedUnits fills a shared queue with the lot results so subclasses can consume them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA {
    public class GachaProductHolder : MonoBehaviour {
        protected Queue<GachaLotData> dischargedUnitQueue = new Queue<GachaLotData>();
        
        public virtual void SetProduct( GachaProductChanger product ) { }

        /// <summary>
        /// Appends and never clears, so calling this twice queues every lot twice.
        /// </summary>
        protected void GetDischargedUnits() {
            var lotData = SingletonMonoBehaviour<GachaResultHolder>.Instance.LotData;
            foreach (var l in lotData) {
                dischargedUnitQueue.Enqueue(l);
            }
        }
    }
}
