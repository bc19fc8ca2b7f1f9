using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The markers of the notes. The pool starts with one marker a visible cell and grows when more
/// notes are marked; a removed note's marker goes back to it.
/// </summary>
public class JwMarkerPool
{
    private Stack<JwMarker> m_freeMarkers = new Stack<JwMarker>();

    private Dictionary<KeyValuePair<int, int>, JwMarker> m_usedMarkers = new Dictionary<KeyValuePair<int, int>, JwMarker>();

    private Vector3 m_pivotPosition;

    private Vector2 m_frameSize;

    private int m_zoomRow;

    private int m_zoomCol;

    private float m_zoom = 1f;

    public void MakeMarkerPool(int cols, int rows, Vector3 pivotPosition, Vector2 frameSize)
    {
        m_pivotPosition = pivotPosition;
        m_frameSize = frameSize;
        for (int i = 0; i < cols * rows; i++)
        {
            m_freeMarkers.Push(new JwMarker());
        }
    }

    /// <summary>
    /// The grid is drawn scaled by zoom about the top-left corner of cell (row, col).
    /// </summary>
    public void ZoomIn(int row, int col, float zoom)
    {
        m_zoomRow = row;
        m_zoomCol = col;
        m_zoom = zoom;
    }

    /// <summary>
    /// The cell's marker: the one it has, else one from the pool.
    /// </summary>
    public JwMarker GetMarker(int row, int col)
    {
        KeyValuePair<int, int> cell = new KeyValuePair<int, int>(row, col);
        JwMarker marker;
        if (!m_usedMarkers.TryGetValue(cell, out marker))
        {
            marker = m_freeMarkers.Count > 0 ? m_freeMarkers.Pop() : new JwMarker();
            m_usedMarkers[cell] = marker;
        }
        marker.Show(row, col);
        return marker;
    }

    public void BackToMarkerPool(int row, int col)
    {
        KeyValuePair<int, int> cell = new KeyValuePair<int, int>(row, col);
        JwMarker marker;
        if (m_usedMarkers.TryGetValue(cell, out marker))
        {
            m_usedMarkers.Remove(cell);
            marker.Hide();
            m_freeMarkers.Push(marker);
        }
    }

    /// <summary>
    /// Places the markers in use: zoomed about the pivot cell, then moved with the scroll.
    /// </summary>
    public void Update()
    {
        Vector3 scroll = JwNoteViewTouch.sum_scroll_Delta;
        Vector2 pivot = new Vector2(m_pivotPosition.x + m_zoomCol * m_frameSize.x, m_pivotPosition.y - m_zoomRow * m_frameSize.y);
        foreach (JwMarker marker in m_usedMarkers.Values)
        {
            Vector2 position = pivot + (marker.Origin - pivot) * m_zoom;
            marker.SetPositionAndScale(new Vector3(position.x - scroll.x, position.y - scroll.y, 0f), m_frameSize * m_zoom, JwQuad.Side.TopLeft);
        }
    }
}
