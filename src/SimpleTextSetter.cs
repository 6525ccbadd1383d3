/*
 * Sets this object's Text once, on Start, to the message stored under bodyMsgKey in
 * MenuMsgTextHolder. Later key changes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class SimpleTextSetter : MonoBehaviour
    {
        [SerializeField]
        string bodyMsgKey = string.Empty;

        void Start() {
            var textObj = GetComponent<Text>();

            textObj.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( bodyMsgKey );
        }
    }
}
