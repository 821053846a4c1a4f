/*
 * Plays effects with coroutines. The grand effect starts each emitter and its sound in turn, 0.3 s
 * apart, and stops all of them 1.5 s after the last. The combo effect emits for one second.
 */
using UnityEngine;
using System.Collections;

public class FireworkControl : MonoBehaviour
{
	public ParticleEmitter[] grandEffect;
	public ParticleEmitter comboEffect;
	private AudioSource[] grandSfx;
	public int grandRepeatNum = 2;
	private float emitInterval = 0.3f;
	private float stopWaitTime = 1.5f;
	private float comboEffectTime = 1f;
	
	void Start ()
	{
		// Each grand emitter's GameObject is expected to carry the AudioSource played alongside
		// it.
		grandSfx = new AudioSource[grandEffect.Length];
		for (int i=0; i<grandEffect.Length; ++i) {
			grandSfx[i] = grandEffect[i].gameObject.GetComponent<AudioSource>();
		}
	}

	public void showGrandEffect ()
	{
		StartCoroutine (emitGrandEffect ());
	}

	public void showComboEffect ()
	{
		StartCoroutine (emitComboEffect ());
	}

	IEnumerator emitGrandEffect ()
	{
		for (int i=0; i<grandEffect.Length; ++i) {		
			grandEffect [i].emit = true;
			grandSfx[i].Play();
			yield return new WaitForSeconds (emitInterval);
		}

		yield return new WaitForSeconds (stopWaitTime);

		for (int i=0; i<grandEffect.Length; ++i) {		
			grandEffect [i].emit = false;
		}
	}

	IEnumerator emitComboEffect ()
	{
		comboEffect.emit = true;
		yield return new WaitForSeconds (comboEffectTime);
		comboEffect.emit = false;
	}
}
