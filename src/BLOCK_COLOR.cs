/// <summary>
/// A block's colour, cast from a button's colour index: 0 and 1 are the player's own colours,
/// 2 and 3 the other player's in a match. BLOCK_NONE is the colour of no block.
/// </summary>
public enum BLOCK_COLOR
{
    BLOCK_NONE = -1,
    BLOCK_BLACK = 0,
    BLOCK_WHITE = 1,
    BLOCK_BLACK_OTHER = 2,
    BLOCK_WHITE_OTHER = 3,
}
