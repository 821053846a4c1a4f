/*
 * Raises KittyFallIntoBox once per reset when a kitty enters. A dying kitty still sets the flag,
 * so later entries are ignored too.
 */
using UnityEngine;
using Dratetix;

public class BoxTopTrigger : MonoBehaviour
{
	protected SuperBox box;

	private bool triggered;
	
	
	protected static string kittyTag = "Kitty";
	
	
	public void reset(SuperBox parent)
	{
		triggered = false;
		box = parent;
	}


	void OnTriggerEnter(Collider other)
	{
		if (!triggered && other.tag == kittyTag)
		{
			triggered = true;
			NeoKitty hitKitty = other.gameObject.GetComponent<NeoKitty>();
			if(!hitKitty.IsDying)
			{
				MainLogic.Events.trigger(EventName.KittyFallIntoBox, hitKitty, box);
			}
		}
	}
}
