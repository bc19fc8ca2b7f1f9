/// <summary>
/// BLOCK breaks with one press of its colour; LONG_BLOCK (a note of a whole measure or longer) is
/// held down until it has shrunk away.
/// </summary>
public enum BLOCK_TYPE
{
    BLOCK,
    LONG_BLOCK,
}
