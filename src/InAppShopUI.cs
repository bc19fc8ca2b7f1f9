using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the in-app windows ("InAppCashUI", "InAppGoldUI", "InAppEnergyUI"): the rows of the
/// table "Data/InappShop" that give the window's reward type, each an "InappItem" view.
/// </summary>
public class InAppShopUI : ShowUI
{
    public Transform m_itemParent;
    public Button m_btnClose;

    List<InappItemUI> items = new List<InappItemUI>();

    public virtual void Init(RewardType type)
    {
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);

        // The rows are made on the first Init; a reopened window keeps them.
        if (items.Count > 0)
        {
            return;
        }
        foreach (InappShopData data in Resources.Load<InappShop>("Data/InappShop").dataArray)
        {
            if (data.REWARDTYPE != type)
            {
                continue;
            }
            GameObject obj = InstantiateGameObject("InappItem");
            obj.transform.SetParent(m_itemParent, false);
            obj.name = "InappItem" + data.Id;
            InappItemUI item = obj.GetComponent<InappItemUI>();
            item.SetUI(data);
            items.Add(item);
        }
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }
}
