/*
 * Singleton holding the frame-rate display toggle that FPSDrawer reads. The toggle is flipped from
 * a small IMGUI window registered with IMGUIWindowOwner at Start. Outside debug builds the object
 * destroys itself.
 */
namespace LORBEVIA {
	using UnityEngine;

	/// <summary>
	/// デバッグのスイッチ管理
	/// </summary>
	public class FreeDebugSwitch : SingletonMonoBehaviour<FreeDebugSwitch> {
		// フレームレート表示スイッチの状態値
		private bool isEnableDrawFPS = false;
		public bool IsEnableDrawFPS {
			get { return isEnableDrawFPS; }
			set { isEnableDrawFPS = value; }
		}

		// Called from Unity.
		void Start() {
			// The window is registered before the debug-build check runs.
			InitDebugWindow();
			if(Debug.isDebugBuild == false) {
				Destroy(gameObject);
				return;
			}
		}

		/// <summary>
		/// デバックウィンドウを初期化する
		/// </summary>
		private void InitDebugWindow() {
			IMGUIWindowOwner debugWindowOwner = SingletonMonoBehaviour<IMGUIWindowOwner>.Instance;
			// Unity object test: false when the owner is null or destroyed, in which case nothing
			// is registered.
			if(debugWindowOwner) {
				Vector2 screenSize = debugWindowOwner.GuiScreenSize;
				Vector2 delta = new Vector2(400.0f, 200.0f);
				Rect rect = new Rect(400.0f, 120, delta.x, delta.y);
				IMGUIWindowOwner.Entry entry =
					new IMGUIWindowOwner.Entry(rect, "FreeDebugSwitch", WindowCallback);
				debugWindowOwner.AddEntry(entry);
			}
		}

		/// <summary>
		/// ウィンドウコールバック関数
		/// </summary>
		/// <param name="windowID"></param>
		private void WindowCallback(int windowID) {
			// フレームレート表示切り替え
			if(GUILayout.Button("DrawFramesPerSecond")) {
				// Flips the same field that IsEnableDrawFPS returns, so FPSDrawer picks up the
				// change on its next frame.
				isEnableDrawFPS = !isEnableDrawFPS;
			}
			GUILayout.Label(string.Format("DrawFramesPerSecond: {0}", isEnableDrawFPS));

			// Called last so the whole window can be dragged without blocking the button.
			GUI.DragWindow();
		}
	}
}
