/*
 * Raises BoxCrashKittyBegin the first time a kitty-tagged collider enters. With no exit handler,
 * it stays silent until reset clears the flag.
 */
using UnityEngine;
using Dratetix;

public class BoxBottomTrigger : MonoBehaviour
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
			MainLogic.Events.trigger(EventName.BoxCrashKittyBegin, hitKitty, box);
		}	
	}
}
