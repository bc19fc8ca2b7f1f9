/// <summary>
/// A command with execute, undo and redo steps, each returning a bool.
/// </summary>
public interface interfaceCommand
{
    bool execute();
    bool undo();
    bool redo();
}
