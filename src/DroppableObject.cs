/*
 * Base for objects that fall under constant gravity and come to rest on colliders below them. On
 * each physics step while the game runs, acceleration is integrated into velocity. A downward
 * raycast from downAnchor then switches between standing and falling, and the velocity is applied.
 * Subclasses hook in through handleStart, onFallBegin, onFalling and onFallEnd.
 */
using UnityEngine;

public class DroppableObject : MonoBehaviour
{
	/// <summary>
	/// Probe length used while standing or moving very slowly; HIT_OFFSET leaves a small gap above
	/// the surface when landing.
	/// </summary>
	protected static readonly float SHORT_DISTANCE = 0.5f;
	protected static readonly float HIT_OFFSET = 5.0e-3f;
	
	public Transform downAnchor;
	public Vector3 velocity;
	public Vector3 acceleration;
	protected Vector3 oldVelocity;
	protected float gravity;
	public int layerMask; //what collision layers the raycast hits
	
	protected bool hasSupport;
	protected bool isOnGround;
	protected RaycastHit hitInfo;
	private Ray downRay;
	private float testDistance;
	
	protected virtual int raycastLayer { get { return 0; } }

	protected string hitTag = "unknown";

	void Start ()
	{
		gravity = MainLogic.getInstance().Gravity;
		downRay = new Ray (downAnchor.position, Vector3.down);
		handleStart();
	}
	
	void FixedUpdate ()
	{
		if (MainLogic.getInstance().GameRunning) {
			updateVelocity();
			detectCollision();
			move();
		}
	}
	
	
	protected virtual void handleStart ()
	{
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
		isOnGround = true;
	}
	
	protected virtual void handleFixedUpdate ()
	{
	}
	
	protected virtual void updateVelocity ()
    {
		oldVelocity = velocity;
		velocity += acceleration * Time.deltaTime;
	}
	
	protected virtual void detectCollision ()
	{
		hasSupport = checkSupport();
		if (isOnGround) {	
			if (!hasSupport) {
				// free fall
				acceleration.y = gravity;
				isOnGround = false;
				onFallBegin();
			} else {
				// stands still
				// do nothing
			}
		} else {
			if(hasSupport) {
				// try to stop landing
				// correct pos
				transform.Translate(Vector3.down * (hitInfo.distance - HIT_OFFSET));
				// free fall stops
				acceleration.y = 0f;
				velocity.y = 0f;
				// stands still
				isOnGround = true;
				onFallEnd();
			} else {
				// velocity.y turning from non-negative to negative means the top of an upward arc,
				// reported as a new fall.
				if (velocity.y < 0f) {
					if (oldVelocity.y >= 0f) {
						onFallBegin();
					} else {
						// no state change, still falling
						onFalling();
					}
				}
			}
		}
	}
	
	protected virtual void move ()
	{
		transform.Translate (velocity * Time.deltaTime);
	}
	
	protected virtual void onFallBegin() 
	{
	}

	protected virtual void onFalling() 
	{
	}

	protected virtual void onFallEnd ()
	{
	}

	protected bool checkSupport()
	{
		downRay.origin = downAnchor.position;
		if (isOnGround) {
			testDistance = SHORT_DISTANCE;
		} else {
			// In the air the ray covers exactly this step's downward travel; velocity.y of -20 and
			// a step of 0.02 give 0.4 units. When rising or nearly still, the value drops to 5e-4
			// or below and SHORT_DISTANCE is used.
			testDistance = -velocity.y*Time.deltaTime;
			if (testDistance <= 5.0e-4f) {
				testDistance = SHORT_DISTANCE;
			}
		}
		hitTag = "unknown";
		if (Physics.Raycast(downRay, out hitInfo, testDistance, layerMask)) {
			// hitTag keeps the tag of whatever was hit, or "unknown" when nothing was.
			hitTag = hitInfo.collider.tag;
			return true;
		}
		return false;
	}
}
