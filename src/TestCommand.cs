/*
 * Drives the command manager through a fixed undo and redo sequence when the component starts.
 */
using UnityEngine;

public class TestCommand : MonoBehaviour
{
    void Start()
    {
        CommandManager manager = MonoSingleton<CommandManager>.instance;

        UndoCommand undoCommand = new UndoCommand(manager);
        undoCommand.ClickUndo();

        DrawCommand drawCommand = new DrawCommand(manager);
        drawCommand.DrawLine();
        drawCommand.DrawLine();

        // Trace: the first undo finds an empty history, two draws give history 2, this undo moves
        // one to redo, redo moves it back, and the last two undos leave redo at 2.
        undoCommand.ClickUndo();

        RedoCommand redoCommand = new RedoCommand(manager);
        redoCommand.ClickRedo();

        undoCommand.ClickUndo();
        undoCommand.ClickUndo();
    }

    void Update()
    {

    }
}
