/*
 * Keeps the running score, break counts and combos for the local player and, in multiplayer, for a
 * friend, and shows them on the cached in-game UI labels. Local hits go through AddScore, which
 * grades the hit itself with CheckAccuracy from the lowest block's outline animation. Multiplayer
 * hits arrive already graded through AddScoreMultiPlay and AddScoreMultiPlayFriend. Each scoring
 * call writes a score label and can start coroutines that show accuracy and combo text for about a
 * second, and a per-label counter lets a newer run stop an older one before it clears the label.
 * GetClearPercentage and GetComboPercentage turn the own counters into ratios of break_cnt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreChecker : MonoBehaviour
{
    /// <summary>
    /// Used both as the point unit and as a period of ten: AddScore saves a time lap every tenth
    /// break, AddScoreMultiPlay turns breaks 1, 11, 21 and so on into FIRST_BREAK, and
    /// PlayComboText shows a milestone at every tenth combo.
    /// </summary>
    public const int SCORE_POINT = 10;
    /// <summary>
    /// Shared between the scoring methods and PlayAccuracyText. Unity runs a started coroutine up
    /// to its first yield at once, so PlayAccuracyText reads the value the caller has just set.
    /// AddScoreMultiPlayFriend also overwrites it but never starts that coroutine.
    /// </summary>
    private SCORE_ACCURACY_TYPE addScoreType = SCORE_ACCURACY_TYPE.MISS;

    private InGameUI ingame_ui;
    /// <summary>
    /// Each text coroutine bumps its counter on start and keeps the new value; a running loop that
    /// sees a higher counter exits early and leaves the label to the newer run.
    /// </summary>
    private int combo_coroutine_id;
    private int accuracy_coroutine_id;
    private int friend_accuracy_coroutine_id;
    /// <summary>
    /// Raised only inside PlayAccuracyText, together with perfect_cnt, so only own hits that start
    /// that coroutine are tallied.
    /// </summary>
    private int great_cnt;
    private int perfect_cnt;
    /// <summary>
    /// In local play every AddScore call counts, misses included; in multiplayer only non-miss hits
    /// count. It is the denominator of both percentages.
    /// </summary>
    private int break_cnt;
    private int friend_break_cnt;
    public long Score { get; private set; }
    public ComboChecker combo_checker { get; private set; }
    public long FriendScore { get; private set; }
    public ComboChecker Friend_Combo_checker { get; private set; }

    public int BreakCnt
    {
        get { return break_cnt; }
    }

    private void Awake()
    {
        combo_checker = new ComboChecker();
        Friend_Combo_checker = new ComboChecker();
        // The combo checkers are created here, when the component is added, so ResetScore can
        // run right after AddComponent.
        ingame_ui = SingletonGameObject<InGameManager>.Instance.ingameUI;
    }

    public void ResetScore()
    {
        great_cnt = 0;
        perfect_cnt = 0;
        break_cnt = 0;
        friend_break_cnt = 0;
        Score = 0;
        FriendScore = 0;
        combo_checker.ResetCombo();
        combo_checker.ResetBestCombo();
        Friend_Combo_checker.ResetCombo();
        Friend_Combo_checker.ResetBestCombo();

        // The labels are cleared only once the UI is cached. The counters reset either way.
        if (ingame_ui != null)
        {
            ingame_ui.m_score_label.text = string.Empty;
            ingame_ui.m_sum_combo_lable.text = string.Empty;
            ingame_ui.m_timeLap_label.text = string.Empty;
            ingame_ui.m_friend_label.text = string.Empty;
            ingame_ui.m_friend_score_label.text = string.Empty;
            ingame_ui.m_friend_combo_label.text = string.Empty;
            ingame_ui.m_friend_accuracy_label.text = string.Empty;
        }
    }

    /// <summary>
    /// Only sets the value; the score label keeps its old text until the next scoring call or
    /// SetScoreDirty.
    /// </summary>
    public void SetScore(long score)
    {
        Score = score;
    }

    /// <summary>
    /// Grades the current lowest block with CheckAccuracy and maps the result one-to-one to the
    /// multiplayer enum; any other value falls back to MISS.
    /// </summary>
    public MULTI_SCORE GetMultiAccuracy()
    {
        switch (CheckAccuracy())
        {
            case SCORE_ACCURACY_TYPE.MISS:
                return MULTI_SCORE.MISS;
            case SCORE_ACCURACY_TYPE.FIRST_BREAK:
                return MULTI_SCORE.FIRST_BREAK;
            case SCORE_ACCURACY_TYPE.GOOD:
                return MULTI_SCORE.GOOD;
            case SCORE_ACCURACY_TYPE.GREAT:
                return MULTI_SCORE.GREAT;
            case SCORE_ACCURACY_TYPE.PERFECT:
                return MULTI_SCORE.PERFECT;
        }
        return MULTI_SCORE.MISS;
    }

    /// <summary>
    /// Reverse of GetMultiAccuracy, which also passes NONE through; an unlisted value becomes MISS.
    /// </summary>
    public SCORE_ACCURACY_TYPE GetMultiScoreToAccuracy(MULTI_SCORE score)
    {
        switch (score)
        {
            case MULTI_SCORE.MISS:
                return SCORE_ACCURACY_TYPE.MISS;
            case MULTI_SCORE.GOOD:
                return SCORE_ACCURACY_TYPE.GOOD;
            case MULTI_SCORE.FIRST_BREAK:
                return SCORE_ACCURACY_TYPE.FIRST_BREAK;
            case MULTI_SCORE.GREAT:
                return SCORE_ACCURACY_TYPE.GREAT;
            case MULTI_SCORE.PERFECT:
                return SCORE_ACCURACY_TYPE.PERFECT;
            case MULTI_SCORE.NONE:
                return SCORE_ACCURACY_TYPE.NONE;
        }
        return SCORE_ACCURACY_TYPE.MISS;
    }

    /// <summary>
    /// Unlike SetScore this writes the label at once, so ingame_ui must already have been found in
    /// Awake.
    /// </summary>
    public void SetScoreDirty(long score)
    {
        Score = score;
        ingame_ui.m_score_label.text = Score.ToString();
    }

    /// <summary>
    /// Applies a hit graded elsewhere. PlayerInfo gets the type as passed, before the FIRST_BREAK
    /// swap below, while the score, the accuracy text and the combo use the swapped type.
    /// </summary>
    public void AddScoreMultiPlay(SCORE_ACCURACY_TYPE accuracy)
    {
        addScoreType = accuracy;
        SingletonTemplate<PlayerInfo>.Instance.PlusScore(addScoreType);
        if (addScoreType != SCORE_ACCURACY_TYPE.MISS)
        {
            break_cnt++;
            // The first hit of each run of ten (break_cnt 1, 11, 21, ...) is scored and shown as
            // FIRST_BREAK, whatever its grade.
            if (break_cnt % SCORE_POINT == 1)
            {
                addScoreType = SCORE_ACCURACY_TYPE.FIRST_BREAK;
            }
            // Points are the enum's underlying value minus one, times SCORE_POINT, so the enum's
            // order sets the reward.
            Score += ((int) addScoreType - 1) * SCORE_POINT;
            StartCoroutine(PlayAccuracyText());
        }
        else if (addScoreType == SCORE_ACCURACY_TYPE.MISS)
        {
            // A miss costs 30 points and the score is floored at zero: 20 points minus 30 gives 0,
            // not -10.
            Score -= 3 * SCORE_POINT;
            if (Score < 0)
            {
                Score = 0;
            }
        }

        // Local play needs a higher enum value to keep the combo going (GREAT or better) than
        // multiplayer does (GOOD or better).
        if (addScoreType >= SCORE_ACCURACY_TYPE.GOOD)
        {
            combo_checker.AddCombo();
        }
        else
        {
            combo_checker.ResetCombo();
        }

        // After a reset the combo text is not restarted, so a PlayComboText still running keeps
        // showing the old count until its second ends.
        if (combo_checker.CurCombo > 0)
        {
            StartCoroutine(PlayComboText());
        }

        ingame_ui.m_score_label.text = Score.ToString();
    }

    /// <summary>
    /// Mirrors AddScoreMultiPlay for the friend's side without calling PlusScore. The score is
    /// computed from addScoreType, which keeps the reported type; the FIRST_BREAK swap changes only
    /// the local accuracy, which drives the friend label and combo.
    /// </summary>
    public void AddScoreMultiPlayFriend(SCORE_ACCURACY_TYPE accuracy)
    {
        addScoreType = accuracy;
        if (accuracy != SCORE_ACCURACY_TYPE.MISS)
        {
            friend_break_cnt++;
            if (friend_break_cnt % SCORE_POINT == 1)
            {
                accuracy = SCORE_ACCURACY_TYPE.FIRST_BREAK;
            }
            FriendScore += ((int) addScoreType - 1) * SCORE_POINT;
        }
        else if (accuracy == SCORE_ACCURACY_TYPE.MISS)
        {
            FriendScore -= 3 * SCORE_POINT;
            if (FriendScore < 0)
            {
                FriendScore = 0;
            }
        }

        // Started on every friend hit, misses included; the coroutine only writes types above
        // GOOD.
        StartCoroutine(PlayFriendAccuracyText(accuracy));

        if (accuracy >= SCORE_ACCURACY_TYPE.GOOD)
        {
            Friend_Combo_checker.AddCombo();
        }
        else
        {
            Friend_Combo_checker.ResetCombo();
        }

        ingame_ui.m_friend_score_label.text = FriendScore.ToString();

        // The friend's UID, as a string, is the key into the profile name table; a friend with no
        // entry is shown as Player2.
        var name = MonoSingleton<MultiGameMgr>.instance.GetFriendUID.ToString();
        if (QuestManager.GetInstance().dicProfileName.ContainsKey(name))
        {
            ingame_ui.m_friend_label.text = QuestManager.GetInstance().dicProfileName[name];
        }
        else
        {
            ingame_ui.m_friend_label.text = "Player2";
        }
    }

    /// <summary>
    /// Scores a local hit: 10 base points and one break on every call, then extra points by grade.
    /// </summary>
    public void AddScore()
    {
        Score += SCORE_POINT;
        break_cnt++;
        // Every tenth break (10, 20, 30, ...) records a time lap with the break count.
        if (break_cnt % SCORE_POINT == 0)
        {
            SingletonGameObject<InGameManager>.Instance.SaveTimeLapLocal(break_cnt);
        }

        // Grading happens after the break is counted, from the lowest block's state at the moment
        // of the call.
        addScoreType = CheckAccuracy();
        SingletonTemplate<PlayerInfo>.Instance.PlusScore(addScoreType);
        if (addScoreType != SCORE_ACCURACY_TYPE.MISS)
        {
            // Unlike multiplayer, the bonus uses the full underlying value with no minus one, on
            // top of the base points.
            Score += (int) addScoreType * SCORE_POINT;
            StartCoroutine(PlayAccuracyText());
        }

        if (addScoreType >= SCORE_ACCURACY_TYPE.GREAT)
        {
            combo_checker.AddCombo();
        }
        else
        {
            combo_checker.ResetCombo();
        }

        if (combo_checker.CurCombo > 0)
        {
            StartCoroutine(PlayComboText());
        }

        ingame_ui.m_score_label.text = Score.ToString();
    }

    /// <summary>
    /// Shows the current and best combo, waits about a second of frame time, then clears the combo
    /// and milestone labels; the best-combo label stays.
    /// </summary>
    private IEnumerator PlayComboText()
    {
        combo_coroutine_id++;
        int thisCoroutineIndex = combo_coroutine_id;

        var timer = 0f;
        ingame_ui.m_sum_combo_lable.text = string.Format("Max Combo : {0}",combo_checker.BestCombo);
        ingame_ui.m_combo_lable.text = combo_checker.CurCombo + " COMBO";
        if (ingame_ui.m_combo_lable.gameObject.GetComponent<TweenScaleButton>() != null)
            ingame_ui.m_combo_lable.gameObject.GetComponent<TweenScaleButton>().OnStart(null, null);

        // A milestone shows at each tenth combo, for example CurCombo 30 shows 3x COMBO!.
        if (combo_checker.CurCombo > 0 && combo_checker.CurCombo % ScoreChecker.SCORE_POINT == 0)
        {
            ingame_ui.m_special_label.text = (combo_checker.CurCombo / ScoreChecker.SCORE_POINT) + "x COMBO!";
            if (ingame_ui.m_special_label.gameObject.GetComponent<TweenScaleButton>() != null)
                ingame_ui.m_special_label.gameObject.GetComponent<TweenScaleButton>().OnStart(null, null);
        }

        while (timer < 1.0f)
        {
            if (thisCoroutineIndex < combo_coroutine_id)
            {
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        // A combo run that lasts its full second clears the milestone label even if it did not set
        // it.
        ingame_ui.m_combo_lable.text = string.Empty;
        ingame_ui.m_special_label.text = string.Empty;

        yield return null;
    }

    private IEnumerator PlayAccuracyText()
    {
        accuracy_coroutine_id++;
        int thisCoroutineIndex = accuracy_coroutine_id;


        var timer = 0f;

        // PERFECT and GREAT are tallied here rather than in the scoring methods, so only hits that
        // start this coroutine count toward GetClearPercentage.
        if (addScoreType == SCORE_ACCURACY_TYPE.PERFECT)
        {
            ingame_ui.m_perfectEffect.PlayGlitch(1f);
            perfect_cnt++;
        }

        if (addScoreType == SCORE_ACCURACY_TYPE.GREAT)
        {
            great_cnt++;
        }

        // Only types above GOOD set the text, so lower types leave whatever label was last shown
        // until the timer clears it.
        if (addScoreType > SCORE_ACCURACY_TYPE.GOOD)
        {
            ingame_ui.m_accuracy_label.text = addScoreType.ToString();
        }

        if (ingame_ui.m_accuracy_label.gameObject.GetComponent<TweenScaleButton>() != null)
            ingame_ui.m_accuracy_label.gameObject.GetComponent<TweenScaleButton>().OnStart(null, null);

        while (timer < 1.0f)
        {
            // A newer own hit ends this run; a friend hit has its own counter and label.
            if (thisCoroutineIndex < accuracy_coroutine_id)
            {
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        ingame_ui.m_accuracy_label.text = string.Empty;

        yield return null;
    }

    /// <summary>
    /// Takes the grade as a parameter instead of reading addScoreType, so it shows the type after
    /// the FIRST_BREAK swap.
    /// </summary>
    private IEnumerator PlayFriendAccuracyText(SCORE_ACCURACY_TYPE type)
    {
        friend_accuracy_coroutine_id++;
        int thisCoroutineIndex = friend_accuracy_coroutine_id;
        

        var timer = 0f;

        if (type > SCORE_ACCURACY_TYPE.GOOD)
        {
            ingame_ui.m_friend_accuracy_label.text = type.ToString();
        }

        if (ingame_ui.m_friend_accuracy_label.gameObject.GetComponent<TweenScaleButton>() != null)
            ingame_ui.m_friend_accuracy_label.gameObject.GetComponent<TweenScaleButton>().OnStart(null, null);

        while (timer < 1.0f)
        {
            if (thisCoroutineIndex < friend_accuracy_coroutine_id)
            {
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        ingame_ui.m_friend_accuracy_label.text = string.Empty;

        yield return null;
    }

    /// <summary>
    /// Share of breaks graded GREAT or PERFECT: 8 GREAT and 4 PERFECT over 20 breaks gives 0.6. No
    /// breaks gives 0 rather than dividing by zero.
    /// </summary>
    public float GetClearPercentage()
    {
        if (break_cnt == 0)
        {
            return .0f;
        }

        return (float) (great_cnt + perfect_cnt) / break_cnt;
    }

    /// <summary>
    /// Best combo over breaks: a best combo of 15 in 20 breaks gives 0.75; no breaks gives 0.
    /// </summary>
    public float GetComboPercentage()
    {
        if (break_cnt == 0)
        {
            return .0f;
        }

        return (float) combo_checker.BestCombo / break_cnt;
    }

    /// <summary>
    /// True only when a lowest block exists and its outline animation is playing.
    /// </summary>
    public bool IsMoveLine()
    {
        Block block = BlockMgr.Instance.GetLowestBlock();

        if (block == null || block.outLineObject == null)
            return false;

        return block.outLineObject.IsPlay;
    }
    
    /// <summary>
    /// Grades a hit from the lowest block's outline animation progress. No block or no outline
    /// gives MISS; an outline that is not playing, or whose progress has reached 1, leaves
    /// FIRST_BREAK.
    /// </summary>
    public SCORE_ACCURACY_TYPE CheckAccuracy()
    {
        SCORE_ACCURACY_TYPE accuracy = SCORE_ACCURACY_TYPE.MISS;
        if (BlockMgr.Instance.GetLowestBlock() == null)
        {
            return accuracy;
        }

        Block block = BlockMgr.Instance.GetLowestBlock();
        accuracy = SCORE_ACCURACY_TYPE.FIRST_BREAK;

        if (block.outLineObject == null)
        {
            accuracy = SCORE_ACCURACY_TYPE.MISS;
        }

        // Longer blocks widen the GREAT window by 0.01 per unit of CurLength above 1: CurLength 6
        // gives 0.05, so GREAT runs from 0.5 to 0.95 and PERFECT from 0.95 to 1. From CurLength 12
        // on, the PERFECT range is empty.
        float diff = (block.CurLength - 1f) * 0.01f;
        diff = diff <= 0f ? 0f : diff;
        
        if (block.outLineObject != null && block.outLineObject.IsPlay)
        {
            float percent = block.outLineObject.GetAnimationPercentage();
            if (percent < 0.5f)
            {
                accuracy = SCORE_ACCURACY_TYPE.GOOD;
            }
            else if (0.5f <= percent  && percent < (0.9f + diff))
            {
                accuracy = SCORE_ACCURACY_TYPE.GREAT;
            }
            else if ((0.9f + diff) <= percent && percent < 1f)
            {
                accuracy = SCORE_ACCURACY_TYPE.PERFECT;
            }
        }

        return accuracy;
    }
}
