using UnityEngine;

/// <summary>
/// A screen component with one instance, made from its view in "ui_bundle" when none is live.
/// </summary>
public class MonoSingletonUI<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instantiate(string prefab)
    {
        T ui = (T)FindObjectOfType(typeof(T));
        if (ui == null)
        {
            ui = ShowUI.InstantiateGameObjectDevice("ui_bundle", prefab).GetComponentInChildren<T>();
        }
        return ui;
    }
}
