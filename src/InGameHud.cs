using UnityEngine;

/// <summary>
/// The stage's head-up display: shows the in-game screen of the UI root.
/// </summary>
public class InGameHud : MonoBehaviour
{
    public void Init()
    {
        SingletonGameObject<InGameUI>.Instance.SetInGameMode();
    }
}
