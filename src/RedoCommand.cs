/// <summary>
/// Command that returns false from all three operations. ClickRedo hands it to the manager, which
/// recognizes its type and performs a redo instead.
/// </summary>
public class RedoCommand : interfaceCommand
{
    private CommandManager m_cmdMgr;
    public RedoCommand(CommandManager manager)
    {
        m_cmdMgr = manager;
    }

    public bool undo()
    {
        return false;
    }

    public bool execute()
    {
        return false;
    }

    public bool redo()
    {
        return false;
    }

    public void ClickRedo()
    {
        m_cmdMgr.executeCommand(this);
    }
}
