/*
 * A cachable box that is dropped onto the course and then moved through a state machine. It falls
 * under the base class's physics and stands. If winged, it jumps while standing; it slides when a
 * kitty pushes it, plays a crash animation when hit, and may fly away. Changes come from direct
 * calls (drop, jump, flyAway), from Update, and from MainLogic events. Every box receives those
 * events and acts only when the box in the argument has its own id. One-time setup, including
 * event registration and the ray mask, happens on the first reset.
 */
using System;
using UnityEngine;

public class Box : DroppableObject, Dratetix.ICachable
{
	public int id;
	public Animator boxAnim;
	public Animator[] wingAnims;
	public GameObject wingsGroup;
	public GameObject modelObj;
	public State state;
	public BoxDesc.BoxType type;
	/// <summary>
	/// Z acceleration while sliding; it is negative, so the box slows down. energyRatio scales the
	/// kitty's boxResist into the initial boost.
	/// </summary>
	public float slideResist = -10f;
	public float energyRatio = 0.5f;
	public float jumpForce = 20f;
	public float flyAwaySpeed = 20f;
	/// <summary>
	/// Used by contains: how far ahead (front) or behind (back) of the box centre the kitty may be
	/// on the tested axis and still count as inside.
	/// </summary>
	public float frontThreshold = 3f;
	public float backThreshold = 1.8f;
	
	protected Kitty kitty;
	protected float startAltitude;
	protected float boost;
	protected float jumpInterval;
	protected bool initialized;
	protected bool winged;
	protected Vector3 tempPos;
	
	private float testTicks;
	private float testValue;
	
	/// <summary>
	/// Copied into the base class's layerMask on first initialisation; subclasses may override it.
	/// </summary>
	protected virtual int raycastLayer
	{
		get
		{
			return 2304;
		}
	}	
	
	protected static readonly string cakeTag = "Cake";
	protected static readonly string kittyTag = "Kitty";
	
	
	public bool IsActive
	{
		get
		{
			return state != State.Inactive;
		}
	}
	

	public bool IsJumping
	{
		get
		{
			return state == State.Jumping;
		}
	}	
	
	
	public void setActive(bool active)
	{
		if (!active)
		{
			reset();
		}
	}
	
	
	/// <summary>
	/// Returns the box to Inactive and hides it. Because the first call also runs initialize, a box
	/// that has never been reset does not react to kitty events.
	/// </summary>
	public void reset()
	{
		if(!initialized)
		{
			initialize();
		}
		
		kitty = null;
		
		id = -1;
		
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
		// Gravity is restored after acceleration is zeroed, so the next drop falls at once.
		acceleration.y = gravity;
		
		boost = 0f;
		
		jumpTicks = 0f;
		
		winged = false;
		
		state = State.Inactive;
		gameObject.SetActive(false);
	}


	public void postCreation()
	{
		state = State.Created;	
	}	

	
	/// <summary>
	/// Only x and z of the given point are used; the height is always startAltitude from config.
	/// </summary>
	public void setStartPos(Vector3 pos)
	{
		tempPos = pos;
		tempPos.y = startAltitude;
		transform.position = tempPos;
	}
	
	
	/// <summary>
	/// Turns the box by the rotation from its current forward to the course direction, so a box
	/// already facing that way is left as it is.
	/// </summary>
	public void setRotation(Course course)
	{
		Quaternion rot = Quaternion.FromToRotation(transform.forward, course.Direction);
		transform.Rotate(rot.eulerAngles);
	}	
	
	
	public void drop()
	{
		state = State.Falling;
		velocity = Vector3.zero;
		acceleration.y = gravity;
		
		gameObject.SetActive(true);
	}
	
	
	public void jump()
	{
		boxAnim.Play("touchGround");
		wingAnims[0].Play("Flapping");
		wingAnims[1].Play("Flapping");
		
		state = State.Jumping;
		velocity = Vector3.up * jumpForce;
		acceleration.y = gravity;
	}


	/// <summary>
	/// Only z acceleration is cleared. The box rises at flyAwaySpeed under whatever y acceleration
	/// it already had.
	/// </summary>
	public void flyAway()
	{
		boxAnim.Play("touchGround");
		wingAnims[0].Play("Flapping");
		wingAnims[1].Play("Flapping");
		state = State.FlyAway;
		velocity = Vector3.up * flyAwaySpeed;
		acceleration.z = 0;		
	}


	/// <summary>
	/// Random.value lies in [0,1], so a winged probability of 0.3 makes about 30% of boxes winged.
	/// A winged box gets skin 1 and jumps every jumpInterval seconds while standing.
	/// </summary>
	public void decideType()
	{
		winged = UnityEngine.Random.value <= MainLogic.getInstance().getWingedProb();
		if(winged)
		{
			jumpInterval = MainLogic.getInstance().getJumpInterval();
			modelObj.renderer.material.mainTexture = MainLogic.getInstance().getBoxSkin(1);
			wingsGroup.SetActive(true);
		}
		else
		{
			modelObj.renderer.material.mainTexture = MainLogic.getInstance().getBoxSkin(0);
			wingsGroup.SetActive(false);
		}	
	}
	
	
	/// <summary>
	/// Wings are hidden only when there is no attachment; for any other attachment wingsGroup keeps
	/// its current active state.
	/// </summary>
	public void setType(BoxDesc desc)
	{
		type = desc.type;
		modelObj.renderer.material.mainTexture = MainLogic.getInstance().getBoxSkin(desc.skinIdx);
		if(desc.attachment == BoxDesc.Attachment.None)
		{
			wingsGroup.SetActive(false);
		}
	}


	public void stopForTransition()
	{
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
	}


	public void stopWhenFruitEaten()
	{
		if(state == State.Jumping)
		{
			flyAway();
		}
	}
	

	/// <summary>
	/// Case 0 measures the kitty's x offset from the box; for example, with the defaults, +2.5 is
	/// inside (at most 3) and -2 is outside (below -1.8). Cases 1 and 2 flip the signs, on z and on
	/// x respectively. Any other index counts as outside.
	/// </summary>
	public bool contains(Kitty kitty, int directIdx)
	{
		switch(directIdx)
		{
		case 0:
			testValue = (kitty.transform.position.x - transform.position.x);
			return testValue <= frontThreshold && testValue >= -backThreshold;
			
		case 2:
			testValue = (kitty.transform.position.x - transform.position.x);
			return testValue >= -frontThreshold && testValue <= backThreshold;
			
		case 1:
			testValue = (kitty.transform.position.z - transform.position.z);
			return testValue >= -frontThreshold && testValue <= backThreshold;
					
		default:
			return false;
		}
	}


	public enum State
	{
		Inactive,
		Created,
		Falling,
		Standing,
		Sliding,
		Jumping,
		HitBox,
		SmashKitty,
		FlyAway
	}

	
	/// <summary>
	/// Seconds a winged box has spent standing. Reaching jumpInterval triggers a jump and restarts
	/// the count.
	/// </summary>
	private float jumpTicks;
	
	
	void Update()
	{
		switch(state)
		{
		case State.Standing:
			if(winged)
			{
				jumpTicks += Time.deltaTime;
				if(jumpTicks >= jumpInterval)
				{
					jumpTicks = 0f;
					jump();
				}
			}
			break;
			
		// Both cases wait until animator layer 0 is out of its transition before reporting.
		// SmashKitty keeps its state here, so BoxCrashKittyEnd is raised on each frame until
		// another handler changes the state.
		case State.HitBox:
			if(!boxAnim.IsInTransition(0))
			{
				state = State.Standing;
				MainLogic.Events.trigger(Dratetix.EventName.BoxBumpedEnd, this, this);
			}
			break;
			
		case State.SmashKitty:
			if(!boxAnim.IsInTransition(0))
			{
				MainLogic.Events.trigger(Dratetix.EventName.BoxCrashKittyEnd, this, this);
			}
			break;
		}
	}
	
	
	protected override void handleStart()
	{
		velocity = Vector3.zero;
		acceleration.y = gravity;
		isOnGround = false;
	}
	
	
	protected override void updateVelocity()
	{
		base.updateVelocity();
		// While sliding slower than the kitty, boost is added to z velocity. Once the box reaches
		// the kitty's z speed, it is held at that speed and boost is cleared.
		if (state==State.Sliding && kitty!=null && velocity.z < kitty.velocity.z)
		{
			velocity.z += boost * Time.deltaTime;
			if (velocity.z >= kitty.velocity.z)
			{
				velocity.z = kitty.velocity.z;
				boost = 0f;
			}
		}
		
		// Checked after the velocity update, so a change of direction caused by slideResist ends
		// the slide in the same step.
		if(hasStopped())
		{
			velocity.z = 0f;
			acceleration.z = 0f;
			state = State.Standing;
		}
	}	
	
	
	/// <summary>
	/// Landing on a cake announces the box as ready with its id, and landing on a kitty bounces it
	/// into a jump. A box in HitBox keeps that state, so its crash handling in Update is not cut
	/// short.
	/// </summary>
	protected override void onFallEnd()
	{
		boxAnim.Play("touchGround");
			
		if (state!=State.HitBox)
		{
			state = State.Standing;
				
			if(hitTag == cakeTag)
			{
				MainLogic.Events.trigger(Dratetix.EventName.BoxReady, this, id);
			}
			else if(hitTag == kittyTag)
			{
				jump();
			}
		}
	}	
	
	
	private void initialize()
	{
		layerMask = raycastLayer;

		velocity = Vector3.zero;
		acceleration.y = gravity;
		
		startAltitude = MainLogic.getInstance().config.fruitStartAltitude;
		
		registerEvents();
			
		initialized = true;
	}


	private void registerEvents()
	{
		MainLogic.Events.register(Dratetix.EventName.KittySlideIntoBox, beginSliding);
		MainLogic.Events.register(Dratetix.EventName.KittySlideThroughBox, endSliding);
		MainLogic.Events.register(Dratetix.EventName.KittyHitBoxBegin, onHitBoxBegin);
	}
	
	
	/// <summary>
	/// The box counts as stopped if z velocity changed sign since the last step or dropped from
	/// positive to about zero. For example, old 0.4 and new -0.1 give a negative product, so it has
	/// stopped.
	/// </summary>
	private bool hasStopped()
	{
		return state==State.Sliding &&
			(velocity.z * oldVelocity.z < 0f ||
			oldVelocity.z > 0f && Mathf.Approximately(velocity.z, 0f));
	}
	
	
	private void beginSliding(object sender, object args)
	{
		// Falling and jumping boxes ignore a push. The sender must cast to Kitty and the argument
		// to Box.
		if( state != State.Inactive &&
			state != State.Falling &&
			state != State.Jumping &&
			((Box)args).id == id)
		{
			state = State.Sliding;
			kitty = (Kitty)sender;
			winged = false;
			
			// Example: boxResist 10 with energyRatio 0.5 gives a boost of -5 per second.
			boost = -kitty.boxResist * energyRatio;
			acceleration.z = slideResist;
		}
	}
	
	
	/// <summary>
	/// Once the kitty has passed through, the box stops dead and stands, whatever state it was in.
	/// </summary>
	private void endSliding(object sender, object args)
	{
		if( state != State.Inactive &&
			((Box)args).id == id)
		{
			kitty = null;
			boost = 0f;
			acceleration = Vector3.zero;
			velocity = Vector3.zero;
			state = State.Standing;
		}
	}
	
	
	private void onHitBoxBegin(object sender, object args)
	{
		if( state != State.Inactive &&
			((Box)args).id == id)
		{
			// Freezes the box for the Crash animation; Update returns it to Standing and raises
			// BoxBumpedEnd.
			state = State.HitBox;
			velocity = Vector3.zero;
			acceleration = Vector3.zero;
			boxAnim.Play("Crash");		
		}
	}
}
