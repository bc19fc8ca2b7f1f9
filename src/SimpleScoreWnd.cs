/*
 * SetUI loads the song by id, records it as SelectScoreUI's current song, fills the title and
 * tempo, lights the three stars from the mission flag bits, and shows or hides the three play
 * buttons. Each play button first hides the window, which stops any preview. It then sets
 * isPractice and asks InGameManager to start normal or time-attack play. isShow and isPractice are
 * static, so they can be read without a reference to the window.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stage window of a song: its title, tempo, stars and the world and friend rank rows, with
/// start, practice and time attack buttons and a preview of the song played without blocks.
/// </summary>
public class SimpleScoreWnd : ShowUI
{
    /// <summary>
    /// isShow is set true by Show and false by Hide. Show does not activate the object; it only
    /// marks the window as open.
    /// </summary>
    public static bool isShow = false;
    public static bool isPractice = false;

    public Text titleTxt;
    public Text bpmTxt;
    public GameObject[] starObjArray;
    public RankProfile[] rankProfileObj;
    public RankProfile[] rankProfileObj_friend;

    [SerializeField] private Button startBtn;
    [SerializeField] private Button practiceBtn;
    [SerializeField] private Button timeAttackBtn;
    [SerializeField] private Button playMusicBtn;
    [SerializeField] private Button closeBtn;

    private MusicScoreData curData;

    /// <summary>
    /// Each button's listeners are cleared before adding, so calling Init again does not stack
    /// handlers.
    /// </summary>
    public override void Init()
    {
        startBtn.onClick.RemoveAllListeners();
        startBtn.onClick.AddListener(() => Play(false, false));
        practiceBtn.onClick.RemoveAllListeners();
        practiceBtn.onClick.AddListener(() => Play(true, false));
        timeAttackBtn.onClick.RemoveAllListeners();
        timeAttackBtn.onClick.AddListener(() => Play(false, true));
        playMusicBtn.onClick.RemoveAllListeners();
        playMusicBtn.onClick.AddListener(PlayMusic);
        closeBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.AddListener(Hide);
    }

    public override void Show()
    {
        isShow = true;
    }

    public override void Hide()
    {
        // The preview is stopped before the object is deactivated, so closing the window does not
        // leave the song playing.
        StopPlayMusic();
        isShow = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the song as the one chosen, a star for each mission flag, and the play buttons when
    /// asked.
    /// </summary>
    public void SetUI(int songId, MissionClearFlag clearFlag, bool showStart)
    {
        curData = MonoSingleton<MusicScoreMgr>.instance.GetScore(songId);
        SelectScoreUI.instance.SetCurScore(curData);
        titleTxt.text = Localization.instance.Get(curData.TITLE);
        bpmTxt.text = curData.BPM.ToString();
        // Each star tests one flag bit. For example, a flag holding HP_REMAIN and COMBO_COMPLETE
        // lights stars 0 and 2 and leaves star 1 off.
        starObjArray[0].SetActive((clearFlag & MissionClearFlag.HP_REMAIN) > 0);
        starObjArray[1].SetActive((clearFlag & MissionClearFlag.FEVER_COMPLETE) > 0);
        starObjArray[2].SetActive((clearFlag & MissionClearFlag.COMBO_COMPLETE) > 0);
        startBtn.gameObject.SetActive(showStart);
        practiceBtn.gameObject.SetActive(showStart);
        timeAttackBtn.gameObject.SetActive(showStart);
    }

    public void HideStartBtn()
    {
        startBtn.gameObject.SetActive(false);
        practiceBtn.gameObject.SetActive(false);
        timeAttackBtn.gameObject.SetActive(false);
    }

    public void StopPlayMusic()
    {
        // StopPlayingScore is called only while bNowPlayingMusic is set.
        if (SingletonGameObject<InGameManager>.Instance.bNowPlayingMusic)
        {
            SingletonGameObject<InGameManager>.Instance.StopPlayingScore();
        }
    }

    void PlayMusic()
    {
        // Any running preview is stopped first, so a second press starts the preview over from a
        // stopped state.
        StopPlayMusic();
        SingletonGameObject<InGameManager>.Instance.StartPlayScoreWithoutBlock(curData.FILENAME);
    }

    void Play(bool practice, bool timeAttack)
    {
        // isPractice is set before OnPlay or OnTimeAttackPlay is called, so it already holds this
        // choice when they run. The time attack path always sets it false.
        Hide();
        isPractice = practice;
        if (timeAttack)
            SingletonGameObject<InGameManager>.Instance.OnTimeAttackPlay();
        else
            SingletonGameObject<InGameManager>.Instance.OnPlay();
    }
}
