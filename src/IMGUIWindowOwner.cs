/*
 * Draws a debug overlay with IMGUI in debug builds only, and destroys itself in any other build.
 * Each OnGUI draws a translucent label showing the gacha ad readiness, then a Debug button that
 * toggles the registered windows. Other code adds an Entry through AddEntry and keeps the returned
 * index, which is both its window ID and its key for GetEntry. Window and button drawing sits
 * between BeginDrawGUI and EndDrawGUI, which scale the reference resolution to the real screen and
 * then restore the GUI matrix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// IMGUIWindow を管理するクラス
    /// </summary>
    public class IMGUIWindowOwner : SingletonMonoBehaviour<IMGUIWindowOwner>
    {

        /// <summary>
        /// One window: its rect, which is written back after each draw so dragging sticks, plus its
        /// draw callback, title and visibility.
        /// </summary>
        public class Entry
        {
            public Rect rect;
            public GUI.WindowFunction func;
            public string name = string.Empty;
            public bool visible = true;

            public Entry(Rect rect, string name, GUI.WindowFunction func)
            {
                this.rect = rect;
                this.name = name;
                this.func = func;
            }
        }

        // GUIWindow を表示するか
        private bool visibleWindows = false;

        // GUIWindow の背景
        private Texture2D bg = null;
        // GUIWindow の自動拡大を行うか
        [SerializeField]
        private bool isAdjustScale = true;

        // GUIScreen の推奨解像度
        [SerializeField]
        private Vector2 guiScreenSize = new Vector2(1600, 900);

        // 実際の画面の大きさ
        [SerializeField]
        private Vector2 screenSize = Vector2.zero;

        // GUI倍率
        [SerializeField]
        private Vector2 screenScale = Vector2.one;

        // table
        private List<Entry> entries = new List<Entry>();

        // GUIスキンのフォントサイズを設定する
        public static void EnableCustomGUISkin()
        {
            GUI.skin.box.fontSize = 40;
            GUI.skin.button.fontSize = 40;
            GUI.skin.toggle.fontSize = 40;
            GUI.skin.label.fontSize = 40;
            GUI.skin.window.fontSize = 20;
        }

        public Vector2 GuiScreenSize { get { return guiScreenSize; } }

        public bool VisibleWindows { get { return visibleWindows; } set { visibleWindows = value; } }

        void Start()
        {
            // debug.buildでデバッグ版かの確認
            if (!Debug.isDebugBuild)
            {
                Destroy(this.gameObject);
                return;
            }
        }

        bool IsEnabled { get { return Debug.isDebugBuild; } }

        void OnGUI()
        {
            if (!IsEnabled)
            {
                return;
            }

            var style = new GUIStyle();
            var styleState = new GUIStyleState();

            if (bg == null)
            {
                // A 1x1 half-transparent black texture, built once and reused as the label
                // background.
                bg = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                bg.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
                bg.Apply();
            }

            styleState.textColor = Color.white;
            styleState.background = bg;

            // The font size is 2.5% of the screen height. On a 1080-pixel screen Fsize is 27, so
            // the label sits at (27, 81) and is 324 by 27, in unscaled screen coordinates.
            int Fsize = (int)(Screen.height * 2.5e-2f);

            style.fontSize = Fsize;
            style.normal = styleState;

            //広告ロード状況
            string txt = "AdReady : ";
            // When there is no MovieReward instance, the label reads Invalid.
            if (SingletonMonoBehaviour<MovieReward>.Instance != null)
            {
                txt += string.Format("{0}", MovieReward.Instance.IsReady(MovieReward.Zone.Gacha));
            }
            else
            {
                txt += "Invalid";
            }

            GUI.Label(new Rect(Fsize, Fsize * 3, Fsize * 12, Fsize), txt, style);
          
            if (visibleWindows)
            {

                BeginDrawGUI();
                // Entries are never removed, so each returned index stays a valid window ID.
                for (int windowID = 0; windowID < entries.Count; windowID++)
                {
                    var entry = entries[windowID];
                    if (entry.visible)
                    {
                        entry.rect = GUILayout.Window(windowID, entry.rect, entry.func, entry.name);
                    }
                }
                EndDrawGUI();
            }

            BeginDrawGUI();
            if (GUI.Button(new Rect(20, 20, 180, 70), "Debug"))
            {
                visibleWindows = !visibleWindows;
            }
            EndDrawGUI();
        }

        void BeginDrawGUI()
        {
            screenSize = new Vector2(Screen.width, Screen.height);
            // Example: a 1920x1080 screen against the 1600x900 reference gives a scale of 1.2 on
            // both axes, so the Debug button at (20, 20, 180, 70) is drawn at (24, 24, 216, 84).
            // With isAdjustScale off, the scale is 1.
            screenScale = isAdjustScale ? new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y) : Vector2.one;

            GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);
            EnableCustomGUISkin();
        }

        void EndDrawGUI()
        {
            // Resets the matrix so later GUI drawing is not scaled again.
            GUI.matrix = Matrix4x4.identity;
        }

        public int AddEntry(Entry entry)
        {
            entries.Add(entry);
            return entries.Count - 1;
        }

        public Entry GetEntry(int windowID)
        {
            return entries[windowID];
        }
    }
}
