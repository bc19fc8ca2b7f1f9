/// <summary>
/// Draws the notes of the layers behind the one being edited. The editor has no layer but
/// NoteLayer.Layer_unsupported, so there is nothing behind it to draw.
/// </summary>
public class LayerDraw
{
    public void UpdateLayerDrawing()
    {
    }
}
