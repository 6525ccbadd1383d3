/*
 * Asset record holding one menu text string, empty by default.
 */
namespace LORBEVIA
{
	using UnityEngine;


	[CreateAssetMenu (menuName = "LORBEVIA/Data/MenuMsgText")]
	/// <summary>
	/// メニューで使用するテキストをオブジェクトファイルに格納しておき、ID指定でテキストを取得
	/// </summary>
	public class MenuMsgText : ImportableObjectBase  {
		public string msgText = string.Empty;

	}
}
