/*
 * Lets callers switch its collider between solid and trigger; reset makes it solid again and
 * stores the SuperBox.
 */
using UnityEngine;
using Dratetix;

public class BoxFrontTrigger : MonoBehaviour
{
	protected SuperBox box;

	private bool triggered;
	
	
	protected static string kittyTag = "Kitty";
	
	
	public void toggleTrigger(bool isTrigger)
	{
		collider.isTrigger = isTrigger;	
	}
	
	
	public void reset(SuperBox parent)
	{
		triggered = false;
		collider.isTrigger = false;
		box = parent;
	}
}
