/*
 * Keeps the player's quest progress as a list of act records. The list is built from a preset
 * asset, overlaid with what PlayerPrefs saved, and merged with server results. GetInstance finds
 * or creates the one manager, and only a freshly created one runs InitData. SetClearAct and
 * ParseServerData change records, and SetClearAct also saves them through SaveClearData.
 * StartRefresh paints each act's map tile as locked, open or selectable, and the swipe handlers
 * page between maps with a camera fade. The public profile name, image and win-ratio dictionaries
 * are shared caches that RankProfile reads and fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MiniJSON;


/// <summary>
/// Wrapper so JsonUtility can serialize the act list, since JsonUtility cannot take a bare List at
/// the top level; this is the shape stored under the PlayerPrefs key.
/// </summary>
[Serializable]
	public class QuestLocalData
	{
		public List<QuestActObj> listAct = new List<QuestActObj>();
		public QuestLocalData()
		{
			listAct = new List<QuestActObj>();
		}
	}


	public class QuestManager : MonoBehaviour
	{
	/// <summary>
	/// Page index that the swipe handlers step from and compare with curQuestPage to decide whether
	/// to play the fade-out; it is public and this class only reads it.
	/// </summary>
	public int CurSelectQuestIdx=0;
	public const int MINIMUM_MAP_IDX = 1;
	public const int MAXIMUM_MAP_IDX = 4;
	public const int FIRST_ACT_ID = 1;
	public const int ActCount = 12;
	public const int ActMissionCnt = 12; 
	public const int TutorialActId = 1; //튜토리얼 악보 | 튜토리얼은 한곡만 플레이 할수 있게 하기위한 예외처리용 아이디

	/// <summary>
	/// Key under which SaveClearData writes the act list as JSON and InitData reads it back.
	/// </summary>
	private const string PlayerPrefsKey = "quest_info";
	/// <summary>
	/// Camera of the TransitionCam singleton, set in GetInstance when that singleton exists;
	/// On_Swipe does nothing while it is null, and the map-change coroutines use it directly.
	/// </summary>
	Camera transitionCam;
	/// <summary>
	/// Static flag that gates On_SwipeEnd and the map-change coroutines; Show sets it, and Hide and
	/// UnsubscribeEvent clear it.
	/// </summary>
	public static bool bActive = false;

	/// <summary>
	/// Target page for the next map change. InitData starts it at MINIMUM_MAP_IDX, SetChapterPage
	/// sets it without range checks, and On_SwipeEnd sets it one away from CurSelectQuestIdx.
	/// </summary>
	private int curQuestPage { get; set; }
	private int curQuestAct { get; set; }
	public int CurQuestAct { get { return curQuestAct; } }					//퀘스트 맵 최고의 진행도. 반짝이도는 오브젝트.
	private int curLastClearAct { get; set; }	//레벨업을 위해 마지막 클리어 레벨 정보
	/// <summary>
	/// Copy of the preset asset rows, used by GetTileUid to turn a score id into a tile uid.
	/// </summary>
	private List<QuestMapPresetData> listQuestPreset = new List<QuestMapPresetData>();
	/// <summary>
	/// Keyed by the user id as a decimal string, because RankProfile builds keys with
	/// ulong.ToString.
	/// </summary>
	public Dictionary<string,Sprite> dicProfileImg = new Dictionary<string, Sprite>();
	public Dictionary<string,string> dicProfileName = new Dictionary<string, string>();

	public Dictionary<string,string> dicWinLose = new Dictionary<string, string>();

	/// <summary>
	/// Looks only in the dictionary and returns an empty string for an id that was never cached.
	/// </summary>
	public string GetProfileName(string uuid)
	{
		if (dicProfileName.ContainsKey(uuid))
		{
			return dicProfileName[uuid];
		}

		return string.Empty;
	}

	/// <summary>
	/// The live act list; questlocalData hands out this same object, so a caller that changes its
	/// list changes the manager's state.
	/// </summary>
	QuestLocalData questSaveData = new QuestLocalData();
	public QuestLocalData questlocalData
	{
		get
		{
			return questSaveData;
		}
	}


	/// <summary>
	/// Searches the scene for a QuestManager. Only when none exists does it instantiate the prefab
	/// from Resources and run InitData, so data is loaded once per created manager. Every call
	/// re-reads the transition camera and marks the object DontDestroyOnLoad so it survives scene
	/// loads.
	/// </summary>
	public static QuestManager GetInstance()
	{
		QuestManager manager = null;
		if (FindObjectOfType(typeof(QuestManager)) == null)
		{
			GameObject managerObj = Instantiate(Resources.Load("Prefabs/Mgr/QuestManager") as GameObject);
			manager = managerObj.GetComponentInChildren<QuestManager>();
			manager.InitData();
		}
		else
		{
			manager = FindObjectOfType(typeof(QuestManager)) as QuestManager;
		}

		if (MonoSingleton<TransitionCam>.instance != null)
		{
			manager.transitionCam = MonoSingleton<TransitionCam>.instance.camera;
		}

		DontDestroyOnLoad(manager.gameObject);
		return manager;
	}
		
	/// <summary>
	/// 퀘스트 데이터 초기화
	/// </summary>
	void InitData()
	{
		//맵 퀘스트정보 초기화
		QuestMapPreset questPresetData = Resources.Load<QuestMapPreset>("Data/QuestMapPreset");
		// Preset rows are copied in asset order.
		listQuestPreset.Clear();
		for (int i = 0; i < questPresetData.dataArray.Length; ++i)
		{
			listQuestPreset.Add(questPresetData.dataArray[i]);
		}
			
		//퀘스트 클리어 정보
		questSaveData.listAct.Clear();
		// Each preset row with Unlock_lv above zero becomes a fresh act; AddActObj skips any row
		// whose actIdx is already in the list.
		for (int i = 0; i < questPresetData.dataArray.Length; ++i)
		{
			if (questPresetData.dataArray[i].Unlock_lv > 0)
			{
				AddActObj (new QuestActObj (questPresetData.dataArray [i].Unlock_lv, questPresetData.dataArray [i].Score, questPresetData.dataArray [i].Uid));	//스타트 
			}
		}
		// The acts saved on this device (SaveClearData) take the place of the fresh ones.
		QuestLocalData localData = JsonUtility.FromJson<QuestLocalData>(PlayerPrefs.GetString(PlayerPrefsKey));
		// Only saved acts whose actIdx matches a fresh act are used, and saved acts with no match
		// are dropped; the loop does not run at all when localData is null.
		for (int i = 0; localData != null && i < localData.listAct.Count; ++i)
		{
			int j = questSaveData.listAct.FindIndex(x => x.actIdx == localData.listAct[i].actIdx);
			if (j >= 0) questSaveData.listAct[j] = localData.listAct[i];
		}
		//정렬반드시 해야함
		questSaveData.listAct.Sort((x, y) => x.actIdx.CompareTo(y.actIdx));
		curQuestPage = MINIMUM_MAP_IDX;
			

	}

	/// <summary>
	/// Appends obj unless an act with the same actIdx is already present; on a duplicate the first
	/// act stays and the new one is ignored.
	/// </summary>
	public void AddActObj(QuestActObj obj)
	{
		for (int i = 0; i < questSaveData.listAct.Count; i++) {
			if( questSaveData.listAct[i].actIdx == obj.actIdx )
				return;
		}	

		questSaveData.listAct.Add (obj);
	}

	/// <summary>
	/// 웹 서버 데이터 파싱
	/// </summary>
	/// <param name="result"></param>
	public void ParseServerData(string result)
	{
		// Expects a JSON object whose "result" is a list of records with score_id, score,
		// time_record and mission_clear; MiniJSON yields integers as long, so each value is cast
		// through long.
		var response = Json.Deserialize(result) as Dictionary<string, object>;
		if (response.ContainsKey("result"))
		{
			List<object> jsonResult = response["result"] as List<object>;
			for (int i = 0; i < jsonResult.Count; ++i)
			{
				var jsonValue = jsonResult[i] as Dictionary<string, object>;
				int scoreId = (int)(long)jsonValue["score_id"];
				long score = (long)(jsonValue["score"]);
				long timeRecord = (long)(jsonValue["time_record"]);
				byte missionClear = (byte)(long)jsonValue["mission_clear"];
				int actId = 0;
				byte curMissionClear = 0;
				long curScore = 0;
				// A time record of 0 is none; the merge below keeps the lower of the local and server
				// time records.
				long curTimeRecord = long.MaxValue;
				// Every local act with the same scoreId is replaced by a merged record holding the
				// higher score, the larger mission byte and the time chosen below; a server row
				// that matches no act changes nothing.
				for (int j = 0; j < questSaveData.listAct.Count; ++j)
				{
					if (questSaveData.listAct[j].scoreId == scoreId)
					{
						actId = questSaveData.listAct[j].actIdx;
						curMissionClear = questSaveData.listAct[j].actMissionClear;
						curScore = questSaveData.listAct[j].score;
						curTimeRecord = questSaveData.listAct[j].timeRecord;
						score = curScore < score ? score : curScore;
						missionClear = curMissionClear < missionClear ? missionClear : curMissionClear;
						// Worked cases: server 0 and local 500 give 500; server 400 and local 500
						// give 400; server 400 and local 0 give 400.
						timeRecord = timeRecord == 0 || (curTimeRecord != 0 && curTimeRecord < timeRecord) ? curTimeRecord : timeRecord;

						// The rebuilt act counts as cleared when any mission bit is set, and it
						// takes its tile uid from the preset (int.MinValue when there is none).
						// Its preClear goes back to false until SetClearAct or StartRefresh sets
						// it again.
						QuestActObj actObj = new QuestActObj(actId, scoreId, missionClear != 0, missionClear, GetTileUid(scoreId), false, score, timeRecord);
						questSaveData.listAct[j] = actObj;
						// The progress marker ends on the act of the last matching server row
						// processed.
						SetCurQuestAct(scoreId);	//현재 진행도 set
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first act with this scoreId, or null.
	/// </summary>
	public QuestActObj GetActData(int scoreId)
	{
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].scoreId == scoreId)
			{
				return questSaveData.listAct[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the Uid of the first preset row whose Score equals scoreId, or int.MinValue as the
	/// not-found value.
	/// </summary>
	public int GetTileUid(int scoreId)
	{
		for (int i = 0; i < listQuestPreset.Count; ++i)
		{
			if (listQuestPreset[i].Score == scoreId)
			{
				return listQuestPreset[i].Uid;
			}
		}
		return int.MinValue;
	}

	/// <summary>
	/// 해당 챕터로 퀘스트페이지 교체
	/// </summary>
	/// <param name="index"></param>
	public void SetChapterPage(int index)
	{
		curQuestPage = index;
	}

	/// <summary>
	/// 로컬에 저장
	/// </summary>
	public void SaveClearData()
	{
		// Copies every act with all eight fields into a new wrapper, so the stored JSON keeps
		// clear flags, the mission byte, score and time; each call overwrites the whole saved
		// list.
		QuestLocalData data = new QuestLocalData();
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			QuestActObj saveData = new QuestActObj(
				questSaveData.listAct[i].actIdx,
				questSaveData.listAct[i].scoreId,
				questSaveData.listAct[i].isClear,
				questSaveData.listAct[i].actMissionClear,
				questSaveData.listAct[i].tileUID,
				questSaveData.listAct[i].preClear,
				questSaveData.listAct[i].score,
				questSaveData.listAct[i].timeRecord
			);
			data.listAct.Add(saveData);
		}
		string strData = JsonUtility.ToJson(data);
		PlayerPrefs.SetString(PlayerPrefsKey, strData);
	}

	/// <summary>
	/// 클리어한 액트
	/// </summary>
	/// <param name="actId">Act identifier.</param>
	public void SetClearAct(int actId, byte clearMission)
	{
		// Each act with this actIdx has clearMission OR-ed into its mission byte, so earlier bits
		// stay set; for example, stored 0b01 with clearMission 0b10 gives 0b11. The act is marked
		// cleared and open, curLastClearAct rises to actId if that is higher, and the list is
		// saved even when no act matched.
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].actIdx == actId)
			{
				questSaveData.listAct[i].actMissionClear |= clearMission; //미션도 연산을통해 기록
                questSaveData.listAct[i].isClear = true;
				questSaveData.listAct[i].preClear = true;
				if (curLastClearAct < actId)
				{
					curLastClearAct = actId;
				}
			}
		}
		SaveClearData();
	}

	/// <summary>
	/// 클리어 했는지
	/// </summary>
	/// <param name="actId">Act identifier.</param>
	public bool IsClear(int actId)
	{
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].actIdx == actId && questSaveData.listAct[i].isClear)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 현재 진행도 set
	/// </summary>
	public void SetCurQuestAct(int musicId)
	{
		// musicId is compared with scoreId. If several acts match, the last one in list order
		// wins; with no match, curQuestAct keeps its old value.
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
            if (questSaveData.listAct[i].scoreId == musicId)
			{
				curQuestAct = questSaveData.listAct[i].actIdx;
			}
		}
	}

	/// <summary>
	/// Waits one frame at a time until TileMgr has placed quest tiles, forces the first act open,
	/// and then sets each act's tile state in list order.
	/// </summary>
	IEnumerator StartRefresh()
	{
		while (SingletonGameObject<TileMgr>.Instance.DicQuestObjects.Count == 0)
		{
			yield return null;
		}

		questSaveData.listAct[0].preClear = true;

		// Carries "the previous act is cleared" from one pass to the next and is reset once it
		// opens an uncleared act. With acts cleared, cleared, not, not: act 0 and act 1 show as
		// open, act 2 becomes selectable, and act 3 stays locked.
		bool preClear = false;
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			// Acts whose tile is not on the current page are skipped, but preClear keeps its value
			// across them.
			if (!SingletonGameObject<TileMgr>.Instance.DicQuestObjects.ContainsKey(questSaveData.listAct[i].tileUID))
			{
				continue;
			}
			// 첫 선택된 것은 쿠키로 표시해주기 위함
			if (i == 0 && questSaveData.listAct[0].isClear == false)
			{
				ObjectOnTile obj = SingletonGameObject<TileMgr>.Instance.DicQuestObjects[questSaveData.listAct[0].tileUID];
				obj.GetComponent<QuestDragObject>().Refresh(QUEST_OBJ_STATE.OPEN_SELECT, (MissionClearFlag) questSaveData.listAct[0].actMissionClear); //미션 클리어 비트 대입
                continue;
			}

			ObjectOnTile questObj = SingletonGameObject<TileMgr>.Instance.DicQuestObjects[questSaveData.listAct[i].tileUID];
			// Every act after the special first case starts locked and is then raised by the
			// checks below.
			questObj.GetComponent<QuestDragObject>().Refresh(QUEST_OBJ_STATE.OBJ_LOCK, MissionClearFlag.None);
			//클리어한것은 오픈 상태로 변경
			if (questSaveData.listAct[i].isClear)
			{
				questObj.GetComponent<QuestDragObject>().particle_active.SetActive(false);
				questObj.GetComponent<QuestDragObject>().Refresh(QUEST_OBJ_STATE.OPEN_NO_SELECT, (MissionClearFlag) questSaveData.listAct[i].actMissionClear);
				preClear = true;
			}

			if (i > 0)
			{
				//이전 레벨이 클리어되어 있으면
				if (questSaveData.listAct[i - 1].isClear)
				{
					preClear = true;
				}
			}

			//이전 레벨이 클리어되어 있으면
			if (preClear && !questSaveData.listAct[i].isClear)
			{
                questObj = SingletonGameObject<TileMgr>.Instance.DicQuestObjects[questSaveData.listAct[i].tileUID];
				questObj.GetComponent<QuestDragObject>().Refresh(QUEST_OBJ_STATE.OPEN_SELECT, (MissionClearFlag) questSaveData.listAct[i].actMissionClear);
				questSaveData.listAct[i].preClear = true;
				preClear = false;
			}
		}
	}



	/// <summary>
	/// Runs StartRefresh as a coroutine because it may wait for tiles; Unity only starts coroutines
	/// on an active object.
	/// </summary>
	public void RefreshAct()
	{
		StartCoroutine(StartRefresh());
    }


	/// <summary>
	/// 선택한 스테이지 아이디에 맞는 타일가져와 리셋
	/// </summary>
	/// <param name="mapIndex">Map index.</param>
	public bool ShowMap( int mapIndex, Action finishFunc = null)
	{
		// Sets the top bar's chapter text from the localized format with mapIndex, then lets
		// TileMgr load that map; the returned bool comes straight from TileMgr.
		TopPanelUI topbarUI = TopPanelUI.InstantiateUI(false);
		topbarUI.m_chapterText.text = string.Format(Localization.instance.Get("chapterText"), mapIndex);
		return SingletonGameObject<TileMgr>.Instance.SetQuestMapPreset(mapIndex, finishFunc);
	}

	public void Show()
	{
		// Hide drops the swipe handlers, so they are taken up again (once) here.
		UnsubscribeEvent();
		OnEnable();
		bActive = true;
	}

	public void Hide()
	{
		SingletonGameObject<TileMgr>.Instance.HideQuestMapPreset();

		bActive = false;
		UnsubscribeEvent();
	}


	/// <summary>
	/// An act counts as open when it is cleared or marked preClear. The first act with this scoreId
	/// decides, and an unknown id gives false.
	/// </summary>
	public bool IsOpenActByMusicIdx(int musicId)
	{
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].scoreId == musicId)
			{
				return questSaveData.listAct[i].preClear || questSaveData.listAct[i].isClear;
			}
		}

		return false;
	}

	public bool IsOpenAct(int actId)
	{
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].actIdx == actId)
			{
				return questSaveData.listAct[i].preClear || questSaveData.listAct[i].isClear;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns -1 when no act has this scoreId.
	/// </summary>
	public int GetActId(int scoreId)
	{
		for (int i = 0; i < questSaveData.listAct.Count; ++i)
		{
			if (questSaveData.listAct[i].scoreId == scoreId)
			{
				return questSaveData.listAct[i].actIdx;
			}
		}
		return -1;
	}

	void Update()
	{
	}

	/// <summary>
	/// Attaches the three swipe handlers to EasyTouch's static events; Unity calls this on each
	/// enable and Show also calls it.
	/// </summary>
	void OnEnable()
	{
		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;
	}

	/// <summary>
	/// Static events would keep this object's handlers after it is destroyed, so they are removed
	/// here.
	/// </summary>
	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	/// <summary>
	/// Removing a handler that is not attached has no effect in C#, so repeated calls leave no
	/// handler attached twice.
	/// </summary>
	void UnsubscribeEvent()
	{
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;

		bActive = false;
	}

	void On_SwipeStart(Gesture gesture)
	{
		if (gesture.fingerIndex == 0)
		{
			Vector3 screenView = gesture.GetTouchToWordlPoint(5f);
		}
	}

	void On_Swipe(Gesture gesture)
	{
		Vector3 screenView = gesture.GetTouchToWordlPoint(5f);

		if (transitionCam == null)
		{
			return;
		}
		// Moves from the transition camera's x toward a point 0.1 units against the swipe, scaled
		// by Time.deltaTime. For example, x 2, a rightward swipe and deltaTime 0.016 give 1.9984,
		// which is applied to the main camera.
		float px = Mathf.Lerp(transitionCam.transform.localPosition.x, transitionCam.transform.localPosition.x - gesture.swipeVector.normalized.x * 0.1f, Time.deltaTime);
			
		TransformUtil.LocalPositionX(Camera.main.transform, px);
	}

	/// <summary>
	/// Puts the main camera back at x 0, y 15 after a swipe that stays on the page and after each
	/// map change.
	/// </summary>
	private void ResetCameraPos()
	{
		TransformUtil.LocalPositionX(Camera.main.transform, 0f);
		TransformUtil.LocalPositionY(Camera.main.transform, 15f);
	}


	public void On_SwipeEnd(Gesture gesture)
	{
		if (!bActive)
		{
			return;
		}

		// A left swipe goes to the next page and a right swipe to the previous one; for example,
		// on page 4 a left swipe fails the MAXIMUM_MAP_IDX check and only resets the camera.
		if(gesture.swipe == EasyTouch.SwipeType.Left)
		{
			if (curQuestPage + 1 > MAXIMUM_MAP_IDX)
			{
				ResetCameraPos();
				return;
			}
			curQuestPage = CurSelectQuestIdx+ 1;
			StartCoroutine(StartMapChangeLeft());
		}
		else if (gesture.swipe == EasyTouch.SwipeType.Right)
		{
			if (curQuestPage - 1 < MINIMUM_MAP_IDX)
			{
				ResetCameraPos();
				return;
			}
			curQuestPage = CurSelectQuestIdx - 1;
			StartCoroutine(StartMapChangeRight());
		}
			


	}
	/// <summary>
	/// Locks UI input and fades out when the page differs from CurSelectQuestIdx. It loads the new
	/// map and refreshes the act tiles while hidden, then fades back in and unlocks after three
	/// half-second waits. It expects transitionCam to have been set by GetInstance.
	/// </summary>
	IEnumerator StartMapChangeLeft()
	{
		if (!bActive)
		{
			yield break;
		}
		MonoSingleton<LockObject>.instance.LockUIObject();
		TopPanelUI topBarUI = TopPanelUI.InstantiateUI(false);
		topBarUI.m_chapterText.text = string.Format(Localization.instance.Get("chapterText"), curQuestPage);
		topBarUI.TransitionActive(false);

		if (CurSelectQuestIdx != curQuestPage)
		{
			MonoSingleton<TransitionCam>.instance.SetActive(true);
			transitionCam.TransitionOut(0.5f, ProTransitions.TransitionType.FADE_RIGHTTOLEFT);
		}

		// A high depth draws the transition camera over the other cameras during the fade.
		transitionCam.depth = 99;
		yield return new WaitForSeconds(0.5f);
		// The map is swapped while the fade-out covers the screen.
		ShowMap(curQuestPage, delegate(){ });

		RefreshAct();
		yield return new WaitForSeconds(0.5f);
		ResetCameraPos();

		transitionCam.TransitionIn(0.5f, ProTransitions.TransitionType.FADE_LEFTTORIGHT);

		yield return new WaitForSeconds(0.5f);
		MonoSingleton<TransitionCam>.instance.SetActive(false);
		topBarUI.TransitionActive(true);
		MonoSingleton<LockObject>.instance.UnlockUIObject();

	}

	/// <summary>
	/// Same sequence as StartMapChangeLeft with the fade directions swapped, so the motion follows
	/// a right swipe.
	/// </summary>
	IEnumerator StartMapChangeRight()
	{
		if (!bActive)
		{
			yield break;
		}
		MonoSingleton<LockObject>.instance.LockUIObject();
		TopPanelUI topBarUI = TopPanelUI.InstantiateUI(false);
		topBarUI.m_chapterText.text = string.Format(Localization.instance.Get("chapterText"), curQuestPage);
		topBarUI.TransitionActive(false);

		if (CurSelectQuestIdx != curQuestPage)
		{
			MonoSingleton<TransitionCam>.instance.SetActive(true);
			transitionCam.TransitionOut(0.5f, ProTransitions.TransitionType.FADE_LEFTTORIGHT);
		}

		transitionCam.depth = 99;
		yield return new WaitForSeconds(0.5f);
		ShowMap(curQuestPage, delegate() { });
        RefreshAct();
        yield return new WaitForSeconds(0.5f);
		ResetCameraPos();

		transitionCam.TransitionIn(0.5f, ProTransitions.TransitionType.FADE_RIGHTTOLEFT);

		yield return new WaitForSeconds(0.5f);
		MonoSingleton<TransitionCam>.instance.SetActive(false);
		topBarUI.TransitionActive(true);
		MonoSingleton<LockObject>.instance.UnlockUIObject();

	}

	void OnGUI()
	{
	}



}
