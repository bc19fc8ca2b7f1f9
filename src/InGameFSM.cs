/// <summary>
/// An FSM typed on itself, with an enum of three state kinds: Nomarl, Tutorial and Network.
/// </summary>
public class InGameFSM : FSM<InGameFSM>
{
    public enum StateType
    {
        Nomarl,
        Tutorial,
        Network,
    }
}
