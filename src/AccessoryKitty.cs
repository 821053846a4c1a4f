using UnityEngine;
using Dratetix;

public class AccessoryKitty : MonoBehaviour
{
	public Vector3 dropPos;
	
	protected bool landed = false;
	
	void OnCollisionEnter(Collision other)
	{
		// Set on any contact.
		landed = true;
	}
	
	public void drop()
	{
		rigidbody.isKinematic = false;
		// Uses the title screen's event hub to report landing at the moment of release.
		TitleControl.Events.trigger( EventName.KittyLanded, this, null );
	}
	
	public void reset()
	{
		transform.localPosition = dropPos;
		rigidbody.isKinematic = true;
	}
}
