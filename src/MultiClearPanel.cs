using UnityEngine.UI;

/// <summary>
/// The match's result ("MultiClearPanel"): both scores, and a win, loss or draw by them.
/// </summary>
public class MultiClearPanel : ShowUI
{
    public Text m_resultText;
    public Text m_scoreText;
    public Text m_friendNameText;
    public Text m_friendScoreText;

    public void SetFriendProfile(ulong friendUid)
    {
        m_friendNameText.text = QuestManager.GetInstance().GetProfileName(friendUid.ToString());
    }

    public void SetResult(long score, long friendScore)
    {
        m_scoreText.text = score.ToString();
        m_friendScoreText.text = friendScore.ToString();
        m_resultText.text = Localization.instance.Get(score > friendScore ? "multi_win" : score < friendScore ? "multi_lose" : "multi_draw");
    }

    /// <summary>The view's exit button: back to the quest screen.</summary>
    public void GoMenu()
    {
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
