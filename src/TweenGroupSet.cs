/*
 * Plays a list of TweenGroups. StartGroupPlay starts the non-sequential groups at once, arms an
 * optional timeout, then runs the sequential entries one after another through OnStart. Each step
 * schedules a delayed call after its group's Duration that invokes the group's finishAction_,
 * which chains to the next sequential entry or fires groupFinishAction_ after the last.
 * currentGroupIndex_, currentSyncTween_ and bSkip_ hold the running step, so a skip reaches it and
 * later steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class TweenGroupSet
{
	[SerializeField]
	public string name_;

	[SerializeField]
	public List<TweenGroupElement> groupList_ = new List<TweenGroupElement>();

	[SerializeField]
	public bool isAutoPlay_;

	[SerializeField]
	public UnityEvent groupFinishAction_;

	[SerializeField]
	public float timeoutDuration_;

	[SerializeField]
	public UnityEvent groupTimeoutAction_;

	public int startGroupIndex_;

	int currentGroupIndex_;

	MonoBehaviour parentController_;

	LTDescr timeoutTween_;

	LTDescr currentSyncTween_;

	/// <summary>
	/// Set by TweenSkip and cleared only by StartGroupPlay, so every later step OnStart begins is
	/// skipped at once.
	/// </summary>
	bool bSkip_;

	/// <summary>
	/// Returns the first sequential entry at or after startIndex, skipping parallel ones and those
	/// without a group, or -1 if none remain.
	/// </summary>
	public int FindNextSyncElementIndex(int startIndex)
	{
		for (int index = startIndex; index < groupList_.Count; index++)
		{
			if (groupList_[index].isSequence_ == true && groupList_[index].groupObject_ != null)
			{
				return index;
			}
		}

		return -1;
	}

	public void StartGroupPlay(MonoBehaviour controller)
	{
		parentController_ = controller;
		bSkip_ = false;

		AsyncActionStart();

		// The timeout is created only for a positive duration and ignores time scale, like the
		// step timers.
		if (groupTimeoutAction_ != null && timeoutDuration_ > 0)
		{
			if (timeoutDuration_ > 0)
			{
				timeoutTween_ = LeanTween.delayedCall(parentController_.gameObject, timeoutDuration_, () =>
				{
					groupTimeoutAction_.Invoke();
				});

				if (timeoutTween_ != null)
				{
					timeoutTween_.setIgnoreTimeScale(true);
				}
			}
		}

		OnStart(0);
	}
	

	public void SkipGroupPlay()
	{
		AsyncActionSkip();

		if (timeoutTween_ != null)
		{
			// Shortens the timeout to zero instead of cancelling it, so groupTimeoutAction_ still
			// runs.
			timeoutTween_.setTime(0.0f);
		}

		TweenSkip();
	}

	public void AsyncActionStart()
	{
		for (int index = 0; index < groupList_.Count; index++)
		{
			if (groupList_[index].isSequence_ == false && groupList_[index].groupObject_ != null && groupList_[index].groupObject_.TweenArray != null)
			{
				for (int tweenIndex = 0; tweenIndex < groupList_[index].groupObject_.TweenArray.Length; tweenIndex++)
				{
					groupList_[index].groupObject_.TweenArray[tweenIndex].OnReset();
					groupList_[index].groupObject_.TweenArray[tweenIndex].OnStart();
				}
			}
		}
	}

	public void AsyncActionSkip()
	{
		for (int index = 0; index < groupList_.Count; index++)
		{
			if (groupList_[index].isSequence_ == false && groupList_[index].groupObject_ != null && groupList_[index].groupObject_.TweenArray != null)
			{
				for (int tweenIndex = 0; tweenIndex < groupList_[index].groupObject_.TweenArray.Length; tweenIndex++)
				{
					groupList_[index].groupObject_.TweenArray[tweenIndex].TweenSkip();
				}
			}
		}
	}

	public void OnStart(int startIndex)
	{
		// Past the end, or with no sequential entry left, OnStart returns without firing
		// groupFinishAction_; a set with no sequential entries never fires it.
		if (groupList_.Count <= startIndex)
		{
			return;
		}

		int nextElementIndex = FindNextSyncElementIndex(startIndex);

		if (nextElementIndex < 0)
		{
			return;
		}

		currentGroupIndex_ = nextElementIndex;

		// Searches from the captured nextElementIndex + 1. Example: with [seq A, parallel B, seq
		// C], finishing A finds C at 2; finishing C finds none and fires groupFinishAction_.
		Action action = () =>
		{
			int index = FindNextSyncElementIndex(nextElementIndex + 1);

			if (index < 0)
			{
				if (groupFinishAction_ != null)
				{
					groupFinishAction_.Invoke();
				}

				return;
			}

			OnStart(index);
		};

		var tweenGroup = groupList_[currentGroupIndex_];

		if (tweenGroup.groupObject_.TweenArray != null)
		{
			tweenGroup.groupObject_.finishAction_ = action;

			// The chain advances on this timer after Duration, not on the tweens' own completion.
			currentSyncTween_ = LeanTween.delayedCall(tweenGroup.groupObject_.Duration, () =>
			{
				if (tweenGroup.groupObject_.finishAction_ != null)
				{
					tweenGroup.groupObject_.finishAction_.Invoke();
				}
			});

			currentSyncTween_.setIgnoreTimeScale(true);

			// A MissingReferenceException ends the loop at that tween, but the delayed call is
			// already scheduled, so the chain still advances.
			try
			{
				for (var tweenIndex = 0; tweenIndex < tweenGroup.groupObject_.TweenArray.Length; tweenIndex++)
				{
					tweenGroup.groupObject_.TweenArray[tweenIndex].OnReset();
					tweenGroup.groupObject_.TweenArray[tweenIndex].OnStart();
					
					if(bSkip_ == true)
					{
						tweenGroup.groupObject_.TweenArray[tweenIndex].TweenSkip();
					}
				}
			}
			catch (MissingReferenceException)
			{
			}

			// Cutting the step's timer to zero makes the next sequential entry start on a
			// following update.
			if (bSkip_ == true)
			{
				currentSyncTween_.setTime(0.0f);
			}
		}
	}

	public void TweenStop()
	{
		// Stops tweens in every entry but leaves the step and timeout timers and bSkip_ as they
		// are.
		for (int index = 0; index < groupList_.Count; index++)
		{
			var group = groupList_[index];

			if(group.groupObject_ != null  && group.groupObject_.TweenArray != null)
			{
				for (var tweenIndex = 0; tweenIndex < group.groupObject_.TweenArray.Length; tweenIndex++)
				{
					group.groupObject_.TweenArray[tweenIndex].TweenStop();
				}
			}			
		}
	}

	public void TweenSkip()
	{
		bSkip_ = true;

		if (currentGroupIndex_ < groupList_.Count)
		{
			var group = groupList_[currentGroupIndex_];

			if (group.groupObject_ != null && group.groupObject_.TweenArray != null)
			{
				for (var tweenIndex = 0; tweenIndex < group.groupObject_.TweenArray.Length; tweenIndex++)
				{
					group.groupObject_.TweenArray[tweenIndex].TweenSkip();
				}
			}
		}

		if (currentSyncTween_ != null)
		{
			currentSyncTween_.setTime(0.0f);
		}
	}
}
