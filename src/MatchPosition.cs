/*
 * Copies the target's world position onto this object, either every frame while autoUpdate is on
 * or when UpdatePosition is called.
 */
using UnityEngine;

public class MatchPosition : MonoBehaviour
{
	public Transform destinationElement;
	public bool autoUpdate	= true;

	private Transform _transform;

	private void Awake()
	{
		_transform = transform;
	}

	private void Update () 
	{
		if(autoUpdate)
		{
			UpdatePosition();
		}
	}

	public void UpdatePosition()
	{
		if(destinationElement != null)
		{
			transform.position = destinationElement.position;
		}
	}
}
