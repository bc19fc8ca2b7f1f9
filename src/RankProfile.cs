/*
 * Fills one ranking row with a name, a rank, a score or time text and a profile picture, then
 * fetches missing profile details for the given user id. Both SetIcon variants reset the picture
 * to sprite_none and start StartGetProfileImg only while the object is active and uuid is nonzero.
 * That coroutine loads the picture through FacebookUtil and applies any name and sprite cached in
 * QuestManager. It asks the server for the user only when either cache entry is missing. Replies
 * update the row if it still exists and is active, and store the name and win ratio in
 * QuestManager's shared dictionaries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class RankProfile : MonoBehaviour
{
	public Text nameTxt;
	public Text rankTxt;
	public Text scoreTxt;

	public Text winloseTxt;


	string socialId = string.Empty;
	public Image ProfileImg;
	public Sprite sprite_none;
	public Mask ImgMask;

	float blurPower = 1f;
	/// <summary>
	/// Writes power to the _Power property of the material the image renders with, and clamps
	/// negatives to zero; for example, -0.5 sets 0.
	/// </summary>
	public void SetBlur( float power)
	{
		if (power >= 0f)
		{
			ProfileImg.materialForRendering.SetFloat("_Power", power);
		}
		else
		{
			ProfileImg.materialForRendering.SetFloat("_Power", 0f);
		}
	}

    public void SetIcon(string name, int rank, long score, ulong uuid = 0)
    {
	    if (nameTxt != null)
	    {
		    nameTxt.text = name;
	    }

	    if (rankTxt != null)
	    {
		    rankTxt.text = rank.ToString();
	    }

	    if (scoreTxt != null)
	    {
		    // A zero score shows as blank instead of a formatted 0.
		    if ( score == 0 )
		    {
			    scoreTxt.text = string.Empty;
		    }
		    else
		    {
		    	scoreTxt.text = UnityUtil.GetMoneyTypeString(score);
		    }
	    }

	    if ( sprite_none != null )
	    {
			ProfileImg.sprite = sprite_none;
	    }

	    // StartCoroutine fails on an inactive object, hence the active checks; the default uuid of
	    // 0 skips the lookup.
	    if (gameObject.activeSelf && gameObject.activeInHierarchy)
	    {
		    if (uuid != 0)
		    {
			    StartCoroutine(StartGetProfileImg(uuid));
		    }
	    }
		

    }

    /// <summary>
    /// Same as SetIcon, except the time text is shown exactly as given, even when empty.
    /// </summary>
    public void SetIconTimeAttack(string name, int rank, string time_score, ulong uuid = 0)
    {
	    if (nameTxt != null)
	    {
		    nameTxt.text = name;
	    }

	    if (rankTxt != null)
	    {
		    rankTxt.text = rank.ToString();
	    }

	    if (scoreTxt != null)
	    {
		    scoreTxt.text = time_score;
	    }
	    if ( sprite_none != null )
	    {
		    ProfileImg.sprite = sprite_none;
	    }
		
	    if (gameObject.activeSelf && gameObject.activeInHierarchy)
	    {
		    if (uuid != 0)
		    {
			    StartCoroutine(StartGetProfileImg(uuid));
		    }
	    }
    }
    IEnumerator StartGetProfileImg(ulong uuid)
    {
	    // Waits for FacebookUtil's loader to finish before the cache checks below.
	    yield return StartCoroutine(FacebookUtil.instance.StartGetProfileImg(uuid.ToString(), ProfileImg ));

	    if (QuestManager.GetInstance().dicProfileName.ContainsKey(uuid.ToString()))
	    {
		    nameTxt.text = QuestManager.GetInstance().dicProfileName[uuid.ToString()];
	    }
	    if (QuestManager.GetInstance().dicProfileImg.ContainsKey(uuid.ToString()))
	    {
		    ProfileImg.sprite = QuestManager.GetInstance().dicProfileImg[uuid.ToString()];
	    }

		yield return null;

	    // When both the name and the image are cached, no server request is made; the win-ratio
	    // cache is not checked here.
	    if (QuestManager.GetInstance().dicProfileName.ContainsKey(uuid.ToString()) && QuestManager.GetInstance().dicProfileImg.ContainsKey(uuid.ToString()))
	    {
		    yield break;
	    }
	    // The callback may run after this row is destroyed or hidden, so each UI change first
	    // checks this != null and activity; the dictionary writes happen either way.
	    WebManager.Instance.GAME_REQ_GETUSER(uuid, delegate(string Result)
	    {
		    // Replies that LogIn.IsGuest accepts go through ParseResult, which parses them the
		    // same way as the branch below.
		    if (LogIn.IsGuest(Result))
		    {
			    ParseResult(uuid, Result);
		    }
		    else
		    {
			    Dictionary<string, object> dic = Json.Deserialize(Result) as Dictionary<string, object>;

			    if (dic.ContainsKey("result"))
			    {
				    Dictionary<string, object> result = dic["result"] as Dictionary<string, object>;
				    if (result.ContainsKey("profile_image") && !string.IsNullOrEmpty(result["profile_image"].ToString()))
				    {
					    string icon = result["profile_image"].ToString();
					    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
					    {
						    StartCoroutine(FacebookUtil.instance.StartGetProfileImg(icon, ProfileImg));
					    }

				    }
				    if (result.ContainsKey("social_name") && !string.IsNullOrEmpty(result["social_name"].ToString()))
				    {
					    string pname = result["social_name"].ToString();
					    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
					    {
						    nameTxt.text = pname;
					    }
					    // Adds or overwrites the entry, so the cache holds the latest name from
					    // the server.
					    if (!QuestManager.GetInstance().dicProfileName.ContainsKey(uuid.ToString()))
					    {
						    QuestManager.GetInstance().dicProfileName.Add(uuid.ToString(), pname);
					    }
					    else
					    {
						    QuestManager.GetInstance().dicProfileName[uuid.ToString()] = pname;
					    }

				    }
				    if (result.ContainsKey("win") && result.ContainsKey("multi_game"))
				    {
					    // The values go through ToString and Convert.ToInt32, so they parse
					    // whether MiniJSON gives them as numbers or as numeric strings.
					    int win = Convert.ToInt32(result["win"].ToString());
					    int multi_game = Convert.ToInt32(result["multi_game"].ToString());
					    // Win ratio in percent; e.g. 3 wins in 4 games gives "75.00%". Zero games
					    // gives "0.00%".
					    string winratio = string.Format("{0:F2}%", multi_game > 0 ? ((float)win)/((float)multi_game)*100 : 0f);
					    if (!QuestManager.GetInstance().dicWinLose.ContainsKey(uuid.ToString()))
					    {
						    QuestManager.GetInstance().dicWinLose.Add(uuid.ToString(), winratio);
					    }
					    else
					    {
						    QuestManager.GetInstance().dicWinLose[uuid.ToString()] = winratio;
					    }
					    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
					    {
						    if (winloseTxt != null)
						    {
							    winloseTxt.text = winratio;
						    }
					    }
				    }
			    }
		    }
	    } );
	    yield return null;
    }

    /// <summary>
    /// Parses a get-user reply: it starts an image load for profile_image, shows and caches
    /// social_name, and computes and caches the win ratio. It guards UI writes the same way as the
    /// callback does.
    /// </summary>
    private void ParseResult(ulong uuid,string Result)
    {
	    var dic = Json.Deserialize(Result) as Dictionary<string, object>;

	    if (dic.ContainsKey("result"))
	    {
		    Dictionary<string, object> result = dic["result"] as Dictionary<string, object>;
		    if (result.ContainsKey("profile_image") && !string.IsNullOrEmpty(result["profile_image"].ToString()))
		    {
			    string icon = result["profile_image"].ToString();
			    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
			    {
				    StartCoroutine(FacebookUtil.instance.StartGetProfileImg(icon, ProfileImg ));
			    }

		    }
		    if (result.ContainsKey("social_name") && !string.IsNullOrEmpty(result["social_name"].ToString()))
		    {
			    string pname = result["social_name"].ToString();
			    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
			    {
				    nameTxt.text = pname;
			    }
			    if (!QuestManager.GetInstance().dicProfileName.ContainsKey(uuid.ToString()))
			    {
				    QuestManager.GetInstance().dicProfileName.Add(uuid.ToString(), pname);
			    }
			    else
			    {
				    QuestManager.GetInstance().dicProfileName[uuid.ToString()] = pname;
			    }

		    }
		    if (result.ContainsKey("win") && result.ContainsKey("multi_game"))
		    {
			    int win = Convert.ToInt32(result["win"].ToString());
			    int multi_game = Convert.ToInt32(result["multi_game"].ToString());
			    // As in the other path, a ratio in percent, and "0.00%" for zero games.
			    string winratio = string.Format("{0:F2}%", multi_game > 0 ? ((float)win)/((float)multi_game)*100 : 0f);
			    if (!QuestManager.GetInstance().dicWinLose.ContainsKey(uuid.ToString()))
			    {
				    QuestManager.GetInstance().dicWinLose.Add(uuid.ToString(), winratio);
			    }
			    else
			    {
				    QuestManager.GetInstance().dicWinLose[uuid.ToString()] = winratio;
			    }
			    if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
			    {
				    if (winloseTxt != null)
				    {
					    winloseTxt.text = winratio;
				    }
			    }
		    }
	    }
    }


    /// <summary>
    /// Stops this row's coroutines along with the object; the server callback is not a coroutine,
    /// which is why it checks this != null itself.
    /// </summary>
    void OnDestroy( )
    { 
	    StopAllCoroutines();
    }

    void OnHideUnity(bool isGameShown)
    {

    }
}
