using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid's lines: as many column and row lines as the view shows. They move with the scroll and
/// wrap round, so the lattice keeps covering the view, and their spacing follows the zoom about
/// the pivot cell.
/// </summary>
public class JwVecLineMgr
{
    private class Line
    {
        public Vector3 start;
        public Vector3 end;
    }

    private List<Line> m_colLines = new List<Line>();

    private List<Line> m_rowLines = new List<Line>();

    private int m_zoomRow;

    private int m_zoomCol;

    private float m_zoom = 1f;

    public void AddColLine(int layer, int idx, Vector3 start, Vector3 end)
    {
        m_colLines.Insert(idx, new Line { start = start, end = end });
    }

    public void AddRowLine(int layer, int idx, Vector3 start, Vector3 end)
    {
        m_rowLines.Insert(idx, new Line { start = start, end = end });
    }

    public void ZoomIn(int row, int col, float zoom)
    {
        m_zoomRow = row;
        m_zoomCol = col;
        m_zoom = zoom;
    }

    /// <summary>
    /// dx and dy are the scroll with its sign turned, the way the grid moves on the screen.
    /// </summary>
    public void MoveLineBySum(Rect area, float dx, float dy)
    {
        for (int i = 0; i < m_colLines.Count; i++)
        {
            float x = Place(i, m_colLines.Count, area.x, area.width / m_colLines.Count, m_zoomCol, dx);
            m_colLines[i].start = new Vector3(x, area.y, 0f);
            m_colLines[i].end = new Vector3(x, area.y + area.height, 0f);
        }
        for (int j = 0; j < m_rowLines.Count; j++)
        {
            float y = Place(j, m_rowLines.Count, area.y, area.height / m_rowLines.Count, m_zoomRow, dy);
            m_rowLines[j].start = new Vector3(area.x, y, 0f);
            m_rowLines[j].end = new Vector3(area.x + area.width, y, 0f);
        }
    }

    /// <summary>
    /// Line i of count, at the far side of cell i from origin, each cell size long (negative
    /// downward), wrapped into count cells from origin once zoomed and moved.
    /// </summary>
    private float Place(int i, int count, float origin, float size, int pivotIdx, float move)
    {
        float pivot = origin + pivotIdx * size;
        float drawn = pivot + (origin + (i + 1) * size - pivot) * m_zoom + move - origin;
        float span = count * size * m_zoom;
        return span == 0f ? origin + drawn : origin + drawn - Mathf.Floor(drawn / span) * span;
    }
}
