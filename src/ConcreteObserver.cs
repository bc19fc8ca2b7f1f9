/*
 * Observer that registers itself with the given subject when constructed and passes each position
 * notification to UpdateScreen.
 */
using UnityEngine;

// 옵저버 구체 클래스
public class ConcreteObserver : IObserver, IScreen
{
    private ISubject _subject;

    public ConcreteObserver(ISubject subject)
    {
        InitObserver(subject);
    }

    public void InitObserver(ISubject subject)
    {
        _subject = subject;
        // 대상 추가
        _subject.AddObserver(this);
    }

    public void Notify(Vector2 vPos)
    {
        UpdateScreen(vPos);
    }


    // 화면 업데이트
    public void UpdateScreen(Vector2 vPos)
    {
    }
}
