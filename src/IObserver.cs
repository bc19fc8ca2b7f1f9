using UnityEngine;

// 옵저버 인터페이스
public interface IObserver
{
    void Notify(Vector2 vPos);
}
