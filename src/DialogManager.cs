/*
 * Creates dialogs from four prefabs under a shared parent, fills them from a DialogElement and
 * tracks them in a list so they can be closed together. Each Create method follows the same order:
 * it blocks input through InteractableCanvasController if one exists, instantiates, calls
 * SetElement, registers the dialog and shows the back panel. It then starts a coroutine that
 * unblocks input after 0.1 seconds. Dialogs leave the list through RemoveDialog when a button is
 * pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    /// <summary>
    /// Header, body and position default to empty or zero, so a partly filled element still yields
    /// blank text at the parent's origin.
    /// </summary>
    [System.Serializable]
    public class DialogElement
    {
        public string header = string.Empty;
        [Multiline]
        public string body = string.Empty;
        public Vector3 pos = Vector3.zero;

        //数値／ボタンIndex
        public System.Action<int> callback;
    }

    public class DialogManager : SingletonMonoBehaviour<DialogManager>
    {
        [SerializeField]
        private GameObject commonDialog;
        [SerializeField]
        private GameObject singleDialog;
        [SerializeField]
        private GameObject itemScrollDialog;
        [SerializeField]
        private GameObject okCloseDialog;
        
        [SerializeField]
        private GameObject backPanel;
        [SerializeField]
        private Transform parent;

        /// <summary>
        /// Open dialogs in creation order. Unity's null check in CloseAllDialog skips entries whose
        /// objects were destroyed.
        /// </summary>
        private List<CommonDialogSetter> dialogList = new List<CommonDialogSetter>();

        /// <summary>
        /// Every dialog calls this on a button press, which hides the back panel whether or not
        /// other dialogs are still open.
        /// </summary>
        public void OnClicked()
        {
            // ボタン押したら元に戻す
            backPanel.SetActive(false);
        }

        public void CloseAllDialog()
        {
            // The loop runs from the end because each OnClicked calls RemoveDialog, which shrinks
            // the list during the loop. Each dialog receives index 0 and so runs its callback.
            for (int i = dialogList.Count - 1; i >= 0; i--)
            {
                var dialog = dialogList[i];
                if (dialog != null)
                {
                    dialog.OnClicked(0);
                }
            } 
            
            // Clears whatever is left, such as entries for destroyed dialogs.
            dialogList.Clear();
        }

        public void RemoveDialog(CommonDialogSetter dialog)
        {
            dialogList.Remove(dialog);
        }
        //メッセージダイアログ
        //その他の挙動のダイアログを生成する場合は、CreateCommonDialogを使用する
        public void CreateMessageDialog(DialogElement element)
        {
            if (SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance == false)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading(true);
            }

            //Dialogを生成する
            GameObject obj = GameObject.Instantiate<GameObject>(singleDialog, parent, false);
            // The singleDialog prefab needs a CommonDialogSetter; instantiating with
            // worldPositionStays false keeps its local layout under parent.
            var script = obj.GetComponent<CommonDialogSetter>();
            //パラメータをセット
            script.SetElement(element, this);
            dialogList.Add(script);
            // ダイアログの後ろのパネルを表示
            backPanel.gameObject.SetActive(true);
            StartCoroutine(WaitInteractableCanvasDisable());
        }

        //dialogPrefab = nullならコモンダイアログが表示される
        public GameObject CreateCommonDialog(DialogElement element, GameObject dialogPrefab = null)
        {
            if (SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance == false)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading(true);
            }

            // A null prefab falls back to the common dialog; a custom prefab must carry a
            // CommonDialogSetter.
            if (dialogPrefab == null)
            {
                dialogPrefab = commonDialog;
            }
            //Dialogを生成する
            GameObject obj = GameObject.Instantiate<GameObject>(dialogPrefab, parent, false);
            var script = obj.GetComponent<CommonDialogSetter>();
            //パラメータをセット
            script.SetElement(element, this);
            dialogList.Add(script);
            // ダイアログの後ろのパネルを表示
            backPanel.gameObject.SetActive(true);
            StartCoroutine(WaitInteractableCanvasDisable());
            // Returns the root GameObject, not the setter.
            return obj;
        }

        public GameObject CreateOkCloseDialog(DialogElement element)
        {
            if (SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance == false)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading(true);
            }
            //Dialogを生成する
            GameObject obj = GameObject.Instantiate<GameObject>(okCloseDialog, parent, false);
            var script = obj.GetComponent<CommonDialogSetter>();
            //パラメータをセット
            script.SetElement(element, this);
            dialogList.Add(script);
            // ダイアログの後ろのパネルを表示
            backPanel.gameObject.SetActive(true);
            StartCoroutine(WaitInteractableCanvasDisable());
            return obj;
        }
        
        public ScrollDialogSetter CreateItemScrollDialog(DialogElement element)
        {
            if (SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance == false)
            {
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading(true);
            }

            //Dialogを生成する
            GameObject obj = GameObject.Instantiate<GameObject>(itemScrollDialog, parent, false);
            // ScrollDialogSetter derives from CommonDialogSetter, so it can be stored in
            // dialogList and receives the same SetElement call.
            var script = obj.GetComponent<ScrollDialogSetter>();
            //パラメータをセット
            script.SetElement(element, this);
            dialogList.Add(script);
            // ダイアログの後ろのパネルを表示
            backPanel.gameObject.SetActive(true);
            StartCoroutine(WaitInteractableCanvasDisable());
            return script;
        }

        /// <summary>
        /// Waits 0.1 s of unscaled time, so it still finishes when Time.timeScale is 0, then lifts
        /// the loading block. Without a controller it ends at once.
        /// </summary>
        IEnumerator WaitInteractableCanvasDisable()
        {
            if (SingletonMonoBehaviour<InteractableCanvasController>.IsNullInstance == false)
            {
                yield return new WaitForSecondsRealtime(0.1f);
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.SceneLoading(false);
            }
        }
    }
}
