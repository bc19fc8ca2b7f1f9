using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store purchases of real-money items. The store answers with the purchase completed or failed
/// event; a completed purchase grants the reward of the table row curGameItemId names.
/// </summary>
public class IapMgr : SingletonGameObject<IapMgr>
{
    public static int curGameItemId;

    public void InitiatePurchase(string productId)
    {
        Store.InitiatePurchase(new Product(productId), OnPurchaseComplete, OnPurchaseFailed);
    }

    void OnPurchaseComplete(Product product)
    {
        foreach (InappShopData data in Resources.Load<InappShop>("Data/InappShop").dataArray)
        {
            if (data.Id == curGameItemId)
            {
                PlayerInfo.Instance.AddReward(data.REWARDTYPE, data.Rewardcount);
            }
        }
        EndPurchase("shop_buy_complete");
    }

    void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        EndPurchase("shop_buy_failed");
    }

    void EndPurchase(string textKey)
    {
        ShowUI.GetInstanceUI<LoadingLockUI>("LoadingLockUI").Hide();
        ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg").SetTextKey(textKey);
    }
}
