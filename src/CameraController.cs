/*
 * Keeps the camera at the world offset from target captured in Start, without rotating it.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	[Header(" Target ")]
	public Transform target;
	private Vector3 initialOffset;

	private void Start()
	{
        initialOffset = transform.position - target.position;
	}

	private void Update()
	{
		transform.position = target.position + initialOffset;
	}
}
