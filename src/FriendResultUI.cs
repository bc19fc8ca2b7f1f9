/*
 * Popup that shows the player's rank profile beside a friend's. Init puts the player in one slot
 * and blanks the other, and FriendsFind later fills the friend slot through SetUser. Hide destroys
 * the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendResultUI : ShowUI {
    public Text m_txtTitle;
	public RankProfile rankProfilePlayerObj;
	public RankProfile rankProfileFriendObj;

    public override void Init() {
		ResetRankProfile ();
    }

    IEnumerator StartAndHide()
    {
        yield return new WaitForSeconds(2.0f);
        Hide();
    }

	public void SetUser(UInt64 player_uid) {
		rankProfileFriendObj.SetIcon ("-", 0, 0, player_uid);
	}

	public void ResetRankProfile() {
		// An empty profile name is shown as a dash, the same placeholder the blank friend slot
		// uses.
		string rankProfileName = string.IsNullOrEmpty(PlayerInfo.Instance.GetProfileName) ? "-" : PlayerInfo.Instance.GetProfileName;
		rankProfilePlayerObj.SetIcon (rankProfileName, 0, 0, PlayerInfo.Instance.GetUuid);
		rankProfileFriendObj.SetIcon ("-", 0, 0, 0);
	}

	public override void Hide() {
        Destroy(gameObject);
    }
}
