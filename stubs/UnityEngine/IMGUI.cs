// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIUtility): it draws nothing.
// A window calls its window function; a Button or Toggle answers true (a Toggle flips) on the frame after
// the host clicks its label (HostPlayer.Click); every label drawn is listed in HostPlayer.LastGuiLabels.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();
        public float fixedWidth, fixedHeight;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; normal = other.normal; }
        public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle window = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle horizontalSlider = new GUIStyle();
        public GUIStyle horizontalSliderThumb = new GUIStyle();
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) { GUI.matrix = Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1)) * GUI.matrix; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        private static GUISkin skinValue;
        public static GUISkin skin { get { return skinValue ?? (skinValue = new GUISkin()); } set { skinValue = value; } }
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static bool changed;

        internal static void BeginFrame() { matrix = Matrix4x4.identity; }

        // A control with this label is drawn; true when the host clicked it.
        internal static bool Control(string label)
        {
            HostPlayer.shownLabels.Add(label ?? "");
            return HostPlayer.pendingClicks.Remove(label ?? "");
        }

        public static void Label(Rect r, string text) { Control(text); }
        public static void Label(Rect r, string text, GUIStyle style) { Control(text); }
        public static void Label(Rect r, Texture image) { }
        public static void Box(Rect r, string text) { Control(text); }
        public static void Box(Rect r, string text, GUIStyle style) { Control(text); }
        public static void DrawTexture(Rect r, Texture t) { }
        public static bool Button(Rect r, string text) { return Control(text); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Control(text); }
        public static bool Toggle(Rect r, bool value, string text) { return Control(text) ? !value : value; }
        public static float HorizontalSlider(Rect r, float value, float left, float right) { return value; }
        public static string TextField(Rect r, string text) { return text; }
        public static Rect Window(int id, Rect r, WindowFunction func, string title) { func(id); return r; }
        public static void DragWindow() { }
        public static void DragWindow(Rect r) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool e) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Control(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Control(text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Control(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Control(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Control(text); }
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.Control(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Control(text) ? !value : value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Control(text) ? !value : value; }
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++) if (GUI.Control(texts[i])) selected = i;
            return selected;
        }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return SelectionGrid(selected, texts, texts.Length, options); }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect r) { }
        public static void BeginArea(Rect r, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] options) { return pos; }
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, params GUILayoutOption[] options) { func(id); return r; }
    }
}
