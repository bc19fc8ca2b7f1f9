/*
 * Turns EasyTouch gestures on the note grid into note edits, key playback and scrolling. A touch
 * start on a note line plays the touched row, and one on the object named "Background" moves the
 * play bar to the touched column. A tap that is not part of a drag toggles the note at the touched
 * cell. Drags write a movement into scroll_deltaPosition, and Update adds it into the shared
 * sum_scroll_Delta each frame, clamps the sum, and after touch up lets the movement decay. Every
 * cell lookup passes sum_scroll_Delta, so the scroll offset is included when a touch is mapped to
 * a row and column.
 */
using UnityEngine;


public class JwNoteViewTouch : MonoBehaviour {
	float				x_sidePadding;
	float				y_sidePadding;
	float				m_screenWidth;
	float				m_screenHeight;
	TOUCH_STATE_CUSTOM	m_touchState;
	TOUCH_STATE_CUSTOM	m_pre_touchState;
	BoxCollider			view_collider;
	GameObject			m_MarkerPrefab;
	JwNoteLine			jwNote;
	/// <summary>
	/// Update uses maxRows - maxViewRows to find how far the grid may scroll vertically.
	/// </summary>
	int					maxViewRows			= JwNoteLine.i_viewableRows;
	int					maxViewColumns		= 12;
	int					maxRows				= PianoUtil.Idx_maxCount;
	/// <summary>
	/// The last world point seen during a drag; each drag event measures its movement from here.
	/// </summary>
	private static Vector3 old_scroll_DeltaPosition	= Vector3.zero;
	/// <summary>
	/// Scroll movement added to sum_scroll_Delta on every frame, not only on frames with a drag
	/// event.
	/// </summary>
	public static Vector3 scroll_deltaPosition		= Vector3.zero;
	/// <summary>
	/// Accumulated scroll offset. Update keeps x at or above 0 and y between minus one frame height
	/// times the hidden rows and 0.
	/// </summary>
	public static Vector3 sum_scroll_Delta			= Vector3.zero;
	public static Vector3 old_sum_scroll_Delta		= Vector3.zero;
	public static float zoomPinch				= 1;


	/// <summary>
	/// OnDisable and OnDestroy both unsubscribe; removing a handler that is already gone has no
	/// effect on a C# event.
	/// </summary>
	void    OnEnable() {
		EasyTouch.On_Drag		+= On_Drag;
		EasyTouch.On_DragStart	+= On_DragStart;
		EasyTouch.On_DragEnd	+= On_DragEnd;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchUp	+= On_TouchUp;
		EasyTouch.On_PinchIn    += On_PinchIn;
		EasyTouch.On_PinchOut   += On_PinchOut;
		EasyTouch.On_PinchEnd   += On_PinchEnd;
	}

	void    OnDisable() {
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_DragEnd -= On_DragEnd;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_PinchIn                -= On_PinchIn;
		EasyTouch.On_PinchOut               -= On_PinchOut;
		EasyTouch.On_PinchEnd               -= On_PinchEnd;
	}

	void On_TouchStart(Gesture gesture){
		m_touchState = TOUCH_STATE_CUSTOM.ON_TOUCH_START;
		// Zeroing the movement stops any leftover fling as soon as a finger lands.
		scroll_deltaPosition = Vector3.zero;
		old_scroll_DeltaPosition	= Vector3.zero; 
		if (gesture.pickObject == null) {
			Vector3 hit_pos = gesture.GetTouchToWordlPoint (5);
			GuiTest.AddGuiTestString ("none hitpos", "none hitpos " + hit_pos.x.ToString () + " " + hit_pos.y.ToString ());
			GuiTest.AddGuiTestString ("none hit world pos", "none hit world pos " + (Camera.main.WorldToScreenPoint (hit_pos)).x.ToString ());
		} else {
			GuiTest.AddGuiTestString ("hit name", "hit name" + gesture.pickObject.name);
			Vector3 worldPos = gesture.GetTouchToWordlPoint (5);
			Vector3 localPos = this.transform.InverseTransformPoint (worldPos);
			int key_row = jwNote.GetFrameManager ().GetRowSimple(localPos.y, sum_scroll_Delta.y);
			int key_col = jwNote.GetFrameManager ().GetColSimple(localPos.x, sum_scroll_Delta.x);

			if (gesture.pickObject.GetComponent<JwNoteLine> () != null) {
				jwNote.GetInstrumentManager ().PlayKey (key_row);
			}

			if (gesture.pickObject.name == "Background") {
				jwNote.SetPlayBarPosition(key_col);
			} else if (gesture.pickObject.name == "Button(Clone)") {
			}
			GuiTest.AddGuiTestString ("hit world pos", "hit world pos y" + worldPos.y.ToString ());
		}
		m_pre_touchState = TOUCH_STATE_CUSTOM.ON_TOUCH_START;
	}

	void On_DragStart(Gesture gesture){
		m_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_START;
		// Only drags that begin on this object's collider scroll the grid.
		if (gesture.pickObject == this.gameObject) {
			Vector3 pos = gesture.GetTouchToWordlPoint (5);
			old_scroll_DeltaPosition = pos;
		}
		m_pre_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_START;
	}


	void On_Drag(Gesture gesture){
		m_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_STAY;
		if (gesture.pickObject == this.gameObject) {
			Vector3 pos = gesture.GetTouchToWordlPoint (5);
			// Example: the finger moves from x 1.20 to 1.15, so (1.20 - 1.15) * 100 gives 5.
			// Dragging left therefore raises sum_scroll_Delta.x.
			scroll_deltaPosition = (old_scroll_DeltaPosition - pos) * 100;
			GuiTest.AddGuiTestString ("position", "position " + pos.x.ToString ());
			GuiTest.AddGuiTestString ("old_scroll_DeltaPosition", "old_scroll_DeltaPosition " + old_scroll_DeltaPosition.x.ToString ());
			old_scroll_DeltaPosition = pos;
		}
		m_pre_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_STAY;
	}

	void On_DragEnd(Gesture gesture){
		m_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_END;
		m_pre_touchState = TOUCH_STATE_CUSTOM.ON_DRAG_END;
		// Moving the reference point to the release point means a later drag measures from here.
		Vector3 pos = gesture.GetTouchToWordlPoint (5);
		old_scroll_DeltaPosition = pos;
	}

	void On_TouchUp(Gesture gesture){
		m_touchState = TOUCH_STATE_CUSTOM.ON_TOUCH_UP;

		// m_pre_touchState still holds the previous event, so a release that ends a drag does not
		// toggle a note.
		if (m_pre_touchState != TOUCH_STATE_CUSTOM.ON_DRAG_STAY &&
			m_pre_touchState != TOUCH_STATE_CUSTOM.ON_DRAG_END &&
			gesture.pickObject == this.gameObject) {
			Vector3 worldPos = gesture.GetTouchToWordlPoint (5);
			Vector3 localPos = this.transform.InverseTransformPoint (worldPos);
			int key_row = jwNote.GetFrameManager().GetRowSimple(localPos.y, sum_scroll_Delta.y);
			int key_col = jwNote.GetFrameManager().GetColSimple(localPos.x, sum_scroll_Delta.x);
			GuiTest.AddGuiTestString ("row col", "row : " + key_row.ToString() + " col : " +key_col.ToString());

			// An occupied cell is cleared, and an empty one gets a new note.
			if (jwNote.GetFrameManager().GetFrame(key_row, key_col) != null) {
				jwNote.RemoveKey (true, key_row, key_col);
			} else {
				jwNote.AddKey (true, key_row, key_col);
			}
		}
		m_pre_touchState = TOUCH_STATE_CUSTOM.ON_TOUCH_UP;
	}

	void On_PinchIn(Gesture gesture){
		if (gesture.pickObject != null && gesture.pickObject.GetComponent<JwNoteLine>() != null) {
			Vector3 worldPos = gesture.GetTouchToWordlPoint (5);
			Vector3 localPos = this.transform.InverseTransformPoint (worldPos);
			int key_row = jwNote.GetFrameManager().GetRowSimple(localPos.y, sum_scroll_Delta.y);
			int key_col = jwNote.GetFrameManager().GetColSimple(localPos.x, sum_scroll_Delta.x);
			// Scaling by frame time makes the zoom step depend on elapsed time as well as on how
			// far the fingers moved.
			float factor = Time.deltaTime * gesture.deltaPinch;
			jwNote.PinchIn (key_row, key_col, factor);
		}
	}

	void On_PinchOut(Gesture gesture){
		if (gesture.pickObject != null && gesture.pickObject.GetComponent<JwNoteLine>() != null) {
			float factor = Time.deltaTime * gesture.deltaPinch;
			// Pinching out passes the negated factor and row and column 0 instead of the touched
			// cell.
			jwNote.PinchIn (0, 0, -factor);
		}

	}

	void On_PinchEnd(Gesture gesture){
		if (gesture.pickObject != null ) {
		}
	}

	void Update () {
		GuiTest.AddGuiTestString ("m_pre_touchState", "m_pre_touchState : " + m_pre_touchState.ToString());
		GuiTest.AddGuiTestString ("m_touchState", "m_touchState : " + m_touchState.ToString());
		GuiTest.AddGuiTestString ("sum_scroll_Delta", "sum_scroll_Delta : " + sum_scroll_Delta.x.ToString());
 
		if (m_touchState == TOUCH_STATE_CUSTOM.ON_TOUCH_UP) {
			if (Mathf.Abs (scroll_deltaPosition.x) > 0 || Mathf.Abs (scroll_deltaPosition.y) > 0) {
				// Lerp(0, v, t) equals v * t for t up to 1, so each frame removes a share of the
				// speed. Example: at 50 fps t is 0.1, so 10 becomes 9. Speeds below 0.3 snap to 0.
				scroll_deltaPosition.x -= Mathf.Lerp (0, scroll_deltaPosition.x, Time.deltaTime * 5);
				scroll_deltaPosition.y -= Mathf.Lerp (0, scroll_deltaPosition.y, Time.deltaTime * 5);
				if (Mathf.Abs (scroll_deltaPosition.x) < 0.3f) {
					scroll_deltaPosition.x = 0;
				}
				if (Mathf.Abs (scroll_deltaPosition.y) < 0.3f) {
					scroll_deltaPosition.y = 0;
				}
			}
		}

		sum_scroll_Delta += scroll_deltaPosition;

		if (sum_scroll_Delta.x < 0) {
			sum_scroll_Delta.x = 0;
		}

		// Example: a frame height of 50 with 76 hidden rows gives a floor of -3800.
		if (sum_scroll_Delta.y < (jwNote.GetFrameManager().GetFrameSize().y * (maxRows - maxViewRows) * -1)) {
			sum_scroll_Delta.y = jwNote.GetFrameManager().GetFrameSize().y * (maxRows - maxViewRows) * -1;
		}

		if (sum_scroll_Delta.y >0) {
			sum_scroll_Delta.y = 0;
		}


		old_sum_scroll_Delta = sum_scroll_Delta;
		GuiTest.AddGuiTestString ("sumdelta x", "sumdelta x: " + sum_scroll_Delta.x.ToString());
		GuiTest.AddGuiTestString ("sumdelta y", "sumdelta y: " + sum_scroll_Delta.y.ToString());
	}

	// Use this for initialization
	void Start () {
		UIRoot uiRoot 	= NGUITools.FindInParents<UIRoot> (gameObject);
		// Converts the screen width into UI units at the root's active height. Example: 1920x1080
		// with activeHeight 720 gives 1280.
		m_screenWidth	= Screen.width * ((float)uiRoot.activeHeight / Screen.height);
		m_screenHeight	= uiRoot.activeHeight;

		float toolbarW	= m_screenWidth / JwToolBar.ToolbarBtnCnt;

		Vector2 sizeArea = new Vector2 (m_screenWidth - m_screenWidth/maxViewRows, m_screenHeight - toolbarW*2);
		x_sidePadding = m_screenWidth / maxViewRows;
		y_sidePadding = sizeArea.y/maxViewColumns;

		// jwNote is only assigned here, and the touch handlers depend on it.
		jwNote = gameObject.transform.GetComponent<JwNoteLine>();
		Rect viewArea = jwNote.GetViewArea ();
		if (view_collider == null){
			view_collider = this.gameObject.AddComponent<BoxCollider> ();
		}
		// The collider is fitted to the note view area, so gesture.pickObject reports this object
		// for touches inside that area.
		view_collider.center = new Vector3(viewArea.center.x, viewArea.center.y, 1);
		view_collider.size = new Vector3 (viewArea.width, viewArea.height, 1);


	}

	void OnGUI(){
		// The slider sets the shared zoomPinch to a value between 0 and 2.
		zoomPinch	= GUI.HorizontalSlider(new Rect(300, 300, 100, 10), zoomPinch, 0f, 2f);
		GuiTest.AddGuiTestString ("zoomPinch", "zoom pinch : " + zoomPinch.ToString());
	}
}
