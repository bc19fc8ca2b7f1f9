/*
 * Builds and manages a two-level grid of tiles and the objects placed on it. It also loads item,
 * map-preset and quest-preset tables, restores saved layouts, and runs the place, buy, cancel and
 * undo flow with the shop state. Init builds 25 coarse tiles, each split into 9 fine tiles, and
 * keeps only the fine layer visible. AddObject is the single place where an object is instantiated
 * and linked to the fine tiles under its footprint. Callers then register the result in the
 * UId-keyed dictionaries, which are what gets counted per zone, saved and rolled back. The data
 * tables must be loaded before any object is added, because AddObject returns null for an item id
 * it does not know.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileMgr : SingletonGameObject<TileMgr>
{
    /// <summary>
    /// Set only at the end of Init, so a second call returns at once and the grid and preset
    /// objects are never built twice.
    /// </summary>
    private bool bInit = false;

    #region 선언
    /// <summary>
    /// Recursion depth for MakeLevelTile: starting at 0 with an end of 2 produces exactly two tile
    /// levels, keyed 0 and 1 in dicTiles.
    /// </summary>
    public readonly int startLevel = 0;
    public readonly int endLevel = 2;

    /// <summary>
    /// Prefab cloned for every tile at both levels.
    /// </summary>
    public GameObject tileObj;
    /// <summary>
    /// Root of the grid: level-0 tiles are created under it, and AfterMakeTile moves every tile
    /// here. Its local x/y position is also added to object positions.
    /// </summary>
    public GameObject tileParentObj;
    /// <summary>
    /// Parent of every object created by AddObject and AddQuestObject.
    /// </summary>
    public GameObject tileObjectParentObj;
    public GameObject tileQuestObjectParentObj;

    public int CurSelectUID;
    public int CurSelectZoneID;
    /// <summary>
    /// CurSelectQuestIdx holds this value when no quest map preset is shown, so SetQuestMapPreset
    /// and HideQuestMapPreset skip removal in that case.
    /// </summary>
    public const int QUEST_ID_RESET_VALUE = 0;

    /// <summary>
    /// Key 0 holds the 25 coarse tiles from the 5x5 layout; key 1 holds the 225 fine tiles, 9 per
    /// coarse tile.
    /// </summary>
    Dictionary<int, List<Tile>> dicTiles = new Dictionary<int, List<Tile>>();

    /// <summary>
    /// Objects on the map by UId. Zone counts, saving, undo and the lock and layer helpers all read
    /// this, while AddObject itself never adds to it.
    /// </summary>
    Dictionary<int, ObjectOnTile> dicObjectOnTiles = new Dictionary<int, ObjectOnTile>();
    /// <summary>
    /// MapPreset rows by UId. A repeated UId keeps its first row.
    /// </summary>
    Dictionary<int, MapPresetData> dicPreset = new Dictionary<int, MapPresetData>();
    /// <summary>
    /// Zone id to preset UIds in MapPreset row order. That order decides which preset is built next
    /// and which one GetCurLv reads.
    /// </summary>
    Dictionary<int, List<int>> dicZoneId = new Dictionary<int, List<int>>();

    /// <summary>
    /// Quest preset rows grouped by their Zone_id; SetQuestMapPreset and HideQuestMapPreset index
    /// this by the quest map index.
    /// </summary>
    Dictionary<int, List<QuestMapPresetData>> dicQuestPreset = new Dictionary<int, List<QuestMapPresetData>>();
    /// <summary>
    /// Quest objects currently shown, by UId. They are never linked to tiles, so tile-based
    /// clearing does not reach them.
    /// </summary>
    Dictionary<int, ObjectOnTile> dicQuestObjectOnTiles = new Dictionary<int, ObjectOnTile>();

    /// <summary>
    /// Objects built from Pre_make rows; UndoCommand never removes a UId found here.
    /// </summary>
    Dictionary<int, ObjectOnTile> dicFirstObjectOnTiles = new Dictionary<int, ObjectOnTile>();

    /// <summary>
    /// Object whose outline was last switched on; it keeps its value when SetLastSelectObj gets
    /// null.
    /// </summary>
    ObjectOnTile lastSelectObj;
    [HideInInspector]
    public ObjectOnTile curMakingObj;

    /// <summary>
    /// TileInfo rows by item id. AddObject and the make methods need an entry here for every item
    /// they build.
    /// </summary>
    Dictionary<int, TileInfoData> dicObjDataInfo = new Dictionary<int, TileInfoData>();
    TileInfo tileInfoScript;
    
    /// <summary>
    /// Local offsets of a 3x3 block, listed row by row from z = +1 down to z = -1 and left to
    /// right; it is parallel to tileIndexArray3x3.
    /// </summary>
    Vector3[] vectorTileArray3x3 = new Vector3[]{
        new Vector3(-1f,0,1),new Vector3(0,0,1),new Vector3(1,0,1),
        new Vector3(-1,0,0),new Vector3(0,0,0),new Vector3(1,0,0),
        new Vector3(-1,0,-1),new Vector3(0,0,-1),new Vector3(1,0,-1)
    };

    /// <summary>
    /// Grid indices matching vectorTileArray3x3 entry for entry, with y taking the place of z.
    /// </summary>
    Vector2[] tileIndexArray3x3 = new Vector2[]{
        new Vector2(-1f,1),new Vector2(0,1),new Vector2(1,1),
        new Vector2(-1,0),new Vector2(0,0),new Vector2(1,0),
        new Vector2(-1,-1),new Vector2(0,-1),new Vector2(1,-1)
    };

    /// <summary>
    /// Local offsets of the 5x5 coarse layer in the same row order, parallel to tileIndexArray5x5;
    /// it is used for level 0 only.
    /// </summary>
    Vector3[] vectorTileArray5x5 = new Vector3[]{
        new Vector3(-2f,0,2),new Vector3(-1,0,2),new Vector3(0,0,2),new Vector3(1,0,2),new Vector3(2,0,2),
        new Vector3(-2,0,1),new Vector3(-1,0,1),new Vector3(0,0,1),new Vector3(1,0,1),new Vector3(2,0,1),
        new Vector3(-2,0,0),new Vector3(-1,0,0),new Vector3(0,0,0),new Vector3(1,0,0),new Vector3(2,0,0),
        new Vector3(-2,0,-1),new Vector3(-1,0,-1),new Vector3(0,0,-1),new Vector3(1,0,-1),new Vector3(2,0,-1),
        new Vector3(-2,0,-2),new Vector3(-1,0,-2),new Vector3(0,0,-2),new Vector3(1,0,-2),new Vector3(2,0,-2)
    };

    /// <summary>
    /// Coarse tile indices from -2 to 2; MakeLevelTile multiplies these by 3 to get the centre of
    /// each 3x3 block of fine tiles.
    /// </summary>
    Vector2[] tileIndexArray5x5 = new Vector2[]{
        new Vector2(-2f,2),new Vector2(-1,2),new Vector2(0,2),new Vector2(1,2),new Vector2(2,2),
        new Vector2(-2,1),new Vector2(-1,1),new Vector2(0,1),new Vector2(1,1),new Vector2(2,1),
        new Vector2(-2,0),new Vector2(-1,0),new Vector2(0,0),new Vector2(1,0),new Vector2(2,0),
        new Vector2(-2,-1),new Vector2(-1,-1),new Vector2(0,-1),new Vector2(1,-1),new Vector2(2,-1),
        new Vector2(-2,-2),new Vector2(-1,-2),new Vector2(0,-2),new Vector2(1,-2),new Vector2(2,-2)
    };
    #endregion

    /// <summary>
    /// Returns the live dictionary, so changes made by callers act directly on the manager's state.
    /// </summary>
    public Dictionary<int, ObjectOnTile> DicObjects
    {
        get { return dicObjectOnTiles; }
    }

    public Dictionary<int, ObjectOnTile> DicQuestObjects
    {
        get { return dicQuestObjectOnTiles; }
    }

    public Dictionary<int, ObjectOnTile> DicFirstPresetObjects
    {
        get { return dicFirstObjectOnTiles; }
    }

    public ObjectOnTile LastSelectObj
    {
        get { return lastSelectObj; }
    }

    // Use this for initialization
    void Start()
    {
        // In game the scene starts without this call, so another component has to call Init there.
        if (!UnityScene.IsInGame) Init();
    }

    // 저장된 오브젝트 불러오기
    void LoadObjFromLocal()
    {
        // Skips UIds that are already registered. Because Init loads Pre_make objects first, a
        // saved entry with a preset's UId keeps the preset instance and is not rebuilt.
        List<ObjTileInfo> saveInfo = SaveTileScene.Instance.LoadTileInfo(); 
        for(int i=0;i<saveInfo.Count; i++)
        {
            if (dicObjectOnTiles.ContainsKey(saveInfo[i].UniqueId)) continue;
            //build
            GameObject obj = AddObject(saveInfo[i].UniqueId, saveInfo[i].ItemId, saveInfo[i].PositionVec2, null, 1, saveInfo[i].ZoneId, saveInfo[i].ZoneLv); 
            dicObjectOnTiles.Add(saveInfo[i].UniqueId, obj.GetComponent<ObjectOnTile>());
        }
    }

    /// <summary>
    /// Rolls the placed set back to the undo snapshot. It keeps objects whose UId is in the
    /// snapshot or is a Pre_make preset, destroys every other object, then builds any snapshot
    /// entry that is missing. Every object handled ends up on the in-game-only camera layer.
    /// </summary>
    void UndoCommand()
    {
        List<ObjTileInfo> saveInfo = SaveTileScene.Instance.UndoTileInfo();
        // Removals are collected first because removing from dicObjectOnTiles while its Values are
        // being enumerated would throw.
        List<ObjectOnTile> destroyObjList = new List<ObjectOnTile>();
        foreach (ObjectOnTile placedObj in dicObjectOnTiles.Values)
        {
            UnityUtil.SetLayerRecursively(placedObj.gameObject, (int)LAYER.ONLY_INGAME_CAMERA);
            bool canEnable = false;
            for (int i = 0; i < saveInfo.Count; i++)
            {
                if (placedObj.GetItemUId == saveInfo[i].UniqueId)
                {
                    canEnable = true;
                }
            }
            if (dicFirstObjectOnTiles.ContainsKey(placedObj.GetItemUId)) canEnable = true;
            if (!canEnable) // if not there
            {
                destroyObjList.Add(placedObj);
            }   
        }
        for(int i=0;i< destroyObjList.Count;i++)
        {
            // Unlinks the tiles before the destroy so no tile keeps pointing at a destroyed
            // object.
            dicObjectOnTiles[destroyObjList[i].GetItemUId].ClearConnectTile();
            dicObjectOnTiles.Remove(destroyObjList[i].GetItemUId);
            Destroy(destroyObjList[i].gameObject);
        }
        destroyObjList.Clear();

        for (int i = 0; i < saveInfo.Count; i++)
        {
            if (dicObjectOnTiles.ContainsKey(saveInfo[i].UniqueId)) continue;
            //build
            GameObject obj = AddObject(saveInfo[i].UniqueId, saveInfo[i].ItemId, saveInfo[i].PositionVec2, null, 1, saveInfo[i].ZoneId, saveInfo[i].ZoneLv);
            dicObjectOnTiles.Add(saveInfo[i].UniqueId, obj.GetComponent<ObjectOnTile>());
            UnityUtil.SetLayerRecursively(obj, (int)LAYER.ONLY_INGAME_CAMERA);
        }
    }

    /// <summary>
    /// Unlike LoadObjFromLocal, every entry is built even when its UId is already registered; such
    /// a duplicate stays in the scene under its UId name but is not added to the dictionary. Zone
    /// level is left at AddObject's default of 1.
    /// </summary>
    public void LoadObjFromEditMode()
    {
        List<ObjTileInfo> saveInfo = SaveTileScene.Instance.LoadEditTileInfo();
        for (int i = 0; i < saveInfo.Count; i++)
        {
            //build
            GameObject obj = AddObject(saveInfo[i].UniqueId, saveInfo[i].ItemId, saveInfo[i].PositionVec2, null, 1, saveInfo[i].ZoneId);
            obj.name = saveInfo[i].UniqueId.ToString();
            if (!dicObjectOnTiles.ContainsKey(saveInfo[i].UniqueId))
            {
                dicObjectOnTiles.Add(saveInfo[i].UniqueId, obj.GetComponent<ObjectOnTile>());
            }
        }
    }

    /// <summary>
    /// Order matters here. Tiles must exist before objects can link to them, TileInfo must load
    /// before any AddObject, and presets must load before the saved layout, so saved duplicates of
    /// preset UIds are skipped. The object loaded last is the one that stays.
    /// </summary>
    public void Init(GameObject _objectParent = null)
    {
        if (bInit) return;

        MakeLevelTile(tileObj, tileParentObj, startLevel);
        // Reparenting fine tiles to the root before hiding level 0 keeps them visible, since
        // disabling a parent in Unity would also disable its children.
        AfterMakeTile();
        SetActiveTiles(0, false);
        SetActiveTiles(1, true);

        LoadScript();
        LoadPresetScript();
        LoadQuestMapPresetScript();
        LoadGroundObject();

        if (GameSceneChanger.CurUISceneState != CheckUISceneState.EDITOR)
        {
            LoadObjFromLocal();
            // Outside the editor, objects start locked against dragging and the fine tile layer is
            // hidden again.
            SetInGameMode();
        }
        else
        {
        }

        // 타일 왼쪽 끝에 평지 그라운드가 표시되는 현상으로 인하여 추가 수정 작업
        DestroyMiddleObj();

        bInit = true;
    }

    /// <summary>
    /// Removes the pending object only when it sits at anchor (-1,1), the spot MakeObjectToMiddle
    /// uses for items wider than one cell. Objects in other places are left alone, and curMakingObj
    /// keeps its reference.
    /// </summary>
    public void DestroyMiddleObj()
    {
        // 만들고 있던 타일 오브젝트를 없애줍니다.
        if (curMakingObj != null)
        {

            if (curMakingObj.GetOnTileWorldIndex.x == -1
                && curMakingObj.GetOnTileWorldIndex.y == 1)
            {
                curMakingObj.ClearConnectTile();
                dicObjectOnTiles.Remove(curMakingObj.GetItemUId);
                Destroy(curMakingObj.gameObject);
            }

        }
    }

    public void UnSelectObj()
    {
        if(lastSelectObj != null)
        {
            lastSelectObj.SetOutLineObj(false);
        }
    }

    /// <summary>
    /// Always clears the previous outline first. A null obj then leaves nothing outlined, though
    /// lastSelectObj still refers to the old object.
    /// </summary>
    public void SetLastSelectObj(ObjectOnTile obj, bool outline)
    {
        UnSelectObj();

        if(obj != null)
        {
            lastSelectObj = obj;
            lastSelectObj.SetOutLineObj(outline);
        }
    }

    #region 타일 체크 부분
    /// <summary>
    /// Counts how many of the zone's preset UIds are currently registered. Example: a zone with
    /// UIds {10, 11, 12} where only 10 and 12 are placed gives 2. An unknown zone gives 0.
    /// </summary>
    public int GetCurMakeCnt(int zoneId)
    {
        int cnt = 0;
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];

            for(int i=0;i< ids.Count;i++)
            {
                int UId = ids[i];
                if (dicObjectOnTiles.ContainsKey(UId))
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Returns the zone level of the first registered UId in preset order, or -1 when the zone is
    /// unknown or none of its presets is placed.
    /// </summary>
    public int GetCurLv(int zoneId)
    {
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];

            for (int i = 0; i < ids.Count; i++)
            {
                int UId = ids[i];
                if (dicObjectOnTiles.ContainsKey(UId))
                {
                    return dicObjectOnTiles[UId].GetItemZoneLv;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Compares placed presets with the preset total. An unknown zone gives 0 &gt;= 0 and so counts
    /// as full.
    /// </summary>
    public bool IsMax(int zoneId)
    {
        if (SingletonGameObject<TileMgr>.Instance.GetCurMakeCnt(zoneId) >= SingletonGameObject<TileMgr>.Instance.GetMaxCnt(zoneId))
        {
            return true;
        }
        return false;
    }

    public int GetMaxCnt(int zoneId)
    {
        int cnt = 0;
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];
            cnt = ids.Count;            
        }
        return cnt;
    }

    /// <summary>
    /// Returns the UId at position makeCnt in the zone's preset list, whether or not it is placed,
    /// or int.MinValue when the zone or position does not exist.
    /// </summary>
    public int GetItemUIdByZoneId(int zoneId, int makeCnt = 0)
    {
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];
            if(ids.Count > makeCnt)
            {
                return ids[makeCnt];
            }
        }
        return int.MinValue;
    }

    /// <summary>
    /// Reads the first preset UId through the dictionary indexer, so that preset must already be
    /// registered.
    /// </summary>
    public ObjectOnTile GetObjectByZoneId(int zoneId)
    {
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];
            if (ids.Count > 0)
            {
                return dicObjectOnTiles[ids[0]];
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the first unplaced preset of the zone, in list order.
    /// </summary>
    public void MakeObjectByZoneId(int zoneId,int _itemId=-1)
    {
        // Set before the zone check, so an unknown zone still changes the selection.
        CurSelectZoneID = zoneId;
        if (!dicZoneId.ContainsKey(zoneId)) return;

        Vector2 pos = Vector2.zero;
        Vector2 scale = Vector2.zero;

        // Next preset UId in list order that is not yet registered. The new object is not
        // registered here; that happens in BuyConfirm, so until then repeat calls pick the same
        // UId.
        int itemUId = GetUIdByZoneId(zoneId);
        int itemId = 0;
        if (dicPreset.ContainsKey(itemUId))
        {
            itemId = dicPreset[itemUId].Id;
        }
        else
        { 
        }
        pos = new Vector2(dicPreset[itemUId].Position_x, dicPreset[itemUId].Position_y);
        scale = new Vector2(dicObjDataInfo[itemId].Size_x, dicObjDataInfo[itemId].Size_y);
        // The preset's position is used as the footprint anchor; AddObject clears or hides
        // whatever already sits under it.
        GameObject newObject = AddObject(itemUId, itemId, pos, null, 1, zoneId);

        CurSelectZoneID = zoneId;
        CurSelectUID = itemUId;
        curMakingObj = newObject.GetComponent<ObjectOnTile>();
        curMakingObj.ChangeAlphaObj();


        if (newObject.GetComponent<DragObject>() != null)
        {
            // The preset has a fixed place, so dragging stays off for this preview.
            newObject.GetComponent<DragObject>().enabled = false;
        }
        // The camera frames the preview from its grid position and its footprint size.
        SingletonGameObject<InGameManager>.Instance.LookupCamera.LookupTile(newObject.transform, pos.x, pos.y,scale.x, scale.y);
    }

    void CastRay()
    {
        GameObject hitObject = null;
        RaycastHit[] hits;
        Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        hits = Physics.RaycastAll(ray);

        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                hitObject = hits[i].collider.gameObject;
                if (hitObject != null)
                {
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Plays the build animation and then runs action, without the purchase or save that BuyConfirm
    /// does.
    /// </summary>
    public void StartMakeObject(ObjectOnTile obj, int zoneId, System.Action action)
    {
        StartCoroutine(MakeNextObject(obj, zoneId, action));
    }

    /// <summary>
    /// Registers the object, charges the purchase for the selected zone and saves the whole layout
    /// before the animation runs, so the save includes the new object.
    /// </summary>
    public void BuyConfirm(int UID, ObjectOnTile obj)
    {
        if (!dicObjectOnTiles.ContainsKey(UID) && obj.GetComponent<ObjectOnTile>() != null)
        { 
            dicObjectOnTiles.Add(UID, obj.GetComponent<ObjectOnTile>());
        }
        else
        {
        }

        // Copied into a local because the callback runs about half a second later, and
        // MakeObjectByZoneId inside it changes CurSelectZoneID.
        int itemZoneId = CurSelectZoneID;
        ShopState.Instance.SetCurBuyUID(UID);
        ShopState.Instance.BuyItem(itemZoneId);

        SaveTileScene.Instance.SaveTileAll(dicObjectOnTiles, true);

        StartCoroutine(MakeNextObject(obj, itemZoneId, () =>
        {
            ShopBuyConfirmWnd popupSimple = ShowUI.InstantiateUI<ShopBuyConfirmWnd>("ShopBuyConfirmWnd");
            popupSimple.Show();

            // After a purchase: if the zone can still be bought, the next preset is shown as a
            // preview. If the zone is full and can be upgraded, the pending reference is cleared.
            // If it is not full, the next preset is built anyway. Otherwise curMakingObj is left
            // as it is.
            if (ShopState.Instance.CanBuyItem(itemZoneId))
            {
                ShopState.Instance.SetState(BUY_OBJECT_STATE.BUY_OBJECT_SELECT);
                MakeObjectByZoneId(itemZoneId);
            }
            else if (IsMax(itemZoneId) && ShopState.Instance.CanUpgradeItem(itemZoneId))
            {
                curMakingObj = null;
            }
            else if (!IsMax(itemZoneId))
            {
                ShopState.Instance.SetState(BUY_OBJECT_STATE.BUY_OBJECT_SELECT);
                MakeObjectByZoneId(itemZoneId);
            }
            else
            {
            }
        }));
    }

    /// <summary>
    /// Plays the placement effect on obj and then invokes afterMakeFunc directly, so callers must
    /// pass a non-null action.
    /// </summary>
    public IEnumerator MakeNextObject(ObjectOnTile obj, int itemZoneId, System.Action afterMakeFunc)
    {
        ShopBuyConfirmWnd popupSimple = ShowUI.InstantiateUI<ShopBuyConfirmWnd>("ShopBuyConfirmWnd");
        popupSimple.Hide();

        SingletonGameObject<ParticleMgr>.Instance.StartParticleUpgradeAni(obj.transform.position);

        obj.ChangeNonAlphaObj();

        // LeanTween.reset cancels all running tweens, not just ones on obj, before the grow
        // animation starts.
        LeanTween.reset();
        // Grows the object from zero to (1, 2, 1), the same base scale AddObject gives every
        // object.
        LeanTween.scale(obj.gameObject, new Vector3(1, 2f, 1), 0.3f).setFrom(new Vector3(0,0,0));

        // Waits 0.5 seconds, longer than the 0.3-second tween, so the scale has settled before the
        // particles stop and the callback runs.
        yield return new WaitForSeconds(0.5f);
        SingletonGameObject<ParticleMgr>.Instance.StopPlusParticlePosition();

        afterMakeFunc();
    }

    /// <summary>
    /// Removes the unbought preview, rolls the layout back to the undo snapshot, then saves. The
    /// order means the save reflects the rolled-back set.
    /// </summary>
    public void BuyCancel()
    {
        if(curMakingObj != null)
        {
            curMakingObj.ClearConnectTile();
            Destroy(curMakingObj.gameObject);
        }
        curMakingObj = null;
        UndoCommand();
        SaveTileScene.Instance.SaveTileAll(dicObjectOnTiles, false);
    }

    #region 타일 체크 부분
    /// <summary>
    /// True while at least one of the zone's preset UIds is not yet registered; false for an
    /// unknown zone.
    /// </summary>
    public bool CanMakeObj(int zoneId)
    {

        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];

            for (int i = 0; i < ids.Count; i++)
            {
                int UId = ids[i];
                if (!dicObjectOnTiles.ContainsKey(UId))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first unregistered preset UId in MapPreset order, or int.MinValue when the zone
    /// is unknown or all of its presets are placed.
    /// </summary>
    public int GetUIdByZoneId(int zoneId)
    {
        if (dicZoneId.ContainsKey(zoneId))
        {
            List<int> ids = dicZoneId[zoneId];

            for (int i = 0; i < ids.Count; i++)
            {
                int UId = ids[i];
                if (!dicObjectOnTiles.ContainsKey(UId))
                {
                    return UId;
                }
            }
        }
        return int.MinValue;
    }

    /// <summary>
    /// Creates a draggable object with a fresh UId near the grid centre and registers it at once.
    /// Items wider than one cell are anchored at (-1,1), so a 3x3 footprint covers x -1..1 and y
    /// 1..-1 around the origin. Others go to (0,0).
    /// </summary>
    public GameObject MakeObjectToMiddle(int itemId)
    {
        // Any earlier object left at the middle anchor is removed first, so repeated calls do not
        // stack objects there.
        DestroyMiddleObj();

        Vector2 vPos = Vector2.zero;
        if(dicObjDataInfo.ContainsKey(itemId) && dicObjDataInfo[itemId].Size_x > 1)
        {
            vPos = new Vector2(-1, 1);
        }

        int UID = UnityUtil.MakeIntUID();
        // The item must exist in TileInfo, because its zone id is read through the indexer here
        // and below.
        GameObject newObject = AddObject(UID, itemId, vPos, null, 1, dicObjDataInfo[itemId].Zone_id);
        newObject.GetComponent<ObjectOnTile>().GetDragObject.SetEnable();
        curMakingObj = newObject.GetComponent<ObjectOnTile>();

        CurSelectZoneID = dicObjDataInfo[itemId].Zone_id;
        // The new UId becomes the shop's current purchase, and the shop enters selection state.
        ShopState.Instance.SetCurBuyUID(UID);
        ShopState.Instance.SetState(BUY_OBJECT_STATE.BUY_OBJECT_SELECT);
        if (!dicObjectOnTiles.ContainsKey(UID) && newObject != null)
        {
            dicObjectOnTiles.Add(UID, newObject.GetComponent<ObjectOnTile>());
        }
        else
        {
        }

        return newObject;
    }

    /// <summary>
    /// Same as MakeObjectToMiddle but anchored at pos, and nothing already at that spot is removed
    /// first.
    /// </summary>
    public GameObject MakeObjectToPos(int itemId, Vector2 pos)
    {

        int UID = UnityUtil.MakeIntUID();
        GameObject newObject = AddObject(UID, itemId, pos, null, 1, dicObjDataInfo[itemId].Zone_id);
        newObject.GetComponent<ObjectOnTile>().GetDragObject.SetEnable();
        curMakingObj = newObject.GetComponent<ObjectOnTile>();

        CurSelectZoneID = dicObjDataInfo[itemId].Zone_id;
        ShopState.Instance.SetCurBuyUID(UID);
        ShopState.Instance.SetState(BUY_OBJECT_STATE.BUY_OBJECT_SELECT);
        if (!dicObjectOnTiles.ContainsKey(UID) && newObject != null)
        {
            dicObjectOnTiles.Add(UID, newObject.GetComponent<ObjectOnTile>());
        }
        else
        {
        }

        return newObject;
    }

    public void Undo()
    {
    }

    /// <summary>
    /// Turns dragging off for every registered object that has a DragObject.
    /// </summary>
    public void LockFieldObjects()
    {
        foreach (KeyValuePair<int, ObjectOnTile> obj in dicObjectOnTiles)
        {
            if (obj.Value.GetDragObject != null)
            {
                obj.Value.GetDragObject.SetDisable();
            }
        }
    }
    /// <summary>
    /// Turns dragging back on for every registered object that has a DragObject.
    /// </summary>
    public void UnLockFieldObjects()
    {
        foreach (KeyValuePair<int, ObjectOnTile> obj in dicObjectOnTiles)
        {
            if (obj.Value.GetDragObject != null)
            {
                obj.Value.GetDragObject.SetEnable();
            }
        }
    }

    /// <summary>
    /// Moves every registered object to the layer for all cameras; SetEditMode uses this.
    /// </summary>
    public void SetDragableObjects()
    {
        foreach (ObjectOnTile obj in dicObjectOnTiles.Values)
        {
            if (obj != null)
            {
                UnityUtil.SetLayerRecursively(obj.gameObject, (int)LAYER.ALL_CAMERA);
            }
        }
    }

    /// <summary>
    /// Hides placed objects by moving them to another layer; they stay active and registered.
    /// </summary>
    public void HideOnlyTileObject()
    {
        foreach (ObjectOnTile obj in dicObjectOnTiles.Values)
        {
            if (obj != null)
            {
                UnityUtil.SetLayerRecursively(obj.gameObject, (int)LAYER.LAYER_UI3_7);
            }
        }
    }

    /// <summary>
    /// Moves objects back to the in-game-only layer, skipping any whose ObjectActive is false, such
    /// as objects hidden under a same-zone replacement.
    /// </summary>
    public void ShowOnlyTileObject()
    {
        foreach (ObjectOnTile obj in dicObjectOnTiles.Values)
        {
            if (obj != null && obj.ObjectActive)
            {
                UnityUtil.SetLayerRecursively(obj.gameObject, (int)LAYER.ONLY_INGAME_CAMERA);
            }
        }
    }

    /// <summary>
    /// In-game view: objects cannot be dragged, the fine tile layer is hidden, and the shop state
    /// is reset.
    /// </summary>
    public void SetInGameMode()
    {
        LockFieldObjects();
        SetActiveTiles(1, false);
        ShopState.Instance.SetState(BUY_OBJECT_STATE.STATE_RESET);
    }

    /// <summary>
    /// Shows the fine tile layer but keeps objects locked, unlike SetEditMode.
    /// </summary>
    public void ShowTile()
    {
        LockFieldObjects();
        SetActiveTiles(1, true);
    }
    /// <summary>
    /// Edit view: tiles are shown, every object can be dragged, and all objects move to the layer
    /// for all cameras.
    /// </summary>
    public void SetEditMode()
    {
        SetActiveTiles(1, true);
        UnLockFieldObjects();
        SetDragableObjects();
    }
    #endregion

    #region Scriptble Data
    void LoadScript()
    {
        // Entries are merged without clearing, and a repeated Id keeps the last row read.
        tileInfoScript = Resources.Load<TileInfo>("Data/TileInfo");

        for (int i = 0; i < tileInfoScript.dataArray.Length; i++)
        {
            if (!dicObjDataInfo.ContainsKey(tileInfoScript.dataArray[i].Id))
            {
                dicObjDataInfo.Add(tileInfoScript.dataArray[i].Id, tileInfoScript.dataArray[i]);
            }
            else
            {
                dicObjDataInfo[tileInfoScript.dataArray[i].Id] = tileInfoScript.dataArray[i];
            }
        }
    }

    /// <summary>
    /// Rebuilds the zone lists and preset table from scratch. Each row adds its UId to its zone's
    /// list in row order, so a UId listed twice in a zone would count twice.
    /// </summary>
    void LoadPresetScript()
    {
        MapPreset scriptObj = Resources.Load<MapPreset>("Data/MapPreset");

        dicZoneId.Clear();
        dicPreset.Clear();

        for (int i = 0; i < scriptObj.dataArray.Length; i++)
        {
            if (!dicZoneId.ContainsKey(scriptObj.dataArray[i].Zone_id))
            {
                List<int> newIds = new List<int>();
                newIds.Add(scriptObj.dataArray[i].Uid);
                dicZoneId.Add(scriptObj.dataArray[i].Zone_id, newIds);
            }
            else
            {
                dicZoneId[scriptObj.dataArray[i].Zone_id].Add(scriptObj.dataArray[i].Uid);
            }

            if (!dicPreset.ContainsKey(scriptObj.dataArray[i].Uid))
            {
                dicPreset.Add(scriptObj.dataArray[i].Uid, scriptObj.dataArray[i]);
            }
        }       
    }

    // 땅 오브젝트 처리
    void LoadGroundObject()
    {
        // Every Pre_make row is built at its preset position and registered both as placed and as
        // a first-preset object, which keeps it through UndoCommand.
        MapPreset scriptObj = Resources.Load<MapPreset>("Data/MapPreset");
        for (int i = 0; i < scriptObj.dataArray.Length; i++)
        {
            if (scriptObj.dataArray[i].Pre_make == true)
            {
                var obj = SingletonGameObject<TileMgr>.Instance.AddObject(
                    scriptObj.dataArray[i].Uid
                    , scriptObj.dataArray[i].Id
                    , new Vector2(scriptObj.dataArray[i].Position_x, scriptObj.dataArray[i].Position_y)
                    , null
                    , 1
                    , scriptObj.dataArray[i].Zone_id);
                ObjectOnTile placedObj = obj.GetComponent<ObjectOnTile>();
                if (!dicObjectOnTiles.ContainsKey(placedObj.GetItemUId))
                {
                    dicObjectOnTiles.Add(placedObj.GetItemUId, placedObj);
                }
                if (!dicFirstObjectOnTiles.ContainsKey(placedObj.GetItemUId))
                {
                    dicFirstObjectOnTiles.Add(placedObj.GetItemUId, placedObj);
                }
            }
        }
    }

    /// <summary>
    /// Groups quest preset rows by Zone_id in row order, replacing any earlier grouping.
    /// </summary>
    public void LoadQuestMapPresetScript()
    {
        QuestMapPreset scriptObj = Resources.Load<QuestMapPreset>("Data/QuestMapPreset");

        dicQuestPreset.Clear();

        for (int i = 0; i < scriptObj.dataArray.Length; i++)
        {
            if (!dicQuestPreset.ContainsKey(scriptObj.dataArray[i].Zone_id))
            {
                List<QuestMapPresetData> newPresets = new List<QuestMapPresetData>();
                newPresets.Add(scriptObj.dataArray[i]);
                dicQuestPreset.Add(scriptObj.dataArray[i].Zone_id, newPresets);
            }
            else
            {
                dicQuestPreset[scriptObj.dataArray[i].Zone_id].Add(scriptObj.dataArray[i]);
            }
        }
    }

    /// <summary>
    /// Swaps the shown quest preset. It returns false when mapIndex is already shown. Otherwise it
    /// removes the current set's objects, builds and registers the new set, records mapIndex as
    /// current and calls finishFunc.
    /// </summary>
    public bool SetQuestMapPreset(int mapIndex, System.Action finishFunc = null)
    {
        if (QuestManager.GetInstance().CurSelectQuestIdx == mapIndex) return false;


        if (QuestManager.GetInstance().CurSelectQuestIdx != QUEST_ID_RESET_VALUE)
        {
            List<QuestMapPresetData> presetList = dicQuestPreset[QuestManager.GetInstance().CurSelectQuestIdx];
            for (int i = 0; i < presetList.Count; i++)
            {
                RemoveQuestObject(presetList[i].Uid, 1);
            }
        }

        if (!dicQuestPreset.ContainsKey(mapIndex))
        {
        }

        // mapIndex must be a key of dicQuestPreset, since it is read through the indexer.
        List<QuestMapPresetData> curPresetList = dicQuestPreset[mapIndex];
        for (int i = 0; i < curPresetList.Count; i++)
        {
            GameObject newObject = AddQuestObject(
                curPresetList[i].Uid,
                curPresetList[i].Id,
                new Vector2(curPresetList[i].Position_x, curPresetList[i].Position_y),
                null,
                1,
                curPresetList[i]);

            if (!dicQuestObjectOnTiles.ContainsKey(curPresetList[i].Uid))
            {
                dicQuestObjectOnTiles.Add(curPresetList[i].Uid, newObject.GetComponent<ObjectOnTile>());
            }
        }

        // Recorded only after the objects are built, so the next call removes exactly this set.
        QuestManager.GetInstance().CurSelectQuestIdx = mapIndex;

        if (finishFunc != null) finishFunc();
        return true;
    }

    /// <summary>
    /// Removes the shown quest objects and marks no quest as shown. It does nothing when none is
    /// shown.
    /// </summary>
    public void HideQuestMapPreset()
    {
        if (QuestManager.GetInstance().CurSelectQuestIdx == QUEST_ID_RESET_VALUE) return;

        if (!dicQuestPreset.ContainsKey(QuestManager.GetInstance().CurSelectQuestIdx))
        {
        }

        // 퀘스트 상호작용 오브젝트 삭제
        List<QuestMapPresetData> presetList = dicQuestPreset[QuestManager.GetInstance().CurSelectQuestIdx];
        for (int i = 0; i < presetList.Count; i++)
        {
            RemoveQuestObject(presetList[i].Uid, 1);
        }

        QuestManager.GetInstance().CurSelectQuestIdx = QUEST_ID_RESET_VALUE;
    }
    #endregion

    #region 타일 오브젝트들은 ObjectOnTile에 저장된 터치 좌표임. 
    // 즉 [ -3(가상 인덱스), -3(가상 인덱스) ] 3칸 차이가 나는 것임.
    public TileInfoData GetTileObjectData(int id)
    {
        if (dicObjDataInfo.ContainsKey(id))
        {
            return dicObjDataInfo[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the live table; changes made by callers affect every later AddObject.
    /// </summary>
    public Dictionary<int, TileInfoData> GetAllTileObject()
    {
        return dicObjDataInfo;
    }

    /// <summary>
    /// Moves every tile to the root. A fine tile then no longer depends on its coarse tile being
    /// active, and it keeps its world position.
    /// </summary>
    void AfterMakeTile()
    {
        foreach(int key in dicTiles.Keys)
        {
            List<Tile> tileList = dicTiles[key];
            for (int i = 0; i < tileList.Count; i++)
            {
                tileList[i].transform.parent = tileParentObj.transform;
            }
        }
    }

    /// <summary>
    /// Recursively builds the tile tree: at level 0 it lays 25 tiles from the 5x5 arrays and calls
    /// itself under each one; at level 1 it lays 9 tiles from the 3x3 arrays under that parent; it
    /// returns at level 2. A fine tile's world index is parent index * 3 + local index, so parent
    /// (1,-2) with child (-1,1) gives (2,-5), and fine indices span -7..7 on both axes.
    /// </summary>
    void MakeLevelTile(GameObject makeObj, GameObject parentObj, int level)
    {
        Vector3[] vTileArray = null;
        Vector2[] vIndexArray = null;
        if (level < endLevel)
        {
            if (!dicTiles.ContainsKey(level))
            {
                dicTiles.Add(level, new List<Tile>());
            }
            // Incrementing before building means the list filled below is dicTiles[level - 1],
            // matching the level the call was made with.
            level++;
        }
        else return;


        if (level == 1)
        {
            vTileArray = vectorTileArray5x5;
            vIndexArray = tileIndexArray5x5;
        }
        else if (level > 1)
        {
            vTileArray = vectorTileArray3x3;
            vIndexArray = tileIndexArray3x3;
        }

        for (int i = 0; i < vTileArray.Length; i++)
        {
            GameObject obj = Instantiate(makeObj, parentObj.transform);
            obj.transform.localPosition = vTileArray[i];
            obj.transform.localEulerAngles = Vector3.zero;
            Tile thisTile = obj.GetComponent<Tile>();
            thisTile.SetTileState(TILE_STATE.TILE_NONE);
            dicTiles[level - 1].Add(thisTile);

            // Level-0 tiles get a parent and world index only if parentObj itself carries a Tile
            // component.
            Tile parentTile = parentObj.GetComponent<Tile>();
            thisTile.SetLocalIndex(vIndexArray[i]);

            if (parentTile != null)
            {
                thisTile.SetParent(parentTile);
                thisTile.SetWorldIndex(parentTile.GetLocalIndex * 3 + vIndexArray[i]);
            }

            if (level > 1)
            {
                // v - v * 0.66 is v * 0.34, so offset (1,0,1) becomes (0.34,0,0.34). At scale 0.33
                // this places the nine children inside their parent's cell.
                obj.transform.localPosition = vTileArray[i] - vTileArray[i] * 0.66f;
                obj.transform.localScale = Vector3.one * 0.33f;
            }
            else
            {
                obj.transform.localPosition = vTileArray[i];
                obj.transform.localScale = Vector3.one;
            }
            MakeLevelTile(makeObj, obj, level);
        }
    }
    /// <summary>
    /// Shows or hides all tiles of one level; an unknown level does nothing.
    /// </summary>
    void SetActiveTiles(int level, bool active)
    {
        if (dicTiles.ContainsKey(level))
        {
            List<Tile> tileList = dicTiles[level];
            for (int i = 0; i < tileList.Count; i++)
            {
                tileList[i].gameObject.SetActive(active);
            }
        }
    }

    /// <summary>
    /// Destroys every object linked to any tile, deselects all tiles and empties the placed-object
    /// table. Quest objects are not linked to tiles and are not touched.
    /// </summary>
    public void RemoveAllObject()
    {
        foreach(List<Tile> activeTiles in dicTiles.Values)
        {
            for (int i = 0; i < activeTiles.Count; i++)
            {
                if (activeTiles[i].GetConnectObj != null)
                {
                    activeTiles[i].DestroyConnectObject();
                }
                activeTiles[i].DeSelect();
            }
        }
        dicObjectOnTiles.Clear();
    }

    /// <summary>
    /// Switches objects linked to tiles at this level between the in-game-only layer and the hidden
    /// layer.
    /// </summary>
    public void SetActivePlayerObjects(int level, bool active)
    {
        if (dicTiles.ContainsKey(level))
        {
            List<Tile> tileList = dicTiles[level];
            for (int i = 0; i < tileList.Count; i++)
            {
                if (tileList[i].GetConnectObj != null)
                {
                    if (active)
                    {
                        UnityUtil.SetLayerRecursively(tileList[i].GetConnectObj.gameObject, (int)LAYER.ONLY_INGAME_CAMERA);
                    }
                    else
                    {
                        UnityUtil.SetLayerRecursively(tileList[i].GetConnectObj.gameObject, (int)LAYER.LAYER_UI3_7);
                    }
                }
            }
        }
    }
    public bool IsPresetTile(int id)
    {
        // Integer division by 100000 means ids from 200000 to 299999 return true, for example
        // 215000 / 100000 = 2.
        return id / 100000 == 2;
    }
    /// <summary>
    /// Finds the fine tile with this world index. It checks each coarse tile whose centre (local
    /// index * 3 at level 1) lies within one cell on both axes, then searches its children for an
    /// exact match. Example: (2,-5) matches coarse (1,-2), whose centre is (3,-6). Indices outside
    /// -7..7 return null.
    /// </summary>
    public Tile GetTile(Vector2 worldIdx, int level = 1)
    {
        if (level - 1 < 0) return null;

        if (dicTiles.ContainsKey(level - 1))
        {
            List<Tile> tileList = dicTiles[level - 1];
            float x = worldIdx.x;
            float y = worldIdx.y;
            for (int i = 0; i < tileList.Count; ++i)
            {
                Tile parentTile = tileList[i];
                Vector2 parentWorldIdx = parentTile.GetLocalIndex * (3 * level);

                if (parentWorldIdx.x + 1 >= worldIdx.x
                    && parentWorldIdx.x - 1 <= worldIdx.x
                    && parentWorldIdx.y + 1 >= worldIdx.y
                    && parentWorldIdx.y - 1 <= worldIdx.y)
                {
                    List<Tile> children = parentTile.GetChildren();
                    for (int j = 0; j < children.Count; ++j)
                    {
                        if (children[j].GetWorldIndex == new Vector2(x, y))
                        {
                            return children[j];
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Scans x from -7 to 7 and, for each x, y from -7 to 7, and returns the first index that is no
    /// registered object's anchor. Only anchors are compared, not whole footprints. If only (-7,-7)
    /// is taken, the result is (-7,-6). If all 225 anchors are taken, it returns (0,0).
    /// </summary>
    public Vector2 GetEmptyPosition()
    {
        Vector2 pos = new Vector2(0, 0);
        bool isEmpty = false;


        for (int i = -7; i <= 7; i++)
        {
            for (int j = -7; j <= 7; j++)
            {
                isEmpty = true;
                foreach (ObjectOnTile obj in dicObjectOnTiles.Values)
                {
                    var objIndex = obj.GetOnTileWorldIndex;


                    if ((int)objIndex.x == i && (int)objIndex.y == j)
                    {
                        isEmpty = false;
                    }
                }

                if (isEmpty)
                {
                    return new Vector2(i, j);
                }

            }
        }
        return pos;
    }

    /// <summary>
    /// 정석적 타일에 오브젝트를 배치합니다.
    /// worldPosIdx : x, y
    /// </summary>
    public GameObject AddObject(int UId, int itemId, Vector2 worldPosIdx, ObjectOnTile obj, int level = 1, int zoneId = -1, int zoneLv = 1)
    {
        if (!dicObjDataInfo.ContainsKey(itemId)) return null;

        GameObject newObject = InstantiateGameObject(dicObjDataInfo[itemId].Res_name);

        newObject.transform.SetParent(tileObjectParentObj.transform);
        newObject.transform.localScale = new Vector3(1, 2f, 1);      
        Vector2 objectScale = new Vector2(dicObjDataInfo[itemId].Size_x, dicObjDataInfo[itemId].Size_y);

        // Only square items that are not in the preset id range and whose instance name has
        // neither "road" nor "quest" get a grass base, loaded by size name such as
        // "Floor_Grass_2x2".
        if (objectScale.x == objectScale.y && !IsPresetTile(itemId) && !newObject.name.Contains("road") && !newObject.name.Contains("quest"))
        {
            //착지용 평지 생성
            GameObject floorObj = InstantiateGameObject("Floor_Grass_" + objectScale.x + "x" + objectScale.y);
            floorObj.transform.parent = newObject.transform;
            // Per-cell horizontal scale of the grass base, so a 3x3 base uses 0.0523 * 3 = 0.1569
            // on x and z.
            float ratio = 0.0523f;
            if (objectScale.x == 1)
            {
                floorObj.transform.localPosition = new Vector3(0, -0.135f, 0);
                floorObj.transform.localScale = new Vector3(ratio, 0.033f, ratio);
            }
            else if (objectScale.x == 2)
            {
                floorObj.transform.localPosition = new Vector3(-0.16f, -0.135f, 0.16f);
                floorObj.transform.localScale = new Vector3(ratio * 2, 0.033f, ratio * 2);
            }
            else if (objectScale.x == 3)
            {
                floorObj.transform.localPosition = new Vector3(-0.32f, -0.135f, 0.32f);
                floorObj.transform.localScale = new Vector3(ratio * 3f, 0.033f, ratio * 3f);
            }     
            floorObj.transform.localEulerAngles = Vector3.zero;
        }


        for (int i = 0; i < objectScale.x; i++)
        {
            for (int j = 0; j < objectScale.y; j++)
            {
                Tile tile = GetTile(new Vector2(worldPosIdx.x + i, worldPosIdx.y - j), level);
                // A tile still holding this same UId is left alone, so rebuilding an object in
                // place does not remove it.
                if (tile != null && tile.GetConnectObj != null && UId != tile.GetConnectObj.GetItemUId)
                {
                    // 지워줍니다.
                    if (tile.GetConnectObj.GetItemZoneId != zoneId)
                    {
                        if (dicObjectOnTiles.ContainsKey(tile.GetConnectObj.GetItemUId))
                        {
                            dicObjectOnTiles.Remove(tile.GetConnectObj.GetItemUId);
                        }
                        tile.DestroyConnectObject();
                        tile.SetTileState(TILE_STATE.TILE_NONE);
                    }
                    else
                    {
                        // 겹치는데 이전 오브젝트 잔상이 남아있는 타일을 검사합니다.
                        // 오브젝트를 완전히 지우는게 아니라 비활성화 시킵니다.
                        tile.SetActiveConnectObject(false);
                        tile.SetTileState(TILE_STATE.TILE_NONE);
                    }
                }
            }
        }

        if (newObject.GetComponent<ObjectOnTile>() == null)
        {
            newObject.AddComponent<ObjectOnTile>();
        }
        if (newObject.GetComponent<DragObject>() == null)
        {
            newObject.AddComponent<DragObject>();
        }
        if (newObject.GetComponent<TileObjectScaler>() == null)
        {
            newObject.AddComponent<TileObjectScaler>();
        }
        // Uses the component that already exists or was just added; any obj argument passed in is
        // replaced.
        obj = newObject.GetComponent<ObjectOnTile>();
        obj.SetItemUId(UId);
        obj.SetItemId(itemId);
        obj.SetItemZoneId(zoneId);
        obj.SetItemZoneLv(zoneLv);
        obj.SetTileMgr(this);

        obj.SetTileWorldIndex(worldPosIdx);
        obj.SetTileScale(objectScale);

        // Positions from the grid index plus the root's local x and y, so moving the root shifts
        // where new objects land.
        obj.ObjectToPosition(worldPosIdx + new Vector2(tileParentObj.transform.localPosition.x, tileParentObj.transform.localPosition.y));

        for (int i = 0; i < objectScale.x; i++)
        {
            for (int j = 0; j < objectScale.y; j++)
            {
                Tile tile = GetTile(new Vector2(worldPosIdx.x + i, worldPosIdx.y - j), level);

                // Only tiles left in TILE_NONE are linked, including those freed by the clearing
                // loop above; tiles off the grid are skipped.
                if (tile != null && tile.GetState == TILE_STATE.TILE_NONE)
                {
                    obj.AddConnectTile(tile);
                    tile.SetConnectObject(obj);
                    tile.SetActiveConnectObject(true);
                    tile.OnSelect();
                }
            }
        }
        return newObject;
    }

    /// <summary>
    /// Builds a quest object the same way but without a grass base, footprint clearing or tile
    /// links. Outside the editor its DragObject is turned off. The QuestDragObject gets its unlock
    /// level and score from data when data is given.
    /// </summary>
    public GameObject AddQuestObject(int UId, int itemId, Vector2 worldPosIdx, ObjectOnTile obj, int level = 1, QuestMapPresetData data = null)
    {
        if (!dicObjDataInfo.ContainsKey(itemId)) return null;

        GameObject newObject = InstantiateGameObject(dicObjDataInfo[itemId].Res_name);

        newObject.transform.SetParent(tileObjectParentObj.transform);
        newObject.transform.localScale = new Vector3(1, 2f, 1);
        Vector2 objectScale = new Vector2(dicObjDataInfo[itemId].Size_x, dicObjDataInfo[itemId].Size_y);

        QuestDragObject questDragObj = null;

        if (newObject.GetComponent<ObjectOnTile>() == null)
        {
            newObject.AddComponent<ObjectOnTile>();
        }
        if (newObject.GetComponent<DragObject>() != null)
        {
            if (GameSceneChanger.CurUISceneState != CheckUISceneState.EDITOR)
                newObject.GetComponent<DragObject>().enabled = false;
        }
        if (newObject.GetComponent<QuestDragObject>() == null)
        {
            questDragObj = newObject.AddComponent<QuestDragObject>();
        }
        else
        {
            questDragObj = newObject.GetComponent<QuestDragObject>();
        }

        if (data != null)
        {
            questDragObj.actIdx = data.Unlock_lv;
            questDragObj.scoreId = data.Score;
        }

        obj = newObject.GetComponent<ObjectOnTile>();
        obj.SetItemUId(UId);
        obj.SetItemId(itemId);
        // Without data the zone id is not set here and keeps whatever value the component already
        // has.
        if (data != null)
            obj.SetItemZoneId(data.Zone_id);
        obj.SetTileMgr(this);

        obj.SetTileWorldIndex(worldPosIdx);
        obj.SetTileScale(objectScale);

        obj.ObjectToPosition(worldPosIdx + new Vector2(tileParentObj.transform.localPosition.x, tileParentObj.transform.localPosition.y));

        return newObject;
    }
    /// <summary>
    /// Relinks every footprint tile at the object's stored anchor to it, whatever the tile's state,
    /// and then puts the shop in MOVE_CANCEL. An unknown UId does nothing.
    /// </summary>
    public void MoveCancel(int itemUId, int level = 1)
    {
        if (dicObjectOnTiles.ContainsKey(itemUId))
        {
            ObjectOnTile obj = dicObjectOnTiles[itemUId];

            for (int i = 0; i < obj.GetObjectScale.x; i++)
            {
                for (int j = 0; j < obj.GetObjectScale.y; j++)
                {
                    Tile tile = GetTile(new Vector2(obj.GetOnTileWorldIndex.x + i, obj.GetOnTileWorldIndex.y - j), level);

                    if (tile != null)
                    {
                        obj.AddConnectTile(tile);
                        tile.SetConnectObject(obj);
                        tile.OnSelect();
                    }
                }
            }

            ShopState.Instance.SetState(BUY_OBJECT_STATE.MOVE_CANCEL);
        }
    }

    /// <summary>
    /// Same relinking as MoveCancel, but ends in MOVE_END, so the shop can tell a finished move
    /// from a cancelled one.
    /// </summary>
    public void Move(int itemUId, int level = 1)
    {
        if (dicObjectOnTiles.ContainsKey(itemUId))
        {
            ObjectOnTile obj = dicObjectOnTiles[itemUId];

            for (int i = 0; i < obj.GetObjectScale.x; i++)
            {
                for (int j = 0; j < obj.GetObjectScale.y; j++)
                {
                    Tile tile = GetTile(new Vector2(obj.GetOnTileWorldIndex.x + i, obj.GetOnTileWorldIndex.y - j), level);

                    if (tile != null)
                    {
                        obj.AddConnectTile(tile);
                        tile.SetConnectObject(obj);
                        tile.OnSelect();
                    }
                }
            }

            ShopState.Instance.SetState(BUY_OBJECT_STATE.MOVE_END);
        }
    }
    #endregion

    #region 타일 Color 부분
    /// <summary>
    /// Deselects footprint tiles at pos that are free or held by this item, leaving tiles held by
    /// other objects as they are.
    /// </summary>
    public void ResetColor(int itemUId, Vector2 pos, Vector2 scale, int level = 1)
    {
        for (int i = 0; i < scale.x; i++)
        {
            for (int j = 0; j < scale.y; j++)
            {
                Tile tile = GetTile(new Vector2(pos.x + i, pos.y - j), level);

                if (tile != null)
                {
                    if (tile.GetState != TILE_STATE.TILE_ON_OBJECT)
                    {
                        tile.DeSelect();
                    }
                    if (tile.GetState == TILE_STATE.TILE_ON_OBJECT
                        && tile.GetConnectObj.GetItemUId == itemUId)
                    {
                        tile.DeSelect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// False if any footprint cell is off the grid or held by another object. Example: a 2x2 item
    /// at (7,0) needs cell (8,0), which GetTile cannot find.
    /// </summary>
    public bool CanMove(int itemUId, Vector2 pos, Vector2 scale, int level = 1)
    {
        bool ret = true;
        for (int i = 0; i < scale.x; i++)
        {
            for (int j = 0; j < scale.y; j++)
            {
                Tile tile = GetTile(new Vector2(pos.x + i, pos.y - j), level);

                if (tile != null)
                {
                    if (tile.GetState == TILE_STATE.TILE_ON_OBJECT
                        && tile.GetConnectObj.GetItemUId != itemUId)
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Marks blue every footprint cell that is free or already held by this item; blocked or
    /// off-grid cells are left as they are.
    /// </summary>
    public void MoveCheck(int itemUId, Vector2 pos, Vector2 scale, int level = 1)
    {
        for (int i = 0; i < scale.x; i++)
        {
            for (int j = 0; j < scale.y; j++)
            {
                Tile tile = GetTile(new Vector2(pos.x + i, pos.y - j), level);

                if (tile != null)
                {
                    if (tile.GetState != TILE_STATE.TILE_ON_OBJECT
                        || (tile.GetState == TILE_STATE.TILE_ON_OBJECT
                        && tile.GetConnectObj.GetItemUId == itemUId))
                    {
                        tile.ChangeColorDebug(Color.blue);
                    }
                }
            }
        }
    }

#endregion

    #region 퀘스트 오브젝트
    /// <summary>
    /// Destroys and unregisters one quest object; an unknown UId is ignored.
    /// </summary>
    public void RemoveQuestObject(int itemUId, int level = 1)
    {
        if (dicQuestObjectOnTiles.ContainsKey(itemUId))
        {
            Destroy(dicQuestObjectOnTiles[itemUId].gameObject);
            dicQuestObjectOnTiles.Remove(itemUId);
        }
    }
    #endregion

    #region 상자 부분
    /// <summary>
    /// Reloads saved shop blocks and, if one is equipped, has InGameManager build it for its zone.
    /// </summary>
    public void LoadBuySavedBlock()
    {
        SaveBlockShop.Instance.LoadBlockInfo();

        if (SaveBlockShop.Instance.CurEquiped != null)
        {
            SingletonGameObject<InGameManager>.Instance.MakeObjForShop(SaveBlockShop.Instance.CurEquiped.m_zoneId, null);
        }
    }

    public void HideBuySavedBlock()
    {
        // The null check lets this run while InGameManager does not exist.
        if(SingletonGameObject<InGameManager>.Instance != null)
        {
            SingletonGameObject<InGameManager>.Instance.HideBlockAll();
        }        
    }
    #endregion

    #region AssetBundle 부분
    /// <summary>
    /// Every tile object comes from the one bundle named here, so the asset name alone picks the
    /// prefab.
    /// </summary>
    public static GameObject InstantiateGameObject(string assetName)
    {
        return InstantiateGameObjectDevice("tile_object_bundle", assetName);
    }

    /// <summary>
    /// Looks up an already loaded bundle through AssetBundleManager and instantiates the named
    /// asset from it. If the bundle has no loaded AssetBundle it returns null.
    /// </summary>
    public static GameObject InstantiateGameObjectDevice(string assetBundleName, string assetName)
    {
        string error = string.Empty;
        var loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
        var bundle = loadedAssetBundle.m_AssetBundle;
        if (bundle != null)
        {
            var obj = bundle.LoadAsset(assetName) as GameObject;

            return Instantiate(obj);
        }
        return null;
    }

    #endregion
}
