/*
 * Each helper changes one axis of a transform's local position or local Euler rotation and keeps
 * the other two. Vector3 is a struct, so each one reads the whole value, rebuilds it and writes it
 * back.
 */
using UnityEngine;

public static class TransformUtil
{
    public static void LocalPositionX(Transform t, float x)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(x, p.y, p.z);
    }

    public static void LocalPositionY(Transform t, float y)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(p.x, y, p.z);
    }

    public static void LocalPositionZ(Transform t, float z)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(p.x, p.y, z);
    }

    public static void LocalRotationX(Transform t, float x)
    {
        Vector3 e = t.localEulerAngles;
        t.localEulerAngles = new Vector3(x, e.y, e.z);
    }

    public static void LocalRotationY(Transform t, float y)
    {
        Vector3 e = t.localEulerAngles;
        t.localEulerAngles = new Vector3(e.x, y, e.z);
    }
}
