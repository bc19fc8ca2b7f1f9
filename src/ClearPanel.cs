/*
 * Drives the stage-clear result panel. Init binds the next, restart and ranking buttons and resets
 * each star to dimmed and hidden, so it must run before SetStar, which lights stars for the
 * cleared missions and keeps the flags for the ranking window. SetResult writes the formatted
 * score. The ranking button opens a SimpleScoreWnd and sends two web requests whose callbacks fill
 * its global and friend ranking rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClearPanel : ShowUI
{
	[SerializeField]
	private Text scoreTxt;

	[SerializeField]
	private Button goNextBtn;

	[SerializeField]
	private AnimatedButton goRankingBtn;

	[SerializeField]
	private AnimatedButton goRestartBtn;

	private int clearCnt;

	private MissionClearFlag cur_clearFlag;

	public GameObject[] starObjArray;

	public Image[] starImgObjArray;

	public override void Init()
	{
		if(goNextBtn != null)
		{
			goNextBtn.onClick.RemoveAllListeners();
			goNextBtn.onClick.AddListener(GoMenu);
		}
		if (goRestartBtn != null)
		{
			goRestartBtn.onClick.RemoveAllListeners();
			goRestartBtn.onClick.AddListener(GoRestart);
		}
		if (goRankingBtn != null)
		{
			goRankingBtn.onClick.RemoveAllListeners();
			goRankingBtn.onClick.AddListener(GoRanking);
		}
		// The loop is bounded by the image array's length; each image is dimmed to partial alpha
		// and each matching star object is hidden.
		for (int starIdx = 0; starIdx < starImgObjArray.Length; starIdx++)
		{
			if (starIdx < starImgObjArray.Length)
				starImgObjArray[starIdx].color = new Color(1f, 1f, 1f, 0.29411766f);
			if (starIdx < starObjArray.Length)
				starObjArray[starIdx].SetActive(false);
		}
	}

    /// <summary>
    /// Star objects map to flags by fixed slots (0 HP, 1 fever, 2 combo), but images are lit from
    /// slot 0 by count: with only fever and combo cleared, objects 1 and 2 show while images 0 and
    /// 1 turn white.
    /// </summary>
    public void SetStar(MissionClearFlag clearFlag)
    {
        cur_clearFlag = clearFlag;

        clearCnt = 0;

        if ((clearFlag & MissionClearFlag.HP_REMAIN) > 0)
        {
            ++clearCnt;
            starObjArray[0].SetActive(true);
        }

        if ((clearFlag & MissionClearFlag.FEVER_COMPLETE) > 0)
        {
            ++clearCnt;
            starObjArray[1].SetActive(true);
        }

        if ((clearFlag & MissionClearFlag.COMBO_COMPLETE) > 0)
        {
            ++clearCnt;
            starObjArray[2].SetActive(true);
        }

        for (int starIdx = 0; starIdx < clearCnt; starIdx++)
            starImgObjArray[starIdx].color = Color.white;
    }

    public void SetResult(long score)
	{
		scoreTxt.text = UnityUtil.GetMoneyTypeString(score);
	}

	void GoRestart()
	{
		Hide();

		var clearedMusicScoredata = SelectScoreUI.instance.GetCurScore();

		SingletonGameObject<InGameManager>.Instance.ResetStage ();
	}

	void GoRanking()
	{
		var simpleScoreWnd = ShowUI.InstantiateUI<SimpleScoreWnd>("SimpleScoreWnd");
		var clearedMusicScoredata = SelectScoreUI.instance.GetCurScore();
		simpleScoreWnd.SetUI(SelectScoreUI.instance.GetCurScore().ID, cur_clearFlag, false);

		// The global reply is a flat list of id, score pairs; pair n fills row n with rank n+1,
		// e.g. [a,500,b,300] gives a rank 1 at 500 and b rank 2 at 300. Pairs beyond the available
		// rows are dropped.
		WebManager.Instance.GAME_REQ_GETRANK(clearedMusicScoredata.ID, (Result) => {
			var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
			if (response.ContainsKey("result"))
			{
				List<System.Object> ranking = response["result"] as List<System.Object>;
				for (int i = 0; i < ranking.Count; i++)
				{
					var idx = i / 2;
					// Acting only on odd i guarantees ranking[i - 1] exists, and a trailing unpaired
					// id is never read.
					if (simpleScoreWnd != null && simpleScoreWnd.rankProfileObj.Length > idx && i % 2 == 1)
					{
						ulong uuid = 0;
						// An unparsable id leaves uuid at 0, while the score below uses long.Parse
						// and throws on bad text.
						ulong.TryParse(ranking[i - 1].ToString(), out uuid);

						simpleScoreWnd.rankProfileObj[idx].SetIcon("-", idx + 1, long.Parse(ranking[i].ToString()), uuid);
					}
				}
			}
		});

		// Builds the player's own uuid followed by each friend's, comma-separated: own 7 with
		// friends 8 and 9 gives "7,8,9", with no friends just "7".
		string uuids = "";
		uuids += PlayerInfo.Instance.GetUuid.ToString() + (LogIn.friendDataList.Count == 0 ? string.Empty : ",");
		for (int i=0;i< LogIn.friendDataList.Count; ++i)
        {
			uuids += LogIn.friendDataList[i].UId.ToString();
			if (i != LogIn.friendDataList.Count-1)
				uuids += ",";
        }
		WebManager.Instance.GAME_REQ_GetFriendRanking(clearedMusicScoredata.ID, uuids, (Result) => {
			var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
			if (response.ContainsKey("result"))
			{
				List<System.Object> ranking = response["result"] as List<System.Object>;
				// idx counts only accepted entries, so skipped elements leave no gap, and the row
				// position, not the reply's rank field, sets the shown rank.
				int idx = 0;
				for (int i = 0; i < ranking.Count; i++)
				{
					var element = ranking[i] as Dictionary<string, object>;
					if (element.ContainsKey("id") && element.ContainsKey("score") && element.ContainsKey("rank") &&
						SimpleScoreWnd.isShow && simpleScoreWnd != null && simpleScoreWnd.rankProfileObj_friend.Length > idx && element["score"] != null)
					{
						long score = 0;
						long.TryParse(element["score"].ToString(), out score);

						ulong uuid = 0;
						ulong.TryParse(element["id"].ToString(), out uuid);

						simpleScoreWnd.rankProfileObj_friend[idx].SetIcon("-", idx + 1, score, uuid);
						idx++;
					}
				}
			}
		});

		simpleScoreWnd.HideStartBtn();
		simpleScoreWnd.StopPlayMusic();
	}

	void GoMenu()
	{
        // Records the current quest act as cleared with value 2 before switching to the quest
        // state.
        QuestManager.GetInstance().SetClearAct(QuestManager.GetInstance().CurQuestAct, 2);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
	}

	public override void Hide()
	{
		Destroy(gameObject);
	}
}
