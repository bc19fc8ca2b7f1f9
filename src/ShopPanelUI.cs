/*
 * While s_panel is null, Instantiate builds the panel and makes its rows, keyed by zone id in
 * dicItems; later calls only reactivate it. Hide deactivates the panel without destroying it, so
 * the rows survive between visits. ShowShopPanel leaves the character-buy view and refreshes every
 * row. InitCharBuy hides the rows whose zone is not a block. IsCanBuy and IsCanUpgrade run the
 * row's own checks, so that row's error text is ready afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop panel ("UI_Root_Shop"): one ShopItem row a row of the shop table, copied from the
/// inactive row template. One panel is kept and shown again; the character page lists the blocks only.
/// </summary>
public class ShopPanelUI : MonoSingletonUI<ShopPanelUI>
{
    public ShopItem m_itemTemplate;
    public Transform m_itemParent;
    public GameObject m_objCharBuy;

    static ShopPanelUI s_panel;
    Dictionary<int, ShopItem> dicItems = new Dictionary<int, ShopItem>();

    public static ShopPanelUI Instantiate()
    {
        if (s_panel == null)
        {
            s_panel = Instantiate("UI_Root_Shop");
            s_panel.MakeItems();
        }
        s_panel.gameObject.SetActive(true);
        return s_panel;
    }

    public static void Hide()
    {
        if (s_panel != null)
        {
            s_panel.gameObject.SetActive(false);
        }
    }

    void MakeItems()
    {
        foreach (ShopInfoData data in ShopState.Instance.GetAllData())
        {
            ShopItem item = UnityUtil.Attach(m_itemParent.gameObject, m_itemTemplate.gameObject).GetComponent<ShopItem>();
            item.name = "ShopItem" + data.Zone_id;
            item.SetData(data);
            // If the table repeats a Zone_id, the later row overwrites the entry, so lookups reach
            // only that row, although both rows are shown.
            dicItems[data.Zone_id] = item;
        }
    }

    public void ShowShopPanel()
    {
        HideCharBuy();
        RefreshItems();
    }

    public void RefreshItems()
    {
        foreach (ShopItem item in dicItems.Values)
        {
            item.Refresh();
        }
    }

    public void InitCharBuy()
    {
        m_objCharBuy.SetActive(true);
        foreach (ShopItem item in dicItems.Values)
        {
            item.gameObject.SetActive(ShopState.Instance.IsBlock(item.Data.Zone_id));
        }
    }

    public void HideCharBuy()
    {
        m_objCharBuy.SetActive(false);
        foreach (ShopItem item in dicItems.Values)
        {
            item.gameObject.SetActive(true);
        }
    }

    public ShopItem GetItemById(int zoneId)
    {
        // A zone id that is not in the table throws KeyNotFoundException from the indexer.
        return dicItems[zoneId];
    }

    public bool IsCanBuy(int zoneId)
    {
        // The check stores its error key on the row, so GetErrorText on the same row afterwards
        // reports this result.
        return GetItemById(zoneId).CheckError();
    }

    public bool IsCanUpgrade(int zoneId)
    {
        return GetItemById(zoneId).CheckUpgradeError();
    }
}
