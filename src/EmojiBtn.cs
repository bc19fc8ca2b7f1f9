/*
 * Pressing sends an emoji named by this GameObject to MultiGameMgr.
 */
using UnityEngine;

public class EmojiBtn : MonoBehaviour
{
    public void OnPressEmoji()
    {
        MonoSingleton<MultiGameMgr>.instance.SendEmoji(gameObject.name);
    }
}
