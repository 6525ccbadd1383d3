using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// ツイートを実行するヘルプページで使用
	/// メッセージと共にタグを提示
	/// </summary>
	public class RunHelpTweet : MonoBehaviour
	{
		/// <summary>
		/// ツイートに使うメッセージキー
		/// </summary>
		[SerializeField]
		private string messageKey;

		/// <summary>
		/// 実行中
		/// </summary>
		private bool isRunning = false;

		/// <summary>
		/// ツイートの送信
		/// </summary>
		public void Run()
		{
			if (string.IsNullOrEmpty(messageKey))
			{
				return;
			}

			string msg = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText(messageKey);
			msg += "\n\n";
			msg += SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("HelpTweetMsgHashTag");

			StartCoroutine(Send(msg));
		}

		/// <summary>
		/// ツイートの送信処理
		/// </summary>
		/// <returns>コルーチン用列挙値</returns>
		private IEnumerator Send(string msg)
		{
			if (isRunning)
			{
				yield break;
			}
			isRunning = true;

			// ツイート
			Application.OpenURL("http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(msg));

			isRunning = false;
		}
	}
}
