/*
 * Scales the target from from_ to to_ with LeanTween. When isGroupPlay_ is set, the parent is
 * scaled instead of this object.
 */
using System;
using UnityEngine;

[AddComponentMenu("PS Tween/Tween Scale")]
public class LeanTweenScale : TweenBase
{
    public Vector3 from_;
    public Vector3 to_;

    public override void OnReset()
    {
        base.OnReset();

        Transform target = (isGroupPlay_ == true) ? transform.parent : transform;
        // This runs through base.OnStart when startReset_ is on, so the target shows from_ before
        // the tween starts.
        target.localScale = from_;
    }

    public override void OnStart(Action startAction = null, Action finishAction = null)
    {
        base.OnStart();

        GameObject target = (isGroupPlay_ == true) ? transform.parent.gameObject : gameObject;
        tween_ = LeanTween.scale(target, to_, duration_)
            .setFrom(from_);
        SetBaseData(tween_, startAction, finishAction);
    }
}
