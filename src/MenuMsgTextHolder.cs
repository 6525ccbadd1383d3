/*
 * Singleton that returns message texts by key from a serialized list.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class MenuMsgTextHolder : SingletonMonoBehaviour<MenuMsgTextHolder>
    {
        [SerializeField] private MenuMsgTextList menuMsgTextList;

        public MenuMsgTextList MsgTextList
        {
            get { return menuMsgTextList; }
        }

        public string GetMsgText(string importName)
        {
            // すごく効率悪いが、これで我慢する
            foreach (MenuMsgText menuMsgText in menuMsgTextList.list)
            {
                // Linear scan: the first entry whose importName matches exactly wins, and an
                // unknown key returns null.
                if (menuMsgText.importName.Equals(importName))
                {
                    return menuMsgText.msgText;
                }
            }
            return null;
        }
    }
}
