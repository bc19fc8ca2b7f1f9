/*
 * Drives a scrollable note grid of 16 columns by 6 visible rows. Start sizes the grid from the UI
 * root and builds the grid lines, play bar, frame manager and marker pool; Update redraws them
 * every frame from the scroll offset and zoom shared in JwNoteViewTouch. AddKey and RemoveKey keep
 * the frame manager, marker pool and key list in step and record a command, which undo and redo
 * replay after flipping its name. A coroutine sweeps the play bar across columns and plays the
 * keys in each column it enters, and the key list can be saved as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class JwNoteLine : MonoBehaviour, interfaceCommand
{
	public const int i_viewableRows = 6;

	public const int i_viewableColumns = 16;

	/// <summary>
	/// Column where the play bar rests; playback starts from it and DrawPlayBar positions the bar
	/// at it.
	/// </summary>
	private int i_curPlayBarColId;

	private float m_screenWidth;

	private float m_screenHeight;

	private float x_noteLinePadding;

	private float y_noteLinePadding;

	[HideInInspector]
	public UIRoot mRoot;

	private static JwNoteLine _instance = null;

	public InstrumentManager m_instrumentManager;

	private JwVecLineMgr vec_line;

	private FrameManager m_frameManager;

	private JwMarkerPool m_markerPool;

	private JwNoteViewTouch m_touchChecker;

	private PlayBar m_playBar;
	
	private Rect rect_viewableArea;

	private LayerDraw m_layerDraw;

	private Vector2 gridViewSize;

	private static float x_scrollLimit;

	private static float y_scrollLimit;

	private List<JwKey> mListKey = new List<JwKey>();

	public Transform m_TimelineBtn;

	private UISprite m_btnCustomTiled;

	/// <summary>
	/// Applied edits, newest last; redoList holds undone edits, with the next one to redo first.
	/// </summary>
	private LinkedList<JwNoteLineCommand> history = new LinkedList<JwNoteLineCommand>();

	private LinkedList<JwNoteLineCommand> redoList = new LinkedList<JwNoteLineCommand>();

	private NoteLayer m_curLayer = NoteLayer.Layer_unsupported;

	/// <summary>
	/// Lazily finds the scene's JwNoteLine; assigning any value only clears the cache, so the next
	/// read searches again.
	/// </summary>
	public static JwNoteLine Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (JwNoteLine)UnityEngine.Object.FindObjectOfType(typeof(JwNoteLine));
			}
			return _instance;
		}
		set
		{
			_instance = null;
		}
	}

	private bool m_bCurPlay { get; set; }

	private JwNoteLineCommand curCommand { get; set; }

	public static float XScrollLimit
	{
		get
		{
			return x_scrollLimit;
		}
		private set
		{
			x_scrollLimit = value;
		}
	}

	public static float YScrollLimit
	{
		get
		{
			return y_scrollLimit;
		}
		private set
		{
			y_scrollLimit = value;
		}
	}

	private void Start()
	{
		mRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		// Width is scaled to the UI root's virtual height, e.g. a 1920x1080 screen with
		// activeHeight 720 gives 1280 by 720.
		m_screenWidth = Screen.width * ((float)mRoot.activeHeight / Screen.height);
		m_screenHeight = mRoot.activeHeight;
		vec_line = new JwVecLineMgr();
		m_frameManager = new FrameManager();
		m_markerPool = new JwMarkerPool();
		m_playBar = new PlayBar();
		m_touchChecker = base.gameObject.AddComponent<JwNoteViewTouch>();
		float instBarHalfCell = m_screenWidth / JwInstBar.maxRows * 0.5f;
		// The grid height leaves out half an instrument-bar cell.
		gridViewSize = new Vector2(m_screenWidth, m_screenHeight - instBarHalfCell);
		float columnWidth = gridViewSize.x / i_viewableColumns;
		float rowHeight = gridViewSize.y / i_viewableRows;
		// The rect starts at the left edge, half a row below the top, and has a negative height so
		// it extends downward; with width 1280, each of the 16 columns is 80 wide.
		rect_viewableArea = new Rect(- m_screenWidth / 2f, m_screenHeight / 2f - rowHeight * 0.5f, gridViewSize.x, -gridViewSize.y + rowHeight * 0.5f);
		x_noteLinePadding = columnWidth;
		// Because the rect height is negative, this padding is positive: one sixth of the grid's
		// downward extent.
		y_noteLinePadding = 0f - rect_viewableArea.height / i_viewableRows;
		m_btnCustomTiled = m_TimelineBtn.GetComponent<UISprite>();
		// The timeline button fills the half row above the grid and spans its full width.
		m_TimelineBtn.transform.localPosition = new Vector3(rect_viewableArea.x, rect_viewableArea.y + rowHeight * 0.5f, 0f);
		m_TimelineBtn.transform.localScale = new Vector3(rect_viewableArea.width, rowHeight * 0.5f, 1f);
		for (int i = 0; i < i_viewableColumns; i++)
		{
			// Column line i sits at the right edge of column i and runs the grid's full height.
			vec_line.AddColLine(0, i, new Vector3(rect_viewableArea.x + (i + 1) * x_noteLinePadding, rect_viewableArea.y, 0f), new Vector3(rect_viewableArea.x + (i + 1) * x_noteLinePadding, rect_viewableArea.y + rect_viewableArea.height, 0f));
		}
		for (int j = 0; j < i_viewableRows; j++)
		{
			// Row line j is drawn (j+1) paddings below the top edge.
			vec_line.AddRowLine(0, j, new Vector3(rect_viewableArea.x, rect_viewableArea.y - (j + 1) * y_noteLinePadding, 0f), new Vector3(rect_viewableArea.x + gridViewSize.x, rect_viewableArea.y - (j + 1) * y_noteLinePadding, 0f));
		}
		m_playBar.MakeButton();
		Vector3 barPosition = new Vector3(rect_viewableArea.x, rect_viewableArea.y, 0f);
		Vector2 barScale = new Vector2(x_noteLinePadding, rect_viewableArea.height);
		m_playBar.SetPositionAndScale(barPosition, barScale, JwQuad.Side.TopLeft);
		m_frameManager.SetViewArea(rect_viewableArea);
		m_frameManager.SetFrameSize(new Vector2(x_noteLinePadding, y_noteLinePadding));
		Vector3 pivotPosition = new Vector3(rect_viewableArea.x, rect_viewableArea.y, 0f);
		m_markerPool.MakeMarkerPool(i_viewableColumns, i_viewableRows, pivotPosition, new Vector2(x_noteLinePadding, y_noteLinePadding));
	}

	private void Update()
	{
		// Zoom is applied before the redraw so that lines and markers use this frame's pinch
		// value.
		vec_line.ZoomIn(41, 8, JwNoteViewTouch.zoomPinch);
		m_markerPool.ZoomIn(41, 8, JwNoteViewTouch.zoomPinch);
		DrawLine();
		DrawPlayBar();
		DrawTimeLineBtn();
		GetMarkerPool().Update();
		if (m_layerDraw != null)
		{
			m_layerDraw.UpdateLayerDrawing();
		}
	}

	public Rect GetViewArea()
	{
		return rect_viewableArea;
	}

	public void PinchIn(int row, int col, float zoom)
	{
		JwNoteViewTouch.zoomPinch -= zoom;
	}

	public void ScrollToPositionIdx(int _idx, int _idy)
	{
		Vector2 frameSize = m_frameManager.GetFrameSize();
		// Converts cell indices to a pixel offset: index 3 with 80-wide frames gives x 240; y is
		// negated so rows scroll the other way.
		JwNoteViewTouch.sum_scroll_Delta = new Vector3(frameSize.x * _idx, (0f - frameSize.y) * _idy);
	}

	public void DrawLine()
	{
		// Lines are moved opposite to the scroll offset.
		vec_line.MoveLineBySum(rect_viewableArea, 0f - JwNoteViewTouch.sum_scroll_Delta.x, 0f - JwNoteViewTouch.sum_scroll_Delta.y);
	}

	public void DrawPlayBar()
	{
		Vector2 scale = m_playBar.GetScale();
		// E.g. column 5, an 80-wide bar and scroll 240 give x = -640 + 400 - 240 = -480.
		Vector3 pivotPosition = new Vector3(rect_viewableArea.x + scale.x * i_curPlayBarColId - JwNoteViewTouch.sum_scroll_Delta.x, rect_viewableArea.y, 0f);
		m_playBar.SetPositionAndScale(pivotPosition, scale, JwQuad.Side.TopLeft);
	}

	public void DrawTimeLineBtn()
	{
		// The button texture flows with the horizontal scroll, so its pattern tracks the grid.
		m_btnCustomTiled.UV_FlowAmount = 0f - JwNoteViewTouch.sum_scroll_Delta.x;
	}

	public FrameManager GetFrameManager()
	{
		return m_frameManager;
	}

	public JwVecLineMgr GetLineDrawMgr()
	{
		return vec_line;
	}

	public JwMarkerPool GetMarkerPool()
	{
		if (m_markerPool == null)
		{
			return null;
		}
		return m_markerPool;
	}

	public InstrumentManager GetInstrumentManager()
	{
		return InstrumentManager.Instance;
	}

	public void AddKey(bool bSave, int rowId, int colId)
	{
		// A column already holding 10 or more notes takes no new key; the call then does nothing
		// and records no command.
		if (IsRowMaximum(colId))
		{
			return;
		}		
			GetFrameManager().AddFrame(rowId, colId);
		
		string bMSId = GetInstrumentManager().GetBMSId(rowId);
		mListKey.Add(new JwKey(rowId, colId, 60));
		JwMarker marker = GetMarkerPool().GetMarker(rowId, colId);
		Rect frameRect = GetFrameManager().GetFrame(rowId, colId).frameRect;
		// The pooled marker for this cell is moved to its frame's origin.
		marker.SetOriginPosition(new Vector2(frameRect.x, frameRect.y));
		// execute appends curCommand to history, so it must describe this edit before the command
		// manager is handed this object; undo and redo replays pass bSave false and record
		// nothing.
		curCommand = new JwNoteLineCommand(0, rowId, colId, JwNoteLineCommandName.Add);
		if (bSave)
		{
			MonoSingleton<CommandManager>.instance.executeCommand(this);
		}
	}

	private bool IsRowMaximum(int colId)
	{
		// Counts filled frames in this column across every row up to the instrument manager's key
		// length.
		int noteCount = 0;
		for (int i = 0; i < m_instrumentManager.GetKeyMaxLength(); i++)
		{
			if (GetFrameManager().GetFrame(i, colId) != null)
			{
				noteCount++;
			}
		}
		if (noteCount >= 10)
		{
			return true;
		}
		return false;
	}

	public void RemoveKey(bool bSave, int rowId, int colId)
	{
		// Clears the frame, drops the matching key-list entries and returns the marker to the
		// pool, mirroring AddKey.
		GetFrameManager().RemoveFrame(rowId, colId);
		for (int i = 0; i < mListKey.Count; i++)
		{
			if (mListKey[i].RowId == rowId && mListKey[i].ColId == colId)
			{
				mListKey.Remove(mListKey[i]);
			}
		}
		GetMarkerPool().BackToMarkerPool(rowId, colId);
		curCommand = new JwNoteLineCommand(0, rowId, colId, JwNoteLineCommandName.Remove);
		if (bSave)
		{
			MonoSingleton<CommandManager>.instance.executeCommand(this);
		}
	}

	public void PlayTimelineBar()
	{
		// Each call toggles play. A call that turns play off still starts a coroutine, but its
		// loop exits at once, and the coroutine already running stops at its next check.
		m_bCurPlay = !m_bCurPlay;
		StartCoroutine(PlayTimelineBarStart());
	}

	public void CheckKeyPlay(int curPosIdx)
	{
		// Plays every key whose column equals the index, one instrument key per entry.
		for (int i = 0; i < mListKey.Count; i++)
		{
			if (mListKey[i].ColId == curPosIdx)
			{
				GetInstrumentManager().PlayKey(mListKey[i].RowId);
			}
		}
	}

	public void SetPlayBarPosition(int colIdx)
	{
		i_curPlayBarColId = colIdx;
		Vector2 scale = m_playBar.GetScale();
		Vector3 pivotPosition = new Vector3(rect_viewableArea.x + scale.x * i_curPlayBarColId - JwNoteViewTouch.sum_scroll_Delta.x, rect_viewableArea.y, 0f);
		m_playBar.SetPosition(pivotPosition);
	}

	private IEnumerator PlayTimelineBarStart()
	{
		float elapsed = 0f;
		int oldIdx = i_curPlayBarColId;
		int curIdx = i_curPlayBarColId;
		while (m_bCurPlay)
		{
			elapsed += Time.deltaTime;
			// Advances one column per quarter second from the resting column: after 0.6 s,
			// Round(2.4) = 2, giving start + 2. The resting column itself is not played, because
			// oldIdx starts equal to it.
			float xpos = Mathf.Round(elapsed * 4f) + i_curPlayBarColId;
			curIdx = (int)xpos;
			// Keys sound only when the bar enters a new column, not on every frame.
			if (curIdx != oldIdx)
			{
				CheckKeyPlay(curIdx);
			}
			oldIdx = curIdx;
			Vector2 barScale = m_playBar.GetScale();
			// Update's DrawPlayBar also places the bar each frame, but this coroutine resumes
			// after Update, so its position is the one shown; i_curPlayBarColId is left unchanged.
			Vector3 playBarPos = new Vector3(rect_viewableArea.x + barScale.x * xpos - JwNoteViewTouch.sum_scroll_Delta.x, rect_viewableArea.y, 0f);
			m_playBar.SetPosition(playBarPos);
			yield return null;
		}
		yield return null;
	}

	public bool undo()
	{
		// Flips the last command's name and replays it, so an Add is undone by removing. The same
		// object moves to redoList, where redo flips it back. An empty history still returns true.
		if (history.Count > 0)
		{
			JwNoteLineCommand command = history.Last.Value;
			if (command.commandName == JwNoteLineCommandName.Add)
			{
				command.commandName = JwNoteLineCommandName.Remove;
			}
			else if (command.commandName == JwNoteLineCommandName.Remove)
			{
				command.commandName = JwNoteLineCommandName.Add;
			}
			redoList.AddFirst(command);
			history.RemoveLast();
			ProcessUndoRedo(command);
		}
		return true;
	}

	public bool execute()
	{
		// Records curCommand as the newest edit; any new edit discards the redo list.
		if (redoList.Count > 0)
		{
			redoList.Clear();
		}
		history.AddLast(curCommand);
		return true;
	}

	public bool redo()
	{
		if (redoList.Count > 0)
		{
			JwNoteLineCommand command = redoList.First.Value;
			if (command.commandName == JwNoteLineCommandName.Add)
			{
				command.commandName = JwNoteLineCommandName.Remove;
			}
			else if (command.commandName == JwNoteLineCommandName.Remove)
			{
				command.commandName = JwNoteLineCommandName.Add;
			}
			history.AddLast(command);
			redoList.RemoveFirst();
			ProcessUndoRedo(command);
		}
		return true;
	}

	private void ProcessUndoRedo(JwNoteLineCommand command)
	{
		// Replays go through AddKey and RemoveKey with bSave false, so undo and redo push no new
		// history entries.
		switch (command.commandName)
		{
		case JwNoteLineCommandName.Add:
			AddKey(false, command.row, command.col);
			break;
		case JwNoteLineCommandName.Remove:
			RemoveKey(false, command.row, command.col);
			break;
		}
	}

	public List<JwKey> GetKeyList()
	{
		return mListKey;
	}

	public bool LoadAllNoteLocal()
	{
		return false;
	}

	public string GetSaveFileName(string noteName)
	{
		// noteName plays no part; the file name comes from DateUtil.GetDate14Now alone.
		return DateUtil.GetDate14Now();
	}

	/// <summary>
	/// Each save writes to a new date-stamped .txt file under persistentDataPath/SaveNote, holding
	/// the key list as JSON. Returns false when the write throws.
	/// </summary>
	public bool SaveAllNoteLocal()
	{
		string directory = Application.persistentDataPath + "/SaveNote/";
		string filePath = directory + GetSaveFileName(string.Empty) + ".txt";
		try
		{
			Directory.CreateDirectory(directory);
			StreamWriter streamWriter = new StreamWriter(filePath, false, Encoding.UTF8);
			streamWriter.BaseStream.Seek(0L, SeekOrigin.Begin);
			streamWriter.WriteLine(NoteToJson.KeyListToJson(GetKeyList()));
			streamWriter.Close();
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}
}
