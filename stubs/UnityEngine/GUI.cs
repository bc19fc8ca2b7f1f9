// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): nothing is drawn; the buttons that the
// OnGUI calls of a frame lay out are remembered, and the host presses one by its label for the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly Dictionary<string, int> s_Drawn = new Dictionary<string, int>();
        static string s_Pressed;
        static int s_PressFrame = -1;

        /// <summary>Host side: the labels of the buttons laid out in the last frame.</summary>
        public static IEnumerable<string> Buttons => s_Drawn.Where(b => b.Value >= Time.frameCount).Select(b => b.Key).ToArray();

        /// <summary>Host side: the button of this label returns true once in the next frame.</summary>
        public static void Press(string label)
        {
            s_Pressed = label;
            s_PressFrame = Time.frameCount + 1;
        }

        internal static bool Button(string label)
        {
            s_Drawn[label] = Time.frameCount;
            if (label != s_Pressed || Time.frameCount != s_PressFrame) return false;
            s_Pressed = null;
            return true;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text) { return GUI.Button(text); }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
