// Stand-in for the Unity 4 engine (UnityEngine.dll): the immediate-mode GUI. Each frame records what
// OnGUI draws; a click queued by the host makes the first button or toggle of that text or texture
// name return true in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleRight, LowerLeft, LowerRight }

    public enum ScaleMode { StretchToFill, ScaleToFit }

    public sealed class GUIStyleState
    {
        public Color textColor = Color.white;
    }

    public sealed class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle();
        public GUIStyle[] customStyles;

        public GUISkin() : this(0) { }

        internal GUISkin(int customStyleCount)
        {
            customStyles = new GUIStyle[customStyleCount];
            for (int i = 0; i < customStyleCount; i++)
            {
                customStyles[i] = new GUIStyle();
            }
        }
    }

    // one thing OnGUI drew, for the host
    public sealed class Drawn
    {
        public string kind, text;
        public Rect rect;
        public override string ToString() { return kind + ": " + text; }
    }

    public static class GUI
    {
        static GUISkin current;
        static readonly GUISkin defaultSkin = new GUISkin();
        internal static List<Drawn> drawn = new List<Drawn>();
        static List<Drawn> drawing = new List<Drawn>();
        internal static string click;
        static string clicking;
        internal static bool clicked;

        public static int depth;
        public static Color color = Color.white;

        public static GUISkin skin
        {
            get { return current ?? defaultSkin; }
            set { current = value; }
        }

        internal static void Reset()
        {
            current = null;
            drawn = new List<Drawn>();
            click = null;
        }

        internal static void BeginFrame()
        {
            drawing = new List<Drawn>();
            clicking = click;
            click = null;
            clicked = false;
        }

        internal static void EndFrame()
        {
            drawn = drawing;
            clicking = null;
        }

        static bool Clicked(string text)
        {
            if (clicking != null && clicking == text)
            {
                clicking = null;
                clicked = true;
                return true;
            }
            return false;
        }

        static string NameOf(Texture t) { return t ? t.name : string.Empty; }

        static void Draw(string kind, Rect r, string text) { drawing.Add(new Drawn { kind = kind, text = text, rect = r }); }

        public static void Label(Rect r, string text) { Draw("Label", r, text); }
        /// <summary>
        /// The style is ignored here, whereas Unity draws the label with it.
        /// </summary>
        public static void Label(Rect r, string text, GUIStyle style) { Label(r, text); }
        public static void Box(Rect r, string text) { Draw("Box", r, text); }
        public static void DrawTexture(Rect r, Texture image) { Draw("Texture", r, NameOf(image)); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { DrawTexture(r, image); }

        public static bool Button(Rect r, string text)
        {
            Draw("Button", r, text);
            return Clicked(text);
        }

        public static bool Button(Rect r, Texture image)
        {
            Draw("Button", r, NameOf(image));
            return Clicked(NameOf(image));
        }

        public static bool Toggle(Rect r, bool value, string text)
        {
            Draw("Toggle", r, text + (value ? " [x]" : " [ ]"));
            return Clicked(text) ? !value : value;
        }
    }
}
