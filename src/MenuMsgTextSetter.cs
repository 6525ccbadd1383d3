/*
 * On Start, fills this object's Text with the message stored under importName in
 * MenuMsgTextHolder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    [RequireComponent( typeof( Text ) )]
    public class MenuMsgTextSetter : MonoBehaviour
    {
        /// <summary>
        /// インポートファイル内の使用したいテキストのTag
        /// </summary>
        [SerializeField]
        string importName;

        //--------

        // Use this for initialization
        void Start() {
            // If the holder is absent, the Text keeps whatever it had in the scene.
            if( SingletonMonoBehaviour<MenuMsgTextHolder>.IsNullInstance ) { return; }

            var text = GetComponent<Text>();
            text.text = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( importName );
        }
    }
}
