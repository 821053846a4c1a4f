/*
 * Drives one reusable box on the course: a builder configures it through reset, modify,
 * setDirection and setStartPos, then drop shows it and lets it fall under physics. Landing on a
 * Cake-tagged collider makes it Standing and reports BoxReady with its id; winged boxes then hop
 * on a timer. Kitty events broadcast on MainLogic's hub make it bounce a sliding kitty back, hop
 * when a crash event names it, or stop hopping. reset returns every part to its default layout and
 * hides the object, and the first reset also registers the event handlers.
 */
using UnityEngine;

using Dratetix;

// Provides the method to create tootling effect for bottom objects of Box set.
public class SuperBox : MonoBehaviour, ICachable
{
	// I regarded class BoxSetCreator as a factory.
	// So this class provide the product for that factory.
	// And it should have whatever it need to be used.
	
	public Animator[] wingAnims;
	public AudioSource hopSfx;
	public GameObject regularBox;
	/// <summary>
	/// Shown instead of regularBox for wingless jump boxes while the Easter theme is on.
	/// </summary>
	public GameObject basket;		// introduced Easter Event
	public Texture2D basketTex;		// introduced Easter Event
	public GameObject frontPanel;
	public GameObject backPanel;
	public GameObject topFlaps;
	public BoxTopTrigger topTrigger;
	public BoxTopTrigger basketTopTrigger;		// introduced Easter Event
	public GameObject topPanel;
	public GameObject frontFlaps;
	public GameObject backFlaps;
	public BoxFrontTrigger frontTrigger;
	public BoxBackTrigger backTrigger;
	public GameObject wingsGroup;
	public Material boxMaterial;
	public BoxBottomTrigger bottomCollider;
	public GameObject edgeColliderObj;
	public GameObject[] flapGroups;
	
	// set by Course.CreateBoxSet() and BoxAssembler
	public int id;
	public bool useBasket;		// introduced Easter Event
	
	protected static readonly string cakeTag = "Cake";
	protected static readonly string kittyTag = "Kitty";
	
	/// <summary>
	/// Update acts only on Standing (timed hops for winged boxes) and HitBox (a one-second bump
	/// that ends back in Standing).
	/// </summary>
	public enum State { Inactive, Created, Falling, Standing, Sliding, Jumping, HitBox, SmashKitty, FlyAway };
	public State state = State.Inactive;
	
	public bool IsActive { get { return state != State.Inactive; } }
	
	/// <summary>
	/// Deactivation goes through reset, which also hides the object; activation does nothing here,
	/// since drop is what shows the box.
	/// </summary>
	public void setActive(bool active)
	{
		if(!active) reset();
	}
	
	public float speedRatio = 0.5f;		// bouncing effect on sliding kitty
	protected BoxDesc desc = null;

	protected Vector3 tempPos;
	protected Vector3 courseDirect;
	protected int courseDirectIdx = 0;
	
	public float jumpInterval;
	public float jumpForce = 20.0f;
	public float jumpTypeRatio = 0.5f;
	
	protected float startAltitude;
	
	/// <summary>
	/// Count of kitty contacts ending on this box before HitLoopDetected is raised, at most once
	/// per reset.
	/// </summary>
	public int hitLoopThreshold = 20;
		
	protected int hitCount;
	protected bool hitLoopDetected;
	
	private bool initialized;
	private bool shouldSetBottomTrigger;
	
	public void reset()
	{
		// The first call registers events and caches start altitude and center of mass; later
		// calls skip that work.
		initialize();
		
		basket.renderer.material.mainTexture = basketTex;
		frontPanel.SetActive(true);
		backPanel.SetActive(true);
		topFlaps.SetActive(true);
		topTrigger.gameObject.SetActive(true);
		topPanel.SetActive(true);
		frontFlaps.SetActive(true);
		backFlaps.SetActive(true);
		frontTrigger.gameObject.SetActive(true);
		backTrigger.gameObject.SetActive(true);
		wingsGroup.SetActive(false);
		turnOnBottomGroup(true);
		
		// Velocities are cleared before toggleRigidbody(false) makes the body kinematic, so no
		// motion carries into the next use.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		resetFlaps();
		toggleRigidbody(false);
		frontTrigger.toggleTrigger(false);

		frontTrigger.reset(this);
		backTrigger.reset(this);
		bottomCollider.reset(this);
		topTrigger.reset(this);
		basketTopTrigger.reset(this);

		// The hop interval is re-read from MainLogic on every reset, so a reused box picks up the
		// current value.
		jumpInterval = MainLogic.getInstance().getJumpInterval();
		canJump = true;
		
		useBasket = false;
		hitCount = 0;
		hitLoopDetected = false;
		
		state = State.Inactive;
		
		regularBox.SetActive(true);
		basket.SetActive(false);
		
		// Leaves the box hidden; drop shows it again.
		gameObject.SetActive(false);
	}
	
	public void toggleRigidbody(bool turnOn)
	{
		// GetComponentsInChildren skips inactive objects, so only flaps under currently active
		// objects are switched.
		Flaps[] flaps = gameObject.GetComponentsInChildren<Flaps>();
		
		foreach(Flaps flap in flaps)
			flap.toggleRigidbody(turnOn);
		
		rigidbody.isKinematic = !turnOn;
	}
	
	public void resetFlaps()
	{
		Flaps[] flaps = gameObject.GetComponentsInChildren<Flaps>();
	
		foreach(Flaps flap in flaps)
			flap.reset();
	}
		
	public void setDirection(Course course)
	{
		this.courseDirect = course.Direction;
		this.courseDirectIdx = course.DirectionIdx;
	}
	
	public bool HasWings
	{
		// False until modify has supplied a description.
		get { return (desc != null)?
				(desc.attachment == BoxDesc.Attachment.Wings):
				false;
			}
	}
	
	public BoxDesc Description { get { return desc; } }
	
	public void postCreation()
	{
		state = State.Created;
	}
	
	public void setStartPos(Vector3 pos)
	{
		tempPos = pos;
		// Only the height comes from config (fruitStartAltitude); x and z come from the caller.
		tempPos.y = startAltitude;
		
		transform.position = tempPos;
	}

	public void setRotation(Course course)
	{
		// The rotation is computed from the current forward, so the result depends on how the box
		// is oriented before the call.
		Quaternion deltaRotation = Quaternion.FromToRotation(transform.forward, course.Direction);
		transform.Rotate(deltaRotation.eulerAngles);
	}

	public void modify(BoxDesc desc)
	{
		this.desc = desc;
		
		// Slide boxes lose the walls, top flaps and top trigger; Jump boxes lose the front and
		// back flaps, top panel, both side triggers and the bottom colliders.
		switch (desc.type)
		{
			case BoxDesc.BoxType.Slide:
				frontPanel.SetActive(false);
				backPanel.SetActive(false);
				topFlaps.SetActive(false);
				topTrigger.gameObject.SetActive(false);
				break;
			
			case BoxDesc.BoxType.Jump:
				frontFlaps.SetActive(false);
				backFlaps.SetActive(false);
				topPanel.SetActive(false);
				frontTrigger.gameObject.SetActive(false);
				backTrigger.gameObject.SetActive(false);
				bottomCollider.gameObject.SetActive(false);
				edgeColliderObj.SetActive(false);
				
				if(!HasWings && MainLogic.getInstance().useEasterTheme())
				{
					regularBox.SetActive(false);
					basket.SetActive(true);
				}
				break;
		}
		
		// Skin 1 is used for winged boxes and skin 0 otherwise, whatever the box type.
		if (HasWings)
		{
			boxMaterial.mainTexture = MainLogic.getInstance().getBoxSkin(1);
			wingsGroup.SetActive(true);
		}
		else
			boxMaterial.mainTexture = MainLogic.getInstance().getBoxSkin(0);
	}
	
	// Destroy gameObject.
	// I have to use both BoxSetCreator and BoxSetLockup as factory.
	// This function is necessary for BoxSetLockup.
	public void destroy()
	{
		Object.Destroy(gameObject);
	}
	
	// fall.
	public void drop()
	{
		// Bottom colliders are re-enabled for the fall; the Cake landing turns them off again.
		turnOnBottomGroup(true);
		state = State.Falling;
		// The object must be active before toggleRigidbody, since inactive children would not be
		// found and their rigidbodies not switched on.
		gameObject.SetActive(true);
		toggleRigidbody(true);
	}
	
	// Jump.
	public void jump()
	{
		// Slide boxes hop with full jumpForce, Jump boxes with jumpForce * jumpTypeRatio: with
		// defaults 20 versus 20 * 0.5 = 10 units/s of upward velocity change, independent of mass.
		switch (desc.type)
		{
			case BoxDesc.BoxType.Slide:
				rigidbody.AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
				break;
			
			case BoxDesc.BoxType.Jump:
				rigidbody.AddForce(Vector3.up * jumpForce * jumpTypeRatio, ForceMode.VelocityChange);
				break;
		}
		
		// Slide boxes get their bottom colliders back for the airtime; the next Cake landing
		// switches them off again.
		if(desc.type == BoxDesc.BoxType.Slide)
			turnOnBottomGroup(true);
		
		// Both wing animators are played even on wingless boxes, so every box needs two entries in
		// wingAnims.
		wingAnims[0].Play("Flapping");
		wingAnims[1].Play("Flapping");
		
		if(MainLogic.getInstance().UseSfx)
			hopSfx.Play();
		
		state = State.Jumping;
	}
	
	protected bool canJump = true;
	
	private float jumpTicks = 0.0f;
	private float bumpTicks = 0.0f;
	private int count = 0;

	void Update()
	{
		// jump & fly
		switch(state)
		{
			case State.Standing:
				// jumpTicks keeps accumulating across states and is zeroed only on a hop; canJump
				// is cleared once a kitty slides or falls into this box.
				if(canJump && (desc != null) && (desc.attachment == BoxDesc.Attachment.Wings))
				{
					// jump & fly
					jumpTicks += Time.deltaTime;
							
					if (jumpTicks >= jumpInterval)
					{
						jumpTicks = 0.0f;
						jump();
					}
				}

				break;
				
			case State.HitBox:

				bumpTicks += Time.deltaTime;
									
				// bumpTicks is zeroed when the bump starts, so the box stays in HitBox for about
				// one second.
				if (bumpTicks >= 1.0f)
				{
					state = State.Standing;
					MainLogic.Events.trigger( EventName.BoxBumpedEnd, this, this );
				}

				break;
		}
	}
	
	void OnCollisionEnter(Collision other)
	{
		// on ground
		if(state != State.HitBox && other.collider.tag == cakeTag)
		{
			turnOnBottomGroup(false);	// deactivate bottomCollider and KittyPlatform temporarily
			// A landing during a HitBox bump is ignored; any other Cake contact, including the end
			// of a hop, makes the box Standing again.
			state = State.Standing;
			// The box id goes as event args so listeners can tell boxes apart.
			MainLogic.Events.trigger( EventName.BoxReady, this, id );
			if(MainLogic.getInstance().UseSfx) MainLogic.getInstance().getBoxLandSfx().Play();
		}
	}
	
	void OnCollisionExit(Collision other)
	{
		if(other.collider.tag == kittyTag)
		{
			hitCount += 1;
			// hitLoopDetected stays true until reset, so with the default threshold only the 20th
			// contact exit raises the event.
			if(!hitLoopDetected && hitCount >= hitLoopThreshold)
			{
				hitLoopDetected = true;
				hitCount = 0;
				MainLogic.Events.trigger( EventName.HitLoopDetected, this, id );
			}
		}
	}
	
	void OnDestroy()
	{
		// Pairs with the registration in initialize, so a destroyed box stops receiving hub
		// events.
		unregisterEvents();
	}
	
	/// <summary>
	/// Leaves only vertical movement: x and z position and all rotation axes are frozen.
	/// </summary>
	public void applyConstraints()
	{
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ |
								RigidbodyConstraints.FreezeRotationY |
								RigidbodyConstraints.FreezeRotationX |
								RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ |
								RigidbodyConstraints.FreezePositionX |
								RigidbodyConstraints.FreezeRotationY |
								RigidbodyConstraints.FreezeRotationX |
								RigidbodyConstraints.FreezeRotationZ;
	}
	
	private void removeConstraints()
	{
		// Replaces all constraints, freeing position and x/z rotation once the kitty starts
		// running so the box can be pushed and tilted.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
	}
	
	private void turnOnBottomGroup(bool turnOn)
	{
		bottomCollider.gameObject.SetActive(turnOn);
		edgeColliderObj.SetActive(turnOn);
	}
	
	private void initialize()
	{
		if (!initialized)
		{
			registerEvents();
			
			startAltitude = MainLogic.getInstance().config.fruitStartAltitude;
			// A center of mass 2 units below the pivot makes the box harder to tip over.
			rigidbody.centerOfMass = new Vector3(0, -2, 0);
			initialized = true;
		}
	}
	
	private void registerEvents()
	{
		// If the hub does not exist yet, registration is skipped and initialize still marks itself
		// done, so it is not retried.
		if (MainLogic.Events != null)
		{
			MainLogic.Events.register( EventName.KittySlideBegin, onKittySlide );
			MainLogic.Events.register( EventName.BoxCrashKittyBegin, onFallOnKitty );
			MainLogic.Events.register( EventName.KittySlideIntoBox, onSlideIntoBox );
			MainLogic.Events.register( EventName.KittyFallIntoBox, onFallIntoBox );
			MainLogic.Events.register( EventName.KittyJumpBegin, onKittyJump );
			MainLogic.Events.register( EventName.KittyRunBegin, onKittyRun );
		}
	}
	
	private void unregisterEvents()
	{
		if (MainLogic.Events != null)
		{
			MainLogic.Events.unregister( EventName.KittySlideBegin, onKittySlide );
			MainLogic.Events.unregister( EventName.BoxCrashKittyBegin, onFallOnKitty );
			MainLogic.Events.unregister( EventName.KittyFallIntoBox, onFallIntoBox );
			MainLogic.Events.unregister( EventName.KittySlideIntoBox, onSlideIntoBox );
			MainLogic.Events.unregister( EventName.KittyJumpBegin, onKittyJump );
			MainLogic.Events.unregister( EventName.KittyRunBegin, onKittyRun );
		}
	}
	
	private void clearVerticalSpeed()
	{
		Vector3 temp = rigidbody.velocity;
		temp.y = 0;
		rigidbody.velocity = temp;
	}
	
	private void onKittyRun(object sender, object args)
	{
		removeConstraints();
	}
	
	private void onKittySlide(object sender, object args)
	{
		frontTrigger.toggleTrigger(true);
	}
	
	private void onKittyJump(object sender, object args)
	{
		frontTrigger.toggleTrigger(true);
	}
	
	private void onKittyHitBox(object sender, object args)		// disabled
	{
		state = State.HitBox;
		bumpTicks = 0.0f;
	}
	
	private void onFallOnKitty(object sender, object args)
	{
		// Every box receives these broadcast events; args carries the target box and all other
		// boxes return here.
		if (args != (object)this) return;
		jump();
	}
	
	private void onSlideIntoBox(object sender, object args)
	{
		if (args != (object)this) return;
		// The sender must be the NeoKitty, or the cast throws.
		NeoKitty cat = (NeoKitty)sender;

		// The box starts the exchange from rest, so only the transferred part moves it.
		rigidbody.velocity = Vector3.zero;
	
		// Example: kitty velocity (8, 3, 0) with speedRatio 0.5 gives forceVec (4, 0, 0); the
		// kitty loses 4 units/s horizontally and the box gains 4.
		Vector3 forceVec = cat.rigidbody.velocity * speedRatio;		// bouncing effect on sliding kitty
		forceVec.y = 0;
		
		cat.rigidbody.AddForce(-forceVec, ForceMode.VelocityChange);
		rigidbody.AddForce(forceVec, ForceMode.VelocityChange);
		
		// Stops timed hops until the next reset, as does a fall into the box.
		canJump = false;

		state = State.Sliding;
	}
	
	private void onFallIntoBox(object sender, object args)
	{
		if (args != (object)this) return;
		canJump = false;
	}
}
