/*
 * Asks the social graph for the friends who may be invited, then adds one text row under the
 * scroll parent for each, with first and last name. Closing destroys the window.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of social friends who may be invited to the game, as the social account gives it.
/// </summary>
public class InvitableFriendsListUI : ShowUI
{
    public GameObject m_scrollItemParent;
    public GameObject m_scrollItem;
    public Button m_btnClose;

    public override void Init()
    {
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
        // The template row is hidden before any friend rows are added.
        m_scrollItem.SetActive(false);
        FB.API("/me/invitable_friends?fields=id,first_name,last_name", HttpMethod.GET, delegate(IGraphResult result)
        {
            Dictionary<string, object> root = MiniJSON.Json.Deserialize(result.RawResult ?? string.Empty) as Dictionary<string, object>;
            // A null raw result is read as an empty string, and a reply that is not a JSON object
            // or has no "data" adds no rows.
            if (root == null || !root.ContainsKey("data"))
            {
                return;
            }
            foreach (Dictionary<string, object> friend in (List<object>)root["data"])
            {
                GameObject row = UnityUtil.Attach(m_scrollItemParent, m_scrollItem);
                row.GetComponent<Text>().text = friend["first_name"] + " " + friend["last_name"];
            }
        });
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
