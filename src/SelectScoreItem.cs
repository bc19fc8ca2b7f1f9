/*
 * Shows one selectable music score in a list and reacts to presses. SetUI fills the labels from a
 * MusicScoreData, rebinds the button to OnPress, and shows a lock image when the player's level is
 * below the score's difficulty. The parameterless OnPress opens a SimpleScoreWnd with the matching
 * quest act's mission bits and fills its rank rows from a server request. OnPress(bool) starts a
 * single-player game on release. A drag sets a flag so that the release ending it is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using MiniJSON;

public class SelectScoreItem : MonoBehaviour , UIButtonInterface {
	public delegate void ItemClick();

	public Button m_selectBtn;
	public Text m_titleLabel;

	public Text m_bpm;
	
	public Text m_newLabel;

	public Text m_difficultyLabel;
	public Text m_creditLabel;
	
	public Image m_lockedByLevelLabel;

	public GameObject m_clickthis;

	string m_fileName;
	
	public ItemClick clickFunc;

	MusicScoreData curData;

	public void SetUI(MusicScoreData data, ItemClick clickDelegate = null)
	{
		curData = data;
		m_fileName = data.FILENAME;
		// Listeners are cleared first, so reusing the item does not stack OnPress calls.
		m_selectBtn.onClick.RemoveAllListeners();
		m_selectBtn.onClick.AddListener(OnPress);

		m_titleLabel.text = Localization.instance.Get(data.TITLE);

		m_bpm.text = data.BPM.ToString();

		m_difficultyLabel.text = Localization.instance.Get("need_level") + data.DIFFICULT;
		m_creditLabel.text = data.CREDIT;

		// For example, level 3 against DIFFICULT 5 shows the lock, while equal values do not.
		if (SingletonTemplate<PlayerInfo>.Instance.GetPlayerLevel() < curData.DIFFICULT)
		{
			m_lockedByLevelLabel.enabled = true;
		}
		else
		{
			m_lockedByLevelLabel.enabled = false;
		}
		m_clickthis.SetActive(false);
		
		
	}
	bool bNowDrag = false;
	public void OnPress()
	{
		if (bNowDrag)
		{
			bNowDrag = false;
			return;
		}
		if (!SingletonGameObject<InGameManager>.Instance.bNowLoading)
		{
			MissionClearFlag mission = MissionClearFlag.None;
			//미션 표시
			for (int i = 0; i < QuestManager.GetInstance().questlocalData.listAct.Count; i++)
			{
				if (QuestManager.GetInstance().questlocalData.listAct[i].scoreId == curData.ID)
				{
					mission =  (MissionClearFlag) QuestManager.GetInstance().questlocalData.listAct[i].actMissionClear;
				}
			}

			SelectScoreUI.instance.SetCurScore(curData); //전역변수에 스코어 세팅
			SimpleScoreWnd wnd = ShowUI.InstantiateUI<SimpleScoreWnd>("SimpleScoreWnd");
			wnd.SetUI(curData.ID, mission, true);


			WebManager.Instance.GAME_REQ_GETRANK(curData.ID, delegate(string Result)
			{
				var dic = Json.Deserialize(Result) as Dictionary<string, object>;
				if (dic.ContainsKey("result"))
				{
					List<object> result = dic["result"] as List<object>;
					for (int i = 0; i < result.Count; ++i)
					{
						// The reply is a flat list of id and score pairs, so index i belongs to
						// row i / 2; for example, i = 3 pairs result[2] with result[3] in row 1,
						// shown as rank 2. Rows beyond rankProfileObj are skipped, and an id that
						// fails to parse stays 0, so SetIcon skips its lookup.
						int rankInt = i / 2;
						if (wnd != null && wnd.rankProfileObj.Length > rankInt)
						{
							if (i % 2 == 1)
							{
								ulong uuid = 0;
								ulong.TryParse(result[i - 1].ToString(), out uuid);
								wnd.rankProfileObj[rankInt].SetIcon("-", rankInt+1,long.Parse(result[i].ToString()), uuid);

							}
						}
					}
				}
			} );

		}
	}

	/// <summary>
	/// Acts only on release. A release after a drag just clears the flag; otherwise, unless
	/// InGameManager is loading, it starts the score in single mode and switches to the in-game
	/// state.
	/// </summary>
	public void OnPress(bool isPress)
	{
		
		if (!isPress && bNowDrag)
		{
			bNowDrag = false;
			return;
		}
		
		if (!isPress && !SingletonGameObject<InGameManager>.Instance.bNowLoading)
		{
			SingletonGameObject<InGameManager>.Instance.SetGameMode(GAME_MODE.SINGLE);
			SelectScoreUI.instance.SetCurScore(curData);
			SingletonGameObject<InGameManager>.Instance.StartGame(m_fileName);
			
			MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME);
			SelectScoreUI.instance.Hide();
		} 
	}	

	/// <summary>
	/// Marks a drag so the next press handler ignores the release.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		bNowDrag = true;
	}

	public void ShowClickThis()
	{
		m_clickthis.SetActive(true);
	}
}
