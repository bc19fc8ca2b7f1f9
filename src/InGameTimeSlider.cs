using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stage's remaining time: a bar of the share left and the seconds.
/// </summary>
public class InGameTimeSlider : ShowUI
{
    public Image timeBar;
    public Text timeTxt;

    void Update()
    {
        InGameManager ingame = SingletonGameObject<InGameManager>.Instance;
        timeBar.fillAmount = ingame.GetRemainTimePercentage();
        timeTxt.text = Mathf.CeilToInt(Mathf.Max(0f, ingame.CurStageLastTime)).ToString();
    }
}
