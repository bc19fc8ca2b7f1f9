/*
 * Holds one post's fields as Unity-serializable private fields behind plain read/write properties,
 * so Unity serialization such as JsonUtility can write and read the object.
 */
using System;
using UnityEngine;

[Serializable]
public class PostMessageData
{
	[SerializeField]
	private string post_uid;
	[SerializeField]
	private ulong from_uuid;
	[SerializeField]
	private string contents;
	[SerializeField]
	private string profileName;
	[SerializeField]
	private string profileImg;
	[SerializeField]
	private long dateSend;
	[SerializeField]
	private string post_type;

	public string Post_UId
	{
		get { return post_uid; }
		set { post_uid = value; }
	}

	public ulong FromUser
	{
		get { return from_uuid; }
		set { from_uuid = value; }
	}

	public string Contents
	{
		get { return contents; }
		set { contents = value; }
	}

	public string ProfileName
	{
		get { return profileName; }
		set { profileName = value; }
	}

	public string ProfileImg
	{
		get { return profileImg; }
		set { profileImg = value; }
	}

	/// <summary>
	/// The send time is stored as the long from DateTime.ToBinary, because Unity does not serialize
	/// DateTime; FromBinary restores both the ticks and the Kind.
	/// </summary>
	public DateTime DateSend
	{
		get { return DateTime.FromBinary(dateSend); }
		set { dateSend = value.ToBinary(); }
	}

	public string PostType
	{
		get { return post_type; }
		set { post_type = value; }
	}
}
