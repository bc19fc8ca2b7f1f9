/// <summary>
/// The bar over the column being played: one column wide and as tall as the grid.
/// </summary>
public class PlayBar : JwQuad
{
    public void MakeButton()
    {
        MakeQuad("PlayBar");
    }
}
