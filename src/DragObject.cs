using UnityEngine;

/// <summary>
/// Lets the player drag a placed object over the tiles (EasyTouch drag on the object or its
/// children). While it moves the free cells under it light up; where it is let go it stays if the
/// cells are free (TileMgr.Move), else it goes back (TileMgr.MoveCancel).
/// </summary>
public class DragObject : MonoBehaviour
{
    ObjectOnTile obj;
    Vector2 startIndex;
    bool dragging;

    void OnEnable()
    {
        EasyTouch.On_DragStart += On_DragStart;
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_DragEnd += On_DragEnd;
    }

    void OnDisable()
    {
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
        dragging = false;
    }

    public void SetEnable()
    {
        enabled = true;
    }

    public void SetDisable()
    {
        enabled = false;
    }

    void On_DragStart(Gesture gesture)
    {
        if (gesture.pickObject == null || !gesture.pickObject.transform.IsChildOf(transform))
        {
            return;
        }
        obj = GetComponent<ObjectOnTile>();
        startIndex = obj.GetOnTileWorldIndex;
        obj.ClearConnectTile();
        SingletonGameObject<TileMgr>.Instance.SetLastSelectObj(obj, true);
        dragging = true;
        On_Drag(gesture);
    }

    void On_Drag(Gesture gesture)
    {
        if (!dragging) return;

        Vector3 point = transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 0f)));
        Vector2 index = new Vector2(Mathf.Round(point.x / ObjectOnTile.TILE_SIZE), Mathf.Round(point.z / ObjectOnTile.TILE_SIZE));
        if (index == obj.GetOnTileWorldIndex) return;

        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        tileMgr.ResetColor(obj.GetItemUId, obj.GetOnTileWorldIndex, obj.GetObjectScale);
        obj.SetTileWorldIndex(index);
        obj.ObjectToPosition(index);
        tileMgr.MoveCheck(obj.GetItemUId, index, obj.GetObjectScale);
    }

    void On_DragEnd(Gesture gesture)
    {
        if (!dragging) return;
        dragging = false;

        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        tileMgr.ResetColor(obj.GetItemUId, obj.GetOnTileWorldIndex, obj.GetObjectScale);
        if (tileMgr.CanMove(obj.GetItemUId, obj.GetOnTileWorldIndex, obj.GetObjectScale))
        {
            tileMgr.Move(obj.GetItemUId);
        }
        else
        {
            obj.SetTileWorldIndex(startIndex);
            obj.ObjectToPosition(startIndex);
            tileMgr.MoveCancel(obj.GetItemUId);
        }
    }
}
