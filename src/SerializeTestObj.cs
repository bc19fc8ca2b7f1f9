/// <summary>
/// The object SerializeTest shows in the Inspector; it holds no data.
/// </summary>
[System.Serializable]
public class SerializeTestObj
{
}
