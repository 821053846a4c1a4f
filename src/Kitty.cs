/*
 * Drives one cat through a per-course cycle. dropAt places it above a course and lets it fall, and
 * onFallEnd makes it stand ready. beginCharge and beginRun push it forward, and beginSlide
 * switches to braking until its forward speed reverses or reaches zero and it stops. Update then
 * judges the stop: landing in a box or eating a fruit earns score and carries it to the course end
 * point, otherwise it dies. Overridden DroppableObject hooks handle stopping, forward raycast hits
 * and falling below the death line, and box events close the dying sequences.
 */
using UnityEngine;
using Dratetix;

public class Kitty : DroppableObject{
	protected enum State {
		Inactive,	// not in use
		Falling,	// falling
		Standing,	// after falling (on the ground), waiting for charge
		Charging,	// charging for its run
		Running,	// running
		Sliding,	// out of charging
		Stopped,	// stopped, awaiting further judgment
		Transition,	// smoothly transitioning to the next course
		Done,		// the kitty has completed its transition
		PreTransition, // stopped (without hitting the box), before transitioning to the next course
		Dying,		// in process of dying
		Dead		// kitty has died
	}

	/// <summary>
	/// Grows while Charging at chargeRate per second and is capped at maxEnergy, e.g. 10 per second
	/// reaches the cap of 20 after two seconds.
	/// </summary>
	public float runEnergy;

	public float runForce = 10;
	public float slideResist = -5;
	public float boxResist = -10;

	public float transitTime = 1;   // duration for kitty transition
	public float preTransitTime = 0.5f; // duration for kitty pretransition
    public float startRunForce = 4.5f;
    public float endRunForce = 6;
    public float chargeTime = 1;    // time to finish the charge
	public float maxEnergy = 20;
	public float chargeRate = 10;

	public string boxTag = "Box";
	public string fruitTag = "Fruit";

	/// <summary>
	/// Origin of the forward ray used for collision probing.
	/// </summary>
	public Transform forwardAnchor;

	public Vector3 startPos;
	public Vector3 regularScale;
	public Vector3 slidingScale;

	protected enum CoD {
		Alive,		// not dead
		HitBox,		// hit a box
		MissBox,	// stopped, without touching any boxes
		Smashed,	// smashed by a falling box
		Fallen		// fallen, out of the stage
	}

	protected State state;
	protected CoD deathCause;
	protected KittyDesc description;

	protected KittyVisual visualControl;	// control skins and effects

	protected Course currentCourse;
	/// <summary>
	/// Box the kitty is currently sliding through; it is null outside a box and is cleared when the
	/// kitty leaves the box or starts its transition.
	/// </summary>
	protected Box slidingBox;

	public bool isGhost;
	protected float startAltitude;
	protected float deathAltitude;

	/// <summary>
	/// Reused across frames by hitSomething; forwardInfo and forwardTag keep the last hit for the
	/// collision code that runs right after.
	/// </summary>
	private Ray forwardRay;
	private float forwardDist;
	private RaycastHit forwardInfo;
	private string forwardTag;
	private bool hitFlag;

	/// <summary>
	/// Scratch vector for building positions before they are assigned to the transform.
	/// </summary>
	protected Vector3 tempPos;

	private ParamAnimation<Vector3> transitAnim;
	private ParamAnimation<float> accelerateChange;

	/// <summary>
	/// Elapsed time in Transition and PreTransition, compared with transitTime and preTransitTime.
	/// </summary>
	private float transitTicks;
	private float preTransitTicks;

	/// <summary>
	/// Guards initialize so that event handlers are registered once, whichever of setDesc, reset or
	/// handleStart runs first.
	/// </summary>
	protected bool initialized = false;

	protected bool isReady;
	/// <summary>
	/// inBox and ateFruit decide, at the stop, whether the course was passed.
	/// </summary>
	protected bool inBox;
	protected bool ateFruit;

	// get the corresponding layers
	protected virtual int raycastLayer{
		get {
			// Bit mask of three physics layers for the base raycast; the forward probe below uses
			// only the two higher bits.
			return 256 | 512 | 1024;
		}
	}
	private int forwardLayers = 512 | 1024;

	public bool IsReady {
		get { return isReady; }
	}

	// drop in the course
	public void dropAt(Course course){
		currentCourse = course;

		rotateTowards(course);

		// Starts at startAltitude directly above the course origin with only vertical gravity, so
		// it falls straight down; isReady stays false until onFallEnd.
		tempPos = currentCourse.Origin;
		tempPos.y = startAltitude;
		transform.position = tempPos;
		acceleration.y = gravity;
		isReady = false;
		state = State.Falling;

		gameObject.SetActive(true);
	}

	public void setDesc(KittyDesc desc) {
        // Initialized lazily because setSkin needs the KittyVisual component that initialize
        // caches.
        if (!initialized) {
            initialize();
        }

		description = desc;
    	visualControl.setSkin(desc.index);
    }

    // state methods
    public void prepare(Course course){
    	// Sets up a new course without a fall; the result flags are cleared so a fruit or box from
    	// the previous course does not count again.
    	currentCourse = course;
		rotateTowards(course);
		inBox = false;
		ateFruit = false;
		isReady = true;
		state = State.Standing;
    }

    public void rotateTowards(Course course){
    	// Turns by the rotation from the current forward to the course direction, so the kitty's
    	// forward axis follows the course.
    	Quaternion rot = Quaternion.FromToRotation(transform.forward, course.Direction);
		transform.Rotate(rot.eulerAngles);
    }

	// stop is used by the finite state machine
	public void stop(){
		// Zeroes motion, restores the normal scale and leaves the kitty in Stopped, where the next
		// Update decides between success and death.
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
		transform.localScale = regularScale;
		state = State.Stopped;
	}

	// reset the kitty (occurs when the game ends)
	public void reset() {
        if (!initialized) {
            initialize();
        }

		// Returns the kitty to startPos, clears its course, box and all flags, and hides it until
		// dropAt activates it again.
		transform.position = startPos;
		transform.localScale = regularScale;

		currentCourse = null;
		slidingBox = null;
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
		
		inBox = false;
		ateFruit = false;
		isReady = false;
		hitFlag = false;

		deathCause = CoD.Alive;
		state = State.Inactive;

		gameObject.SetActive(false);
	}
	public void beginCharge() {
    	// Charging can begin only from Standing, so calls made while charging or running do
    	// nothing.
    	if(state == State.Standing) {
			state = State.Charging;
			MainLogic.Events.trigger(EventName.KittyChargeBegin, this, this);
		}
    }

	public void beginRun() {
		// Running may start straight from Standing without a charge; the acceleration is always
		// the constant runForce along world forward.
		if (state == State.Standing || state == State.Charging) {
			acceleration = Vector3.forward * runForce;
			state = State.Running;
			MainLogic.Events.trigger (EventName.KittyChargeEnd, this, this);
			MainLogic.Events.trigger (EventName.KittyRunBegin, this, this);
		}
	}

	// begin sliding (running charged kitty)
	public void beginSlide(){
		if(state == State.Running){
			// Negative acceleration brakes the kitty, and hasStopped later catches the moment its
			// speed reaches zero or reverses.
			acceleration = Vector3.forward * slideResist;
			transform.localScale = slidingScale;
			state = State.Sliding;
			isReady = false;
			MainLogic.Events.trigger(EventName.KittyRunEnd, this, this);
			MainLogic.Events.trigger(EventName.KittySlideBegin, this, this);
		}
	}


	// methods below are called by the parent

	protected override void handleStart(){
		if (!initialized) {
            initialize();
        }

		// Starts hidden and Inactive with gravity set; only dropAt makes it visible.
		velocity = Vector3.zero;
		acceleration.y = gravity;
		isOnGround = false;
		state = State.Inactive;

		gameObject.SetActive(false);
	}

	// after update velocity, kinematics begin
	protected override void updateVelocity(){
		base.updateVelocity();
		// Checked right after the new velocity is computed, so a stop takes effect before
		// collision and movement use that velocity.
		if(hasStopped()){
			stop();
		}
	}

	// after Vn+1 is given, no further change except collision may happen
	protected override void detectCollision(){
		base.detectCollision();

		if (state == State.Running) {
			// While Running, a box ahead is fatal. The kitty moves up to the hit point less
			// HIT_OFFSET, and stop runs before state becomes Dying, so the Stopped judgement in
			// Update never happens.
			if (hitSomething ()) {
				if (forwardTag == boxTag) {
					transform.Translate (Vector3.forward * (forwardInfo.distance - DroppableObject.HIT_OFFSET));
					stop ();
					state = State.Dying;
					deathCause = CoD.HitBox;
					MainLogic.Events.trigger (EventName.KittyHitBoxBegin, this, forwardInfo.collider.gameObject.GetComponent<Box> ());
				} else if (forwardTag == fruitTag) {
					getFruit ();
				}
			}
		} else if (state == State.Sliding) {
			// Kept in a field because it is used after the box-exit check below.
			hitFlag = hitSomething ();

			// Once the kitty is no longer inside the box it entered, braking returns to
			// slideResist and slidingBox is cleared so another box can be entered.
			if (slidingBox != null && !slidingBox.contains(this, currentCourse.DirectionIdx))
            {
                // Reset it back to the outside world.
                acceleration = Vector3.forward * slideResist;
                MainLogic.Events.trigger(EventName.KittySlideThroughBox, this, slidingBox);

                slidingBox = null;
            }

			if (hitFlag) {
				if (forwardTag == fruitTag) {
					getFruit ();
				}

				// A box is taken only while none is being slid through. A resting box is entered
				// with the stronger boxResist braking, while a jumping box kills the kitty just as
				// a hit does while running.
				if (slidingBox == null && forwardTag == boxTag) {
					slidingBox = forwardInfo.collider.gameObject.GetComponent<Box> ();

					if (!slidingBox.IsJumping) {
						inBox = true;

						acceleration = Vector3.forward * boxResist;
						MainLogic.Events.trigger (EventName.KittySlideIntoBox, this, slidingBox);
					} else {
						transform.Translate (Vector3.forward * (forwardInfo.distance - DroppableObject.HIT_OFFSET));
						stop ();
						state = State.Dying;
						deathCause = CoD.HitBox;
						MainLogic.Events.trigger (EventName.KittyHitBoxBegin, this, slidingBox);
					}
				}
			}
		}
	}

	// after position got updated, no further movement may occur
	protected override void move() {
		base.move();
		// Skipped once Dead, so KittyFallen fires only once while the kitty keeps falling.
		if(state != State.Dead) {
			if (transform.position.y <= deathAltitude) {
				state = State.Dead;
				deathCause = CoD.Fallen;
				MainLogic.Events.trigger(EventName.KittyFallen, this, this);
			}
		}
	}

	// the fall is about to begin
	protected override void onFallBegin(){
		state = State.Falling;
		// Clears horizontal acceleration so the fall is purely vertical and any run or slide push
		// ends.
		acceleration.x = 0;
		acceleration.z = 0;

		MainLogic.Events.trigger(EventName.KittyFall, this, this);
	}

	// landed on the ground
	protected override void onFallEnd(){
		visualControl.playLandingAnim();
		state = State.Standing;
		isReady = true;
	}

	private void Update(){
		// States advance here only while the game runs; Falling, Running and Sliding are driven by
		// the physics hooks instead.
		if(MainLogic.getInstance().GameRunning){
			switch (state) {
			case State.Charging:
				runEnergy += chargeRate * Time.deltaTime;
				if (runEnergy > maxEnergy) {
					runEnergy = maxEnergy;
				}
				break;
			case State.Stopped:
				isReady = false;
				// Stopped is judged once. Success needs either flag, the score comes from
				// MainLogic.computeScore, and the transit animation is set up before PreTransition
				// delays it by preTransitTime.
				if (inBox || ateFruit) {
					// succeed and start transition
					transitAnim.reset (transform.position, currentCourse.EndPoint, computeTransitTime ());
					transitTicks = 0;
					state = State.PreTransition;
					preTransitTicks = 0;
					MainLogic.Events.trigger (EventName.GainScore, this, MainLogic.computeScore (inBox, ateFruit));
					MainLogic.Events.trigger(EventName.KittyPreTransitionBegin, this, this);
					slidingBox = null;
				} else {
					// fail, die
					state = State.Dead;
					deathCause = CoD.MissBox;
					MainLogic.Events.trigger (EventName.KittyMissBox, this, this);
				}
				break;
			case State.PreTransition:
				preTransitTicks += Time.deltaTime;
				if (preTransitTicks >= preTransitTime) {
					state = State.Transition;
					MainLogic.Events.trigger (EventName.KittyPreTransitionEnd, this, this);
					MainLogic.Events.trigger (EventName.KittyTransitionBegin, this, this);
				}
				break;
			case State.Transition:
				// Only x and z follow the animation, and the current height is kept. After
				// transitTime the position snaps to EndPoint, whatever length the animation had.
				tempPos = transitAnim.progress (Time.deltaTime);
				tempPos.y = transform.position.y;
				transform.position = tempPos;
				transitTicks += Time.deltaTime;
				if (transitTicks >= transitTime) {
					state = State.Done;
					tempPos = currentCourse.EndPoint;
					tempPos.y = transform.position.y;
					transform.position = tempPos;
					MainLogic.Events.trigger (EventName.KittyTransitionEnd, this, this);
				}
				break;
			}
		}
	}

	private void initialize(){
		visualControl = gameObject.GetComponent<KittyVisual>();
		visualControl.initialize();
		// Config altitudes are read once here, so later config changes do not move the start or
		// death altitudes.
		layerMask = raycastLayer;
		velocity = Vector3.zero;
		acceleration.y = gravity;
		forwardRay = new Ray(Vector3.zero, Vector3.zero);
		startAltitude = MainLogic.getInstance().config.kittyStartAltitude;
		deathAltitude = MainLogic.getInstance().config.gameOverAltitude;
		isReady = false;
		inBox = false;
		ateFruit = false;
		hitFlag = false;
		transitAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, transitTime, new LinearVector3Animator());
		accelerateChange = new ParamAnimation<float>(startRunForce, endRunForce, chargeTime, new LinearFloatAnimator());
		registerEvents();
		initialized = true;
	}

	private void registerEvents(){
		// register events of interests
		MainLogic.Events.register(EventName.BoxBumpedEnd, onBumpedEnd);
		MainLogic.Events.register(EventName.BoxCrashKittyBegin, onSmashBegin);
		MainLogic.Events.register(EventName.BoxCrashKittyEnd, onSmashEnd);
	}

	private bool hitSomething(){
		// No ray is cast when the kitty is not moving.
		if(Mathf.Approximately(velocity.sqrMagnitude, 0)){
			return false;
		}
		forwardRay.origin = forwardAnchor.position;
		forwardRay.direction = currentCourse.Direction;
		// The ray length equals the distance travelled this frame, e.g. speed 6 over 0.02 s gives
		// 0.12, so only objects reached before the next step are reported.
		forwardDist = velocity.magnitude * Time.deltaTime;
		Debug.DrawRay(forwardRay.origin, forwardRay.direction);
		// Reset on each call so a tag from an earlier hit is never reused when nothing is hit.
		forwardTag = "unknown";
		if(Physics.Raycast(forwardRay, out forwardInfo, forwardDist, forwardLayers)){
			forwardTag = forwardInfo.collider.tag;
			
			return true;
		}
		return false;
	}

	private void getFruit() {
		// Reads the latest forwardInfo, so it must run right after hitSomething returned true on a
		// fruit.
		Fruit fruit = forwardInfo.collider.gameObject.GetComponent<Fruit>();
		ateFruit = true;

		MainLogic.Events.trigger(EventName.KittyEatFruit, this, fruit);
		MainLogic.Events.trigger(EventName.GainCombo, this, fruit);
	}

	private bool hasStopped(){
		// True while Running or Sliding when the z velocity changes sign, e.g. 0.2 then -0.1, or
		// drops from positive to about zero.
		return (state == State.Running || state == State.Sliding) &&
			(velocity.z * oldVelocity.z < 0 || oldVelocity.z > 0 && Mathf.Approximately(velocity.z, 0));
	}

	private float computeTransitTime(){
		// Distance is measured along x for direction indices 0 and 2 and along z for 1; any other
		// index leaves it 0 and gives a transit time of 0. It is divided by cakeWidth and clamped
		// to 0..1, so with width 3 and 1.5 left the result is half of transitTime.
		float dist = 0;
		switch(currentCourse.DirectionIdx){
			case 0:
			case 2:
				dist = Mathf.Abs(currentCourse.EndPoint.x - transform.position.x);
				break;
			case 1:
				dist = Mathf.Abs(currentCourse.EndPoint.z - transform.position.z);
				break;
		}
		float coeff = Mathf.Clamp(dist / MainLogic.getInstance().config.cakeWidth, 0, 1);
		return coeff * transitTime;
	}

	private void onBumpedEnd(System.Object sender, System.Object args){
		// Ends the box-hit dying sequence and passes the box on as the sender of KittyHitBoxEnd.
		state = State.Dead;
		MainLogic.Events.trigger(EventName.KittyHitBoxEnd, this, sender);
	}

	private void onSmashBegin(System.Object sender, System.Object args){
		// When smashed, motion freezes and the state stays Dying until onSmashEnd marks it Dead.
		state = State.Dying;
		deathCause = CoD.Smashed;
		velocity = Vector3.zero;
		acceleration = Vector3.zero;
	}

	private void onSmashEnd(System.Object sender, System.Object args){
		state = State.Dead;
	}
}
