using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance: the scene's component, else one made on a new GameObject.
/// </summary>
public class SingletonGameObject<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (T)FindObjectOfType(typeof(T));
                if (s_instance == null)
                {
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_instance;
        }
    }
}
