using UnityEngine;

/// <summary>
/// This component has no behaviour, and both Unity callbacks are empty.
/// </summary>
public class ShopBuySceneState : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
