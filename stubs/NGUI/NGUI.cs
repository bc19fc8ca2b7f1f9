// Stand-in for the NGUI plug-in: the root that scales its UI so activeHeight pixels span two world
// units (under an orthographic camera of size 1, one unit is one screen pixel), the finder of a
// component in an object's parents, and the tiled sprite whose texture flows with the scroll.
using UnityEngine;

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : go.GetComponentInParent<T>();
    }
}

public class UIRoot : MonoBehaviour
{
    public int activeHeight
    {
        get { return Screen.height; }
    }

    void Awake()
    {
        transform.localScale = Vector3.one * (2f / activeHeight);
    }
}

public class UISprite : MonoBehaviour
{
    /// <summary>How far the tiled texture has flowed, in UI units.</summary>
    public float UV_FlowAmount { get; set; }
}
