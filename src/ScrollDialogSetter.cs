/*
 * Adds rows to a scrolling dialog's content area. A row is either a ready-made object or an item
 * row built from a prefab, with its icon and name looked up by item ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    /// <summary>
    /// スクロールするダイアログの生成用
    /// </summary>
    public class ScrollDialogSetter : CommonDialogSetter
    {
        [SerializeField]
        Transform contentsParent;

        [SerializeField]
        ItemIconDataList iconList;

        [SerializeField]
        GameObject itemContentsPrefab;

        public void AddContents( GameObject contents ) {
            // Passing false keeps the object's local position, rotation and scale relative to the
            // new parent.
            contents.transform.SetParent( contentsParent, false );
        }

        public void AddItem( string itemID, int count, string format = "{0} × {1}" ) {
            var contents = Instantiate( itemContentsPrefab, contentsParent, false );
            var itemIconData = iconList.GetIconData( itemID );

            contents.GetComponentInChildren<Image>().sprite = itemIconData.icon;
            // With the default format, a count of 3 shows the item name followed by " × 3".
            // GetComponentInChildren takes the first Image and the first Text found, the prefab
            // root included.
            contents.GetComponentInChildren<Text>().text = string.Format( format, itemIconData.itemName, count );
        }
    }
}
