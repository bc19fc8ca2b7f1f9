using UnityEngine;

/// <summary>
/// A quad of the note grid: an object under the note line, placed by its top-left corner and
/// scaled to its size, both in the note line's units.
/// </summary>
public class JwQuad
{
    public enum Side
    {
        TopLeft
    }

    protected GameObject m_quad;

    private Vector2 m_scale;

    protected void MakeQuad(string name)
    {
        m_quad = new GameObject(name);
        m_quad.transform.SetParent(JwNoteLine.Instance.transform, false);
    }

    public void SetPositionAndScale(Vector3 position, Vector2 scale, Side side)
    {
        m_scale = scale;
        m_quad.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        SetPosition(position);
    }

    public Vector2 GetScale()
    {
        return m_scale;
    }

    public void SetPosition(Vector3 position)
    {
        m_quad.transform.localPosition = position;
    }
}
