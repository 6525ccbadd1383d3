/*
 * Debug-only label that shows the build revision, the build date and whether the develop or master
 * server is in use. Outside debug builds, or when no build information loads, the object destroys
 * itself.
 */
namespace LORBEVIA 
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Text;

	/// <summary>
	/// ビルドスタンプ表示用
	/// </summary>
	public class BuildTimeStampDrawer : MonoBehaviour
	{
		/// <summary>
		/// テキスト
		/// </summary>
		private Text text;

		// Called from Unity.
		void Start()
		{
			if (Debug.isDebugBuild == false){
				Destroy(gameObject);
				return;
			}

			text = GetComponent<Text>();

			BuildInformation buildInfo = BuildInformation.Load();
			if (buildInfo == null) {
				Destroy(gameObject);
				return;
			}

			// Three lines, each ending in a line break.
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("Revision : " + buildInfo.revision);
			builder.AppendLine("Build : " + buildInfo.date);

			builder.AppendLine("Server : " + (ServerConnectionHandler.IsDevelopServer() ? "DEVELOP" : "MASTER") );


			text.text = builder.ToString();
		}
	}
}
