using UnityEngine;

/// <summary>
/// The piano's keyboard on the screen, shown while the piano is the instrument in use.
/// </summary>
public class PianoUI : MonoBehaviour
{
    public GameObject m_keyboard;

    public void ShowUI()
    {
        m_keyboard.SetActive(true);
    }

    public void HideUI()
    {
        m_keyboard.SetActive(false);
    }
}
