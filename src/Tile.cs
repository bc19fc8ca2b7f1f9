using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the tile world. Level-1 cells hold a 3x3 of child cells, which carry the world index
/// that objects are placed by; a cell knows the object standing on it.
/// </summary>
public class Tile : MonoBehaviour
{
    Vector2 localIndex;
    Vector2 worldIndex;
    List<Tile> children = new List<Tile>();
    TILE_STATE state = TILE_STATE.TILE_NONE;
    ObjectOnTile connectObj;

    static readonly Color selectColor = new Color(0.6f, 1f, 0.6f);

    public Vector2 GetLocalIndex { get { return localIndex; } }
    public Vector2 GetWorldIndex { get { return worldIndex; } }
    public TILE_STATE GetState { get { return state; } }
    public ObjectOnTile GetConnectObj { get { return connectObj; } }

    public void SetLocalIndex(Vector2 index) { localIndex = index; }
    public void SetWorldIndex(Vector2 index) { worldIndex = index; }
    public void SetTileState(TILE_STATE tileState) { state = tileState; }

    public void SetParent(Tile parent)
    {
        parent.children.Add(this);
    }

    public List<Tile> GetChildren()
    {
        return children;
    }

    /// <summary>Null frees the cell.</summary>
    public void SetConnectObject(ObjectOnTile obj)
    {
        connectObj = obj;
        state = obj != null ? TILE_STATE.TILE_ON_OBJECT : TILE_STATE.TILE_NONE;
    }

    public void SetActiveConnectObject(bool active)
    {
        if (connectObj != null)
        {
            connectObj.gameObject.SetActive(active);
        }
    }

    public void DestroyConnectObject()
    {
        Destroy(connectObj.gameObject);
        SetConnectObject(null);
    }

    public void OnSelect()
    {
        ChangeColorDebug(selectColor);
    }

    public void DeSelect()
    {
        ChangeColorDebug(Color.white);
    }

    public void ChangeColorDebug(Color color)
    {
        GetComponent<Renderer>().material.color = color;
    }
}
