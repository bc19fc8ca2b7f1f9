using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's tool bar: play and stop, undo and redo through the CommandManager, and save.
/// </summary>
public class JwToolBar : MonoBehaviour
{
    public const int ToolbarBtnCnt = 4;

    public Button m_btnPlay;

    public Button m_btnUndo;

    public Button m_btnRedo;

    public Button m_btnSave;

    private void Start()
    {
        CommandManager manager = MonoSingleton<CommandManager>.instance;
        UndoCommand undoCommand = new UndoCommand(manager);
        RedoCommand redoCommand = new RedoCommand(manager);
        m_btnPlay.onClick.AddListener(JwNoteLine.Instance.PlayTimelineBar);
        m_btnUndo.onClick.AddListener(undoCommand.ClickUndo);
        m_btnRedo.onClick.AddListener(redoCommand.ClickRedo);
        m_btnSave.onClick.AddListener(() => JwNoteLine.Instance.SaveAllNoteLocal());
    }
}
