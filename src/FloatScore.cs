/*
 * Pooled floating score label. display places it at the screen position of a world point. Update
 * moves it upward, holds full opacity for half of lifeTime, then fades text and outline to
 * transparent. Finally it raises FloatScoreExpired so its owner can return it through reset.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class FloatScore : MonoBehaviour, ICachable
{
	public Text label;
	public Outline effect;
	public RectTransform rectTr;
	public float speed = 10f;
	public float lifeTime = 1.5f;
	public float originSize = 30;
	private bool initialized;
	private bool displaying;
	private bool fading;
	private float ticks;
	private float halfTime;
	private Color baseColor;
	private Color clearColor;
	private Color baseEffectColor;
	private Color clearEffectColor;
	private Vector2 tempPos;
	private Color tempColor;

	public bool IsActive { get { return displaying; } }
	public void setActive (bool active) {}
	
	public void reset ()
	{
		// On first use only, speed is scaled by font size over originSize (font 45, originSize 30,
		// speed 10 gives 15), and the opaque and clear colours are cached.
		if (!initialized) {
			speed *= label.fontSize / originSize;
			baseColor = label.color;
			clearColor = baseColor;
			clearColor.a = 0;
			baseEffectColor = effect.effectColor;
			clearEffectColor = baseEffectColor;
			clearEffectColor.a = 0;
			initialized = true;
		}
		displaying = false;
		fading = false;
		ticks = 0;
		label.color = baseColor;
		effect.effectColor = baseEffectColor;
		gameObject.SetActive(false);
	}
	
	public void display (Vector3 pos, string score)
	{
		gameObject.SetActive(true);
		rectTr.position = Camera.main.WorldToScreenPoint(pos);
		rectTr.localScale = Vector3.one;
		label.text = score;
		displaying = true;
		fading = false;
		halfTime = lifeTime / 2;
	}

	void Awake ()
	{
		if (rectTr == null) {
			rectTr = label.gameObject.GetComponent<RectTransform>();
		}		
	}
	
	void Update ()
	{
		if (displaying) {
			rectTr.Translate(Vector3.up * speed * Time.deltaTime);
			if (!fading) {
				ticks += Time.deltaTime;
				if (ticks >= halfTime) {
					fading = true;
				}
			} else {
				ticks += Time.deltaTime;
				tempColor = label.color;
				// Alpha falls linearly from 1 over the second half: with lifeTime 1.5, halfTime is
				// 0.75 and ticks 1.125 gives alpha 0.5.
				tempColor.a = Mathf.Lerp(1, 0, (ticks-halfTime)/halfTime);
				label.color = tempColor;
				tempColor = effect.effectColor;
				tempColor.a = Mathf.Lerp(1, 0, (ticks-halfTime)/halfTime);
				effect.effectColor = tempColor;
				
				if (ticks >= lifeTime) {
					label.color = clearColor;
					effect.effectColor = clearEffectColor;
					MainLogic.Events.trigger(EventName.FloatScoreExpired, this, this);
				}
			}
		}
	}
}
