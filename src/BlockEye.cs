using UnityEngine;

/// <summary>
/// A block's eyes: an emotion shows for a second, then the eyes look normal again. A child named
/// after the style, if the model has one, is the one shown (none for the normal look).
/// </summary>
public class BlockEye : MonoBehaviour
{
    private const float EMOTION_TIME = 1f;

    public EMOTION_EYE_STYLE CurStyle = EMOTION_EYE_STYLE.NORMAL;
    private float emotionTimer = 0f;

    public void ShowEmotion(EMOTION_EYE_STYLE style)
    {
        CurStyle = style;
        emotionTimer = EMOTION_TIME;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(child.name == style.ToString());
        }
    }

    void Update()
    {
        if (CurStyle != EMOTION_EYE_STYLE.NORMAL && emotionTimer > 0f)
        {
            emotionTimer -= Time.deltaTime;
            if (emotionTimer <= 0f)
            {
                ShowEmotion(EMOTION_EYE_STYLE.NORMAL);
            }
        }
    }
}
