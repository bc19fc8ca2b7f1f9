/// <summary>
/// Runs one FSM_STATE at a time: ChangeState ignores the same instance, otherwise records the old
/// state and exits it before entering the new one, skipping null on either side.
/// </summary>
public abstract class FSM_STATE
{
    public abstract void execute();

    public abstract void enter();

    public abstract void exit();
}

public class FSM<T>
{
    protected FSM_STATE m_CurrentState;

    protected FSM_STATE m_PreviousState;

    public FSM_STATE CurrentState { get { return m_CurrentState; } }

    public void ChangeState(FSM_STATE NewState)
    {
        if (m_CurrentState == NewState)
        {
            return;
        }

        m_PreviousState = m_CurrentState;

        if (m_CurrentState != null)
        {
            m_CurrentState.exit();
        }

        m_CurrentState = NewState;

        if (m_CurrentState != null)
        {
            m_CurrentState.enter();
        }
    }

    public void Update()
    {
        // Needs a current state; before any non-null ChangeState this dereferences null.
        m_CurrentState.execute();
    }
}
