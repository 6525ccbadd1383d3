/*
 * A titled scroll window that reparents given objects into its content area. AddItem first looks
 * up the item's icon and name by ID, fills the first Image and Text found in the item, then adds
 * it. OnWindowOpened fires on every enable, and OnWindowClosed fires when OnClosed is called.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class ItemScrollWindow : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Transform contentsParent;
        [SerializeField]
        private ItemIconDataList iconList;

        public UnityEvent OnWindowOpened;
        public UnityEvent OnWindowClosed;

        public void SetTitleText(string title)
        {
            titleText.text = title;
        }

        public void AddContents(GameObject contents)
        {
            // Passing false keeps the contents' local layout relative to the new parent instead of
            // preserving their world position.
            contents.transform.SetParent(contentsParent, false);
        }

        public void AddItem(GameObject item, string itemID, int count, string format = "{0} × {1}")
        {
            ItemIconData data = iconList.GetIconData(itemID);
            item.GetComponentInChildren<Image>().sprite = data.icon;
            // With the default format, name "Potion" and count 3 become "Potion × 3".
            item.GetComponentInChildren<Text>().text = string.Format(format, data.itemName, count);
            AddContents(item);
        }

        public void OnClosed()
        {
            OnWindowClosed.Invoke();
        }

        private void OnEnable()
        {
            OnWindowOpened.Invoke();
        }
    }
}
