using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells of the note grid that hold a note, and the cell under a point. Cells are counted from
/// the view area's top-left corner, columns to the right and rows downward, with the scroll added:
/// a scroll of (w * 3, -h * 2) puts cell (row 2, col 3) at that corner.
/// </summary>
public class FrameManager
{
    public class Frame
    {
        public Rect frameRect;
    }

    private Rect m_viewArea;

    private Vector2 m_frameSize;

    private Dictionary<KeyValuePair<int, int>, Frame> m_frames = new Dictionary<KeyValuePair<int, int>, Frame>();

    public void SetViewArea(Rect viewArea)
    {
        m_viewArea = viewArea;
    }

    public void SetFrameSize(Vector2 frameSize)
    {
        m_frameSize = frameSize;
    }

    public Vector2 GetFrameSize()
    {
        return m_frameSize;
    }

    public int GetRowSimple(float y, float scrollY)
    {
        return Mathf.FloorToInt((m_viewArea.y - y - scrollY) / m_frameSize.y);
    }

    public int GetColSimple(float x, float scrollX)
    {
        return Mathf.FloorToInt((x - m_viewArea.x + scrollX) / m_frameSize.x);
    }

    /// <summary>
    /// The frame's rect is the cell in the unscrolled grid: its top-left corner, and a negative
    /// height as the grid grows downward.
    /// </summary>
    public void AddFrame(int row, int col)
    {
        Frame frame = new Frame();
        frame.frameRect = new Rect(m_viewArea.x + col * m_frameSize.x, m_viewArea.y - row * m_frameSize.y, m_frameSize.x, -m_frameSize.y);
        m_frames[new KeyValuePair<int, int>(row, col)] = frame;
    }

    public void RemoveFrame(int row, int col)
    {
        m_frames.Remove(new KeyValuePair<int, int>(row, col));
    }

    public Frame GetFrame(int row, int col)
    {
        Frame frame;
        m_frames.TryGetValue(new KeyValuePair<int, int>(row, col), out frame);
        return frame;
    }
}
