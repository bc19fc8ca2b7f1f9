/// <summary>
/// The step of an in-game state; its name is the state method that runs it.
/// </summary>
public enum FLOW_STATE
{
    Enter,
    Excute,
    Exit,
}
