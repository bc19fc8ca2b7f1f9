/// <summary>
/// The render layers that the cameras of the game scene draw.
/// </summary>
public enum LAYER
{
    ALL_CAMERA = 0,
    ONLY_INGAME_CAMERA = 10,
    LAYER_UI3_7 = 15,
}
