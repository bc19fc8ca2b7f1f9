/*
 * Unity component with empty Start and Update hooks; it does nothing.
 */
using UnityEngine;

public class JwNoteNameViewer : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
