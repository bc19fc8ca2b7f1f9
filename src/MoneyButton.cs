using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A price or reward button (view "MoneyButton"): the icon of its money type, the amount or the
/// real-money price, and a glow on buy buttons.
/// </summary>
public class MoneyButton : MonoBehaviour
{
    public Button m_btnScript;
    public Text m_txtValue;
    public Image m_imgBg;
    public GameObject m_objGlow;
    /// <summary>One icon a MONEYICON_TYPE_STATE, in its order.</summary>
    public GameObject[] m_objIcons;

    public static MoneyButton AddMoneyBtn(Transform parent)
    {
        string error;
        GameObject prefab = (GameObject)AssetBundles.AssetBundleManager.GetLoadedAssetBundle("ui_bundle", out error).m_AssetBundle.LoadAsset("MoneyButton");
        GameObject obj = UnityUtil.Attach(parent.gameObject, prefab);
        obj.name = prefab.name;
        return obj.GetComponent<MoneyButton>();
    }

    /// <summary>
    /// A real-money button shows the price text, an ad button the ad text, others the amount
    /// (none when it is 0).
    /// </summary>
    public void UIChange(MONEYICON_UI_STATE uiState, MONEYICON_TYPE_STATE type, int value, string dollar)
    {
        m_objGlow.SetActive(uiState == MONEYICON_UI_STATE.UI_UNLOCK_GLOW);
        for (int i = 0; i < m_objIcons.Length; i++)
        {
            m_objIcons[i].SetActive(i == (int)type);
        }

        if (type == MONEYICON_TYPE_STATE.DOLLAR)
        {
            m_txtValue.text = dollar;
        }
        else if (type == MONEYICON_TYPE_STATE.UNITY_ADS)
        {
            m_txtValue.text = Localization.instance.Get("watch_ad");
        }
        else
        {
            m_txtValue.text = value > 0 ? UnityUtil.GetMoneyText(value) : string.Empty;
        }
    }

    public void SetBgColor(Color color)
    {
        m_imgBg.color = color;
    }
}
