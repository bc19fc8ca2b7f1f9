// Stand-in for the EasyTouch plug-in: its static gesture events (touch, drag, swipe, pinch), raised
// before each frame's Updates from the engine stand-in's Input touches, and the Gesture they carry.
// One finger that moves past a few pixels drags when it went down on a collider, else swipes; two
// fingers pinch.
using System;
using UnityEngine;

/// <summary>
/// Gestures come only from the touches of each frame; unlike the plug-in, which also raises tap,
/// double-tap and long-tap events, this stub raises only the touch, drag, swipe and pinch events
/// declared here.
/// </summary>
public class EasyTouch
{
    public enum SwipeType { None, Left, Right, Up, Down }

    public static event Action<Gesture> On_TouchStart, On_TouchUp;
    public static event Action<Gesture> On_DragStart, On_Drag, On_DragEnd;
    public static event Action<Gesture> On_SwipeStart, On_Swipe, On_SwipeEnd;
    public static event Action<Gesture> On_PinchIn, On_PinchOut, On_PinchEnd;

    const float MoveThreshold = 5f;
    enum Mode { None, Touch, Drag, Swipe, Pinch }
    static Mode s_mode;
    static Vector2 s_start, s_last;
    static GameObject s_pick;
    static float s_pinchDistance;

    static EasyTouch()
    {
        UnityPlayer.BeforeFrame += Update;
    }

    static void Update()
    {
        Touch[] touches = Input.touches;
        if (touches.Length >= 2 || s_mode == Mode.Pinch)
        {
            Pinch(touches);
            return;
        }
        if (touches.Length == 0)
        {
            s_mode = Mode.None;
            return;
        }
        Touch t = touches[0];
        Gesture g = new Gesture { fingerIndex = t.fingerId, position = t.position, deltaPosition = t.position - s_last };
        if (t.phase == TouchPhase.Began)
        {
            s_start = t.position;
            s_pick = Pick(t.position);
            s_mode = Mode.Touch;
            g.deltaPosition = Vector2.zero;
        }
        g.pickObject = s_pick;
        g.swipeVector = t.position - s_start;
        g.swipe = SwipeOf(g.swipeVector);
        s_last = t.position;
        switch (t.phase)
        {
            case TouchPhase.Began:
                Raise(On_TouchStart, g);
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (s_mode == Mode.Touch && g.swipeVector.magnitude > MoveThreshold)
                {
                    s_mode = s_pick != null ? Mode.Drag : Mode.Swipe;
                    Raise(s_mode == Mode.Drag ? On_DragStart : On_SwipeStart, g);
                }
                else if (s_mode == Mode.Drag) Raise(On_Drag, g);
                else if (s_mode == Mode.Swipe) Raise(On_Swipe, g);
                break;
            default:
                if (s_mode == Mode.Drag) Raise(On_DragEnd, g);
                else if (s_mode == Mode.Swipe) Raise(On_SwipeEnd, g);
                Raise(On_TouchUp, g);
                s_mode = Mode.None;
                break;
        }
    }

    /// <summary>In while the fingers close in, out while they spread; ends when a finger lifts.</summary>
    static void Pinch(Touch[] touches)
    {
        bool ended = touches.Length < 2;
        for (int i = 0; i < touches.Length && !ended; i++)
        {
            ended = touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled;
        }
        Gesture g = new Gesture { pickObject = s_pick };
        if (touches.Length >= 2)
        {
            g.position = (touches[0].position + touches[1].position) * 0.5f;
            float distance = (touches[0].position - touches[1].position).magnitude;
            if (s_mode != Mode.Pinch)
            {
                s_mode = Mode.Pinch;
                s_pick = g.pickObject = Pick(g.position);
                s_pinchDistance = distance;
            }
            g.deltaPinch = Mathf.Abs(distance - s_pinchDistance);
            if (distance < s_pinchDistance) Raise(On_PinchIn, g);
            else if (distance > s_pinchDistance) Raise(On_PinchOut, g);
            s_pinchDistance = distance;
        }
        if (ended)
        {
            Raise(On_PinchEnd, g);
            s_mode = Mode.None;
        }
    }

    static void Raise(Action<Gesture> handler, Gesture g)
    {
        if (handler != null) handler(g);
    }

    static GameObject Pick(Vector2 position)
    {
        RaycastHit hit;
        Camera cam = Camera.main;
        if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(position), out hit)) return null;
        return hit.collider.gameObject;
    }

    static SwipeType SwipeOf(Vector2 v)
    {
        if (v == Vector2.zero) return SwipeType.None;
        if (Mathf.Abs(v.x) >= Mathf.Abs(v.y)) return v.x < 0 ? SwipeType.Left : SwipeType.Right;
        return v.y < 0 ? SwipeType.Down : SwipeType.Up;
    }
}

/// <summary>One gesture event's data, in screen pixels.</summary>
public class Gesture
{
    public int fingerIndex;
    public Vector2 position;
    public Vector2 deltaPosition;
    public GameObject pickObject;
    public EasyTouch.SwipeType swipe;
    public Vector2 swipeVector;
    public float deltaPinch;

    public Vector2 NormalizedPosition()
    {
        return new Vector2(position.x / Screen.width, position.y / Screen.height);
    }

    /// <summary>The touch position on the plane z in front of the main camera.</summary>
    public Vector3 GetTouchToWordlPoint(float z)
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
    }

    /// <summary>Degrees from the x axis of the move since the finger went down.</summary>
    public float GetSwipeOrDragAngle()
    {
        return Mathf.Atan2(swipeVector.y, swipeVector.x) * Mathf.Rad2Deg;
    }
}
