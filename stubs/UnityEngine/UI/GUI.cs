// Engine stand-in: immediate-mode GUI and Gizmos (draw calls do nothing; buttons are never pressed).
namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }
    public enum FontStyle { Bold = 1 }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Unity returns true on the OnGUI call in which the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
