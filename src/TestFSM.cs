/*
 * Creates an InGameFSM when Unity calls Start, without changing it to any state.
 */
using UnityEngine;

public class TestFSM : MonoBehaviour
{
    InGameFSM ingameFSM;

    void Start()
    {
        this.ingameFSM = new InGameFSM();
    }
}
