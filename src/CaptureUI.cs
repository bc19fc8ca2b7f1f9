using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's mask ("UI_Root_TutoMask"): a text, and a hole over one of its targets that the
/// player is to tap.
/// </summary>
public class CaptureUI : MonoBehaviour
{
    public Text m_text;
    public GameObject[] m_captureObjs;

    public void OnText(string text)
    {
        m_text.text = text;
    }

    public void OnCapture(int idx)
    {
        OnCapture(idx, 0f);
    }

    /// <summary>Opens the hole over target idx after the delay, closing the others at once.</summary>
    public void OnCapture(int idx, float delay)
    {
        for (int i = 0; i < m_captureObjs.Length; i++)
        {
            m_captureObjs[i].SetActive(false);
        }
        StartCoroutine(Capture(idx, delay));
    }

    IEnumerator Capture(int idx, float delay)
    {
        yield return new WaitForSeconds(delay);
        m_captureObjs[idx].SetActive(true);
    }
}
