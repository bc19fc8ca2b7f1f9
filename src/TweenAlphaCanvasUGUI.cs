/*
 * Fades a CanvasGroup's alpha from from_ to to_. When isGroupPlay_ is set, the parent's
 * CanvasGroup is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("PS Tween/Tween AlphaCanvas UGUI")]
public class TweenAlphaCanvasUGUI : TweenBase
{
    public float from_;
    public float to_;

    public override void OnReset()
    {
        base.OnReset();

        CanvasGroup target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<CanvasGroup>() :
            transform.GetComponent<CanvasGroup>();

        // If the target has no CanvasGroup, the reset leaves everything as it is.
        if (target != null)
        {
            target.alpha = from_;
        }
    }

    public override void OnStart(Action startAction = null, Action finishAction = null)
    {
        base.OnStart();

        CanvasGroup target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<CanvasGroup>() :
            transform.GetComponent<CanvasGroup>();

        tween_ = LeanTween.alphaCanvas(target, to_, duration_);
        // setFrom makes the tween start at from_ even when startReset_ is off and no reset ran.
        tween_.setFrom(from_);
        SetBaseData(tween_, startAction, finishAction);
    }
}
