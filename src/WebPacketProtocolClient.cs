/// <summary>
/// The callback form of the game server's requests: it gets the server's JSON answer as text.
/// </summary>
public class WebPacketProtocolClient
{
    public delegate void CallBackSuccess(string result);
}
