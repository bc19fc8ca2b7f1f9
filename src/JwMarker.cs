using UnityEngine;

/// <summary>
/// The mark of one note on the grid; hidden while it waits in the marker pool.
/// </summary>
public class JwMarker : JwQuad
{
    private Vector2 m_origin;

    public JwMarker()
    {
        MakeQuad("Marker");
        m_quad.SetActive(false);
    }

    /// <summary>
    /// The top-left corner of the note's cell in the unscrolled grid.
    /// </summary>
    public Vector2 Origin
    {
        get { return m_origin; }
    }

    public void SetOriginPosition(Vector2 origin)
    {
        m_origin = origin;
    }

    public void Show(int row, int col)
    {
        m_quad.name = "Marker " + row + "," + col;
        m_quad.SetActive(true);
    }

    public void Hide()
    {
        m_quad.name = "Marker";
        m_quad.SetActive(false);
    }
}
