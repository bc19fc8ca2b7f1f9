/*
 * MonoBehaviour subject that keeps a list of observers and pushes each new position to every one
 * of them in the order they were added.
 */
using UnityEngine;
using System.Collections.Generic;

// 대상 구체 클래스
public class ConcreteSubject : MonoBehaviour, ISubject
{
    private List<IObserver> _observerList = new List<IObserver>();
    private Vector2 pos_vec = new Vector2();

    public void AddObserver(IObserver observer)
    {
        _observerList.Add(observer);
    }

    public void RemoveObserver(IObserver observer)
    {
        // Only the first matching entry is removed, and an observer that was never added is
        // ignored.
        int i = _observerList.IndexOf(observer);
        if (i >= 0)
        { _observerList.RemoveAt(i); }
    }

    public void NotifyObservers(Vector2 pos)
    {
        pos_vec.x = pos.x;
        pos_vec.y = pos.y;

        foreach (IObserver observer in _observerList)
        {
            observer.Notify(pos_vec);
        }
    }
}
