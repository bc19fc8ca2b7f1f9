/// <summary>
/// A plain class with one instance, made on first use.
/// </summary>
public class SingletonTemplate<T> where T : class, new()
{
    static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }
    }
}
