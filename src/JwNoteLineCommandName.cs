/// <summary>
/// The kind of edit a JwNoteLineCommand records: a note added or removed.
/// </summary>
public enum JwNoteLineCommandName
{
    Add,
    Remove
}
