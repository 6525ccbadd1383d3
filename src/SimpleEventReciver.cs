/*
 * Turns a call to ReciveEvent into a UnityEvent invocation, then optionally removes listeners and
 * deactivates its own GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LORBEVIA
{
    public class SimpleEventReciver : MonoBehaviour
    {
        [SerializeField]
        /// <summary>
        /// オンにされたらイベント発動後に非アクティブ化するかどうか
        /// </summary>
        private bool isAutoDeactive = true;

        /// <summary>
        /// When true, listeners added from code are cleared after each call; UnityEvent's
        /// RemoveAllListeners leaves listeners set in the inspector in place, so those fire again
        /// on a later call.
        /// </summary>
        [SerializeField]
        /// <summary>
        /// イベントを送りきったらリスナーをすべて剥がすかどうか
        /// </summary>
        private bool isRemoveListenerOnEvent = true;

        /// <summary>
        /// イベント接続口
        /// </summary>
        public UnityEvent OnEventRecieved;

        /// <summary>
        /// イベント受付開始
        /// </summary>
        public void ReciveEvent()
        {
            // 受信時
            OnEventRecieved.Invoke();

            // リスナーの削除
            if (isRemoveListenerOnEvent)
                OnEventRecieved.RemoveAllListeners();

            // 自動非アクティブ化
            if (isAutoDeactive)
                gameObject.SetActive(false);
        }
    }
}
