/// <summary>
/// One note of the editor: the key's row, the time column and the note's value.
/// </summary>
public class JwKey
{
    public int RowId { get; private set; }

    public int ColId { get; private set; }

    public int Value { get; private set; }

    public JwKey(int rowId, int colId, int value)
    {
        RowId = rowId;
        ColId = colId;
        Value = value;
    }
}
