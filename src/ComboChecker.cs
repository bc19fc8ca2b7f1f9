/// <summary>
/// Counts consecutive good breaks and keeps the best run since the last ResetBestCombo.
/// </summary>
public class ComboChecker
{
    public int CurCombo { get; private set; }
    public int BestCombo { get; private set; }

    public void AddCombo()
    {
        CurCombo++;
        if (CurCombo > BestCombo)
        {
            BestCombo = CurCombo;
        }
    }

    public void ResetCombo()
    {
        CurCombo = 0;
    }

    public void ResetBestCombo()
    {
        BestCombo = 0;
    }
}
