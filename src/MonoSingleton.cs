using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance: the scene's component, else one made on a new GameObject.
/// Init runs once, when the instance is first reached.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T s_instance;

    public static T instance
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
                s_instance.Init();
            }
            return s_instance;
        }
    }

    public virtual void Init()
    {
    }
}
