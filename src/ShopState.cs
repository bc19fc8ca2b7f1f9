using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The building shop's rules and purchases, from the table "Data/ShopInfo". A block (CHANGE_BLOCK
/// row) is bought once, under its zone id as unique id, and equipped; a world object is placed by
/// TileMgr on the next free preset of its zone and, once the zone is full, upgraded up to Max_lv.
/// TileMgr reports where a world-object purchase stands through SetState.
/// </summary>
public class ShopState : SingletonTemplate<ShopState>
{
    Dictionary<int, ShopInfoData> dicData;
    int curBuyUID;

    public ShopInfoData[] GetAllData()
    {
        return Resources.Load<ShopInfo>("Data/ShopInfo").dataArray;
    }

    public ShopInfoData GetData(int zoneId)
    {
        if (dicData == null)
        {
            dicData = new Dictionary<int, ShopInfoData>();
            foreach (ShopInfoData data in GetAllData())
            {
                dicData[data.Zone_id] = data;
            }
        }
        return dicData[zoneId];
    }

    public bool IsBlock(int zoneId)
    {
        return GetData(zoneId).SHOP_EFFECT_TYPE == shop_effect_type.CHANGE_BLOCK;
    }

    /// <summary>
    /// A block is at its maximum once owned; a world object once every preset of its zone is placed.
    /// </summary>
    public bool IsMax(int zoneId)
    {
        if (IsBlock(zoneId))
        {
            return SaveBlockShop.Instance.HasItem(zoneId);
        }
        return SingletonGameObject<TileMgr>.Instance.IsMax(zoneId);
    }

    /// <summary>
    /// The localization key of what keeps the zone from being bought now, or null.
    /// </summary>
    public string GetBuyError(int zoneId)
    {
        if (IsMax(zoneId))
        {
            return "shop_item_max";
        }
        return GetMoneyError(zoneId);
    }

    public string GetUpgradeError(int zoneId)
    {
        ShopInfoData data = GetData(zoneId);
        if (!data.Upgrade || !IsMax(zoneId) || SingletonGameObject<TileMgr>.Instance.GetCurLv(zoneId) >= data.Max_lv)
        {
            return "shop_upgrade_max";
        }
        return GetMoneyError(zoneId);
    }

    string GetMoneyError(int zoneId)
    {
        if (PlayerInfo.Instance.GetPlayerGold() < GetData(zoneId).Gold)
        {
            return "shop_money_not_enough";
        }
        return null;
    }

    public bool CanBuyItem(int zoneId)
    {
        return GetBuyError(zoneId) == null;
    }

    public bool CanUpgradeItem(int zoneId)
    {
        return GetUpgradeError(zoneId) == null;
    }

    public void SetCurBuyUID(int uid)
    {
        curBuyUID = uid;
    }

    /// <summary>
    /// Selecting a world object opens the confirm window for TileMgr's current zone; a reset closes it.
    /// </summary>
    public void SetState(BUY_OBJECT_STATE state)
    {
        if (state == BUY_OBJECT_STATE.BUY_OBJECT_SELECT)
        {
            ShowConfirm(SingletonGameObject<TileMgr>.Instance.CurSelectZoneID);
        }
        else if (state == BUY_OBJECT_STATE.STATE_RESET)
        {
            ShopBuyConfirmWnd wnd = ShowUI.GetInstanceUI<ShopBuyConfirmWnd>("ShopBuyConfirmWnd");
            if (wnd != null)
            {
                wnd.Hide();
            }
        }
    }

    /// <summary>
    /// A shop item was picked: an owned block is equipped, a world object not at its maximum is
    /// placed for the player to confirm, anything else opens the confirm window.
    /// </summary>
    public void SelectItem(int zoneId)
    {
        CancelPending();
        if (IsBlock(zoneId) && IsMax(zoneId))
        {
            EquipBlock(zoneId);
        }
        else if (!IsBlock(zoneId) && !IsMax(zoneId))
        {
            SingletonGameObject<TileMgr>.Instance.MakeObjectByZoneId(zoneId);
            SetState(BUY_OBJECT_STATE.BUY_OBJECT_SELECT);
        }
        else
        {
            ShowConfirm(zoneId);
        }
    }

    void ShowConfirm(int zoneId)
    {
        ShopInfoData data = GetData(zoneId);
        ShopBuyConfirmWnd wnd = ShowUI.InstantiateUI<ShopBuyConfirmWnd>("ShopBuyConfirmWnd");
        if (data.Upgrade && IsMax(zoneId))
        {
            wnd.SetUpgradeUI(data);
        }
        else
        {
            wnd.SetBuyUI(data);
        }
        wnd.AddEventFunc(() => OnClickYes(wnd, data), () => OnClickNo(wnd, data));
    }

    void OnClickYes(ShopBuyConfirmWnd wnd, ShopInfoData data)
    {
        int zoneId = data.Zone_id;
        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        if (data.Upgrade && IsMax(zoneId))
        {
            if (!CanUpgradeItem(zoneId))
            {
                wnd.SetUI_UpgradeFail();
                return;
            }
            UpgradeItem(zoneId);
        }
        else if (!CanBuyItem(zoneId))
        {
            wnd.SetUI_BuyFail();
            return;
        }
        else if (IsBlock(zoneId))
        {
            SetCurBuyUID(zoneId);
            BuyItem(zoneId);
            wnd.Hide();
        }
        else
        {
            tileMgr.BuyConfirm(tileMgr.CurSelectUID, tileMgr.curMakingObj);
        }
        ShopPanelUI.Instantiate().RefreshItems();
    }

    void OnClickNo(ShopBuyConfirmWnd wnd, ShopInfoData data)
    {
        CancelPending();
        wnd.Hide();
    }

    /// <summary>
    /// Takes back a placed world object still waiting for its purchase.
    /// </summary>
    public void CancelPending()
    {
        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        if (tileMgr.curMakingObj != null && !tileMgr.DicObjects.ContainsKey(tileMgr.curMakingObj.GetItemUId))
        {
            tileMgr.BuyCancel();
        }
    }

    /// <summary>
    /// Pays the zone's price; a block is then saved under the current buy id and equipped.
    /// </summary>
    public void BuyItem(int zoneId)
    {
        PayGold(zoneId);
        if (IsBlock(zoneId))
        {
            SaveBlockShop.Instance.SaveBlockInfo(curBuyUID, zoneId, true);
            SingletonGameObject<InGameManager>.Instance.MakeObjForShop(zoneId, null);
        }
    }

    public void EquipBlock(int zoneId)
    {
        SaveBlockShop.Instance.SaveBlockInfo(zoneId, zoneId, true);
        SingletonGameObject<InGameManager>.Instance.MakeObjForShop(zoneId, null);
        ShopPanelUI.Instantiate().RefreshItems();
    }

    /// <summary>
    /// Raises every placed object of the zone one level and saves the layout.
    /// </summary>
    public void UpgradeItem(int zoneId)
    {
        PayGold(zoneId);
        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        foreach (ObjectOnTile obj in tileMgr.DicObjects.Values)
        {
            if (obj.GetItemZoneId == zoneId)
            {
                obj.SetItemZoneLv(obj.GetItemZoneLv + 1);
            }
        }
        SaveTileScene.Instance.SaveTileAll(tileMgr.DicObjects, true);
        tileMgr.StartMakeObject(tileMgr.GetObjectByZoneId(zoneId), zoneId, () => ShopPanelUI.Instantiate().RefreshItems());
    }

    void PayGold(int zoneId)
    {
        PlayerInfo.Instance.UsePlayerGold(GetData(zoneId).Gold);
        PlayerInfo.Instance.SaveLocal();
        PlayerInfo.Instance.REQ_UPDATE_USER();
    }
}
