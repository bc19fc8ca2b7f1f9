using UnityEngine.UI;

/// <summary>
/// The time attack's running clock; InGameTimeAttackState writes it.
/// </summary>
public class InGameTimeCount : ShowUI
{
    public Text timeTxt;
}
