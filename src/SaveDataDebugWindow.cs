/*
 * Registers an IMGUI debug window with two buttons. Save writes the current save data, and Init
 * deletes the save and then calls Save on the same manager.
 */
namespace LORBEVIA 
{
	using UnityEngine;

	/// <summary>
	/// セーブデータ用のデバックウィンドウ
	/// </summary>
	public class SaveDataDebugWindow : MonoBehaviour
	{
		void Start() 
		{
			InitDebugWindow();
		}

		/// <summary>
		/// デバックウィンドウ初期化処理
		/// </summary>
		private void InitDebugWindow()
		{
			IMGUIWindowOwner debugWindowOwner = SingletonMonoBehaviour<IMGUIWindowOwner>.Instance;
			// Unity object test: nothing is registered when the window owner is null or destroyed.
			if(debugWindowOwner)
			{
				Vector2 screenSize = debugWindowOwner.GuiScreenSize;
				Vector2 delta = new Vector2 (400.0f, 200.0f);
				// Placed at the left edge, 320 units down, below the FreeDebugSwitch window's
				// area.
				Rect rect = new Rect( 0.0f, 320.0f, delta.x, delta.y );
				IMGUIWindowOwner.Entry entry = 
					new IMGUIWindowOwner.Entry( rect, "SaveData", WindowCallback);
				debugWindowOwner.AddEntry(entry);
			}
		}

		/// <summary>
		/// ウィンドウコールバック関数
		/// </summary>
		/// <param name="windowID"></param>
		private void WindowCallback(int windowID)
		{
			// 強制セーブ
			if (GUILayout.Button("Save")) {
				SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().SaveCurrentData();
			}

			// セーブの初期化
			if (GUILayout.Button("Init")) {
				SaveLoadManager saveLoadManager = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager();

				saveLoadManager.Delete();
				saveLoadManager.Save();
			}

			// Called last so the whole window can be dragged without blocking the buttons.
			GUI.DragWindow();
		}
	}
}
