/*
 * Pooled floating sprite. display sets its sprite from MainLogic by type. Update moves it up and
 * fades it from white to clear over lifeTime, then raises FloatTextExpired.
 */
using UnityEngine;
using Dratetix;

public class FloatText : MonoBehaviour, ICachable
{
	public SpriteRenderer text;
	public float speed = 10f;
	public float lifeTime = 1.5f;
	private bool displaying;
	private float ticks;

	public bool IsActive { get { return displaying; } }
	public void setActive (bool active) {}
	
	public void reset ()
	{
		displaying = false;
		ticks = 0;
		text.color = Color.white;
		gameObject.SetActive(false);
	}
	
	public void display (Vector3 pos, int type)
	{
		gameObject.SetActive(true);
		transform.position = pos;
		transform.localRotation = Quaternion.identity;
		text.sprite = MainLogic.getInstance().getFloatText(type);
		displaying = true;
	}
	
	void Update ()
	{
		if (displaying) {
			transform.Translate(Vector3.up * speed * Time.deltaTime);
			ticks += Time.deltaTime;
			// With lifeTime 1.5, at 0.75 s the sprite is halfway between white and clear.
			text.color = Color.Lerp(Color.white, Color.clear, ticks/lifeTime);
			if (ticks >= lifeTime) {
				text.color = Color.clear;
				MainLogic.Events.trigger(EventName.FloatTextExpired, this, this);
			}
		}
	}
}
