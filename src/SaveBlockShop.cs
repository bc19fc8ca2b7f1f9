/*
 * Keeps the player's owned block objects in memory, both in a list and in a dictionary keyed by
 * unique id, and tracks which one is equipped. LoadBlockInfo rebuilds that state from JSON in
 * PlayerPrefs and should run before the lookups. SaveBlockInfo adds or updates one entry and then
 * calls SaveBlockAll. SaveBlockAll sends the whole list to the server and writes the same JSON
 * locally. The tile classes at the end are serializable records wrapped for JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveBlockShop : SingletonTemplate<SaveBlockShop>
{
    public ObjBlockInfo CurEquiped
    {
        get
        {
            return curEquipObj;
        }
    }
    List<ObjBlockInfo> loadedBlockObjList = new List<ObjBlockInfo>();
    ObjBlockInfo curEquipObj;
    Dictionary<int, ObjBlockInfo> dicBlockObj = new Dictionary<int, ObjBlockInfo>();
    public const string PlayerBlockPrefsKey = "ObjectBlockInfo";

    public void SaveBlockAll()
    {
        ObjBlockInfoSave saveData = new ObjBlockInfoSave();
        for (int i = 0; i < loadedBlockObjList.Count; i++)
        {
            // Copies only id, zone and equip flag into fresh objects, so the payload never holds
            // references to the live entries.
            ObjBlockInfo tmpInfo = new ObjBlockInfo(loadedBlockObjList[i].m_uniqueId, loadedBlockObjList[i].m_zoneId, loadedBlockObjList[i].m_equip);
            saveData.ObjList.Add(tmpInfo);
        }

        string saveStr = JsonUtility.ToJson(saveData);
        WebManager.Instance.GAME_REQ_BLOCK_UPDATE(SingletonTemplate<PlayerInfo>.Instance.GetUuid, saveStr, delegate (string result)
        {
            // The local copy is written only inside the callback, so PlayerPrefs changes only when
            // the web call invokes it.
            PlayerPrefs.SetString(PlayerBlockPrefsKey, saveStr);
        });
    }

    public void SaveServerToLocal(string json)
    {
        // Changes only the stored string. The in-memory list still reflects the previous load
        // until LoadBlockInfo runs again.
        ClearPlayerBlockSave();

        PlayerPrefs.SetString(PlayerBlockPrefsKey, json);
    }

    public void SaveBlockInfo(ObjBlockInfo obj)
    {
        SaveBlockInfo(obj.m_uniqueId, obj.m_zoneId, obj.m_equip);
    }
    public void SaveBlockInfo(int uniqueId, int zoneId, bool equip)
    {
        ObjBlockInfo tmpInfo = null;

        if (dicBlockObj.ContainsKey(uniqueId))
        {
            tmpInfo = dicBlockObj[uniqueId];
            tmpInfo.ChangeData(uniqueId, zoneId, equip);
        }
        else
        {
            tmpInfo = new ObjBlockInfo(uniqueId, zoneId, equip);
            loadedBlockObjList.Add(tmpInfo);

            dicBlockObj.Add(uniqueId, tmpInfo);
        }

        if (equip)
        {
            // Clears the flag on the previously equipped entry so at most one entry is marked as
            // equipped.
            if (curEquipObj != null && curEquipObj != tmpInfo)
                curEquipObj.m_equip = false;

            curEquipObj = tmpInfo;
        }

        SaveBlockAll();
    }
    public void ClearPlayerBlockSave()
    {
        PlayerPrefs.DeleteKey(PlayerBlockPrefsKey);
    }
    public bool HasItem(int uniqueId)
    {
        if (dicBlockObj.ContainsKey(uniqueId))
        {
            return true;
        }
        return false;
    }
    public ObjBlockInfo GetData(int uniqueId)
    {
        if (dicBlockObj.ContainsKey(uniqueId))
        {
            return dicBlockObj[uniqueId];
        }
        return null;
    }
    public void ClearLocalData()
    {
        PlayerPrefs.DeleteKey(PlayerBlockPrefsKey);
    }
    public List<ObjBlockInfo> LoadBlockInfo()
    {
        loadedBlockObjList.Clear();
        dicBlockObj.Clear();

        string json = PlayerPrefs.GetString(PlayerBlockPrefsKey);
        ObjBlockInfoSave loadData = JsonUtility.FromJson<ObjBlockInfoSave>(json);
        if (loadData != null)
            loadedBlockObjList = loadData.ObjList;

        if (loadedBlockObjList.Count == 0)
        {
            // If nothing was loaded, block 701 in zone 701 is added as equipped, and that also
            // triggers a server save.
            SaveBlockInfo(701, 701, true);
        }

        for (int i = 0; i < loadedBlockObjList.Count; i++)
        {
            // For a duplicate id, the first entry wins the dictionary slot, but both stay in the
            // list.
            if (dicBlockObj.ContainsKey(loadedBlockObjList[i].m_uniqueId) == false)
                dicBlockObj.Add(loadedBlockObjList[i].m_uniqueId, loadedBlockObjList[i]);
            if (loadedBlockObjList[i].m_equip == true)
            {
                // If several entries are flagged, the last one in list order becomes current.
                curEquipObj = loadedBlockObjList[i];
            }
        }

        return loadedBlockObjList;
    }
}

/// <summary>
/// Public fields are what JsonUtility serializes, and the properties give read-only access to them.
/// </summary>
[System.Serializable]
public class ObjTileInfo
{
    public ObjTileInfo(int itemId, int uniqueId, int zoneId, int zoneLv, Vector2 pos)
    {
        m_itemId = itemId;
        m_uniqueId = uniqueId;
        m_zoneId = zoneId;
        m_zoneLv = zoneLv;
        m_posVec2 = pos;
    }
    public int ItemId { get { return m_itemId; } }
    public int UniqueId { get { return m_uniqueId; } }
    public int ZoneId { get { return m_zoneId; } }
    public int ZoneLv { get { return m_zoneLv; } }
    public Vector2 PositionVec2 { get { return m_posVec2; } }
    public int m_itemId;
    public int m_uniqueId;
    public int m_zoneId;
    public int m_zoneLv;
    public Vector2 m_posVec2;


    public void ChangeData(int itemId, int uniqueId, int zoneId, int zoneLv, Vector2 pos)
    {
        m_itemId = itemId;
        m_uniqueId = uniqueId;
        m_zoneId = zoneId;
        m_zoneLv = zoneLv;
        m_posVec2 = pos;
    }
}

[System.Serializable]
public class ObjTileInfoSave
{
    /// <summary>
    /// JsonUtility needs an object at the root, so the list is wrapped in this class.
    /// </summary>
    public List<ObjTileInfo> ObjList = new List<ObjTileInfo>();
}
