/*
 * Runs the in-game side of a block-breaking music game: it builds the scene, starts play, handles
 * input and finishes each stage. Start fills in any missing scene objects, then either plays the
 * opening and the tutorial or moves to the quest scene. StartGame and StartTutorial reset the
 * blocks and call LoadScore, whose SyncScore coroutine reads a MusicXml score and lets BlockMgr
 * build blocks from its notes. When BlockMgr's load callback sets b_init, AfterBlockInit, Update
 * and the button delegates from UpdateBtn start working; those delegates break or miss the lowest
 * block. The game mode must be set before StartGame, because SyncScore, the button handlers and
 * FinishStage all branch on it, and FinishStage reports results to WebManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MusicXml.Domain;
using UnityEngine;
using UnityStandardAssets.Cameras;
using AssetBundles;
using UICamera = UnityEngine.Camera;
using Mid2BMS;
using ProTransitions;

/// <summary>
/// Reached elsewhere through SingletonGameObject&lt;InGameManager&gt;.Instance; its own button,
/// playback and start callbacks also call back in through that instance.
/// </summary>
public class InGameManager : SingletonGameObject<InGameManager>, InGameInterface
{
    /// <summary>
    /// Found or created in Start; most gameplay methods use it without a null check, so they depend
    /// on Start having run first.
    /// </summary>
    public InGameUI ingameUI;

    /// <summary>
    /// Assigned in Start only when the scene has no ShadowObject; otherwise it has to be set on the
    /// component already.
    /// </summary>
    public ShadowObject shadowObj;

    /// <summary>
    /// False until the block-loading callback in SyncScore finishes; Update, IsInitComplete and the
    /// wait loops in AfterBlockInit and AfterTutoBlockInit gate on it, and StartGame and
    /// StartTutorial clear it again.
    /// </summary>
    private bool b_init = false;

    /// <summary>
    /// Becomes true in Start once the UI, scene objects, shadow and local player data are in place,
    /// before the tutorial or quest branch runs.
    /// </summary>
    public bool InitEnter = false;

    /// <summary>
    /// Elapsed playback time; CheckAndPlay and SetButtonSound divide it by barTime to find the
    /// current bar.
    /// </summary>
    private double sumTime = 0;
    /// <summary>
    /// Length of one bar in the same unit as sumTime; used to turn an object's t into a play time.
    /// </summary>
    private double barTime = 0;
    /// <summary>
    /// Real time taken when the app pauses during a multi game; Update subtracts the time spent
    /// away from the remaining stage time and then sets this back to zero, and zero means nothing
    /// is pending.
    /// </summary>
    private float saveTime;

    /// <summary>
    /// Both rank delegates receive the server rank plus one, as MyScoreRank and MyTimeAttackRank
    /// pass rank + 1.
    /// </summary>
    public delegate void GetScoreRank(long rank);
    public delegate void GetTimeAttackRank(long rank);

    public enum INGAME_STATE
    {
        Init, Ready, Start, InGame, GameOver, Clear
    }

    private ParserType mParserType = ParserType.PARSER_TYPE_USELIB;
    /// <summary>
    /// Returned by GetBmsParserLoader and dereferenced by AddBmoToBar, AudioPlay(int) and
    /// SetButtonSound.
    /// </summary>
    private BmsParserLoader m_parserLoader;
    private MusicXmlLoaderHelper m_xmlLoadHelper;
    /// <summary>
    /// Taken from the UIRoot_Tuto object in StartTutorial; stays null if that object has no
    /// PopupTutoTextMgr.
    /// </summary>
    [HideInInspector] public PopupTutoTextMgr m_popupTutoMgr;

    /// <summary>
    /// Assigned when SyncScore, PlayScoreWithoutBlock, MakeObjForShop or HideBlockAll add a
    /// BlockMgr component to this game object; input, Update and the finish paths all read it.
    /// </summary>
    private BlockMgr m_blockMgr = null;
    /// <summary>
    /// Flat list of BMS objects that AddBmoToBar sorts into m_listBmBar by each object's bar
    /// number.
    /// </summary>
    private List<Mid2BMS.BMSObject> m_listBmo = new List<BMSObject>();
    /// <summary>
    /// One entry per bar, indexed by bar number, so m_listBmBar[n].barIdx equals n once AddBmoToBar
    /// has run.
    /// </summary>
    private List<Mid2BMS.BMSBarObject> m_listBmBar = new List<BMSBarObject>();
    /// <summary>
    /// Fallback sound table, keyed by sound name, used by AudioPlay only when no InstrumentManager
    /// exists.
    /// </summary>
    private Dictionary<string, AudioSource> dic_Audio = new Dictionary<string, AudioSource>();

    //camera
    private LookatBlockTarget m_lookTargetCamera = null;
    /// <summary>
    /// Taken from Camera.main in SetCamera; the look-at camera component lives on the same object.
    /// </summary>
    private UICamera m_mainCam = null;

    //hud
    private InGameHud m_inGameHud = null;

    /// <summary>
    /// Set by LoadScore and cleared in the block-loading callback, so a second LoadScore call made
    /// in between is ignored.
    /// </summary>
    public bool bNowLoading { get; set; }
    /// <summary>
    /// Drives the loop in PlayScoreWithoutBlock; StopPlayingScore clears it to end playback, and
    /// GetQualityScore returns 0 while it is false.
    /// </summary>
    public bool bNowPlayingMusic { get; set; }
    /// <summary>
    /// Lap times of the current run: the key is a block count as a string and the value is the
    /// time-attack clock as a string, serialized by GetTimeLapLocal.
    /// </summary>
    public Dictionary<string, object> m_TimeLapObj = new Dictionary<string, object>();
    /// <summary>
    /// Best lap times from the server, filled by StrToTimeLap in the same key and value format as
    /// m_TimeLapObj, and used by CompareToMyLapTime.
    /// </summary>
    public Dictionary<string, object> m_BestTimeLapObj = new Dictionary<string, object>();

    //ingame state
    private InGameState m_beforeState = null;
    /// <summary>
    /// Starts as SINGLE; SetGameMode changes it, and SyncScore, UpdateBtn, MissBlock, BreakBlock,
    /// Update and FinishStage branch on it.
    /// </summary>
    private GAME_MODE m_gameMode = GAME_MODE.SINGLE;

    /// <summary>
    /// Set by SetScoreChecker during block loading; it stays null before the first load, which is
    /// why the break and miss paths check it.
    /// </summary>
    public ScoreChecker score_checker { get; set; }
    /// <summary>
    /// Score metadata such as BPM, BEAT_LENGTH, BEAT_COUNT, EXP and GOLD, set by StartGame,
    /// StartTutorial and StartPlayScoreWithoutBlock before the score is parsed.
    /// </summary>
    public MusicScoreData m_curPlayMusic = null;

    /// <summary>
    /// 멀티게임 패널티 적용 핵심 변수. 5초가 지나면 미스 처리된다
    /// </summary>
    private float f_penaltyTime = 0.0f;
    /// <summary>
    /// Remaining stage time; MinusTime and the background-time check in Update lower it, and
    /// GetRemainTimePercentage divides it by fStageTime.
    /// </summary>
    private float fCurStageTime = 0.0f;
    public float fSpeed = 1f;
    private bool bPause = false;
    /// <summary>
    /// Full stage time set when a score loads, so fCurStageTime / fStageTime runs from 1 downward.
    /// </summary>
    private float fStageTime = 0.0f;
    /// <summary>
    /// Ticks per measure: divisions times beats from the first measure, raised to
    /// measureReturnLength when that is larger.
    /// </summary>
    private int measureTime = 0;

    /// <summary>
    /// Set from score_checker.Score when the last block breaks and from SetScoreDirty; FinishStage
    /// compares it with the recorded score.
    /// </summary>
    public long curStageScore = 0; // 현재 스테이지의 정보 (결과창에 보여주는 정보)

    /// <summary>
    /// Index of the lowest block that last fired the falling particle, so UpdateParticle fires once
    /// for each new lowest block.
    /// </summary>
    private int oldBlockIndex = 0;

    /// <summary>
    /// Flag byte built in FinishStage from the OR-ed mission bits, and exposed through
    /// MissionClearCnt.
    /// </summary>
    private byte mClearMissionCnt = 0;
    /// <summary>
    /// Lap-difference text coroutine; it is stopped before a new one starts, so only one updates
    /// the label at a time.
    /// </summary>
    private Coroutine curTextCoroutine;

    private string curFileName = string.Empty;

    /// <summary>
    /// Channel offset for button sounds: button 0 reads BMS channel 11 and button 3 reads channel
    /// 14.
    /// </summary>
    private const int FirstBtnIdx = 11;
    private const int curBtnCnt = 9;
    /// <summary>
    /// Added to a score id to form the time-attack id used by the server calls, e.g. score id 37
    /// becomes 10000037.
    /// </summary>
    public const int TIME_ATTACK_SCORE_ADD_IDX = 10000000;
    private const float MINUS_TIME_MULTI = 5f;

    public UnityStandardAssets.Cameras.LookatBlockTarget LookupCamera { get { return m_lookTargetCamera; } }
    public GAME_MODE CurGameMode { get { return m_gameMode; } }

    /// <summary>
    /// Remaining stage time, readable and writable from outside, e.g. by the game states.
    /// </summary>
    public float CurStageLastTime
    {
        get { return fCurStageTime; }
        set { fCurStageTime = value; }
    }

    public bool bPauseGame
    {
        get { return bPause; }
        set { bPause = value; }
    }

    public float StageTime
    {
        get { return fStageTime; }
        set { fStageTime = value; }
    }

    /// <summary>
    /// Returns the flag byte FinishStage stores, not a count of missions.
    /// </summary>
    public byte MissionClearCnt => mClearMissionCnt;
    public int iMeasureTime { get { return measureTime; } }
    /// <summary>
    /// Computed as shortest note length * 4 * BPM, e.g. 8 * 4 * 120 = 3840.
    /// </summary>
    public int iBpmDifficulty { get; private set; }      // 정확도 계산 전용 난이도.
    public int iLengthAdd { get; private set; }          // 정확도 계산 전용 비트길이.
    public int iShortestLength { get; private set; }     // 현재 플레이하는 곡에서 쓴 노트중 가장 작은 비트.
    #region Unity Method

    /// <summary>
    /// Sets up the look-at camera before Start so LookupCamera is not null early; SyncScore calls
    /// SetCamera again after blocks are built.
    /// </summary>
    void Awake()
    {
        SetCamera();
    }

    /// <summary>
    /// Runs as a coroutine and yields a frame between steps, so each newly created object gets a
    /// frame before the next check.
    /// </summary>
    IEnumerator Start()
    {
        Application.targetFrameRate = 60;

        // The opening runs for up to 15 seconds unless skipOpening is set first.
        float tutoPlayTime = 15f;
        InitEnter = false;
        b_init = false;

        // Creates UI_Root when no InGameUI exists and then polls each frame until one shows up, so
        // ingameUI is never assigned null here.
        if (FindObjectOfType(typeof(InGameUI)) == null)
        {
            GameObject newUIObject = ShowUI.InstantiateGameObject("UI_Root");
            while (FindObjectOfType(typeof(InGameUI)) == null)
                yield return null;
        }
        ingameUI = (InGameUI)FindObjectOfType(typeof(InGameUI));

        yield return null;

        // The scene objects and the particle manager come from asset bundles that
        // AssetBundleManager must already have loaded, since InstantiateGameObject does not load
        // them.
        if (FindObjectOfType(typeof(SceneObj)) == null)
        {
            InstantiateGameObjectToScene(this, "scene_objects_bundle", "Scene_Objects");
        }

        yield return null;

        if (FindObjectOfType(typeof(ParticleMgr)) == null)
        {
            InstantiateGameObjectToScene(this, "particlemgr_bundle", "ParticleMgr");
        }

        yield return null;

        // The shadow projector comes from Resources rather than a bundle, and its ShadowObject
        // becomes shadowObj.
        if (FindObjectOfType(typeof(ShadowObject)) == null)
        {
            GameObject res = Instantiate(Resources.Load("Prefabs/World/Shadow Projector4") as GameObject);
            shadowObj = res.GetComponent<ShadowObject>();
        }

        yield return null;

        // Local player data is loaded before the tutorial check, because IsTutorialFinish reads
        // PlayerInfo.
        if (SingletonTemplate<PlayerInfo>.Instance.HasLocalData())
        {
            SingletonTemplate<PlayerInfo>.Instance.LoadLocal();
        }

        if (!MonoSingleton<InAppShopMgr>.instance.IsInit)
        {
        }

        InitEnter = true;

        // First run: fade out, switch to the TUTO scene state, show the opening, wait 1.5 s, hide
        // the loading camera, then count tutoTime until 15 s pass or skipOpening is set, and
        // finally start the tutorial.
        if (!SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL))
        {
            MonoSingleton<TransitionCam>.instance.SetActive(true);
            MonoSingleton<TransitionCam>.instance.camera.depth = 99;
            MonoSingleton<TransitionCam>.instance.camera.TransitionOut(0.5f, TransitionType.PIXELART_SQUARE, 0, () => { });
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.TUTO);
            InstantiateGameObjectToScene(this, "opening_bundle", "Opening");
            yield return new WaitForSeconds(1.5f);
            MonoSingleton<LoadingCam>.instance.gameObject.SetActive(false);
            while (tutoTime < tutoPlayTime && !skipOpening)
            {
                tutoTime += Time.deltaTime;
                yield return null;
            }
            // Set to true whichever way the loop ended, so later reads see the opening as over.
            skipOpening = true;
            StartTutorial();
        }
        else
        {
            // A returning player waits the same 1.5 s, hides the loading camera and fades into the
            // QUEST scene state.
            yield return new WaitForSeconds(1.5f);
            MonoSingleton<LoadingCam>.instance.gameObject.SetActive(false);
            MonoSingleton<TransitionCam>.instance.SetActive(true);
            MonoSingleton<TransitionCam>.instance.camera.depth = 99;
            MonoSingleton<TransitionCam>.instance.camera.TransitionIn(1.5f, TransitionType.PIXELART_SQUARE, 0, () => { });
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
        }

        yield return null;
    }

    /// <summary>
    /// Acts only when the app pauses during an in-game scene state: a multi game checks the
    /// connection and records saveTime for Update, while other modes open the pause popup.
    /// </summary>
    void OnApplicationPause(bool Pause)
    {
        if (Pause)
        {
            // 끊김 현상 체크
            if (GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME ||
                GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME_TIME_ATTACK)
            {
                if (CurGameMode == GAME_MODE.MULTI || CurGameMode == GAME_MODE.MULTI_EVENT)
                {
                    MonoSingleton<MultiGameMgr>.instance.CheckConnect();
                    saveTime = Time.realtimeSinceStartup;
                }
                else
                {
                    PauseUI pause = ShowUI.InstantiateUI<PauseUI>("PauseUI");
                    pause.Show();
                }
            }
        }
    }

    #endregion

    #region ScoreControl
    /// <summary>
    /// Loads the ScoreObject from Resources at MusicScore/&lt;fileName&gt; and starts SyncScore;
    /// bNowLoading stays true until the block-loading callback clears it.
    /// </summary>
    private void LoadScore(string fileName)
    {
        if (bNowLoading)
        {
            return;
        }

        bNowLoading = true;

        ScoreObject scoreObject = Resources.Load<ScoreObject>("MusicScore/" + fileName);
        StartCoroutine(SyncScore(scoreObject.score));
    }

    /// <summary>
    /// Walks every part, measure and note of the score, tags each note with its part index and
    /// collects them in order, then sets stage time, measureTime and block ids by mode before
    /// BlockMgr builds the blocks.
    /// </summary>
    IEnumerator SyncScore(MusicXml.Domain.Score score)
    {
        int measureCnt = 0;
        int measureLength = 0;
        int measureReturnLength = 0; // 한마디 곡의 길이
        int old_measureLength = 0; // 한마디 곡의 길이
        int old_measurePos = 0;
        List<int> old_measurePosList = new List<int>();

        List<Note> noteList = new List<Note>();

        for (int i = 0; i < score.Parts.Count; i++)
        {
            // Overwritten for each part, so after the loop it holds the measure count of the last
            // part.
            measureCnt = score.Parts[i].Measures.Count;

            for (int j = 0; j < score.Parts[i].Measures.Count; j++)
            {
                measureLength = 0;
                old_measurePosList.Clear();

                for (int k = 0; k < score.Parts[i].Measures[j].MeasureNotes.Count; k++)
                {
                    score.Parts[i].Measures[j].MeasureNotes[k].Part = i;
                    noteList.Add(score.Parts[i].Measures[j].MeasureNotes[k]);

                    // Adds a note's duration only for the first note at a given PosMeasure, so
                    // notes sharing a position count once. Example: durations 2 at position 0, 2
                    // at position 0 and 2 at position 2 give measureLength 4.
                    if (!old_measurePosList.Contains(score.Parts[i].Measures[j].MeasureNotes[k].PosMeasure))
                    {
                        measureLength += score.Parts[i].Measures[j].MeasureNotes[k].Duration;
                    }
                    old_measurePos = score.Parts[i].Measures[j].MeasureNotes[k].PosMeasure;
                    old_measurePosList.Add(old_measurePos);
                }

                // 쉼표일 때 리턴해야할 길이를 저장함 (가끔 악보 길이가 서로 다를 때가 있음)
                if (measureLength > 0)
                {
                    // Compares with the previous non-empty measure only. Example: lengths 4, 2, 4,
                    // 3 give measureReturnLength 4, then 2, then 2 again (4 is not below 2), then
                    // 3 (3 is below 4).
                    if (old_measureLength == 0 || measureLength < old_measureLength)
                    {
                        measureReturnLength = measureLength;
                    }
                    old_measureLength = measureLength;
                }
            }
        }


        // These three feed accuracy only; iBpmDifficulty uses m_curPlayMusic, which must be set
        // before loading.
        iLengthAdd = m_curPlayMusic.BEAT_LENGTH;
        iShortestLength = score.ShortestLength;
        iBpmDifficulty = (score.ShortestLength * 4 * m_curPlayMusic.BPM);

        int blockId1 = -1;
        int blockId2 = -1;

        // In single modes the stage time is CUSTOM_TIME when it is positive, otherwise measureCnt
        // * 4, e.g. 32 measures give 128; the block zone comes from the equipped shop item, and -1
        // stays when nothing is equipped.
        if (CurGameMode == GAME_MODE.SINGLE || CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
        {
            MusicScoreData selectedScore = SelectScoreUI.instance.GetCurScore();
            if (selectedScore != null && selectedScore.CUSTOM_TIME > 0)
            {
                fStageTime = fCurStageTime = selectedScore.CUSTOM_TIME;
            }
            else
            {
                fStageTime = fCurStageTime = measureCnt * 4;
            }

            SingletonTemplate<SaveBlockShop>.Instance.LoadBlockInfo();
            if (SingletonTemplate<SaveBlockShop>.Instance.CurEquiped != null)
                blockId1 = SingletonTemplate<SaveBlockShop>.Instance.CurEquiped.m_zoneId;
        }
        else if (CurGameMode == GAME_MODE.MULTI || CurGameMode == GAME_MODE.MULTI_EVENT)
        {
            // Multi games use each player's block id from MultiGameMgr.
            blockId1 = MonoSingleton<MultiGameMgr>.instance.GetPlayer1Block;
            blockId2 = MonoSingleton<MultiGameMgr>.instance.GetPlayer2Block;
        }

        // 마디 시간 저장
        int beats = score.Parts[0].Measures[0].Attributes.Time.Beats;
        int divisions = score.Parts[0].Measures[0].Attributes.Divisions;

        // Zero values fall back to 4 beats and 1 division. Example: 2 divisions and 3 beats give
        // measureTime 6, and a measureReturnLength of 8 then raises it to 8.
        beats = beats == 0 ? 4 : beats;
        divisions = divisions == 0 ? 1 : divisions;

        measureTime = divisions * beats;

        if (measureReturnLength > measureTime)
        {
            measureTime = measureReturnLength;
        }

        if (this.gameObject.GetComponent<BlockMgr>() == null)
        {
            m_blockMgr = this.gameObject.AddComponent<BlockMgr>();
        }
        bool blockMgrInit = false;

        // Static completion counter on BlockMgr, reset before a fresh load.
        BlockMgr.makeCompleteBlock = 0;
        // Runs once the block objects are loaded. It loads materials, builds blocks from the notes
        // and repeats, resizes by mode, connects them, updates the shadow, resets scoring, binds
        // the buttons and resets the camera. Only then does it set b_init and clear bNowLoading,
        // which releases AfterBlockInit and Update.
        m_blockMgr.LoadBlockObj(() =>
        {
            LoadImgResource();
            m_blockMgr.MakeBarBlocks(noteList);
            m_blockMgr.MakeRepeatBlocks(score.Repeats);

            //NOTE: 초견
            if (CurGameMode == GAME_MODE.SINGLE)
            {
                // Range by mode: SINGLE uses the score's BEAT_COUNT, MULTI 50 and MULTI_EVENT 80;
                // SINGLE_TIMEATTACK gets no resize here.
                m_blockMgr.ResizeRange(m_curPlayMusic.BEAT_COUNT);
            }

            if (CurGameMode == GAME_MODE.MULTI)
            {
                m_blockMgr.ResizeRange(50);
                m_blockMgr.MakeRepeatBlocksMulti();
                m_blockMgr.ChangeSettingMultiBlockColor2();
            }
            //NOTE: 매직월드 콘서트홀
            else if (CurGameMode == GAME_MODE.MULTI_EVENT)
            {
                m_blockMgr.ResizeRange(80);
                m_blockMgr.ResizeRangeMulti();
                m_blockMgr.ChangeSettingMultiBlockColor();
            }
            m_blockMgr.ConnectBlockObj();
            UpdateShadow();

            SetScoreChecker();
            InitButtonUI();
            SetCamera();
            ingameUI.SetSystemText(string.Empty);

            // This is where b_init becomes true for a StartGame or StartTutorial load.
            b_init = true;
            bNowLoading = false;

            MonoSingleton<TransitionCam>.instance.SetActive(true);
            MonoSingleton<TransitionCam>.instance.camera.depth = 99;
            MonoSingleton<TransitionCam>.instance.camera.TransitionIn(0.5f, TransitionType.PIXELART_SQUARE, 0, () => { });

        }, blockId1, blockId2);


        yield return null;
    }

    //곡을 준비시키고
    public void StartPlayScoreWithoutBlock(string fileName)
    {
        // Plays the score's notes without gameplay, for example as a preview; StopPlayingScore
        // ends it.
        m_curPlayMusic = MonoSingleton<MusicScoreMgr>.instance.GetScore(fileName);

        ScoreObject scoreObject = Resources.Load<ScoreObject>("MusicScore/" + fileName);
        StartCoroutine(PlayScoreWithoutBlock(scoreObject.score));
    }

    /// <summary>
    /// Ten points per block while preview playback runs, e.g. 25 blocks give 250; 0 otherwise.
    /// </summary>
    public int GetQualityScore()
    {
        int ret = 0;
        if (bNowPlayingMusic)
        {
            ret = this.m_blockMgr.BlockList.Count * 10;
        }
        return ret;
    }


    /// <summary>
    /// Parses notes the same way SyncScore does, but always uses measureCnt * 4 as stage time,
    /// builds blocks directly without LoadBlockObj, and then plays them one after another.
    /// </summary>
    IEnumerator PlayScoreWithoutBlock(MusicXml.Domain.Score score)
    {
        int measureCnt = 0;
        int measureLength = 0;
        int measureReturnLength = 0; // 한마디 곡의 길이
        int old_measureLength = 0; // 한마디 곡의 길이
        int old_measurePos = 0;
        List<int> old_measurePosList = new List<int>();

        List<Note> noteList = new List<Note>();

        for (int i = 0; i < score.Parts.Count; i++)
        {
            measureCnt = score.Parts[i].Measures.Count;

            for (int j = 0; j < score.Parts[i].Measures.Count; j++)
            {
                measureLength = 0;
                old_measurePosList.Clear();

                for (int k = 0; k < score.Parts[i].Measures[j].MeasureNotes.Count; k++)
                {
                    score.Parts[i].Measures[j].MeasureNotes[k].Part = i;
                    noteList.Add(score.Parts[i].Measures[j].MeasureNotes[k]);

                    if (!old_measurePosList.Contains(score.Parts[i].Measures[j].MeasureNotes[k].PosMeasure))
                    {
                        measureLength += score.Parts[i].Measures[j].MeasureNotes[k].Duration;
                    }
                    old_measurePos = score.Parts[i].Measures[j].MeasureNotes[k].PosMeasure;
                    old_measurePosList.Add(old_measurePos);
                }

                // 쉼표일 때 리턴해야할 길이를 저장함 (가끔 악보 길이가 서로 다를 때가 있음)
                if (measureLength > 0)
                {
                    if (old_measureLength == 0 || measureLength < old_measureLength)
                    {
                        measureReturnLength = measureLength;
                    }
                    old_measureLength = measureLength;
                }
            }
        }

        iShortestLength = score.ShortestLength;
        iBpmDifficulty = (score.ShortestLength * 4 * m_curPlayMusic.BPM);
        {
            fStageTime = fCurStageTime = measureCnt * 4;
        }

        // 마디 시간 저장
        int beats = score.Parts[0].Measures[0].Attributes.Time.Beats;
        int divisions = score.Parts[0].Measures[0].Attributes.Divisions;

        beats = beats == 0 ? 4 : beats;
        divisions = divisions == 0 ? 1 : divisions;

        measureTime = divisions * beats;

        if (measureReturnLength > measureTime)
        {
            measureTime = measureReturnLength;
        }

        if (this.gameObject.GetComponent<BlockMgr>() == null)
        {
            m_blockMgr = this.gameObject.AddComponent<BlockMgr>();
        }
        m_blockMgr.MakeBarBlocks(noteList);
        m_blockMgr.MakeRepeatBlocks(score.Repeats);

        bNowPlayingMusic = true;

        // fblockTime grows by deltaTime * 4 * BPM, and a block sounds once the total passes its
        // Level. At BPM 120 it grows 480 per second, so a block at Level 240 plays after about 0.5
        // s. At most one block advances per frame.
        float fblockTime = 0f;
        int curBlockPlayIdx = 0;

        // 음악 뿅뿅
        while (bNowPlayingMusic)
        {
            if (this.m_blockMgr.BlockList.Count > curBlockPlayIdx)
            {
                Block curBlock = this.m_blockMgr.BlockList[curBlockPlayIdx];

                float curBlockPlayTime = curBlock.Level;

                fblockTime += Time.deltaTime * 4f * m_curPlayMusic.BPM;

                if (fblockTime > curBlockPlayTime)
                {
                    // Each pitch-dictionary key is passed to AudioPlay as the part index of its
                    // sound names.
                    var keyList = curBlock.GetPitchDic().Keys;

                    foreach (var key in keyList)
                    {
                        List<string> strList = curBlock.GetPitchDic()[key];

                        for (int i = 0; i < strList.Count; i++)
                        {
                            SingletonGameObject<InGameManager>.Instance.AudioPlay(strList[i], key);
                        }
                    }
                    curBlockPlayIdx++;
                }

                yield return null;
            }
            else
            {
                // The loop ends after the last block has played, or earlier if StopPlayingScore
                // clears the flag.
                bNowPlayingMusic = false;
            }
        }

        yield return null;
    }

    public void StopPlayingScore()
    {
        bNowPlayingMusic = false;
        m_blockMgr.ClearAll();
    }

    #endregion

    #region Func

    /// <summary>
    /// Reuses an existing ScoreChecker component or adds one, then zeroes score and lap times so
    /// each load starts clean.
    /// </summary>
    private void SetScoreChecker()
    {
        if (this.GetComponent<ScoreChecker>() == null)
        {
            score_checker = this.gameObject.AddComponent<ScoreChecker>();
        }
        else
        {
            score_checker = this.GetComponent<ScoreChecker>();
        }
        score_checker.ResetScore();
        ResetTimeLapLocal();
    }

    public void ShadowOff()
    {
        shadowObj.SetShadowOff();
    }

    /// <summary>
    /// Turns the shadow off and removes any blocks; used when leaving the in-game scene.
    /// </summary>
    public void ExitInGame()
    {
        shadowObj.SetShadowOff();

        if (m_blockMgr != null)
            m_blockMgr.ClearAll();
    }


    /// <summary>
    /// Order matters: UI layer 8 and shadow on, score data set, ready state entered, old blocks
    /// cleared and b_init reset before the new load starts, so AfterBlockInit waits on the new
    /// blocks. The game mode must already be set.
    /// </summary>
    public void StartGame(string strFile)
    {
        UnityUtil.SetLayerRecursively(SingletonGameObject<InGameUI>.Instance.gameObject, 8);
        shadowObj.gameObject.SetActive(true);
        m_curPlayMusic = MonoSingleton<MusicScoreMgr>.instance.GetScore(strFile);

        InGameReadyState ready = new InGameReadyState();
        ChangeState(ready);


        if (m_blockMgr != null)
            m_blockMgr.ClearAll();

        b_init = false;

        StartUsingMxl(strFile);
        StartCoroutine(AfterBlockInit());
    }

    private float tutoTime;
    /// <summary>
    /// Other code can set this to end the opening early in Start.
    /// </summary>
    public bool skipOpening;
    public bool skipFirstTuto;

    /// <summary>
    /// Mirrors StartGame for the tutorial score: the UI goes to layer 9, the tutorial popup is
    /// shown, and the tutorial score is also made SelectScoreUI's current score, because SyncScore
    /// and MissBlock read it from there.
    /// </summary>
    void StartTutorial()
    {
        UnityUtil.SetLayerRecursively(SingletonGameObject<InGameUI>.Instance.gameObject, 9);
        shadowObj.gameObject.SetActive(true);
        GameObject tutoUI = ShowUI.InstantiateGameObject("UIRoot_Tuto");
        m_popupTutoMgr = tutoUI.GetComponent<PopupTutoTextMgr>();
        if (m_popupTutoMgr != null)
        {
            m_popupTutoMgr.Show();
        }
        m_curPlayMusic = MonoSingleton<MusicScoreMgr>.instance.GetScore(strTutoFileName);
        SelectScoreUI.instance.SetCurScore(m_curPlayMusic);
        TutorialPlayState ready = new TutorialPlayState();
        ChangeState(ready);


        if (m_blockMgr != null)
            m_blockMgr.ClearAll();

        b_init = false;

        StartUsingMxl(strTutoFileName);
        StartCoroutine(AfterTutoBlockInit());
    }

    /// <summary>
    /// Waits for IsInitComplete, then in single modes gives a random block a colour-change glow,
    /// and finally outlines block 0.
    /// </summary>
    IEnumerator AfterBlockInit()
    {
        while (IsInitComplete() != true)
            yield return null;

        if (CurGameMode == GAME_MODE.SINGLE || CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
        {
            BlockMgr.Instance.SetBlockColorGlow(UnityEngine.Random.Range(0, BlockMgr.Instance.BlockList.Count - 1),
                BLOCK_GLOW_EFFECT_TYPE.CHANGE_COLOR);
            yield return null;
        }
        BlockMgr.Instance.ChangeBlockOutline(0);
        yield return null;
    }

    //튜토리얼에서 곡을 전환하자마자 블록 데이터를 보고 색을 맞출 경우, 블록 색을 업데이트 하기 전에 이전 블록색으로 세팅됨.
    //그러므로 첫 노드를 이전 블록색으로 하드코딩한다.
    IEnumerator AfterTutoBlockInit()
    {
        while (IsInitComplete() != true)
            yield return null;

        BlockMgr.Instance.ChangeBlockColor(1, BLOCK_COLOR.BLOCK_BLACK);
        BlockMgr.Instance.ChangeBlockOutline(0);
        yield return null;
    }

    /// <summary>
    /// Acts only when blocks exist and a connected lowest block object is present; the shadow
    /// height is set from the block count.
    /// </summary>
    void UpdateShadow()
    {
        if (m_blockMgr != null && m_blockMgr.BlockList.Count > 0 && m_blockMgr.GetLowestConnectedBlockObject() != null)
        {
            shadowObj.SetShadowOn();
            shadowObj.SetShadowPositionY(1, m_blockMgr.BlockList.Count);
        }
    }

    /// <summary>
    /// Builds the SimWorld prefab and initialises TileMgr only when no TileMgr exists yet, so
    /// repeated calls do not duplicate the world.
    /// </summary>
    public void LoadWorld()
    {
        if (FindObjectOfType(typeof(TileMgr)) == null)
        {
            GameObject tileMgrRes = Instantiate(Resources.Load("Prefabs/World/SimWorld") as GameObject);
            if (SingletonGameObject<TileMgr>.Instance != null)
            {
                SingletonGameObject<TileMgr>.Instance.Init(null);
            }
        }
    }

    /// <summary>
    /// When the lowest block has changed, its bottom edge is its local y minus half its scaled
    /// length. Example: y 1.4 and half 0.5 give 0.9, which is below 1, so the falling particle
    /// plays and the index is remembered.
    /// </summary>
    void UpdateParticle()
    {
        if (m_blockMgr != null && m_blockMgr.BlockList.Count > 0 && m_blockMgr.GetLowestConnectedBlockObject() != null)
        {
            if (oldBlockIndex != BlockMgr.Instance.GetLowestBlock().Index)
            {
                GameObject firstBlock = BlockMgr.Instance.GetLowestConnectedBlockObject();
                float child_Y = firstBlock.transform.localPosition.y;
                float half_Y = (BlockMgr.Instance.GetLowestConnectedBlockLength() * BlockMgr.FIRST_SCALE_FACTOR *
                    BlockMgr.SCALE_BY_DIFFICULT) * 0.5f;

                if (child_Y - half_Y < 1)
                {
                    Block lowestBlock = BlockMgr.Instance.GetLowestBlock();
                    oldBlockIndex = lowestBlock.Index;

                    SingletonGameObject<ParticleMgr>.Instance.StartParticleDownAni(Vector3.zero);
                }
            }
        }
    }

    #endregion

    #region InGame init

    /// <summary>
    /// Needs Camera.main to exist; it adds LookatBlockTarget only once and resets its look-at state
    /// on each call.
    /// </summary>
    void SetCamera()
    {
        m_mainCam = Camera.main;
        if (m_mainCam.gameObject.GetComponent<LookatBlockTarget>() == null)
        {
            m_lookTargetCamera = m_mainCam.gameObject.AddComponent<LookatBlockTarget>();
        }
        else
        {
            m_lookTargetCamera = m_mainCam.gameObject.GetComponent<LookatBlockTarget>();
        }
        m_lookTargetCamera.InitLookUp();
    }

    /// <summary>
    /// Filled by LoadImgResource inside the block-loading callback.
    /// </summary>
    [HideInInspector] public Material blackMaterial = null;
    [HideInInspector] public Material whiteMaterial = null;
    [HideInInspector] public Material blackMaterial_other = null;
    [HideInInspector] public Material whiteMaterial_other = null;
    void LoadImgResource()
    {
        blackMaterial = Resources.Load("Materials/material_black", typeof(Material)) as Material;
        whiteMaterial = Resources.Load("Materials/material_white", typeof(Material)) as Material;
        // With the colour helper on, the black and white pair is replaced by the helper materials;
        // the _other pair loads the same way in both cases.
        if (PopupSetting.IsColorHelperOn())
        {
            blackMaterial = Resources.Load("Materials/material_black_black", typeof(Material)) as Material;
            whiteMaterial = Resources.Load("Materials/material_white_white", typeof(Material)) as Material;
        }
        blackMaterial_other = Resources.Load("Materials/material_black_1", typeof(Material)) as Material;
        whiteMaterial_other = Resources.Load("Materials/material_white_1", typeof(Material)) as Material;
    }

    void StartUsingMxl(string fileName)
    {
        LoadScore(fileName);
    }

    /// <summary>
    /// Adds InGameHud only once and re-initialises it on every call.
    /// </summary>
    void InitHUD()
    {
        if (m_inGameHud == null)
        {
            m_inGameHud = this.gameObject.AddComponent<InGameHud>();
        }
        m_inGameHud.Init();
    }

    /// <summary>
    /// Binds every button after the UI finishes initialising. In multi games the colour index is
    /// offset by (player index - 1) * 2, so player 2's first button maps to colour 2 and player 1's
    /// to colour 0.
    /// </summary>
    public void InitButtonUI()
    {
        ingameUI.Init(() =>
        {
            int colorIdx = 0;
            if (SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.MULTI ||
                SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.MULTI_EVENT)
            {
                colorIdx = (MonoSingleton<MultiGameMgr>.instance.GetMyPlayerIDX - 1) * 2;
            }

            for (int i = 0; i < ingameUI.GetBtnEventList.Count; i++)
            {
                ingameUI.GetBtnEventList[i].SetButtonIndex(i + colorIdx);
                UpdateBtn(i, i + colorIdx);
            }
        });
    }

    public BLOCK_TYPE GetLowestBlockType()
    {
        return this.m_blockMgr.GetLowestBlockType();
    }

    public Block GetLowestBlock()
    {
        return this.m_blockMgr.GetLowestBlock();
    }

    /// <summary>
    /// The press handler ignores input until a connected lowest block with a BlockEye exists. A
    /// BLOCK type needs the matching colour to break; any other type is held down through
    /// FirstBlockReduce with the press time and state.
    /// </summary>
    void UpdateBtn(int btnIndex, int colorIdx = 0)
    {
        ingameUI.GetBtnEventList[btnIndex].SetEventDelegate((pressedTime, isPress) =>
        {
            if (m_blockMgr == null)
                return;

            if (m_blockMgr.GetLowestConnectedBlockObject() == null ||
                m_blockMgr.GetLowestConnectedBlockObject().GetComponentInChildren<BlockEye>() == null)
                return;

            if (m_blockMgr.GetLowestBlockType() == BLOCK_TYPE.BLOCK)
            {
                bool force_input = false;
                if (m_blockMgr.GetFirstBlockColor() == (BLOCK_COLOR)colorIdx)
                {
                    // A press counts as a break only while exactly one touch is down; otherwise it
                    // goes to the miss path below, which tutorial mode skips.
                    if (Input.touchCount == 1 || force_input)
                    {
                        if (this.CurGameMode == GAME_MODE.SINGLE || this.CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
                        {
                            BreakBlock();
                        }
                        else if (this.CurGameMode == GAME_MODE.MULTI || this.CurGameMode == GAME_MODE.MULTI_EVENT)
                        {
                            // A correct break in multi restarts the 5-second penalty timer that
                            // Update runs.
                            BreakBlock_Multi();

                            //패널티 체크 시간 재시작
                            f_penaltyTime = 0f;
                        }
                    }
                    else
                    {
                        if (ingameUI.IsTutoMode) return;

                        // 틀리면 블록에 고까를 보여줍니다.
                        m_blockMgr.GetLowestConnectedBlockObject().GetComponentInChildren<BlockEye>()
                            .ShowEmotion(EMOTION_EYE_STYLE.ANGRY);
                        MissBlock((BLOCK_COLOR)btnIndex);
                        BlockMgr.Instance.ShakeObjectParent(0.025f);
                        if (this.CurGameMode == GAME_MODE.MULTI || this.CurGameMode == GAME_MODE.MULTI_EVENT)
                        {
                            MissBlock_Multi();
                        }
                    }
                }
                else
                {
                    if (ingameUI.IsTutoMode) return;

                    // 틀리면 블록에 고까를 보여줍니다.
                    m_blockMgr.GetLowestConnectedBlockObject().GetComponentInChildren<BlockEye>()
                        .ShowEmotion(EMOTION_EYE_STYLE.ANGRY);
                    MissBlock((BLOCK_COLOR)btnIndex);
                    BlockMgr.Instance.ShakeObjectParent(0.025f);
                    if (this.CurGameMode == GAME_MODE.MULTI || this.CurGameMode == GAME_MODE.MULTI_EVENT)
                    {
                        MissBlock_Multi();
                    }
                }
            }
            else
            {
                m_blockMgr.FirstBlockReduce(pressedTime, isPress);
            }
        });
    }



    /// <summary>
    /// Shows text in the multi glitch label for 0.5 s; PrintMsgMulti does the same for 2 s.
    /// </summary>
    public void MissMultiBlock(string text)
    {
        ingameUI.m_multi_miss_label.text = text;
        TransformUtil.LocalPositionX(ingameUI.m_glitchMultiEffect.transform, 0f);
        ingameUI.m_glitchMultiEffect.PlayGlitch(0.5f, new Vector3(0f, -40f, 0f), 0f);
    }
    public void PrintMsgMulti(string text)
    {
        ingameUI.m_multi_miss_label.text = text;
        TransformUtil.LocalPositionX(ingameUI.m_glitchMultiEffect.transform, 0f);
        ingameUI.m_glitchMultiEffect.PlayGlitch(2f, new Vector3(0f, -40f, 0f), 0f);
    }

    /// <summary>
    /// Shows the miss glitch for 0.25 s, or 0.5 s in time attack, and resets the combo. Only SINGLE
    /// loses time, DIFFICULT * 10, e.g. difficulty 3 takes 30 from the remaining stage time.
    /// </summary>
    void MissBlock(BLOCK_COLOR color)
    {
        TransformUtil.LocalPositionX(ingameUI.m_glitchEffect.transform, 0f);
        SingletonGameObject<InGameUI>.Instance.m_miss_label.text = Localization.instance.Get("ingame_miss");

        float glitch_play_time = 0.25f;
        if (CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
        {
            glitch_play_time = 0.5f;
        }

        ingameUI.m_glitchEffect.PlayGlitch(glitch_play_time, new Vector3(0f, -111f, 0f), 100.0f);


        score_checker.combo_checker.ResetCombo();

        MusicScoreData curScore = SelectScoreUI.instance.GetCurScore();

        if (CurGameMode == GAME_MODE.SINGLE)
        {
            MinusTime(curScore.DIFFICULT * 10);
        }
    }

    void MinusTime(float minusPoint)
    {
        fCurStageTime -= minusPoint;
    }

    /// <summary>
    /// The broken block's colour is counted before FirstBlockDestroy, because GetFirstBlockColor
    /// reads the block about to go. The stage finishes when no blocks remain, after curStageScore
    /// is copied for FinishStage.
    /// </summary>
    public void BreakBlock()
    {
        UpdateShadow();

        if (score_checker != null)
        {
            if (CurGameMode == GAME_MODE.SINGLE || CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
            {
                score_checker.AddScore();

            }
        }

        SingletonTemplate<PlayerInfo>.Instance.PlusBrokenBlock(m_blockMgr.GetFirstBlockColor());

        m_blockMgr.FirstBlockDestroy();

        if (m_blockMgr.BlockList.Count == 0)
        {
            curStageScore = score_checker.Score;
            FinishStage();

        }
    }

    /// <summary>
    /// Accuracy is read before the block is destroyed, then sent to MultiGameMgr as this player's
    /// break.
    /// </summary>
    public void BreakBlock_Multi()
    {
        if (score_checker != null)
        {
            MULTI_SCORE curScore = score_checker.GetMultiAccuracy();

            UpdateShadow();
            m_blockMgr.FirstBlockDestroy();
            MonoSingleton<MultiGameMgr>.instance.BreakBlockByPlayer(curScore);
        }
    }

    /// <summary>
    /// Reports an AI break without removing a block here; block removal follows from the report.
    /// </summary>
    public void BreakBlock_Multi_Ai()
    {
        if (score_checker != null)
        {
            MULTI_SCORE curScore = score_checker.GetMultiAccuracy();

            UpdateShadow();
            MonoSingleton<MultiGameMgr>.instance.BreakBlockByAIPlayer(curScore);
        }
    }

    public void MissBlock_Multi()
    {
        if (score_checker != null)
        {
            MonoSingleton<MultiGameMgr>.instance.BreakBlockByPlayer(MULTI_SCORE.MISS);
        }
    }

    /// <summary>
    /// Overrides the checker's score and mirrors it into curStageScore.
    /// </summary>
    public void SetScoreDirty(int score)
    {
        if (score_checker != null)
        {
            score_checker.SetScoreDirty(score);
            curStageScore = score_checker.Score;
        }
    }


    /// <summary>
    /// Another player's result removes the lowest block unless it is MISS (only values above MISS
    /// in the enum break), and scores as a friend's. This player's own result only adds score,
    /// since BreakBlock_Multi already removed the block. An empty list finishes the multi stage.
    /// </summary>
    public void ReceiveBreakBlock(MULTI_SCORE score, int playerIdx)
    {
        if (playerIdx != MonoSingleton<MultiGameMgr>.instance.GetMyPlayerIDX)
        {
            UpdateShadow();
            //MISS인 경우를 제외하고 모두 블록을 깬다
            if (score > MULTI_SCORE.MISS)
            {
                m_blockMgr.FirstBlockDestroy();
            }
            if (score_checker != null)
            {
                score_checker.AddScoreMultiPlayFriend(score_checker.GetMultiScoreToAccuracy(score));
            }
        }
        else
        {
            if (score_checker != null)
            {
                score_checker.AddScoreMultiPlay(score_checker.GetMultiScoreToAccuracy(score));
            }
        }

        SingletonTemplate<PlayerInfo>.Instance.PlusBrokenBlock(m_blockMgr.GetFirstBlockColor());

        if (m_blockMgr.BlockList.Count == 0)
        {
            curStageScore = score_checker.Score;
            FinishStageMulti();
        }
    }

    #endregion

    #region bool

    /// <summary>
    /// True only after loading finishes, the UI reports init, at least one block exists and the
    /// first block's colour has been set; AfterBlockInit and AfterTutoBlockInit poll this.
    /// </summary>
    public bool IsInitComplete()
    {
        if (b_init && ingameUI.IsInit)
        {
            if (this.m_blockMgr.BlockList.Count == 0 ||
                (this.m_blockMgr.BlockList.Count > 0 && !this.m_blockMgr.BlockList[0].IsColorSetting()))
            {
                return false;
            }
            return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Fraction of stage time left, e.g. 90 of 120 gives 0.75; a zero stage time returns 0 instead
    /// of dividing by zero.
    /// </summary>
    public float GetRemainTimePercentage()
    {
        if (fStageTime == 0f)
            return 0;

        return fCurStageTime / fStageTime;
    }

    bool blockMove = false;

    /// <summary>
    /// Runs only after loading. It updates particles while blocks are still, and in multi applies
    /// time spent in the background and the idle penalty.
    /// </summary>
    void Update()
    {
        if (b_init && ingameUI.IsInit)
        {
            if ((blockMove = !m_blockMgr.IsBlockMoving()))
            {
                UpdateParticle();
            }

            blockMove = m_blockMgr.IsBlockMoving();

            if (CurGameMode == GAME_MODE.MULTI || CurGameMode == GAME_MODE.MULTI_EVENT)
            {
                //백그라운드 시간 체크
                if (saveTime != 0)
                {
                    this.fCurStageTime -= (Time.realtimeSinceStartup - saveTime);
                    saveTime = 0;
                }

                // Each player owns two colours: player 1 has 0 and 1, player 2 has 2 and 3. The
                // timer grows only while the lowest block is one of this player's colours; after 5
                // s it counts a miss, shows a message and restarts.
                int colorIdx = (MonoSingleton<MultiGameMgr>.instance.GetMyPlayerIDX - 1) * 2;

                if (m_blockMgr.GetFirstBlockColor() == (BLOCK_COLOR)colorIdx ||
                            m_blockMgr.GetFirstBlockColor() == (BLOCK_COLOR)(colorIdx + 1))
                {
                    //패널티 체크
                    f_penaltyTime += Time.deltaTime;

                    if (f_penaltyTime > 5.0f)
                    {
                        MissBlock_Multi();
                        UI_InstanceMsg miss = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");
                        miss.SetTextKey("multi_game_timemiss");
                        f_penaltyTime = 0;
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
    }

    #region AudioPlay

    public BmsParserLoader GetBmsParserLoader()
    {
        if (m_parserLoader != null)
        {
            return m_parserLoader;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Creates LastBarIdx + 1 bars, e.g. 16 bars for last index 15, then drops each object into the
    /// bar its bar field names.
    /// </summary>
    public void AddBmoToBar()
    {
        int count = m_parserLoader.GetBMSParser().LastBarIdx;
        for (int i = 0; i < count + 1; i++)
        {
            Mid2BMS.BMSBarObject bar = new BMSBarObject();
            bar.barIdx = i;
            m_listBmBar.Add(bar);
        }

        for (int i = 0; i < m_listBmo.Count; i++)
        {
            m_listBmBar[m_listBmo[i].bar].AddBMO(m_listBmo[i]);
        }
    }

    /// <summary>
    /// Plays due objects of one channel in the current bar. Example: barTime 2 and t 2.5 give play
    /// time 5, so the sound fires once sumTime reaches 5; past the last bar nothing happens.
    /// </summary>
    private void CheckAndPlay(int channel)
    {
        int barCount = m_listBmBar.Count;
        double barTick = sumTime / barTime;
        int curBarIdx = (int)barTick;

        if (curBarIdx >= barCount)
        {
            return;
        }

        Mid2BMS.BMSBarObject object_bar = m_listBmBar[curBarIdx];
        List<Mid2BMS.BMSObject> objects = object_bar.GetListOfBMO(channel);

        if (objects != null)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                double play_time = objects[i].t * barTime;

                if (sumTime >= play_time)
                {
                    AudioPlay(objects[i].wav);
                    // Played objects leave the list so they sound once, and i-- keeps the loop
                    // from skipping the object that slides into the freed slot.
                    objects.RemoveAt(i--);
                }
            }
        }
    }

    public void AudioPianoPlay(string soundName)
    {
        if (soundName == string.Empty || soundName == null)
        {
            return;
        }
    }
    /// <summary>
    /// Resolves a BMS wave id to its file name through the parser, then plays it by name.
    /// </summary>
    public void AudioPlay(int id)
    {
        string soundName = m_parserLoader.GetBMSParser().GetWaveFileName(id);
        AudioPlay(soundName);
    }


    /// <summary>
    /// With an InstrumentManager, ".wav" is stripped from the name and the key is played for the
    /// given part. Without one, the name is looked up in dic_Audio; a missing key throws inside the
    /// try, which leaves sound null so nothing plays.
    /// </summary>
    public void AudioPlay(string soundName, int partIdx = 0)
    {
        if (string.IsNullOrEmpty(soundName))
        {
            return;
        }

        if (InstrumentManager.Instance != null)
        {
            string noteName = soundName;

            if (noteName.Contains(".wav"))
            {
                noteName = noteName.Replace(".wav", string.Empty);
            }
            InstrumentManager.Instance.PlayKeyIngame(noteName, true, 0, partIdx);
        }
        else
        {
            if (soundName == string.Empty || soundName == null || dic_Audio == null)
            {
                return;
            }
            if (dic_Audio.Count > 0)
            {
                AudioSource sound = null;
                try
                {
                    sound = dic_Audio[soundName];
                }
                catch
                {
                }

                if (sound != null)
                {
                    sound.Play();
                }
            }
        }
    }


    /// <summary>
    /// Reads the button's channel (button index + 11) in the given bar, gives the button the first
    /// object's wave name and removes objects whose play time has passed.
    /// </summary>
    private void SetButtonSound(int curBar, int btnIdx)
    {
        Mid2BMS.BMSBarObject object_bar = m_listBmBar[curBar];
        List<Mid2BMS.BMSObject> objects = object_bar.GetListOfBMO(btnIdx + FirstBtnIdx);

        if (objects != null)
        {
            if (objects.Count > 0)
            {
                string audio = m_parserLoader.GetBMSParser().GetWaveFileName(objects[0].wav);
                ingameUI.GetBtnEventList[btnIdx].SetAudioClipName(audio);
            }

            for (int i = 0; i < objects.Count; i++)
            {
                double play_time = objects[i].t * barTime;
                if (sumTime >= play_time)
                {
                    objects.RemoveAt(i--);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Replays the current score in its own mode; modes other than SINGLE and SINGLE_TIMEATTACK do
    /// nothing.
    /// </summary>
    public void ResetStage()
    {
        if (this.CurGameMode == GAME_MODE.SINGLE)
        {
            OnPlay();
        }
        else if (this.CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
        {
            OnTimeAttackPlay();
        }
    }

    /// <summary>
    /// Fades out for 0.5 s and waits that long, then sets SINGLE before StartGame so loading takes
    /// the single-mode branch. It then marks the quest act, moves quest objects to layer 0 and
    /// stops background music.
    /// </summary>
    public IEnumerator StartOnPlay()
    {
        MusicScoreData curData = SelectScoreUI.instance.GetCurScore();
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_RESET);

        MonoSingleton<TransitionCam>.instance.SetActive(true);
        MonoSingleton<TransitionCam>.instance.camera.depth = 99;
        MonoSingleton<TransitionCam>.instance.camera.TransitionOut(0.5f, TransitionType.PIXELART_SQUARE, 0, () => { });

        yield return new WaitForSeconds(0.5f);

        SetGameMode(GAME_MODE.SINGLE);
        StartGame(curData.FILENAME);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME);
        QuestManager.GetInstance().SetCurQuestAct(curData.ID);
        QuestManager.bActive = false;
        foreach (KeyValuePair<int, ObjectOnTile> obj in SingletonGameObject<TileMgr>.Instance.DicQuestObjects)
        {
            UnityUtil.SetLayerRecursively(obj.Value.gameObject, 0);
        }
        MonoSingleton<BgmManager>.instance.StopAll();
    }

    /// <summary>
    /// Same flow as StartOnPlay, but it sets SINGLE_TIMEATTACK and enters the time-attack scene
    /// state.
    /// </summary>
    public IEnumerator StartOnTimeAttackPlay()
    {
        MusicScoreData curData = SelectScoreUI.instance.GetCurScore();
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_RESET);

        MonoSingleton<TransitionCam>.instance.SetActive(true);
        MonoSingleton<TransitionCam>.instance.camera.depth = 99;
        MonoSingleton<TransitionCam>.instance.camera.TransitionOut(0.5f, TransitionType.PIXELART_SQUARE, 0, () => { });

        yield return new WaitForSeconds(0.5f);

        SingletonGameObject<InGameManager>.Instance.SetGameMode(GAME_MODE.SINGLE_TIMEATTACK);
        SingletonGameObject<InGameManager>.Instance.StartGame(curData.FILENAME);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_TIME_ATTACK);
        QuestManager.GetInstance().SetCurQuestAct(curData.ID);
        QuestManager.bActive = false;
        foreach (KeyValuePair<int, ObjectOnTile> obj in SingletonGameObject<TileMgr>.Instance.DicQuestObjects)
        {
            UnityUtil.SetLayerRecursively(obj.Value.gameObject, 0);
        }
        MonoSingleton<BgmManager>.instance.StopAll();
    }

    /// <summary>
    /// Sends two requests at once: best laps for the time-attack id go to StrToTimeLap, and the
    /// start request, on success, updates user info and starts play. Play does not wait for the
    /// laps; lap comparison shows only once a best entry exists.
    /// </summary>
    public void OnTimeAttackPlay()
    {
        MusicScoreData curData = SelectScoreUI.instance.GetCurScore();
        LoadingLockUI loading = ShowUI.InstantiateUI<LoadingLockUI>("LoadingLockUI");
        

        WebManager.Instance.GAME_REQ_GET_LAPTIME((curData.ID + TIME_ATTACK_SCORE_ADD_IDX),
            (Result) =>
            {
           
                SingletonGameObject<InGameManager>.Instance.StrToTimeLap(Result);
            });

        WebManager.Instance.GAME_REQ_START_GAME(SingletonTemplate<PlayerInfo>.Instance.GetUuid, curData.ID,
            (Result) =>
            {
                int errcode = 0;
                if (!WebManager.Instance.HasError(Result, out errcode))
                {
                    var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                    if (response.ContainsKey("result"))
                    {
                        Dictionary<string, object> userInfo = response["result"] as Dictionary<string, object>;
                        SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userInfo);
                    }

                    StartCoroutine(this.StartOnTimeAttackPlay());
                }
            });
    }

    /// <summary>
    /// Score file used by StartTutorial.
    /// </summary>
    private const string strTutoFileName = "little_star";

    /// <summary>
    /// Asks the server to start the current score and begins play only on a non-error reply; with
    /// bStartCheat set, play starts at once without the request.
    /// </summary>
    public void OnPlay()
    {
        MusicScoreData curData = SelectScoreUI.instance.GetCurScore();
        LoadingLockUI loading = ShowUI.InstantiateUI<LoadingLockUI>("LoadingLockUI");
        if(bStartCheat)
        {
            StartCoroutine(this.StartOnPlay());
            return;
        }

        WebManager.Instance.GAME_REQ_START_GAME(SingletonTemplate<PlayerInfo>.Instance.GetUuid, curData.ID,
            (Result) =>
            {
                int errcode = 0;
                if (!WebManager.Instance.HasError(Result, out errcode))
                {
                    var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                    if (response.ContainsKey("result"))
                    {
                        Dictionary<string, object> userInfo = response["result"] as Dictionary<string, object>;
                        SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userInfo);
                    }

                    StartCoroutine(this.StartOnPlay());
                }
            });
    }

    /// <summary>
    /// Switches to the multi clear scene, hides the multi UI, emits stage_clear when a socket
    /// exists and then disconnects.
    /// </summary>
    void FinishStageMulti()
    {
        BottomMenuUI bottomMenu = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu");
        bottomMenu.SetToggleOn(3, true);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_CLEAR);

        MultiGameUI multiTopUI = ShowUI.GetInstanceUI<MultiGameUI>("UI_MultiGame");
        multiTopUI.Hide();

        if (MonoSingleton<MultiGameMgr>.instance.CurSocket != null)
        {
            MonoSingleton<MultiGameMgr>.instance.CurSocket.Emit("stage_clear");
        }
        MonoSingleton<MultiGameMgr>.instance.DisconnectSocket();
    }

    /// <summary>
    /// Returns at once if the clear or failed state is already showing, so rewards are not given
    /// twice. It adds EXP and gold and saves locally, then acts only when a quest act exists for
    /// the current score id.
    /// </summary>
    private void FinishStage()
    {
        if (GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME_CLEAR || GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME_FAILED)
            return;

        SingletonTemplate<PlayerLevelMgr>.Instance.AddExp(m_curPlayMusic.EXP);
        SingletonTemplate<PlayerInfo>.Instance.AddPlayerGold(m_curPlayMusic.GOLD);
        SingletonTemplate<PlayerInfo>.Instance.SaveLocal();

        QuestActObj act = QuestManager.GetInstance().GetActData(SelectScoreUI.instance.GetCurScore().ID);

        if (act != null)
        {
            // A practice run goes straight to the clear scene without mission flags or time
            // records.
            if (SimpleScoreWnd.isPractice)
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_CLEAR);
            else if (this.CurGameMode == GAME_MODE.SINGLE)
            {
                var inGameManager = SingletonGameObject<InGameManager>.Instance;
                //혹시 모를 로직 미스매치로 인한 뷰 퍼센트 미스매치 방어 목적.
                if (act.score > this.score_checker.Score)
                    this.score_checker.SetScore(act.score);

                byte clearCnt = 0;
                // The mission flags form a bit set: 0x2 completed, 0x4 a stage score over the
                // recorded score, 0x8 combo rate over 25%. All three give 0x0E, which is 14.
                clearCnt |= 0x2;

                //사실 애초에 완곡을 하지 못한다면 결과창이 출력되지도 않는 개손해 로직이라 이미 달성된 상태.
                var isComplete = true;
                // Strictly greater, so equalling the recorded score, e.g. 5000 against 5000, sets
                // no flag.
                var isOverHighScore = inGameManager.curStageScore > act.score;
                // A combo percentage of 0.3 sets the 0x8 flag; 0.25 does not.
                var isOver25Perfect = inGameManager.score_checker.GetComboPercentage() > 0.25f;

                if (isComplete)
                    clearCnt |= 0x2;

                if (isOverHighScore)
                    clearCnt |= 0x4;

                if (isOver25Perfect)
                    clearCnt |= 0x8;

                mClearMissionCnt = clearCnt;
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_CLEAR);
            }
            else if (CurGameMode == GAME_MODE.SINGLE_TIMEATTACK)
            {
                // The finish time is stored in milliseconds, e.g. 42.5 s becomes 42500.
                InGameTimeAttackState.SetFinishTime();
                // 현재 시간과 비교

                long finishMs = (long)(InGameTimeAttackState.FinishTime * 1000.0f);
                // A record of 0 or long.MaxValue counts as no record yet. The new time is stored
                // on the act first, then sent with the lap JSON, the rank is requested, and the
                // clear scene is entered from the ADD_TIME callback.
                if (act.timeRecord == 0 || act.timeRecord == long.MaxValue || act.timeRecord > finishMs)
                {
                    //최초 클리어이거나 기록을 갱신했다면 시간 입력
                    TimeAttackClearSceneState.NewRecord = true;
                    int nScoreId = SelectScoreUI.instance.GetCurScore().ID + TIME_ATTACK_SCORE_ADD_IDX;
                    string uid = SingletonTemplate<PlayerInfo>.Instance.GetUuid.ToString();
                    act.timeRecord = finishMs;
                    WebManager.Instance.GAME_REQ_ADD_TIME_REDIS(SingletonTemplate<PlayerInfo>.Instance.GetUuid, nScoreId, finishMs,
                        (Result) =>
                        {
                        });
                    WebManager.Instance.GAME_REQ_ADD_LAPTIME(nScoreId, SingletonTemplate<PlayerInfo>.Instance.GetUuid, finishMs, 
                        GetTimeLapLocal(), 
                        (Result) =>
                    {
                    });
                    this.MyTimeAttackRank((rank) =>
                    {
                        TimeAttackClearSceneState.MyWorldRank = rank;
                    });

                    WebManager.Instance.GAME_REQ_ADD_TIME(SingletonTemplate<PlayerInfo>.Instance.GetUuid,
                            SelectScoreUI.instance.GetCurScore().ID, finishMs,
                            (Result) =>
                            {
                                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_TIME_ATTACK_CLEAR);
                            });
                }
                else
                {
                    // No new record: the scene changes at once, and the rank is filled in whenever
                    // its reply arrives.
                    TimeAttackClearSceneState.NewRecord = false;
                    this.MyTimeAttackRank((rank) =>
                    {
                        TimeAttackClearSceneState.MyWorldRank = rank;
                    });
                    MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_TIME_ATTACK_CLEAR);

                }
            }
        }
    }

    /// <summary>
    /// Calls back with rank + 1 for each result item that has id, score and rank and a non-null
    /// score, e.g. server rank 0 becomes 1; several matching items mean several calls.
    /// </summary>
    public void MyScoreRank(GetScoreRank callbackFunc)
    {
        string uid = SingletonTemplate<PlayerInfo>.Instance.GetUuid.ToString();
        int nScoreId = SelectScoreUI.instance.GetCurScore().ID;
        WebManager.Instance.GAME_REQ_GET_MY_RANK(nScoreId, uid,
             (Result) =>
             {
                 var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                 if (response.ContainsKey("result"))
                 {
                     var list = response["result"] as List<object>;
                     for (int i = 0; i < list.Count; i++)
                     {
                         var item = list[i] as Dictionary<string, object>;

                         if (item.ContainsKey("id") &&
                             item.ContainsKey("score") &&
                             item.ContainsKey("rank") &&
                             item["score"] != null)
                         {
                             long id, score;
                             long rank = 0;
                             long.TryParse(item["score"].ToString(), out score);
                             long.TryParse(item["id"].ToString(), out id);
                             long.TryParse(item["rank"].ToString(), out rank);
                             callbackFunc(rank + 1);
                         }
                     }
                 }
             });
    }
    /// <summary>
    /// Same parsing as MyScoreRank, but for the lap-time ranking under the time-attack id.
    /// </summary>
    public void MyTimeAttackRank(GetTimeAttackRank callbackFunc)
    {
        string uid = SingletonTemplate<PlayerInfo>.Instance.GetUuid.ToString();
        int nScoreId = SelectScoreUI.instance.GetCurScore().ID + TIME_ATTACK_SCORE_ADD_IDX;
        WebManager.Instance.GAME_REQ_GET_MY_LAPTIME_RANK(nScoreId, uid,
            (Result) =>
            {
                var response = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                if (response.ContainsKey("result"))
                {
                    var list = response["result"] as List<object>;
                    for (int i = 0; i < list.Count; i++)
                    {
                        var item = list[i] as Dictionary<string, object>;

                        if (item.ContainsKey("id") &&
                            item.ContainsKey("score") &&
                            item.ContainsKey("rank") &&
                            item["score"] != null)
                        {
                            long id, score;
                            long rank = 0;
                            long.TryParse(item["score"].ToString(), out score);
                            long.TryParse(item["id"].ToString(), out id);
                            long.TryParse(item["rank"].ToString(), out rank);
                            callbackFunc(rank + 1);
                        }
                    }
                }
            });
    }

    public InGameState GetGameState()
    {
        return m_beforeState;
    }

    /// <summary>
    /// A null state is ignored. The owner is set before the same-instance check, and re-entering
    /// the current state does nothing. The old state's Exit and the new state's Enter start as
    /// separate coroutines, so Enter does not wait for Exit to finish.
    /// </summary>
    public void ChangeState(InGameState state)
    {
        if (state == null)
            return;

        state.ingame = this;

        if (m_beforeState != null)
            if (m_beforeState == state)
                return;

        if (m_beforeState != null)
        {
            StartCoroutine(m_beforeState.Exit());
        }
        m_beforeState = state;
        StartCoroutine(state.Enter());
    }

    //시도 조각별로 제어하기 위한 함수.
    public void ChangeFlow(InGameState state, FLOW_STATE flow)
    {
        // Looks up a method on the state's type named after the flow value, at any visibility, and
        // runs it as a coroutine; it must take no arguments and return IEnumerator, and a missing
        // name leaves methodInfo null, which throws on Invoke.
        var methodInfo = state.GetType().GetMethod(flow.ToString(),
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        StartCoroutine((IEnumerator)methodInfo.Invoke(state, null));
    }

    /// <summary>
    /// Builds a display tower for the shop in single mode. delegateFunc runs after the blocks are
    /// connected and shaded.
    /// </summary>
    public void MakeObjForShop(int blockIdx, Action delegateFunc = null)
    {
        // Forces SINGLE mode and clears existing blocks before loading, and passes blockIdx as the
        // block id to load.
        if (this.gameObject.GetComponent<BlockMgr>() == null)
        {
            m_blockMgr = this.gameObject.AddComponent<BlockMgr>();
        }
        SetGameMode(GAME_MODE.SINGLE);
        m_blockMgr.ClearAll();
        m_blockMgr.LoadBlockObj(() =>
        {
            m_blockMgr.MakeDumpShopBlock();
            m_blockMgr.ConnectBlockObj();
            m_blockMgr.SetFaceDumpShopBlock();
            UpdateShadow();
            if (delegateFunc != null) delegateFunc();

        }, blockIdx);
    }


    /// <summary>
    /// Makes sure a BlockMgr is attached, then removes all blocks.
    /// </summary>
    public void HideBlockAll()
    {
        if (this.gameObject.GetComponent<BlockMgr>() == null)
        {
            m_blockMgr = this.gameObject.AddComponent<BlockMgr>();
        }
        m_blockMgr.ClearAll();
    }

    public void SetGameMode(GAME_MODE mode)
    {
        m_gameMode = mode;
    }

    public void ResetTimeLapLocal()
    {
        m_TimeLapObj.Clear();
    }
    /// <summary>
    /// Records only in time attack, and only the first time for each block count, so a repeated
    /// count keeps its earlier lap; it then compares against the best lap.
    /// </summary>
    public void SaveTimeLapLocal(long blockCnt)
    {
        if (this.CurGameMode != GAME_MODE.SINGLE_TIMEATTACK)
        {
            return;
        }

        if (!m_TimeLapObj.ContainsKey(blockCnt.ToString()))
        {
            m_TimeLapObj.Add(blockCnt.ToString(), InGameTimeAttackState.CurTime.ToString());
        }

        CompareToMyLapTime(blockCnt);
    }

    /// <summary>
    /// Needs both a current and a best entry for the same block count. Example: 12.4 now against
    /// 11.9 best gives 0.5, shown as a positive difference; any running text coroutine is stopped
    /// first.
    /// </summary>
    private void CompareToMyLapTime(long blockCnt)
    {
        //로컬 my time
        if (m_TimeLapObj.ContainsKey(blockCnt.ToString()) &&
            m_BestTimeLapObj != null &&
            m_BestTimeLapObj.ContainsKey(blockCnt.ToString()))
        {
            float cur = 0f;
            float best_cur = 0f;
            float.TryParse((string)m_TimeLapObj[blockCnt.ToString()], out cur);
            float.TryParse((string)m_BestTimeLapObj[blockCnt.ToString()], out best_cur);
            float value = cur - best_cur;

            if (curTextCoroutine != null)
            {
                StopCoroutine(curTextCoroutine);
            }
            curTextCoroutine = StartCoroutine(PlayAccuracyText(value));
        }
    }

    /// <summary>
    /// Formats the difference as minutes:seconds:tenths, e.g. 75.3 gives "01:15:03". It strips any
    /// minus signs and prefixes "+" in green for values of zero or more, or "-" in red otherwise,
    /// and clears the label after 3 seconds.
    /// </summary>
    private IEnumerator PlayAccuracyText(float timeVal)
    {
        //3초 동안만 화면에 보이도록 함
        float timer = 0;
        string minutes = ((int)timeVal / 60).ToString("00");
        string seconds = Mathf.Floor(timeVal % 60).ToString("00");
        string tenths = ((timeVal * 10) % 10).ToString("00");

        ingameUI.m_timeLap_label.text = string.Format("{0}:{1}:{2}", minutes, seconds, tenths);

        ingameUI.m_timeLap_label.text = ingameUI.m_timeLap_label.text.Replace("-",string.Empty);
        if (timeVal >= 0)
        {
            ingameUI.m_timeLap_label.color = Color.green;
            ingameUI.m_timeLap_label.text = "+" + ingameUI.m_timeLap_label.text;
        }
        else
        {
            ingameUI.m_timeLap_label.color = Color.red;
            ingameUI.m_timeLap_label.text = "-" + ingameUI.m_timeLap_label.text;
        }

        if (ingameUI.m_timeLap_label.gameObject.GetComponent<TweenScaleButton>() != null)
        {
            ingameUI.m_timeLap_label.gameObject.GetComponent<TweenScaleButton>().OnStart(null, null);
        }

        while (timer < 3f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        ingameUI.m_timeLap_label.text = string.Empty;
        yield return null;
    }

    /// <summary>
    /// JSON of the current laps in time attack; other modes send an empty string.
    /// </summary>
    public string GetTimeLapLocal()
    {
        if (this.CurGameMode != GAME_MODE.SINGLE_TIMEATTACK)
        {
            return string.Empty;
        }

        return MiniJSON.Json.Serialize(m_TimeLapObj);
    }
    /// <summary>
    /// Reads time_lap_info from the first result item as a JSON string; the best laps are replaced
    /// only when it is non-empty, otherwise the previous best stays.
    /// </summary>
    public void StrToTimeLap(string result)
    {
        #region lapTime 파싱
        var response = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
        if (response.ContainsKey("result"))
        {
            var list = response["result"] as List<object>;

            if (list.Count > 0)
            {
                var eachItem = list[0] as Dictionary<string, object>;
                if (eachItem != null)
                {
                    if (eachItem.ContainsKey("time_lap_info"))
                    {
                        string timeLapInfo = (string)eachItem["time_lap_info"];
                        if (!string.IsNullOrEmpty(timeLapInfo))
                        {
                            m_BestTimeLapObj = MiniJSON.Json.Deserialize(timeLapInfo) as Dictionary<string, object>;
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Instantiates the game object to scene.
    /// </summary>    
    public static void InstantiateGameObjectToScene(MonoBehaviour obj, string assetBundleName, string assetName)
    {
        // Passes through to InstantiateGameObject, which needs the bundle already loaded.
        InstantiateGameObject(assetBundleName, assetName);
    }

    /// <summary>
    /// Instantiates the game object.
    /// </summary>    
    public static void InstantiateGameObject(string assetBundleName, string assetName)
    {
        // Loads the prefab synchronously from an already-loaded bundle and instantiates it; the
        // new object is not kept.
        string error = string.Empty;
        LoadedAssetBundle loadedAsset = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);      
        AssetBundle assetBundle = loadedAsset.m_AssetBundle;
        if (assetBundle != null)
        {
            GameObject prefab = (GameObject)assetBundle.LoadAsset(assetName);
            GameObject makeObject = UnityEngine.Object.Instantiate(prefab);
        }
    }

    /// <summary>
    /// Instantiates the game object async.
    /// </summary>    
    public static IEnumerator InstantiateGameObjectAsync(MonoBehaviour obj, string assetBundleName, string assetName)
    {
        // This is simply to get the elapsed time for this phase of AssetLoading.
        float startTime = Time.realtimeSinceStartup;

        // Load asset from assetBundle.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));

        // A null request ends the coroutine; otherwise it waits on the load through the given
        // MonoBehaviour and then instantiates the prefab.
        if (request == null)
            yield break;
        
        yield return obj.StartCoroutine(request);

        // Get the asset.
        GameObject prefab = request.GetAsset<GameObject>();
        // Instantiate the prefab.
        GameObject makeObject = UnityEngine.Object.Instantiate(prefab);

        // Calculate the elapsed time.
        float elapsedTime = Time.realtimeSinceStartup - startTime;

        yield return null;
    }

    /// <summary>
    /// Returns null when the bundle is not loaded. The texture is added to texDic, so assetName
    /// must not already be a key there, since Dictionary.Add throws on duplicates.
    /// </summary>
    public static Texture2D InstantiateTexture(string assetBundleName, string assetName, Dictionary<string, Texture2D> texDic)
    {
        string error = string.Empty;
        LoadedAssetBundle loadedAsset = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
        if (loadedAsset == null)
        {
            return null;
        }
        AssetBundle assetBundle = loadedAsset.m_AssetBundle;
        if (assetBundle != null)
        {
            Texture2D texture = (Texture2D)assetBundle.LoadAsset(assetName);            
            texDic.Add(assetName, texture);
            return texture;
        }
        return null;
    }

    /// <summary>
    /// Instantiates the texture async.
    /// </summary>    
    public static IEnumerator InstantiateTextureAsync(MonoBehaviour obj, string assetBundleName, string assetName, Dictionary<string, Texture2D> texDic)
    {
        // This is simply to get the elapsed time for this phase of AssetLoading.
        float startTime = Time.realtimeSinceStartup;

        // Load asset from assetBundle.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Texture2D));

        if (request == null)
            yield break;
        
        yield return obj.StartCoroutine(request);

        // Get the asset.
        Texture2D texture = request.GetAsset<Texture2D>();
        
        // Adds only when absent, so repeated loads keep the first texture stored under that name.
        if (!texDic.ContainsKey(assetName))
        {
            texDic.Add(assetName, texture);
        }

        // Calculate the elapsed time.
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        yield return null;
    }

    #region 치트
    public static string uuid = string.Empty;
    public static bool network_testmode = false;
    public static bool autoPlay = false;
    public static bool bShowToggle = false;
    /// <summary>
    /// When true, OnPlay starts play without the server start request.
    /// </summary>
    public static bool bStartCheat = false;
    #endregion

    public static string debugMsg = string.Empty;
    public static bool bShowLogToggle = true;

    public static string friend_uuid = string.Empty;
}
