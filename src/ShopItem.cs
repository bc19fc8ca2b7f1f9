using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the shop panel: name and price from the table, an owned mark once the item is at its
/// maximum, an equipped mark on the equipped block, and the last buy or upgrade check's error.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public Text m_txtName;
    public Text m_txtPrice;
    public GameObject m_objOwned;
    public GameObject m_objEquipped;
    public Button m_btn;

    ShopInfoData curData;
    string errorKey;

    public ShopInfoData Data
    {
        get { return curData; }
    }

    public void SetData(ShopInfoData data)
    {
        curData = data;
        m_txtName.text = Localization.instance.Get(data.Text_id);
        m_txtPrice.text = data.Gold.ToString();
        m_btn.onClick.RemoveAllListeners();
        m_btn.onClick.AddListener(() => ShopState.Instance.SelectItem(curData.Zone_id));
        Refresh();
    }

    public void Refresh()
    {
        ObjBlockInfo equiped = SaveBlockShop.Instance.CurEquiped;
        m_objOwned.SetActive(IsMax());
        m_objEquipped.SetActive(ShopState.Instance.IsBlock(curData.Zone_id) && equiped != null && equiped.m_zoneId == curData.Zone_id);
    }

    public bool IsMax()
    {
        return ShopState.Instance.IsMax(curData.Zone_id);
    }

    /// <summary>
    /// Checks whether the item can be bought now; false keeps the reason for GetErrorText.
    /// </summary>
    public bool CheckError()
    {
        errorKey = ShopState.Instance.GetBuyError(curData.Zone_id);
        return errorKey == null;
    }

    public bool CheckUpgradeError()
    {
        errorKey = ShopState.Instance.GetUpgradeError(curData.Zone_id);
        return errorKey == null;
    }

    public string GetErrorText()
    {
        return errorKey == null ? string.Empty : Localization.instance.Get(errorKey);
    }
}
