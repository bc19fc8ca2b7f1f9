/*
 * Serializable record for one friend, with each Unity-serialized field exposed through a plain
 * get/set property. FriendsFind fills one from a server search reply and passes it to
 * UIFriendItem.SetUI for display.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FriendData  {
	[SerializeField]string social_id;
	/// <summary>
	/// Holds the numeric user id; FriendsFind leaves it at 0 when the server value does not parse.
	/// </summary>
	[SerializeField]UInt64  uuid;
	[SerializeField]int user_level;
	[SerializeField]string social_name;
	[SerializeField]string  profile_image;
	[SerializeField]bool can_send_heart;
	[SerializeField]DateTime dateLogin;
	public string SocialId { get { return social_id; } set { social_id = value; } }
	public UInt64 UId { get { return uuid; } set { uuid = value; } }
	public int Level { get { return user_level; } set { user_level = value; } }
	public string SocialName { get { return social_name; } set { social_name = value; } }
	public string ProfileImgName { get { return profile_image; } set { profile_image = value; } }
	public bool CanSend { get { return can_send_heart; } set { can_send_heart = value; } }
	public DateTime DateLogin { get { return dateLogin; } set { dateLogin = value; } }
}
