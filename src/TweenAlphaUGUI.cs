/*
 * Fades alpha on a RectTransform target from from_ to to_. OnReset writes from_ into the alpha of
 * any Image, RawImage and Text on the target and keeps their RGB values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("PS Tween/Tween Alpha UGUI")]
public class TweenAlphaUGUI : TweenBase
{
    public float from_;
    public float to_;

    public override void OnReset()
    {
        base.OnReset();

        RectTransform target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<RectTransform>() :
            transform.GetComponent<RectTransform>();

        // The three component checks are independent, so a target with more than one of them has
        // each alpha reset. For example, from_ 0 turns an Image colored (1, 0.5, 0, 1) into (1,
        // 0.5, 0, 0).
        Image image = target.GetComponent<Image>();
        if (image != null)
        {
            Color color = image.color;
            color.a = from_;
            image.color = color;
        }

        RawImage rawImage = target.GetComponent<RawImage>();
        if (rawImage != null)
        {
            Color color = rawImage.color;
            color.a = from_;
            rawImage.color = color;
        }

        Text text = target.GetComponent<Text>();
        if (text != null)
        {
            Color color = text.color;
            color.a = from_;
            text.color = color;
        }
    }

    public override void OnStart(Action startAction = null, Action finishAction = null)
    {
        base.OnStart();

        RectTransform target = (isGroupPlay_ == true) ?
            transform.parent.GetComponent<RectTransform>() :
            transform.GetComponent<RectTransform>();

        tween_ = LeanTween.alpha(target, to_, duration_);
        tween_.setFrom(from_);
        SetBaseData(tween_, startAction, finishAction);
    }
}
