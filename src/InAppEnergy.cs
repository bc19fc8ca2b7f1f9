/*
 * InAppShopUI subclass; its Init passes the reward type straight to the base.
 */
using UnityEngine;

public class InAppEnergy : InAppShopUI {

    public override void Init(RewardType type)
    {
        base.Init(type);
    }
}
