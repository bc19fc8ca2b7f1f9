using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object placed in the tile world: its ids, its zone and level, the world index of its top-left
/// cell, its size in cells, and the cells it stands on.
/// </summary>
public class ObjectOnTile : MonoBehaviour
{
    // A child cell is a third of a level-1 cell.
    public const float TILE_SIZE = 1f / 3f;

    int itemUId;
    int itemId;
    int zoneId;
    int zoneLv;
    TileMgr tileMgr;
    Vector2 worldIndex;
    Vector2 objectScale = Vector2.one;
    bool outline;
    List<Tile> connectTiles = new List<Tile>();

    public int GetItemUId { get { return itemUId; } }
    public int GetItemId { get { return itemId; } }
    public int GetItemZoneId { get { return zoneId; } }
    public int GetItemZoneLv { get { return zoneLv; } }
    public Vector2 GetOnTileWorldIndex { get { return worldIndex; } }
    public Vector2 GetObjectScale { get { return objectScale; } }
    public bool ObjectActive { get { return gameObject.activeSelf; } }
    public DragObject GetDragObject { get { return GetComponent<DragObject>(); } }

    public void SetItemUId(int uid) { itemUId = uid; }
    public void SetItemId(int id) { itemId = id; }
    public void SetItemZoneId(int id) { zoneId = id; }
    public void SetItemZoneLv(int lv) { zoneLv = lv; }
    public void SetTileMgr(TileMgr mgr) { tileMgr = mgr; }
    public void SetTileWorldIndex(Vector2 index) { worldIndex = index; }
    public void SetTileScale(Vector2 scale) { objectScale = scale; }

    public void AddConnectTile(Tile tile)
    {
        if (!connectTiles.Contains(tile))
        {
            connectTiles.Add(tile);
        }
    }

    /// <summary>Frees the cells this object stands on.</summary>
    public void ClearConnectTile()
    {
        for (int i = 0; i < connectTiles.Count; i++)
        {
            if (connectTiles[i].GetConnectObj == this)
            {
                connectTiles[i].SetConnectObject(null);
                connectTiles[i].DeSelect();
            }
        }
        connectTiles.Clear();
    }

    public void SetOutLineObj(bool show)
    {
        outline = show;
    }

    public void ChangeAlphaObj()
    {
        SetAlpha(0.5f);
    }

    public void ChangeNonAlphaObj()
    {
        SetAlpha(1f);
    }

    void SetAlpha(float alpha)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            Color c = r.material.color;
            c.a = alpha;
            r.material.color = c;
        }
    }

    /// <summary>Stands the object on the cells from the given world index, its footprint growing right and down.</summary>
    public void ObjectToPosition(Vector2 index)
    {
        transform.localPosition = new Vector3((index.x + (objectScale.x - 1) * 0.5f) * TILE_SIZE, transform.localPosition.y,
            (index.y - (objectScale.y - 1) * 0.5f) * TILE_SIZE);
    }
}
