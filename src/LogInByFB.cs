/*
 * MonoBehaviour whose Start and Update callbacks contain no code.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LogInByFB : MonoBehaviour {

	void Start ()
	{
	}

	void Update() {
	}

}
