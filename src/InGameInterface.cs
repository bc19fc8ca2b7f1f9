/// <summary>
/// What an in-game state knows of the manager that runs it.
/// </summary>
public interface InGameInterface
{
    void ChangeState(InGameState state);
    void ChangeFlow(InGameState state, FLOW_STATE flow);
}
