// Stand-in for the LeanTween plug-in: tweens of scale, UI alpha and colour, canvas alpha and delayed
// calls, moved each frame by a hidden "~LeanTween" object with their easing, delay, loops and repeats.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine, animationCurve, once, clamp, pingPong,
}

public enum LeanTweenLoopType { once, clamp, pingPong }

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    static LeanTween s_Host;
    static int s_LastId;

    static LTDescr Add(GameObject owner, float time, Func<Vector4> get, Action<Vector4> set, Vector4 to)
    {
        if (s_Host == null)
        {
            s_Tweens.Clear();
            var host = new GameObject("~LeanTween");
            DontDestroyOnLoad(host);
            s_Host = host.AddComponent<LeanTween>();
        }
        var tween = new LTDescr(++s_LastId, owner, time, get, set, to);
        s_Tweens.Add(tween);
        return tween;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localScale, v => t.localScale = v, to);
    }

    /// <summary>The alpha of the graphics (Image, RawImage, Text) on the object itself.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        Graphic[] graphics = rectTransform.GetComponents<Graphic>();
        return Add(rectTransform.gameObject, time, () => new Vector4(graphics.Length > 0 ? graphics[0].color.a : 1f, 0, 0, 0),
            v => { foreach (var g in graphics) { Color c = g.color; c.a = v.x; g.color = c; } }, new Vector4(to, 0, 0, 0));
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, () => new Vector4(canvasGroup.alpha, 0, 0, 0), v => canvasGroup.alpha = v.x, new Vector4(to, 0, 0, 0));
    }

    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        Graphic[] graphics = rectTransform.GetComponents<Graphic>();
        return Add(rectTransform.gameObject, time, () => graphics.Length > 0 ? graphics[0].color : Color.white,
            v => { foreach (var g in graphics) g.color = new Color(v.x, v.y, v.z, v.w); }, to);
    }

    /// <summary>Calls back once delay has passed.</summary>
    public static LTDescr delayedCall(float delay, Action callback)
    {
        return Add(null, delay, null, null, Vector4.zero).setOnComplete(callback);
    }

    /// <summary>As delayedCall(delay, callback), dropped when gameObject is destroyed.</summary>
    public static LTDescr delayedCall(GameObject gameObject, float delay, Action callback)
    {
        return Add(gameObject, delay, null, null, Vector4.zero).setOnComplete(callback);
    }

    /// <summary>Stops the tween without calling its completion.</summary>
    public static void cancel(int id)
    {
        s_Tweens.RemoveAll(t => t.id == id);
    }

    public static void reset()
    {
        s_Tweens.Clear();
    }

    void Update()
    {
        foreach (var tween in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(tween))
            {
                continue;
            }
            if (tween.OwnerDestroyed)
            {
                s_Tweens.Remove(tween);
                continue;
            }
            try
            {
                if (tween.Step())
                {
                    s_Tweens.Remove(tween);
                    tween.Complete();
                }
            }
            catch (Exception e)
            {
                s_Tweens.Remove(tween);
                Debug.LogException(e);
            }
        }
    }
}
