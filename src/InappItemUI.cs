/*
 * One shop row. SetUI stores the InappShopData, fills the labels, creates the two MoneyButtons
 * once, picks the price icon, and chooses the action a press will run. OnPressBtn checks that the
 * player can afford the item, then runs that action: a server shop purchase, a store purchase
 * through IapMgr, or a rewarded ad. SetUI must run before any press, because every path reads
 * curData.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;

/// <summary>
/// UnityEvent subclasses are marked serializable so these handlers can be assigned in the
/// Inspector.
/// </summary>
[System.Serializable]
public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

[System.Serializable]
public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

public class InappItemUI : MonoBehaviour, UIButtonInterface {

    public OnPurchaseCompletedEvent onPurchaseComplete;
    public OnPurchaseFailedEvent onPurchaseFailed;
    public bool consumePurchase = true;


    /// <summary>
    /// Chosen by SetUI; it stays null until then, and OnPressBtn skips a null action.
    /// </summary>
    System.Action PurchaceActionFunc;

    [SerializeField]
    public Transform m_BuyParrent;

    MoneyButton m_BuyBtn;

    [SerializeField]
    public Transform m_ItemParrent;

    MoneyButton m_ItemBtn;
    [SerializeField]
    public GameObject m_iconImg;
    [SerializeField]
    public Text m_titleLabel;
    [SerializeField]
    public Text m_contentsLabel;
    bool bNowDrag = false;
    InappShopData curData;

    /// <summary>
    /// Heart cap: an ad is refused once the player has this many hearts or more.
    /// </summary>
    const int MAX_HEART = 15;

    public void SetUI(InappShopData data)
    {
        curData = data;
        m_titleLabel.text = Localization.instance.Get(data.Text_id);

        // A reward count of zero or less leaves the label text unchanged.
        if (data.Rewardcount > 0)
        {
            m_contentsLabel.text = "X " + UnityUtil.GetMoneyText(data.Rewardcount);
        }

        // Each button is created on the first SetUI and reused on later calls.
        if (m_BuyBtn == null)
        {
            m_BuyBtn = MoneyButton.AddMoneyBtn(m_BuyParrent);
        }
        if(m_ItemBtn == null)
        {
            m_ItemBtn = MoneyButton.AddMoneyBtn(m_ItemParrent);
        }

        // The item icon follows the reward type; other reward types leave the icon unchanged.
        switch (data.REWARDTYPE)
        {
            case RewardType.GOLD:
                m_ItemBtn.UIChange(MONEYICON_UI_STATE.UI_UNLOCK,MONEYICON_TYPE_STATE.GOLD, 0, string.Empty);
                break;
            case RewardType.CASH:
                m_ItemBtn.UIChange(MONEYICON_UI_STATE.UI_UNLOCK, MONEYICON_TYPE_STATE.CASH, 0, string.Empty);
                break;
            case RewardType.ENERGY:
                m_ItemBtn.UIChange( MONEYICON_UI_STATE.UI_UNLOCK, MONEYICON_TYPE_STATE.ENERGY, 0, string.Empty);
                break;
        }

        MONEYICON_TYPE_STATE type;

        // Cash wins over gold, and a price of zero in both means a real-money price taken from
        // data.Dollar. For example, Cash 0 and Gold 500 give GOLD with value 500; the final else
        // runs only when a price is negative.
        if (data.Cash > 0)
        {
            type = MONEYICON_TYPE_STATE.CASH;
        }
        else if (data.Gold > 0)
        {
            type = MONEYICON_TYPE_STATE.GOLD;
        }
        else if (data.Cash == 0 && data.Gold == 0)
        {
            type = MONEYICON_TYPE_STATE.DOLLAR;
        }
        else {
            type = MONEYICON_TYPE_STATE.GOLD;
        }
        
        // Uses the same precedence as the type choice; a dollar item gets Gold, which is 0 there.
        int value = data.Cash > 0 ? data.Cash : data.Gold;
        string dollar = type == MONEYICON_TYPE_STATE.DOLLAR ? data.Dollar : string.Empty;

        // An energy item with no cash or gold price is shown as an ad instead of a dollar price.
        if (IsAdsRewardItem())
        {
            type = MONEYICON_TYPE_STATE.UNITY_ADS;
        }

        m_BuyBtn.UIChange(MONEYICON_UI_STATE.UI_UNLOCK_GLOW, type, value, dollar);
        m_BuyBtn.m_btnScript.onClick.RemoveAllListeners();
        m_BuyBtn.m_btnScript.onClick.AddListener(OnPressBtn);
        m_BuyBtn.SetBgColor(new Color(1.0f, 0.45490196f, 0.5294118f, 1.0f));

        // Every price type assigns an action, so a reused item never keeps the last one. CASH and
        // GOLD items go through the server shop purchase in EnergyBuy.
        switch (type) {
            case MONEYICON_TYPE_STATE.DOLLAR:
                PurchaceActionFunc = CashBuy;
                break;
            case MONEYICON_TYPE_STATE.GOLD:
            case MONEYICON_TYPE_STATE.CASH:
                PurchaceActionFunc = EnergyBuy;
                break;
            case MONEYICON_TYPE_STATE.UNITY_ADS:
                PurchaceActionFunc = AdsActive;
                break;
        }
    }

    void OnDrag(Vector2 delta)
    {
        bNowDrag = true;
    }

    void AdsActive()
    {
        if (IsAdsRewardItem())
        {
            // A full heart count shows a message and skips the ad.
            if (PlayerInfo.Instance.GetPlayerHeart() >= MAX_HEART) {
                UI_InstanceMsg msg = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");
                msg.SetTextKey("heart_full");
                return;
            }

            // The first callback passed to ShowRewardedAdResult sends GAME_REQ_ADS_COMPLETE and
            // loads the reply's result into PlayerInfo.
            UnityAdsHelper.instance.ShowRewardedAdResult(() => {
                WebManager.Instance.GAME_REQ_ADS_COMPLETE(PlayerInfo.Instance.GetUuid, (string Result) =>
                {
                    Dictionary<string, object> dicWebresult = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                    if (dicWebresult.ContainsKey("result"))
                    {
                        Dictionary<string, object> resultDict = dicWebresult["result"] as Dictionary<string, object>;
                        PlayerInfo.Instance.SetUserInfoJson(resultDict);
                    }
                });
            }, null);
            return;
        }
    }

    void EnergyBuy()
    {

        // Buys curData.Id from the server shop. A reply with "result" updates PlayerInfo and shows
        // a completion message; any other reply goes to HasError.
        WebManager.Instance.GAME_REQ_BUY_SHOP(
            PlayerInfo.Instance.GetUuid,
            curData.Id,
            (string Result) =>
            {
                Dictionary<string, object> WebResult = MiniJSON.Json.Deserialize(Result) as Dictionary<string, object>;
                if (WebResult.ContainsKey("result"))
                {
                    Dictionary<string, object> result_dict = WebResult["result"] as Dictionary<string, object>;
                    PlayerInfo.Instance.SetUserInfoJson(result_dict);

                    UI_InstanceMsg msg = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");
                    msg.SetTextKey("shop_buy_complete");
                }
                else
                {
                    int error = 0;
                    WebManager.Instance.HasError(Result, out error);
                }
            });
    }

    void CashBuy()
    {
        // The store product id comes from curData.Google.
        PurchaseButtonClick(curData.Google);
    }

    public void OnPressBtn()
    {
        // For ad and dollar items the required amount is 0, so they pass whenever the gold balance
        // is not negative.
        if (!CanBuyItem(curData))
        {
            UI_InstanceMsg msg = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");
            msg.SetTextKey("shop_money_not_enough");
            return;
        }

        if(PurchaceActionFunc != null)
        {
            PurchaceActionFunc();
        }
    }

    void PurchaseProduct(string productId)
    {
    }

    bool IsAdsRewardItem()
    {
        if (curData.Cash > 0 || curData.Gold > 0)
        {
            return false;
        }
        else if (curData.Cash == 0 && curData.Gold == 0 && curData.REWARDTYPE == RewardType.ENERGY)
        {
            return true;
        }

        return false;
    }

    float GetNeedMoneyValue(InappShopData data)
    {
        if ( data.Cash > 0 )
        {
            return data.Cash;
        }
        else if (data.Cash != 0 || data.Gold != 0)
        {
            return data.Gold;
        }

        return 0;
    }

    bool CanBuyItem( InappShopData data )
    {
        // Example: Cash 30 with a player cash balance of 20 gives 20 - 30 = -10, so the item can't
        // be bought. Items priced in neither currency compare gold against 0.
        int needValue = data.Cash > 0 ? data.Cash : data.Gold;
        long myValue = data.Cash > 0 ? PlayerInfo.Instance.GetPlayerCash() : PlayerInfo.Instance.GetPlayerGold();
        if ((myValue - needValue) < 0)
        {
            return false;
        }
        return true;
    }

    void BuyItemProcess()
    {
    }

    public void OnPress(bool press)
    {
        // The press that ends a drag is ignored and the flag set by OnDrag is cleared.
        if (bNowDrag)
        {
            this.bNowDrag = false;
            return;
        }
    }

    public void PurchaseButtonClick(string productID)
    {
        // A loading lock is shown first, and the shop item id is stored in the static
        // IapMgr.curGameItemId before the store purchase starts.
        var lockUI = ShowUI.InstantiateUI<LoadingLockUI>("LoadingLockUI");
        lockUI.Show();

        IapMgr.curGameItemId = curData.Id;
        SingletonGameObject<IapMgr>.Instance.InitiatePurchase(productID);
    }

    bool m_PurchaseInProgress;
}
