using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// GameTimeScaleMonitor.
	/// </summary>
	public class GameTimeScaleMonitor : MonoBehaviour
	{
		/// <summary>
		/// 設定時間スケール配列.
		/// </summary>
		private static readonly float[] TIME_SCALES = new float[] { 0f, 0.5f, 1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f, 10f };

		/// <summary>
		/// 時間スケールのインデックス.
		/// </summary>
		private int index = 2;

		/// <summary>
		/// Raises the start event.
		/// </summary>
		private void Start()
		{
			// デバッグ用ウィンドウを追加.
			this.InitDebugWindow();

			// 時間スケールセット.
			SingletonMonoBehaviour<TimeScaleManager>.Instance.SetBaseTimeScale(GameTimeScaleMonitor.TIME_SCALES[this.index]);
		}

		/// <summary>
		/// Inits the debug window.
		/// </summary>
		private void InitDebugWindow()
		{
			IMGUIWindowOwner winOwner = SingletonMonoBehaviour<IMGUIWindowOwner>.Instance;

			if (winOwner)
			{
				Vector2 screenSize = winOwner.GuiScreenSize;

				Vector2 winSize = new Vector2(400.0f, 200.0f);
				Rect winRect = new Rect(0.0f, 120f, winSize.x, winSize.y);

				// ウィンドウエントリー.
				IMGUIWindowOwner.Entry entry = new IMGUIWindowOwner.Entry(winRect, "GameTimeScale", this.WindowCallback);
				
				winOwner.AddEntry(entry);
			}
		}

		/// <summary>
		/// Windows the callback.
		/// </summary>
		/// <param name="windowID">Window identifier.</param>
		private void WindowCallback(int windowID)
		{
			GUILayout.Label(string.Format("TimeScale: {0:f2}", SingletonMonoBehaviour<TimeScaleManager>.Instance.GetTimeScale()));

			// プラスボタン.
			if (GUILayout.Button(">>"))
			{
				this.ChangeTimeScale(1);
			}

			// マイナスボタン.
			if (GUILayout.Button("<<"))
			{
				this.ChangeTimeScale(-1);
			}

			GUI.DragWindow();
		}

		/// <summary>
		/// Changes the time scale.
		/// </summary>
		/// <param name="sign">Sign.</param>
		private void ChangeTimeScale(int sign)
		{
			this.index = (this.index + sign + GameTimeScaleMonitor.TIME_SCALES.Length) % GameTimeScaleMonitor.TIME_SCALES.Length;

			SingletonMonoBehaviour<TimeScaleManager>.Instance.SetBaseTimeScale(GameTimeScaleMonitor.TIME_SCALES[this.index]);
		}
	}
}
