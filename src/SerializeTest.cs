/*
 * Holds a SerializeTestObj field that Unity serializes into the Inspector.
 */
using UnityEngine;

public class SerializeTest : MonoBehaviour
{
    [SerializeField]
    SerializeTestObj serialObj;
}
