/*
 * Reports a kitty-tagged collider entering this trigger as KittySlideIntoBox and leaving it as
 * KittySlideThroughBox for the SuperBox set by reset. The triggered flag pairs each exit with one
 * earlier entry.
 */
using UnityEngine;
using Dratetix;

public class BoxBackTrigger : MonoBehaviour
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
			MainLogic.Events.trigger(EventName.KittySlideIntoBox, hitKitty, box);
		}
	}
	
	
	void OnTriggerExit(Collider other)
	{
		if (triggered && other.tag == kittyTag)
		{
			triggered = false;
			NeoKitty hitKitty = other.gameObject.GetComponent<NeoKitty>();
			MainLogic.Events.trigger(EventName.KittySlideThroughBox, hitKitty, box);
		}	
	}
}
