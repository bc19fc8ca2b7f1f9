/*
 * Switches GameObjects on and off on a timer instead of animating a value. OnStart can reset
 * first, then cancels any pending call and, after delay_, runs OnDelayCall. OnDelayCall turns
 * activeList_ on and deactiveList_ off. If duration_ is positive, it also schedules OnFinishTween
 * to revert the elements whose endRevert_ is set. The same tween_ field holds whichever delayed
 * call is pending.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[AddComponentMenu("PS Tween/Tween Active Control")]
public class TweenActiveControl : TweenBase
{
    public List<ActiveToggleElement> activeList_;
    public List<ActiveToggleElement> deactiveList_;


    public override void OnReset()
    {
        base.OnReset();

        HideActiveList();
    }

    public override void OnStart(Action startAction = null, Action finishAction = null)
    {
        base.OnStart();

        if (tween_ != null)
        {
            // Cancels the pending delayed call so that an earlier activation or revert cannot fire
            // during the new run.
            TweenStop();
        }

        if(delay_ > 0)
        {
			tween_ = LeanTween.delayedCall(gameObject, delay_,
                 () =>
                 {
                     OnDelayCall();
                 }
                );
            // Only the time-scale setting is applied here; easing, loop and repeat from the base
            // class are not used by this component.
            tween_.setIgnoreTimeScale(ignoreTimeScale_);
        }
        else
        {
            OnDelayCall();
        }
    }

    public void HideActiveList()
    {
        for (int i = 0; i < activeList_.Count; ++i)
        {
            ActiveToggleElement element = activeList_[i];
            if (element != null && element.gameObject_ != null)
            {
                element.gameObject_.SetActive(false);
            }
        }
    }

    public void OnFinishTween()
    {
        for (int i = 0; i < activeList_.Count; ++i)
        {
            var element = activeList_[i];
            if (element != null && element.gameObject_ != null && element.endRevert_ == true)
            {
                element.gameObject_.SetActive(false);
            }
        }

        for (int i = 0; i < deactiveList_.Count; ++i)
        {
            var element = deactiveList_[i];
            if (element != null && element.gameObject_ != null && element.endRevert_ == true)
            {
                element.gameObject_.SetActive(true);
            }
        }
    }

    public void OnDelayCall()
    {
        for (int i = 0; i < activeList_.Count; ++i)
        {
            var element = activeList_[i];
            if (element != null && element.gameObject_ != null)
            {
                element.gameObject_.SetActive(true);
            }
        }

        for (int i = 0; i < deactiveList_.Count; ++i)
        {
            var element = deactiveList_[i];
            if (element != null && element.gameObject_ != null)
            {
                element.gameObject_.SetActive(false);
            }
        }

        // With duration_ at zero or below, the switched state is left as it is and nothing is
        // reverted.
        if (duration_ > 0)
        {
            tween_ = LeanTween.delayedCall(gameObject, duration_, OnFinishTween);
            tween_.setIgnoreTimeScale(ignoreTimeScale_);
        }
    }
}

[Serializable]
public class ActiveToggleElement
{
    [SerializeField]
    public GameObject gameObject_;
    [SerializeField]
    public bool endRevert_ = true;
}
