/*
 * Fills a Text once at Start with device model, name, type, unique identifier, OS and app version,
 * then a line naming the platform as Android, iPhone or neither.
 */
using UnityEngine;
using UnityEngine.UI;


namespace LORBEVIA
{
	/// <summary>
	/// ShowSystemInfo.
	/// </summary>
	public class ShowSystemInfo : MonoBehaviour
	{
		[SerializeField]
		private Text text;

		// Use this for initialization
		private void Start()
		{
			// Emptied first since each following line appends to whatever the Text held.
			this.text.text = string.Empty;

			this.text.text += "deviceModel / デバイスのモデル : " + SystemInfo.deviceModel + "\n";
			this.text.text += "deviceName / デバイス名 : " + SystemInfo.deviceName + "\n";
			this.text.text += "deviceType / デバイスのタイプ : " + SystemInfo.deviceType + "\n";
			this.text.text += "deviceUniqueIdentifier / 一意のデバイス識別子 : " + SystemInfo.deviceUniqueIdentifier + "\n";
			this.text.text += "operatingSystem / OS 名とバージョン : " + SystemInfo.operatingSystem + "\n";
			this.text.text += "version / アプリケーションのバージョン番号 : " + Application.version + "\n";

			// Editor and desktop runs match neither check and fall to the last branch.
			if (Application.platform == RuntimePlatform.Android)
			{
				// Androidだったら.
				this.text.text += "platform is Android \n";
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// iPhoneだったら.
				this.text.text += "platform is IPhone \n";
			}
			else
			{
				// AndroidでもiPhoneでもなかったら.
				this.text.text += "platform is not Android and IPhone \n";
			}
		}
	}
}
