/*
 * Logs every collision and, for front, edge or box tags, raises KittyHitBoxBegin on the
 * TestControl event manager, passing the hit object and this component.
 */
using UnityEngine;
using Dratetix;

public class TestCat: MonoBehaviour {
	
	protected const string FRONT_COLLIDER_TAG = "FrontTrigger";
	protected const string DOWN_COLLIDER_TAG = "BottomCollider";
	protected const string EDGE_COLLIDER_TAG = "EdgeCollider";
	protected const string BOX_COLLIDER_TAG = "Box";
	
	void OnCollisionEnter(Collision other) {
		Debug.Log("cat hits "+other.collider.tag);
		switch (other.collider.tag) {
		case FRONT_COLLIDER_TAG:
		case EDGE_COLLIDER_TAG:
		case BOX_COLLIDER_TAG:
			TestControl.Events.trigger(EventName.KittyHitBoxBegin, other.collider.gameObject, this);
			break;
		}
	}
}
