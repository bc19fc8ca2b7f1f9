/*
 * Update builds the panel once, fills in the time and the new-record mark, and wires restart and
 * exit. It then rewrites the rank label every frame while this state stays current, so a
 * MyWorldRank set later still shows. Exit destroys the panel, puts MyWorldRank back to 0 and hides
 * the blur and the in-game UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The time attack's clear screen: the finish time, the new record mark and the world rank once
/// the server gives it; restart plays the song again, exit goes to the quest map.
/// </summary>
public class TimeAttackClearSceneState : SceneState
{
    public static bool NewRecord = false;
    public static long MyWorldRank = 0;

    private GameObject panel;

    public TimeAttackClearSceneState()
    {
        state = CheckUISceneState.INGAME_TIME_ATTACK_CLEAR;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        MonoSingleton<InGameBlur>.instance.Show();
        panel = ShowUI.InstantiateGameObject("TimeAttackClearPanel");

        float finish = InGameTimeAttackState.FinishTime;
        // Minutes wrap at 60 and the last field is tenths of a second. For 125.37 the fields are
        // 2, 5 and 1253 % 10 = 3, shown as "02:05:03".
        panel.transform.Find("Time").GetComponent<Text>().text = string.Format("{0:00}:{1:00}:{2:00}",
            (int)(finish / 60) % 60, (int)(finish % 60), (int)(finish * 10) % 10);
        panel.transform.Find("NewRecord").gameObject.SetActive(NewRecord);
        panel.transform.Find("RestartButton").GetComponent<Button>().onClick.AddListener(
            () => SingletonGameObject<InGameManager>.Instance.ResetStage());
        panel.transform.Find("ExitButton").GetComponent<Button>().onClick.AddListener(
            () => MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST));

        Text rankTxt = panel.transform.Find("Rank").GetComponent<Text>();
        while (GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME_TIME_ATTACK_CLEAR)
        {
            rankTxt.text = MyWorldRank > 0 ? MyWorldRank.ToString() : "-";
            yield return null;
        }
    }

    public override IEnumerator Exit()
    {
        if (panel != null)
            Object.Destroy(panel);
        // Cleared so that the next clear screen shows "-" until a rank is written again.
        MyWorldRank = 0;
        MonoSingleton<InGameBlur>.instance.Hide();
        SingletonGameObject<InGameUI>.Instance.HideAll();
        yield return null;
    }
}
