/*
 * Lets only one registered button be held at a time. On Start it walks its own hierarchy and gives
 * every Button an ExclusiveButtonTrigger wired to OnTouchDown and OnTouchUp. It also adds each
 * Button to the ExclusiveButtonHolder set, which all adapters share. When a pointer presses an
 * interactable button while no press is held, every other button in the set is made
 * non-interactable and that pointer's id is stored. Releasing that same pointer turns the buttons
 * back on, and OnDestroy unregisters the hierarchy and restores the buttons if a press was still
 * held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LORBEVIA
{
    /// <summary>
    /// ボタンを一つだけギリギリ押せるようにするコンポーネント
    /// 
    ///  マルチタップ時にボタンが二回押されないようにするためのもの
    ///  マルチタップ時にボタン上で「指を付けたままスライドさせる」を行うと
    ///  OnPointerDown/OnPointerUp/OnClick/OnDrag などが
    ///  連続的かつ不規則なタイミングで起きる
    ///  Unity というかEventSystem、標準機能だけではうまくハンドリングできないので、
    ///  特定ボタン上でタッチ状態にあるとき、他のボタンをタッチさせないようにするための処置
    /// </summary>
    public class ExclusiveButtonAdapter : MonoBehaviour
    {
        /// <summary>
        /// int.MinValue means no press is held (no pointer has that id; the mouse's left button is
        /// -1); otherwise it is the pointer id that owns the current press, so only that pointer's
        /// release ends the lock.
        /// </summary>
        int selectButtonPointerId = int.MinValue;
        /// <summary>
        /// Buttons that were already non-interactable when the lock began, so the release leaves
        /// them off; only the keys are read.
        /// </summary>
        Dictionary<Button, bool> ignoreList = new Dictionary<Button, bool>();

        #region AddOrRemoveEvent
        void AddEvent(Transform trans)
        {
            var button = trans.GetComponent<Button>();
            if (button != null)
            {
                AddButton(button);
            }
            foreach (Transform child in trans)
            {
                AddEvent(child);
            }
        }
        void RemoveEvent(Transform trans)
        {
            var button = trans.GetComponent<Button>();
            if (button != null)
            {
                RemoveButton(button);
            }
            foreach (Transform child in trans)
            {
                RemoveEvent(child);
            }
        }

        public void AddButton(Button button)
        {
            var trigger = button.gameObject.AddComponent<ExclusiveButtonTrigger>();
            trigger.onPointerDown += OnTouchDown;
            trigger.onPointerUp += OnTouchUp;
            ExclusiveButtonHolder.Instance.Buttons.Add(button);
        }

        public void RemoveButton(Button button)
        {
            var trigger = button.gameObject.GetComponent<ExclusiveButtonTrigger>();
            if (trigger)
            {
                Destroy(trigger);
            }
            // Skips the shared set when ExclusiveButtonHolder.IsNullInstance is true.
            if(!ExclusiveButtonHolder.IsNullInstance)
            {
                ExclusiveButtonHolder.Instance.Buttons.Remove(button);
            }
        }
        #endregion

        void Start()
        {
            AddEvent(transform);
        }

        void OnDestroy()
        {
            RemoveEvent(transform);
            if (selectButtonPointerId != int.MinValue)
            {
                //押下中に破棄された場合は他のボタンの操作を戻す
                ResetInteractableState();
            }
        }

        public void OnTouchDown(PointerEventData eventData)
        {
            if (eventData.selectedObject == null)
            {
                return;
            }

            var button = eventData.selectedObject.GetComponent<Button>();
            //Buttonがない、または押せないなら戻る
            if (button == null || !button.interactable)
            {
                return;
            }

            // A second finger is ignored while a press is held, so the first pointer keeps the
            // lock.
            if (selectButtonPointerId != int.MinValue)
            {
                return;
            }

            // Clear runs before the loop and Buttons is a HashSet, so Add never meets a duplicate
            // key. Example: with A, B and C registered and C already off, pressing A turns B and C
            // off and records C; releasing turns A and B on and leaves C off.
            ignoreList.Clear();

            //マルチポインターで二回操作を防ぐためタッチされたら他のボタンの操作をとめる
            foreach (var b in ExclusiveButtonHolder.Instance.Buttons)
            {
                if (b.gameObject.Equals(eventData.selectedObject))
                {
                    continue;
                }
                if (!b.interactable)
                {
                    ignoreList.Add(b, true);
                }
                b.interactable = false;
            }
            selectButtonPointerId = eventData.pointerId;
        }

        public void OnTouchUp(PointerEventData eventData)
        {
            // Releases from other pointers are ignored, so a second finger lifting does not end
            // the first finger's lock.
            if (eventData.pointerId != selectButtonPointerId)
            {
                return;
            }

            //ONにもどす
            ResetInteractableState();
            selectButtonPointerId = int.MinValue;
        }

        void ResetInteractableState()
        {
            foreach (var b in ExclusiveButtonHolder.Instance.Buttons)
            {
                if (!ignoreList.ContainsKey(b))
                {
                    b.interactable = true;
                }
            }
        }
    }
}
