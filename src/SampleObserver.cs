using UnityEngine;

public class SampleObserver : MonoBehaviour
{
    public ConcreteSubject m_subject;

    // Use this for initialization
    void Start()
    {
        // Both observers register in their constructors, so each NotifyObservers call reaches two
        // observers. m_subject must be assigned.
        ConcreteObserver cObserver1 = new ConcreteObserver(m_subject);
        ConcreteObserver cObserver2 = new ConcreteObserver(m_subject);

        m_subject.NotifyObservers(new Vector2(1f, 2f));
        m_subject.NotifyObservers(new Vector2(2f, 3f));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
