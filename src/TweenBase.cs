/*
 * Holds the shared settings for the LeanTween-based components. Start plays automatically unless
 * isGroupPlay_ is set or isAutoPlay_ is off. OnStart resets first when startReset_ is on. Each
 * subclass then creates tween_ and passes it to SetBaseData, which applies delay, looping, easing
 * and the completion callbacks.
 */
using System;
using UnityEngine;

public class TweenBase : MonoBehaviour
{
    public bool isAutoPlay_ = true;

    public float duration_ = 1f;
    public float delay_ = 0f;
    public LeanTweenType easingType_ = LeanTweenType.linear;
    public AnimationCurve animationCurve_;
    public LeanTweenLoopType loopType_ = LeanTweenLoopType.once;
    public int repeat_ = -1;

    public bool ignoreTimeScale_ = false;
    public bool startReset_ = true;

    [System.NonSerialized]
    public bool isGroupPlay_ = false;

    protected LTDescr tween_;
    public LTDescr LTDescription
    {
        get { return tween_; }
    }

    public UnityEngine.Events.UnityEvent finishEvent_;

    protected virtual void Awake()
    {
    }

    void OnEnable()
    {
    }

    // Use this for initialization
    void Start()
    {
        if (isGroupPlay_ == false && isAutoPlay_ == true)
        {
            OnStart();
        }
    }

    public virtual void OnReset()
    {
    }

    public virtual void OnStart(Action startAction = null, Action finishAction = null)
    {
        if (startReset_ == true)
        {
            OnReset();
        }
    }

    public void TweenStop()
    {
        if (tween_ != null)
        {
            LeanTween.cancel(tween_.id);
        }
    }

    public void TweenSkip()
    {
        if (tween_ != null)
        {
            // Unlike TweenStop, which cancels the tween by id, this keeps the tween and sets its
            // time to zero through setTime.
            tween_.setTime(0);
        }
    }

    protected void SetBaseData(LTDescr tween, Action startAction, Action finishAction)
    {
        tween.setDelay(delay_).setLoopType(loopType_).setRepeat(repeat_).setIgnoreTimeScale(ignoreTimeScale_);
        if (easingType_ == LeanTweenType.animationCurve)
        {
            // The curve field is used only when the easing type is animationCurve; otherwise the
            // enum ease applies.
            tween.setEase(animationCurve_);
        }
        else
        {
            tween.setEase(easingType_);
        }

        tween.setOnComplete(() =>
        {
            // finishAction runs before finishEvent_.
            if (finishAction != null)
            {
                finishAction();
            }

            if (finishEvent_ != null)
            {
                finishEvent_.Invoke();
            }
        });
    }
}
