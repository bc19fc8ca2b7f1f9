using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects placed on the tile world, saved locally (JsonUtility, as ObjTileInfoSave): the
/// current placing, the last confirmed one that an undo goes back to, and the editor's own.
/// </summary>
public class SaveTileScene : SingletonTemplate<SaveTileScene>
{
    public const string PlayerTilePrefsKey = "ObjectTileInfo";
    public const string UndoTilePrefsKey = "ObjectTileInfoUndo";
    public const string EditTilePrefsKey = "ObjectTileInfoEdit";

    /// <summary>The server's tile save becomes both the current and the confirmed placing.</summary>
    public void SaveLocal(string tileJson)
    {
        PlayerPrefs.SetString(PlayerTilePrefsKey, tileJson);
        PlayerPrefs.SetString(UndoTilePrefsKey, tileJson);
    }

    public List<ObjTileInfo> LoadTileInfo()
    {
        return Load(PlayerTilePrefsKey);
    }

    public List<ObjTileInfo> UndoTileInfo()
    {
        return Load(UndoTilePrefsKey);
    }

    public List<ObjTileInfo> LoadEditTileInfo()
    {
        return Load(EditTilePrefsKey);
    }

    /// <summary>Saves the placing; a confirmed one is also what a later undo goes back to.</summary>
    public void SaveTileAll(Dictionary<int, ObjectOnTile> objects, bool confirmed)
    {
        string json = ToJson(objects);
        PlayerPrefs.SetString(PlayerTilePrefsKey, json);
        if (confirmed)
        {
            PlayerPrefs.SetString(UndoTilePrefsKey, json);
            WebManager.Instance.GAME_REQ_TILE_UPDATE(SingletonTemplate<PlayerInfo>.Instance.GetUuid, json, delegate (string result) { });
        }
    }

    public void SaveEditTileAll(Dictionary<int, ObjectOnTile> objects)
    {
        PlayerPrefs.SetString(EditTilePrefsKey, ToJson(objects));
    }

    private string ToJson(Dictionary<int, ObjectOnTile> objects)
    {
        ObjTileInfoSave saveData = new ObjTileInfoSave();
        foreach (ObjectOnTile obj in objects.Values)
        {
            saveData.ObjList.Add(new ObjTileInfo(obj.GetItemId, obj.GetItemUId, obj.GetItemZoneId, obj.GetItemZoneLv, obj.GetOnTileWorldIndex));
        }
        return JsonUtility.ToJson(saveData);
    }

    private List<ObjTileInfo> Load(string key)
    {
        ObjTileInfoSave loadData = JsonUtility.FromJson<ObjTileInfoSave>(PlayerPrefs.GetString(key));
        return loadData != null ? loadData.ObjList : new List<ObjTileInfo>();
    }
}
