// Stand-in for the LeanTween plug-in: one tween, its chainable settings and its progress.
using System;
using UnityEngine;

public class LTDescr
{
    public int id;
    public LeanTweenType loopType = LeanTweenType.once;

    readonly GameObject owner;
    readonly bool hasOwner;
    readonly Func<Vector4> get;
    readonly Action<Vector4> set;
    Vector4 from, to;
    bool fromSet, started, reversed;
    float time, delay, passed;
    int loopCount = -1;
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    bool ignoreTimeScale;
    Action onComplete;

    internal LTDescr(int id, GameObject owner, float time, Func<Vector4> get, Action<Vector4> set, Vector4 to)
    {
        this.id = id;
        this.owner = owner;
        hasOwner = !ReferenceEquals(owner, null);
        this.time = time;
        this.get = get;
        this.set = set;
        this.to = to;
    }

    internal bool OwnerDestroyed => hasOwner && owner == null;

    public LTDescr setFrom(float value) { return setFrom(new Vector4(value, 0, 0, 0)); }
    public LTDescr setFrom(Vector3 value) { return setFrom((Vector4)value); }
    public LTDescr setFromColor(Color value) { return setFrom((Vector4)value); }
    LTDescr setFrom(Vector4 value) { from = value; fromSet = true; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    /// <summary>
    /// Takes its own three-value loop enum and maps it by name onto LeanTweenType; in the LeanTween
    /// library, setLoopType takes a LeanTweenType directly.
    /// </summary>
    public LTDescr setLoopType(LeanTweenLoopType type) { loopType = (LeanTweenType)Enum.Parse(typeof(LeanTweenType), type.ToString()); return this; }
    /// <summary>How many times it plays (a ping-pong leg counts once); -1 without end. Not with loop type once.</summary>
    public LTDescr setRepeat(int repeat) { loopCount = repeat; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setEase(AnimationCurve curve) { ease = LeanTweenType.animationCurve; this.curve = curve; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    /// <summary>The length of one play; 0 ends it on the next frame.</summary>
    public LTDescr setTime(float time) { this.time = time; return this; }

    /// <summary>Advances one frame; true when the tween has ended.</summary>
    internal bool Step()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }
        if (!started)
        {
            started = true;
            if (!fromSet && get != null) from = get();
        }
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        Apply(reversed ? 1f - ratio : ratio);
        if (ratio < 1f) return false;
        if (loopType == LeanTweenType.once || (loopCount > 0 && --loopCount == 0)) return true;
        passed = 0f;
        if (loopType == LeanTweenType.pingPong) reversed = !reversed;
        return false;
    }

    void Apply(float ratio)
    {
        if (set == null) return;
        float e = Eased(ratio);
        set(new Vector4(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e, from.w + (to.w - from.w) * e));
    }

    float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.animationCurve: return curve != null ? curve.Evaluate(t) : t;
            default: return t;
        }
    }

    internal void Complete()
    {
        if (onComplete != null) onComplete();
    }
}
