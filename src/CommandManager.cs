/*
 * Runs commands and keeps an undo history of at most 50 entries plus a redo list. Passing an
 * UndoCommand or RedoCommand to executeCommand triggers an undo or redo instead of running it.
 * Only commands whose execute returns true are recorded.
 */
using System.Collections.Generic;

public class CommandManager : MonoSingleton<CommandManager>
{
    private const int MAX_HISTORY_LENGTH = 50;

    private LinkedList<interfaceCommand> history = new LinkedList<interfaceCommand>();
    private LinkedList<interfaceCommand> redoList = new LinkedList<interfaceCommand>();

    public void executeCommand(interfaceCommand command)
    {
        if (command is UndoCommand)
        {
            undo();
            return;
        }

        if (command is RedoCommand)
        {
            redo();
            return;
        }

        if (command.execute())
            addToHistory(command);
    }

    private void undo()
    {
        if (history.Count > 0)
        {
            interfaceCommand command = history.Last.Value;
            command.undo();
            redoList.AddFirst(command);
            history.RemoveLast();
        }
    }

    private void redo()
    {
        if (redoList.Count > 0)
        {
            interfaceCommand command = redoList.First.Value;
            command.redo();
            history.AddLast(command);
            redoList.RemoveFirst();
        }
    }

    private void addToHistory(interfaceCommand command)
    {
        history.AddLast(command);
        // Recording a new command makes any pending redos stale, so the redo list is emptied.
        if (redoList.Count > 0)
            redoList.Clear();

        // Dropping the oldest entry keeps at most 50 commands, so the 51st add removes the first.
        if (history.Count > MAX_HISTORY_LENGTH)
            history.RemoveFirst();
    }
}
