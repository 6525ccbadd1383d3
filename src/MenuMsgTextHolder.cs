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
            foreach (MenuMsgText menuMSgText in menuMsgTextList.list)
            {
                if (menuMSgText.importName.Equals(importName))
                {
                    return menuMSgText.msgText;
                }
            }
            return null;
        }
    }
}
