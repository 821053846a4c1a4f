using UnityEngine;

/// <summary>
/// Spins the object about the world up axis at speed degrees per second. Negative values turn it
/// the other way.
/// </summary>
public class KittySelfRotate : MonoBehaviour
{
    public float speed = -10f;
	// Update is called once per frame
	void Update () {
        this.transform.Rotate(Vector3.up * speed * Time.deltaTime, Space.World);
	}
}
