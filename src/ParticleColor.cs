using UnityEngine;

/// <summary>
/// Colours the combo particle by the combo reached: each ten of combo takes the next colour.
/// </summary>
public class ParticleColor : MonoBehaviour
{
    public Color[] comboColors = { Color.white, Color.yellow, Color.green, Color.cyan, Color.magenta };

    public void SetComboColor()
    {
        ScoreChecker checker = SingletonGameObject<InGameManager>.Instance.score_checker;
        int combo = checker != null ? checker.combo_checker.CurCombo : 0;
        Color color = comboColors[Mathf.Min(combo / ScoreChecker.SCORE_POINT, comboColors.Length - 1)];
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
            particle.startColor = color;
    }
}
