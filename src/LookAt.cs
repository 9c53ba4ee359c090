/*
 * Each frame turns this object toward a target, or toward the main camera when mainCamera is set,
 * then adds the angleOffset rotation.
 */
using UnityEngine;

public class LookAt : MonoBehaviour 
{
	public Transform lookedElement;
	public bool mainCamera;

	public Vector3 angleOffset;

	private Transform _transform;

	private void Awake()
	{
		_transform = transform;
	}

	private void Update()
	{
		if(mainCamera && Camera.mainCamera != null)
		{
			lookedElement = Camera.mainCamera.transform;
		}

		if(lookedElement != null)
		{
			_transform.LookAt(lookedElement);
			_transform.Rotate(angleOffset);
		}
	}
}
