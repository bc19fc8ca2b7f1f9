/*
 * Registers observers and passes a position to them through IObserver.Notify.
 */
using UnityEngine;

// 대상 인터페이스
public interface ISubject
{
    void AddObserver(IObserver observer);

    void RemoveObserver(IObserver observer);

    void NotifyObservers(Vector2 pos);
}
