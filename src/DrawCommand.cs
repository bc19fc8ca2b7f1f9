/// <summary>
/// Command whose execute, undo and redo all return true. DrawLine submits it to the manager, which
/// records it in the history.
/// </summary>
public class DrawCommand : interfaceCommand
{
    CommandManager m_cmdMgr;

    public DrawCommand(CommandManager manager)
    {
        m_cmdMgr = manager;
    }

    public bool undo()
    {
        return true;
    }

    public bool redo()
    {
        return true;
    }

    public bool execute()
    {
        return true;
    }

    public void DrawLine()
    {
        m_cmdMgr.executeCommand(this);
    }
}
