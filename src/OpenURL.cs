/*
 * Opens external links and a prefilled support mail. Run opens the Android URL field. BootContact
 * builds a mailto link with a percent-encoded subject and body; the body carries the player's user
 * ID, OS, app version and device model for support.
 */
using System;
using System.Text;
using UnityEngine;

namespace LORBEVIA
{
    public class OpenURL : MonoBehaviour
    {
        // 開くURL
        [SerializeField]
        private string urlNameForIOS = string.Empty;

        [SerializeField]
        private string urlNameForAndroid = string.Empty;

        //=====================================================

        public string URLNameForIOS
        {
            set{ this.urlNameForIOS = value; }
            get{ return urlNameForIOS; }
        }

        public string URLNameForAndroid
        {
            set{ this.urlNameForAndroid = value; }
            get{ return urlNameForAndroid; }
        }

        //=====================================================

        public void Run()
        {
            string urlName = string.Empty;
            // Run reads only the Android field. When that field is empty, an empty string is
            // passed on to OpenURL.
            if (0 < this.urlNameForAndroid.Length)
            {
                urlName = this.urlNameForAndroid;
            }

            Application.OpenURL(urlName);
        }
        
        /// <summary>お問い合わせ</summary>
        public void BootContact()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("mailto:");
            
            builder.Append("support@contact-desk.example");

            builder.Append("?subject=");
            // EscapeDataString percent-encodes the subject as UTF-8, so the Japanese text survives
            // inside the link.
            builder.Append(System.Uri.EscapeDataString("【タケクエ】お問い合わせ"));

            builder.Append("&body=");
            this.createBody(builder);
            
            Application.OpenURL(builder.ToString());
        }
        
        private void createBody(StringBuilder builder)
        {
            // Requires GameData's save data to be loaded, since the user ID is taken from it.
            var saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;

            StringBuilder embedText = new StringBuilder();
            embedText.Append("【お問い合わせ内容】");
            embedText.Append("\n\n");
            embedText.Append("（お問い合わせ内容をご記入ください）");
            embedText.Append("\n\n");
            embedText.Append("----- 以下は編集せずにそのまま送信してください -----\n");
            embedText.Append("UserID : ");
            embedText.Append(saveData.serverDataUser.user_id);
            embedText.Append("\n");

            embedText.Append("OS : ");
            embedText.Append(SystemInfo.operatingSystem);
            embedText.Append("\n");

            embedText.Append("Version : ");
            embedText.Append(Application.version);
            embedText.Append("\n");

            embedText.Append("DeviceName : ");
            embedText.Append(SystemInfo.deviceModel);
            embedText.Append("\n");
            embedText.Append("----------------\n");
            
            // Encoding the whole body turns its \n line breaks into %0A, which mail apps read as
            // new lines.
            builder.Append(System.Uri.EscapeDataString(embedText.ToString()));
        }
    }
}
