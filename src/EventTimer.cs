/*
 * Fires OnTimerFinished once after the delay given to StartTimer, using Unity's Invoke by method
 * name. StopTimer or the first firing sets a flag that is never reset, so later StartTimer calls
 * invoke nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class EventTimer : MonoBehaviour
    {
        private bool isEventFinished = false;

        public UnityEvent OnTimerFinished;
        
        public void StartTimer(float eventWaitTime)
        {
            Invoke("DoEvent", eventWaitTime);
        }

        public void StopTimer()
        {
            CancelInvoke("DoEvent");
            isEventFinished = true;
        }

        //タイマーが終わるとイベントが発動してしまうので、発動後はInvokeをキャンセルする
        public void DoEvent()
        {
            if (isEventFinished)
            {
                return;
            }
            OnTimerFinished.Invoke();
            CancelInvoke("DoEvent");
            isEventFinished = true;
        }

        private void OnDestroy()
        {
            CancelInvoke("DoEvent");
        }
    }
}
