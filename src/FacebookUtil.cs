/*
 * Loads the player's profile picture and name, keeping the picture in one Image child that Init
 * creates and that the picture calls require. With no stored image path, the Graph API callback
 * sets the sprite, saves the bytes locally and uploads them. The file name is then registered with
 * the game server and stored on PlayerInfo. With a stored path, the picture is downloaded and
 * cached in QuestManager's dictionary. The name request sends first and last name to the server
 * and stores the name once answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using MiniJSON;
using Random = UnityEngine.Random;
using AWSSDK.Examples;

public class FacebookUtil : MonoSingleton<FacebookUtil>
{
	/// <summary>
	/// Created once by Init; the getters return it unchecked, so they need Init first.
	/// </summary>
	private Image ProfilePicture;

    public Image GetProfilePic()
    {
        return ProfilePicture;
    }

    public Sprite GetProfileSprite()
    {
        return ProfilePicture.sprite;
    }

    public override void Init() 
	{
        if (ProfilePicture == null)
        {
            ProfilePicture = new GameObject("Singleton of Img").AddComponent<Image>();
            ProfilePicture.transform.SetParent(this.transform);
        }
	}
	
	/// <summary>
	/// Requests the picture from Facebook even when a path is stored, and leaves the Image's active
	/// state alone.
	/// </summary>
	public void StartGetProfileImgDirty()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.API("me/picture?type=square&height=64&width=64", HttpMethod.GET, GetPicResult, null);
        }
    }

    public void StartGetProfileImg(Action onLoaded = null)
    {
        ProfilePicture.gameObject.SetActive(true);

        // An empty stored path means no picture is registered, so it is fetched from Facebook;
        // without a logged-in session the Image is hidden.
        if (UnityUtil.IsNullOrEmpty(PlayerInfo.Instance.GetProfileImg))
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                FB.API("me/picture?type=square&height=64&width=64", HttpMethod.GET, GetPicResult, null);
            }
            else
            {
                ProfilePicture.gameObject.SetActive(false);
            }
        }
        else
        {
            StartCoroutine(StartGetProfileImg(PlayerInfo.Instance.GetProfileImg, ProfilePicture, onLoaded));
        }
    }

    public void StartGetProfileName()
    {
        // Asks Facebook only when no name is stored and a session exists; otherwise does nothing.
        if (string.IsNullOrEmpty(PlayerInfo.Instance.GetProfileName))
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                FB.API("me/?fields=first_name,last_name", HttpMethod.GET, GetNameResult, null);
            }
        }
    }

    /// <summary>
    /// On a download error it stops without calling onLoaded. The sprite is cached under the path
    /// without ".png", so "abc.png" becomes key "abc"; the first sprite added for a key is kept.
    /// </summary>
    public IEnumerator StartGetProfileImg(string profilePath, Image img, Action onLoaded = null)
	{
		// LoadImageIntoTexture replaces this size with that of the downloaded image.
		Texture2D tex = new Texture2D(256, 256);
		WWW www = new WWW("https://storage.example/user_pic/" + profilePath);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			www.Dispose();
	        yield break;
		}
		
		www.LoadImageIntoTexture(tex);
		www.Dispose();
		img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));

        if (QuestManager.GetInstance().dicProfileImg.ContainsKey(profilePath.Replace(".png", string.Empty)) == false)
        {
            QuestManager.GetInstance().dicProfileImg.Add(profilePath.Replace(".png", string.Empty), img.sprite);
        }

        if (onLoaded != null)
        {
            onLoaded();
        }

		yield return null;
	}
		
	/// <summary>
	/// Returns a sprite read from persistentDataPath, or null when the file is absent.
	/// </summary>
	public Sprite GetTextureFromLocal(string fileName)
	{
		if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName))
		{
			byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName);
			Texture2D tex = new Texture2D(64, 64);
			tex.LoadImage(bytes);

            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
		}
        return null;
	}
	
	private void GetPicResult(IGraphResult result) 
	{
	    if (result.Texture != null) 
		{
		    // The rect is fixed at 64x64, matching the size asked for in the Graph request.
		    ProfilePicture.sprite = Sprite.Create(result.Texture, new Rect(0, 0, 64, 64), new Vector2(0, 0));
			byte[] bytes = result.Texture.EncodeToJPG();
			
			var fileName = PlayerInfo.Instance.GetUuid.ToString() + ".png";
				        
			// An existing local file is kept as is, but the upload below runs every time.
			if (!File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName))
			{
				var file = File.Create(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName);
				file.Write(bytes, 0, bytes.Length);
				file.Close();
			}

	        // Upload, server registration and SetProfileImg run in that order through nested
	        // callbacks; SetProfileImg runs only if the response has a "result" key.
	        S3Mgr.instance.PostObject("user_pic/" + fileName, new MemoryStream(bytes), () =>
	        {
		        WebManager.Instance.GAME_REQ_ADDPHOTO(PlayerInfo.Instance.GetUuid, fileName, (resultObj) =>
		        {
		        	var data = Json.Deserialize(resultObj) as Dictionary<string, object>;
			        if(data.ContainsKey("result"))
			        {		
				        PlayerInfo.Instance.SetProfileImg(fileName);
			        }
		        });
	        });		        
        }
	}

	private void GetNameResult(IGraphResult result)
	{
	    if (result.Error != null)
	    {
	        return;
	    }

	    if (FB.IsLoggedIn)
	    {
	        var dict = Json.Deserialize(result.RawResult) as IDictionary;
            // Joins the names with one space, so "first" and "last" give "first last".
            string fbName = dict["first_name"].ToString() + " " + dict["last_name"].ToString();

            // The name is stored only inside the server callback, whose result is not examined.
            WebManager.Instance.GAME_REQ_ADDSOCIALNAME(PlayerInfo.Instance.GetUuid, fbName, (string Result) =>
            {
                PlayerInfo.Instance.SetProfileName(fbName);

            });	            
	    }		
	}
}
