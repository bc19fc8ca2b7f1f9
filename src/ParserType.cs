/// <summary>
/// Which parser InGameManager reads its music with; the library one is the only kind.
/// </summary>
public enum ParserType
{
    PARSER_TYPE_USELIB,
}
