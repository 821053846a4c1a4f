using UnityEngine;
using Dratetix;

public class AccessoryKitty : MonoBehaviour
{
	public Vector3 dropPos;
	
	protected bool landed = false;
	
	void OnCollisionEnter(Collision other)
	{
		// The first contact after a release is the landing, reported on the title screen's event hub.
		if( !landed )
			TitleControl.Events.trigger( EventName.KittyLanded, this, null );
		landed = true;
	}
	
	public void drop()
	{
		rigidbody.isKinematic = false;
		landed = false;
		TitleControl.Events.trigger( EventName.KittyFall, this, null );
	}
	
	public void reset()
	{
		transform.localPosition = dropPos;
		rigidbody.isKinematic = true;
	}
}
