// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn and no pointer reaches it,
// so a control hands back the value it is given.
namespace UnityEngine
{
    public static class GUI
    {
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return Mathf.Clamp(value, leftValue, rightValue);
        }
    }
}
