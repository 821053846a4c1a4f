/*
 * Records the rigidbody's starting position and switches it between physics-driven and kinematic.
 */
using UnityEngine;

public class Flaps : MonoBehaviour
{
	protected Vector3 oldPos;

	private void Start()
	{
		oldPos = this.rigidbody.position;
	}

	public void reset()
	{
	}

	public void toggleRigidbody(bool turnOn)
	{
		this.rigidbody.isKinematic = !turnOn;
	}
}
