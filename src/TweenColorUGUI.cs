/*
 * Tweens a RectTransform target's color from from_ to to_, using the parent when isGroupPlay_ is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("PS Tween/Tween Color UGUI")]
public class TweenColorUGUI : TweenBase
{
    public Color from_;
    public Color to_;

    public override void OnReset()
    {
        base.OnReset();

        RectTransform target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<RectTransform>() :
            transform.GetComponent<RectTransform>();

        // The reset replaces the whole color, alpha included, on an Image and on a RawImage if
        // present. Unlike the alpha tween, it does not touch Text.
        Image image = target.GetComponent<Image>();
        if (image != null)
        {
            image.color = from_;
        }

        RawImage rawImage = target.GetComponent<RawImage>();
        if (rawImage != null)
        {
            rawImage.color = from_;
        }
    }

    public override void OnStart(Action startAction = null, Action finishAction = null)
    {
        base.OnStart();

        RectTransform target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<RectTransform>() :
            transform.GetComponent<RectTransform>();

        tween_ = LeanTween.color(target, to_, duration_);
        // setFromColor starts the tween at from_ even if no reset ran.
        tween_.setFromColor(from_);
        SetBaseData(tween_, startAction, finishAction);
    }
}
