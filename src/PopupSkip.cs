using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skip button over the opening of a first play: it ends the opening, so the tutorial starts.
/// </summary>
public class PopupSkip : MonoBehaviour
{
    public Button m_btnSkip;

    void Start()
    {
        m_btnSkip.onClick.AddListener(() => SingletonGameObject<InGameManager>.Instance.skipOpening = true);
    }
}
