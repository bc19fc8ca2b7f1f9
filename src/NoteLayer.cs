/// <summary>
/// Kinds of note layer; Layer_unsupported is its one member.
/// </summary>
public enum NoteLayer
{
    Layer_unsupported
}
