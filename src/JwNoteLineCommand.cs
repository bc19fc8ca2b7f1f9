/// <summary>
/// One edit of the note line, kept in its history and redo lists; undo and redo turn its name.
/// </summary>
public class JwNoteLineCommand
{
    public int layer;

    public int row;

    public int col;

    public JwNoteLineCommandName commandName { get; set; }

    public JwNoteLineCommand(int layer, int row, int col, JwNoteLineCommandName commandName)
    {
        this.layer = layer;
        this.row = row;
        this.col = col;
        this.commandName = commandName;
    }
}
