/*
 * Pooled pickup dropped onto a course. Course calls postCreation, setType, setStartPos and
 * setDownAnchor, and drop makes it visible and falling. The inherited raycast physics stops it,
 * and onFallEnd reports FruitReady with its id. A standing fruit spins and bobs, and touching a
 * collider tagged "Kitty" raises KittyEatFruit. eat hides the model, spawns the pickup effect and
 * 1.5 s later raises FruitReadyToRemove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dratetix;

public class Fruit : DroppableObject, ICachable
{
	public enum State
	{
		Inactive,
		Created,
		Falling,
		Standing,
		Eaten
	}

	private static readonly string kittyTag = "Kitty";
	/// <summary>
	/// The anchor chosen by index becomes the ray origin, and landing brings that point to the
	/// surface, so it decides how high the fruit rests.
	/// </summary>
	public Transform[] downAnchors;
	public static int ANCHOR_IDX_LOW = 0;
	public static int ANCHOR_IDX_MED = 1;
	public static int ANCHOR_IDX_HIGH = 2;
	
	public int id;
	public bool isSardine;
	/// <summary>
	/// Copied into layerMask by initialize, so the downward ray only hits colliders on layer 8.
	/// </summary>
	protected override int raycastLayer { get { return 0x100; } }
	public float rotateSpeed = 10f;
	public float floatSpeed = 1f;
	public float maxHeight = 5f;
	public float minHeight = 0f;
	public GameObject modelGroup;
	public GameObject fruitObj;
	public GameObject sardineObj;
	public GameObject pickupObj;
	public GameObject modelObj;
	public Transform floatTr;
	public State state;	
	public int fruitType;
	protected float startAltitude;
	protected float ySpeed;
	protected bool initialized;
	protected Vector3 tempPos;

	public bool IsActive { get { return state != State.Inactive; } }
	public void setActive (bool active) {
		if (!active) {
			reset();
		}
	}

	public int FruitType { get { return fruitType; } }
	
	public void reset () {
		// A pool may reset a fruit before Start runs, so initialization is done here on first use.
		if (!initialized) {
			initialize();
		}

		isSardine = false;
		modelGroup.SetActive(true);
		velocity = Vector3.zero;
		acceleration.y = gravity;
		ySpeed = floatSpeed;
		floatTr.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		downAnchor = downAnchors[0];
		state = State.Inactive;
		gameObject.SetActive(false);
	}

	public void postCreation ()
	{
		state = State.Created;
	}

	public void setStartPos (Vector3 pos)
	{
		// The caller's y is discarded; every fruit starts at the configured start altitude.
		tempPos = pos;
		tempPos.y = startAltitude;
		transform.position = tempPos;
	}
	
	public void setType (int typeIdx)
	{
		fruitType = typeIdx;
		modelObj.renderer.material.mainTexture = MainLogic.getInstance().getFruitSkin(typeIdx);
		// Reads isSardine, so that flag must be set before calling.
		fruitObj.SetActive(!isSardine);
		sardineObj.SetActive(isSardine);
	}

	public void drop ()
	{
		state = State.Falling;
		gameObject.SetActive(true);
	}

	public void setDownAnchor (int anchorIdx)
	{
		downAnchor = downAnchors[anchorIdx];
	}

	public void eat ()
	{
		state = State.Eaten;
		modelGroup.SetActive(false);
		Instantiate(pickupObj, transform.position+Vector3.up*3f, Quaternion.identity);
		StartCoroutine(delayRemoval());
	}

	void Update ()
	{
		if (state == State.Standing && MainLogic.getInstance().GameRunning) {
			transform.RotateAround(transform.position, Vector3.up, rotateSpeed*Time.deltaTime);
			floatTr.Translate(Vector3.up*ySpeed*Time.deltaTime);
			// floatTr bobs between minHeight and maxHeight, clamped at each bound before
			// reversing; with floatSpeed 1 and range 0..5 each leg takes 5 s.
			if (floatTr.localPosition.y >= maxHeight) {
				tempPos = floatTr.localPosition;
				tempPos.y = maxHeight;
				floatTr.localPosition = tempPos;
				ySpeed *= -1;
			} else if (floatTr.localPosition.y <= minHeight) {
				tempPos = floatTr.localPosition;
				tempPos.y = minHeight;
				floatTr.localPosition = tempPos;
				ySpeed *= -1;
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{
		// Once eat sets Eaten, further contacts raise nothing.
		if (state != State.Eaten && MainLogic.getInstance().GameRunning && other.tag == kittyTag) {
			MainLogic.Events.trigger(EventName.KittyEatFruit, other.gameObject.GetComponent<NeoKitty>(), this);
		}
	}

	IEnumerator delayRemoval ()
	{
		yield return new WaitForSeconds(1.5f);
		MainLogic.Events.trigger(EventName.FruitReadyToRemove, this, this);
	}
	
	protected override void handleStart ()
	{
		// Unlike the base, a fruit starts in the air and falls.
		velocity = Vector3.zero;
		acceleration.y = gravity;
		isOnGround = false;

		if (!initialized) {
			initialize();
		}
	}

	protected override void onFallEnd ()
	{
		state = State.Standing;
		MainLogic.Events.trigger (EventName.FruitReady, this, id);
	}

	private void initialize ()
	{
		layerMask = raycastLayer;
		velocity = Vector3.zero;			
		acceleration.y = gravity;
		ySpeed = floatSpeed;
		startAltitude = MainLogic.getInstance().config.fruitStartAltitude;
		initialized = true;
	}
}
