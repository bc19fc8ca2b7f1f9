/// <summary>
/// Command that returns false from all three operations. ClickUndo hands it to the manager, which
/// recognizes its type and performs an undo instead.
/// </summary>
public class UndoCommand : interfaceCommand
{
    private CommandManager m_cmdMgr;
    public UndoCommand(CommandManager manager)
    {
        m_cmdMgr = manager;
    }

    public bool undo()
    {
        return false;
    }

    public bool redo()
    {
        return false;
    }

    public bool execute()
    {
        return false;
    }

    public void ClickUndo()
    {
        m_cmdMgr.executeCommand(this);
    }
}
