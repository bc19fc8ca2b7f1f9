/// <summary>
/// The emoji a player can send; an emoji button is named after its value.
/// </summary>
public enum EMOJI_IDX
{
    EMOJI_UNKNOWN,
    EMOJI_HELLO,
    EMOJI_GOOD,
    EMOJI_HURRY,
    EMOJI_SORRY,
}
