/*
 * Fills a shop confirmation popup in buy or upgrade mode from a ShopInfoData record. SetBuyUI and
 * SetUpgradeUI store the record in curData and write the localized name, effect, price and count
 * texts. They then ask ShopPanelUI whether the action is allowed, hiding the Yes button and
 * showing the item's error text when it is not. The fail and disable handlers redraw through
 * SetBuyUI from curData, and AddEventFunc wires the Yes and No callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyConfirmWnd : ShowUI
{
    public Button m_btnYes;
	public Text m_txtYes;
	public Button m_btnNo;
    public Text m_txtNo;

    public Text m_txtName;
    public Text m_txtInfo;
	public Text m_txtInfo2;

	public Text m_txtCountInfo;	
	public Text m_txtPrice;
    public Text m_txtUpgrade;	

	SHOP_WND_TYPE popupType;
	/// <summary>
	/// Holds the record last passed to SetBuyUI or SetUpgradeUI, and the fail and disable handlers
	/// redraw from it.
	/// </summary>
	ShopInfoData curData;

    public void SetBuyUI(ShopInfoData data)
	{
        curData = data;

		this.popupType = SHOP_WND_TYPE.BUY_CONFIRM;

		m_txtName.text = Localization.instance.Get(data.Text_id);

        // The localized text receives Effect_value as {0} and Effect_weight as {1}, as in the
        // upgrade view.
        string descText = string.Format(Localization.instance.Get(data.SHOP_EFFECT_TYPE.ToString()), data.Effect_value, data.Effect_weight);
	
		m_txtInfo.text = descText;
		m_txtInfo2.text = string.Empty;
		
		m_txtPrice.text = data.Gold.ToString();
		m_txtUpgrade.text = string.Empty;

        // building_max receives the zone's current built count as {0} and its maximum count as
        // {1}.
        m_txtCountInfo.text = string.Format(Localization.instance.Get("building_max"), SingletonGameObject<TileMgr>.Instance.GetCurMakeCnt(data.Zone_id), SingletonGameObject<TileMgr>.Instance.GetMaxCnt(data.Zone_id));
		
		ShopPanelUI shopPanelUI = ShopPanelUI.Instantiate();

		ShopItem item = shopPanelUI.GetItemById(data.Zone_id);

		item.CheckError();

		if (! shopPanelUI.IsCanBuy(data.Zone_id))
		{
			m_txtInfo2.text = item.GetErrorText();
			m_btnYes.gameObject.SetActive(false);
        }

		// For an upgradeable item at max, the buy result above is undone: Info2 is cleared, Yes is
		// re-enabled, and only the upgrade check decides whether Yes is hidden again.
		if (data.Upgrade && item.IsMax())
		{
            m_txtInfo2.text = string.Empty;
			m_btnYes.gameObject.SetActive(true);

			item.CheckUpgradeError();

			if (! shopPanelUI.IsCanUpgrade(data.Zone_id))
			{
				m_txtInfo2.text = item.GetErrorText();
                m_btnYes.gameObject.SetActive(false);
			}
		}
	}

	public void SetUI_UpgradeFail()
	{
		// Redraws the buy view, and curData must already be set, or reading data.Text_id throws.
		SetBuyUI(curData);
	}

	public void SetUI_BuyFail()
	{
		SetBuyUI(curData);
	}

    public void SetUpgradeUI(ShopInfoData data)
    {
        curData = data;

        this.popupType = SHOP_WND_TYPE.UPGRADE;

        m_txtName.text = Localization.instance.Get(curData.Text_id);

		string descText = string.Empty;

		// ADD_TIME and ADD_RANGE texts take only Effect_value, while the other effect types also
		// get Effect_weight as {1}.
		if (curData.SHOP_EFFECT_TYPE == shop_effect_type.ADD_TIME || curData.SHOP_EFFECT_TYPE == shop_effect_type.ADD_RANGE)
		{
			descText = string.Format(Localization.instance.Get(curData.SHOP_EFFECT_TYPE.ToString()), curData.Effect_value);
		}
		else
		{
			descText = string.Format(Localization.instance.Get(curData.SHOP_EFFECT_TYPE.ToString()), curData.Effect_value, curData.Effect_weight);
		}

        m_txtInfo.text = descText;
        m_txtInfo2.text = string.Format(Localization.instance.Get("levelText"), SingletonGameObject<TileMgr>.Instance.GetCurLv(curData.Zone_id));
        m_txtPrice.text = curData.Gold.ToString();
		m_txtUpgrade.text = Localization.instance.Get("upgradeKey");
        m_txtCountInfo.text = string.Empty;

		ShopPanelUI shopPanelUI = ShopPanelUI.Instantiate();

		if (! shopPanelUI.IsCanUpgrade(curData.Zone_id))
		{
			m_btnYes.gameObject.SetActive(false);
            m_txtInfo2.text = shopPanelUI.GetItemById(curData.Zone_id).GetErrorText();
        }
    }

    /// <summary>
    /// Undoes a disabled state left from the last opening by re-enabling Yes and clearing Info2.
    /// </summary>
    public override void Show()
    {
        m_btnYes.gameObject.SetActive(true);
        m_txtInfo2.text = string.Empty;
    }

    public void SetDisableUI(string message)
    {
        if (curData != null)
        {
		    SetBuyUI(curData);
		}

		// Yes is hidden after the redraw because SetBuyUI may have re-enabled it in its upgrade
		// branch.
		m_btnYes.gameObject.SetActive(false);
    }

    public void AddEventFunc(UnityEngine.Events.UnityAction yesFunc, UnityEngine.Events.UnityAction noFunc)
    {
        // Clearing first means repeated calls replace the handlers instead of stacking them.
        m_btnYes.onClick.RemoveAllListeners();
        m_btnNo.onClick.RemoveAllListeners();
        
        if (m_btnYes != null)
        {
            m_btnYes.onClick.AddListener(yesFunc);
        }

        if (m_btnNo != null)
        {
            m_btnNo.onClick.AddListener(noFunc);
        }
    }

    public void RemoveAllListener()
    {
        m_btnYes.onClick.RemoveAllListeners();
        m_btnNo.onClick.RemoveAllListeners();
    }

    public void OnClickYes()
    {
        m_btnYes.onClick.Invoke();
    }

    public void OnClickNo()
    {
        m_btnNo.onClick.Invoke();
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }
}
