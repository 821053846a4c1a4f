/*
 * Drives the player kitty through one course at a time as a state machine. dropAt places it above
 * the course in Falling, and touching a Cake collider makes it Standing. beginCharge, beginRun,
 * jump and beginSlide then move it through Charging, Running, Jumping and Sliding, while
 * FixedUpdate applies run force, counts flips and stops it once it is slow. Update turns Stopped
 * into PreTransition when event handlers set inBox or ateFruit, and into Dead otherwise.
 * PreTransition leads to a kinematic Transition to endPoint, ending in Done. prepare readies the
 * next course, and reset hides it as Inactive.
 */
using UnityEngine;
using Dratetix;

public class NeoKitty : MonoBehaviour {
	
	//drop
	public Vector3 startPos;
	public Vector3 regularScale;
	public Vector3 slidingScale;
	public Vector3 a;
	//run
	public float runForce = 10;
	public float transitSpeed = 120;
	//jump
	public float jumpRatio = 0.5f;
	/// <summary>
	/// jump first removes jumpRatio of the horizontal speed, then adds an upward velocity of the
	/// full horizontal speed times this value.
	/// </summary>
	public float acturalJumpRatio = 0.7f;
	//physics
	public float stopThreshold = 0.1f;
	/// <summary>
	/// Distance past endPoint along the course axis at which runsOver treats the kitty as fallen.
	/// </summary>
	public float runsOverThreshold = 10.0f;
	/// <summary>
	/// startRunForce, endRunForce and chargeTime are only read when initialize builds
	/// accelerationChange, so changing them afterwards has no effect.
	/// </summary>
	public float startRunForce = 4.5f;
	public float endRunForce = 6.0f;
	public float chargeTime = 1;
	public float transitTime = 1;
	public float preTransitTime = 0.5f;
	public KittyEffect trailEffect;
	public KittySound soundControl;
	//Collider
	protected const string FRONT_COLLIDER_TAG = "FrontTrigger";
	protected const string DOWN_COLLIDER_TAG = "BottomCollider";
	protected const string EDGE_COLLIDER_TAG = "EdgeCollider";
	protected const string BOX_COLLIDER_TAG = "Box";
	protected const string CAKE_TAG = "Cake";
	/// <summary>
	/// These sizes and offsets are swapped onto the two sphere colliders by toggleSlidingScale, so
	/// the hit shape shrinks together with the sliding scale.
	/// </summary>
	public Vector3 frontCenterRegular;
	public Vector3 frontCenterSliding;
	public float frontRadiusRegular;
	public float frontRadiusSliding;
	public Vector3 backCenterRegular;
	public Vector3 backCenterSliding;
	public float backRadiusRegular;
	public float backRadiusSliding;
	public SphereCollider frontCollider;
	public SphereCollider backCollider;
	//row hit
	public float angleAccumStep = 30.0f;
	protected enum CoD { Alive, HitBox, MissBox, Smashed, Fallen };	// cause of death
	protected CoD deathCause;
	
	/// <summary>
	/// Charging, Standing and Done carry no per-frame logic here. FixedUpdate acts on Running,
	/// Sliding, Jumping and Transition, and Update acts on Stopped, PreTransition and the moving
	/// states.
	/// </summary>
	public enum State { Inactive, Falling, Standing, Charging, Running, Sliding, Jumping, Stopped, Transition, Done, PreTransition, Dying, Dead };
	public State state;
	public bool IsReady{
		get{ return isReady; }
		set{ isReady = value; }
	}
	public bool IsIdle{get{ return state == State.Standing; }}
	public bool IsRunning{get{ return state == State.Running; }}
	public bool IsDying{ get{ return state == State.Dying; } }
	
	public GameObject smokePrefab;
	public GameObject firePrefab;
	public GameObject batPrefab;
	
	protected KittyDesc description;
	protected KittyVisual visualControl;
	protected float startAltitude;
	protected float deathAltitude;
	protected Vector3 tempPos;
	/// <summary>
	/// Copied from the course in dropAt and prepare; runsOver measures against it, and
	/// PreTransition overwrites its y before using it as the transit target.
	/// </summary>
	protected Vector3 endPoint;
	protected Vector3 direction;
	public float angleRotated; //totally rotated angle
	/// <summary>
	/// Course direction id: 0 and 2 travel along X and 1 along Z. It selects the constraint set,
	/// the runsOver test and the flip sign.
	/// </summary>
	protected int directIdx;
	protected bool initialized;
	protected bool isReady;
	protected bool showTail;
	protected bool inBox;
	protected bool ateFruit;//player ate fruit and will go to generate box (after run end)

	/// <summary>
	/// Recorded at the first landing only; resetTransform places the kitty 0.05 above it before
	/// each transition.
	/// </summary>
	private float landingHeight;
	private float preTransitTicks;
	private float smokeTicks;
	private Quaternion prevRotate;
	private Quaternion curRotate;
	private float angleBetween;
	private float prevAngle;
	private int fwdAmount, bakAmount, rotAmount;
	private GameObject smokeObj;
	private GameObject batObj;
	
	private int boxRemoveCount;
	private Vector3 transitDirect;
	
	ParamAnimation<float> accelerationChange;
	

	/// <summary>
	/// Earlier calls to setDesc, reset or attachAccessory may already have run initialize. Either
	/// way, Start leaves the kitty Inactive and disabled until dropAt.
	/// </summary>
	void Start(){
		if(!initialized){ initialize(); }
		state = State.Inactive;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// While the game is not running, nothing here runs, including the death check below.
	/// </summary>
	void FixedUpdate () {
		if(!MainLogic.getInstance().GameRunning){
			return;
		}
		
		switch(state){
		case State.Running:
			// runForce is overwritten with the animated value, and an impulse is added every
			// physics step, so speed keeps rising for as long as the kitty runs.
			runForce = accelerationChange.progress(Time.deltaTime);
			rigidbody.AddForce(direction * runForce, ForceMode.Impulse);
			break;
		case State.Sliding:
			trackRotation();
			smokeTrail(Time.deltaTime);
			// stop sets Stopped, and Update handles it on its next frame.
			if(rigidbody.velocity.magnitude < stopThreshold || rigidbody.IsSleeping()){ stop(); }
			break;
		case State.Jumping:
			trackRotation();
			if(rigidbody.velocity.magnitude < stopThreshold || rigidbody.IsSleeping()){ stop(); }
			break;
		case State.Transition:
			// Kinematic move straight toward endPoint, which is not limited by the rigidbody
			// constraints; a step never goes past it.
			transform.Translate(transitDirect * Mathf.Min(transitSpeed * Time.deltaTime, Vector3.Distance(transform.position, endPoint)), Space.World);
			// The 0.5 tolerance ends the move. The kitty is then snapped onto endPoint and raised
			// 1 unit so it drops back under physics once kinematic is off.
			if(Vector3.Distance(transform.position, endPoint) < 0.5f){
				//rectify position
				tempPos = endPoint;
				tempPos.y = transform.position.y + 1.0f;
				transform.position = tempPos;
				rigidbody.isKinematic = false;
				state = State.Done;
				MainLogic.Events.trigger(EventName.KittyTransitionEnd, this, this);
			}
			break;
		}
				
		//death if fallen
		if(state != State.Dead){
			// Skipping Dead keeps KittyFallen from firing again every step. Any other state,
			// including Dying or Transition, can still end here.
			if(transform.position.y <= deathAltitude || runsOver()){
				state = State.Dead;
				deathCause = CoD.Fallen;
				MainLogic.Events.trigger(EventName.KittyFallen, this, this);
			}
		}
	}
	
	void Update(){
		if(MainLogic.getInstance().GameRunning){
			switch(state){
			case State.Stopped:
				isReady = false;
				if(showTail && trailEffect.growthBySpeed){ trailEffect.setEmissionRate(0.0f); }
				// Restarting the force animation makes the next run begin again at startRunForce.
				accelerationChange.reset();
				if(inBox || ateFruit){ //line up with box
					state = State.PreTransition;
					preTransitTicks = 0;
					MainLogic.Events.trigger(EventName.KittyPreTransitionBegin, this, this);
				}else{//dead
					state = State.Dead;
					deathCause = CoD.MissBox;
					MainLogic.Events.trigger(EventName.KittyMissBox, this, this);
				}	
				break;
			
			// The kitty waits preTransitTime in place. Velocity, scale and orientation are then
			// reset before the body goes kinematic, so the transit starts from a clean pose.
			case State.PreTransition:
				preTransitTicks += Time.deltaTime;
				if(preTransitTicks >= preTransitTime){
					MainLogic.Events.trigger(EventName.KittyPreTransitionEnd, this, this);
					
					//begin transition
					state = State.Transition;
					//rigid parameters
					resetRigid();
					toggleSlidingScale(false);
					//transform parameters
					resetTransform();
					//set kinematic
					rigidbody.isKinematic = true;
					//set transit direction
					endPoint.y = transform.position.y;
					// endPoint was given the kitty's own height just above, so the direction is
					// horizontal and the move stays at that height.
					transitDirect = endPoint - transform.position;
					transitDirect.Normalize();
					
					MainLogic.Events.trigger(EventName.KittyTransitionBegin, this, this);
				}
				break;
				
			case State.Running:
			case State.Sliding:
			case State.Jumping:
				//visual changes
				if(showTail && trailEffect.growthBySpeed){
					trailEffect.setEmissionRate(rigidbody.velocity.magnitude * 0.8f);
				}
				break;
			}
		}
	}
	
	//kitty landing or box bumping
	void OnCollisionEnter(Collision other){
		// Any collider whose tag is not Cake counts as a box hit in every state, and the event
		// carries the collided object.
		switch(other.collider.tag){
		case CAKE_TAG:
			switch(state){
			//landing
			case State.Falling:
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				// Freezes rotation and the sideways position axis, so the kitty can only move
				// along its course line.
				setConstraints(directIdx);
				
				landingHeight = transform.position.y;
				state = State.Standing;
				isReady = true;
				MainLogic.Events.trigger(EventName.KittyLanded, this, this);
				break;
				
		    //land on cake
		    case State.Jumping:
				// The state is set to Running first because beginSlide acts only in Running; a
				// jump landing on cake thus turns straight into a slide.
				state = State.Running;
			    beginSlide();
			    MainLogic.Events.trigger(EventName.KittyLandOnCake, this, this);
			    break;
			
			case State.PreTransition:
				//do nothing
				break;
				
			}
			break;
			
		default:
			//bumping into box
			MainLogic.Events.trigger(EventName.KittyHitBoxBegin, this, other.collider.gameObject);
			break;
		}
	}
	
	/// <summary>
	/// Callers check initialized first, so the event handlers are registered only once.
	/// </summary>
	void initialize(){
		visualControl = gameObject.GetComponent<KittyVisual>();
		visualControl.initialize();
		
		startAltitude = MainLogic.getInstance().config.kittyStartAltitude;
		deathAltitude = MainLogic.getInstance().config.gameOverAltitude;
		
		accelerationChange = new ParamAnimation<float>(startRunForce, endRunForce, chargeTime, new LinearFloatAnimator());
		
		isReady = false;
		inBox = false;
		ateFruit = false;
		registerEvents();
		initialized = true;
	}
	
	void registerEvents(){
		MainLogic.Events.register(EventName.KittyEatFruit, onEatFruit);
		MainLogic.Events.register(EventName.BoxBumpedEnd, onHitBoxEnd);
		MainLogic.Events.register(EventName.KittySlideIntoBox, onEnterBox);
		MainLogic.Events.register(EventName.KittyFallIntoBox, onFallIntoBox);
		MainLogic.Events.register(EventName.HitLoopDetected, breakHitLoop);
	}
	
	//directId: direction ID
	void setConstraints(int directId){
		// Directions 0 and 2 freeze position Z and direction 1 freezes position X, with all
		// rotations frozen. Any other id leaves the constraints unchanged.
		switch(directId){
		case 0:
			rigidbody.constraints = 
				RigidbodyConstraints.FreezeRotationX |
				RigidbodyConstraints.FreezeRotationY |
				RigidbodyConstraints.FreezePositionZ |
				RigidbodyConstraints.FreezeRotationZ;
			break;

		case 1:
			rigidbody.constraints = 
				RigidbodyConstraints.FreezeRotationX |
				RigidbodyConstraints.FreezeRotationY |
				RigidbodyConstraints.FreezeRotationZ |
				RigidbodyConstraints.FreezePositionX;
			break;
			
		case 2:
			rigidbody.constraints = 
				RigidbodyConstraints.FreezeRotationX |
				RigidbodyConstraints.FreezeRotationY |
				RigidbodyConstraints.FreezePositionZ |
				RigidbodyConstraints.FreezeRotationZ;
			break;
		}
	}
	
	void setJumpConstraints(){
		// Lifting every constraint lets the body tumble in the air, which trackRotation counts as
		// flips.
		rigidbody.constraints = RigidbodyConstraints.None;
	}
	
	void resetTransform(){
		transform.localRotation = Quaternion.identity;
		Quaternion rot = Quaternion.FromToRotation(transform.forward, direction);
		transform.Rotate(rot.eulerAngles);
		tempPos = transform.position;
		tempPos.y = landingHeight + 0.05f;
		transform.position = tempPos;
	}
	
	void resetRigid(){
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.rotation = Quaternion.identity;
		rigidbody.rotation = Quaternion.Euler(direction);
	}
	
	/// <summary>
	/// Scale and both collider shapes change together, so the collision shape always matches the
	/// visible pose.
	/// </summary>
	void toggleSlidingScale(bool isSliding){
		if(isSliding){
			transform.localScale = slidingScale;
			frontCollider.center = frontCenterSliding;
			frontCollider.radius = frontRadiusSliding;
			backCollider.center = backCenterSliding;
			backCollider.radius = backRadiusSliding;
		}else{
			transform.localScale = regularScale;
			frontCollider.center = frontCenterRegular;
			frontCollider.radius = frontRadiusRegular;
			backCollider.center = backCenterRegular;
			backCollider.radius = backRadiusRegular;
		}
	}
	
	/// <summary>
	/// Direction 0 overshoots toward -X, 1 toward +Z and 2 toward +X. For example, with direction
	/// 2, endPoint.x 50 and threshold 10, the kitty counts as fallen once x passes 60.
	/// </summary>
	bool runsOver(){
		switch(directIdx){
		case 0:
			return transform.position.x < endPoint.x - runsOverThreshold;
		case 1:
			return transform.position.z > endPoint.z + runsOverThreshold;
		case 2:
			return transform.position.x > endPoint.x + runsOverThreshold;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Picks which angularVelocity component trackRotation reads: z (2) for directions 0 and 2, and
	/// x (0) otherwise.
	/// </summary>
	int getAngleIndex(int directIdx){
		switch(directIdx){
		case 0:
		case 2:
			return 2;
		case 1:
			return 0;
		default:
			return 0;
		}
	}
	
	// rotate towards direction
	public void rotateTowards(Course course){
		direction = course.Direction;
		Quaternion finalRotate = Quaternion.FromToRotation(transform.forward, course.Direction);
		transform.Rotate(finalRotate.eulerAngles);
	}
	
	/// <summary>
	/// Constraints are not set here; they are applied on landing, so the kitty falls freely from
	/// startAltitude.
	/// </summary>
	public void dropAt(Course course){
		rotateTowards(course);
		directIdx = course.DirectionIdx;

		tempPos = course.Origin;
		tempPos.y = startAltitude;
		transform.position = tempPos;
		
		endPoint = course.EndPoint;
		prevRotate = rigidbody.rotation;
		angleRotated = 0;
		prevAngle = 0;
		
		isReady = false;
		state = State.Falling;
		
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Any earlier trail effect is destroyed before a new one is allocated for the theme, and the
	/// new one starts switched off.
	/// </summary>
	public void setDesc(KittyDesc desc){
		if(!initialized){ initialize(); }
		
		description = desc;
		visualControl.setSkin(desc.index);
		
		if(trailEffect != null){ Destroy(trailEffect.gameObject); }
		
		trailEffect = MainLogic.getInstance().allocateEffect(desc.themeId);
		trailEffect.attach(transform);
		
		trailEffect.turnOff();
		
		if(soundControl != null){ soundControl.initKittySound(description); }
	}
	
	public void attachAccessory(int accessoryId){
		if(!initialized){ initialize(); }
		visualControl.setAccessory(accessoryId);
	}
	
	/// <summary>
	/// Readies an already landed kitty for the next course without moving it: new direction,
	/// constraints and endPoint, and cleared box/fruit flags.
	/// </summary>
	public void prepare(Course course){
		rotateTowards(course);
		
		directIdx = course.DirectionIdx;
		setConstraints(course.DirectionIdx);

		endPoint = course.EndPoint;
		prevRotate = rigidbody.rotation;
		
		angleRotated = 0;
		prevAngle = 0;
		visualControl.setJump(false);
		inBox = false;
		ateFruit = false;
		
		if(showTail){ toggleTrail(true); }
		
		state = State.Standing;
	}
	
	/// <summary>
	/// Returns the kitty to startPos with zero motion and regular scale, then disables it. dropAt
	/// must run before it moves again.
	/// </summary>
	public void reset(){
		if(!initialized){ initialize(); }
		
		boxRemoveCount = 0;
		
		transform.position = startPos;
		toggleSlidingScale(false);
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		
		accelerationChange.reset();
		
		inBox = false;
		ateFruit = false;
		isReady = false;
		
		toggleTrail(false);
		visualControl.setJump(false);
		
		deathCause = CoD.Alive;
		state = State.Inactive;
				
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only a Standing kitty can start charging; charging itself applies no force.
	/// </summary>
	public void beginCharge(){
		if(state == State.Standing){
			state = State.Charging;
			MainLogic.Events.trigger(EventName.KittyChargeBegin, this, this);
		}
	}

	//begin running
	public void beginRun(){
		// Running can start from Standing as well as Charging, and KittyChargeEnd fires in both
		// cases.
		if( state == State.Standing || state == State.Charging ){
			state = State.Running;
			MainLogic.Events.trigger(EventName.KittyChargeEnd, this, this);
			MainLogic.Events.trigger(EventName.KittyRunBegin, this, this);
		}
	}
	
	//begin jump
	public void jump (){
		if(state == State.Running){
			// Vertical speed is dropped. For example, velocity (8,0,6) has horizontal speed 10;
			// with ratios 0.5 and 0.7 it becomes (4,0,3) plus 7 upward.
			Vector3 curVelocity = rigidbody.velocity;
			curVelocity.y = 0;
			rigidbody.velocity = curVelocity * (1 - jumpRatio);
			rigidbody.AddForce(Vector3.up * curVelocity.magnitude * acturalJumpRatio, ForceMode.VelocityChange);
						
			setJumpConstraints();
			visualControl.setJump(true);
			
			state = State.Jumping;
			MainLogic.Events.trigger(EventName.KittyRunEnd, this, this);
			// The event argument is the upward speed added, 7 in the example above.
			MainLogic.Events.trigger(EventName.KittyJumpBegin, this, curVelocity.magnitude * acturalJumpRatio);
		}
	}
	
	//begin sliding
	public void beginSlide(){
		// Does nothing unless the kitty is Running.
		if(state == State.Running){
			toggleSlidingScale(true);
			state = State.Sliding;
			MainLogic.Events.trigger(EventName.KittyRunEnd, this, this);
			MainLogic.Events.trigger(EventName.KittySlideBegin, this, this);
		}
	}
	
	//stop point-blank
	public void stop(){
		// Zeroes all motion and sets Stopped; Update then decides between transition and death.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		if(showTail){ trailEffect.pause(); }
		state = State.Stopped;
	}
	
	//test if reaching certain speed
	public bool reachSpeed(float speed){
		return rigidbody.velocity.magnitude >= speed;
	}
	
	public void toggleTrail(bool turnOn){
		showTail = turnOn;
		if(showTail){ trailEffect.turnOn(); }else{ trailEffect.turnOff(); }
	}
	
	/// <summary>
	/// The angle is measured from the last reported rotation, not from the previous step, so small
	/// turns add up until they reach angleAccumStep. For example, 47.8 degrees reports 47 and sets
	/// a new baseline.
	/// </summary>
	void trackRotation(){
		curRotate = rigidbody.rotation;
		angleBetween = Quaternion.Angle(prevRotate, curRotate);
		if(angleBetween >= angleAccumStep){
			prevRotate = curRotate;
			
			fwdAmount = 0;
			bakAmount = 0;
			rotAmount = (int)angleBetween;
			
			switch(directIdx){
			case 0:
				// The angular velocity component is the axis of the direction; for direction 2 the
				// sign of a forward flip is reversed.
				if(rigidbody.angularVelocity[getAngleIndex(directIdx)] > 0){
					fwdAmount = rotAmount;
				}else{
					bakAmount = rotAmount;
				}
				break;
			case 1:
				if(rigidbody.angularVelocity[getAngleIndex(directIdx)] > 0){
					fwdAmount = rotAmount;
				}else{
					bakAmount = rotAmount;
				}
				break;
			case 2:
				if(rigidbody.angularVelocity[getAngleIndex(directIdx)] < 0){
					fwdAmount = rotAmount;
				}else{
					bakAmount = rotAmount;
				}
				break;
			}
			
			// At most one of the two amounts is nonzero, so each report goes to exactly one of the
			// two events.
			if(fwdAmount > 0){
				MainLogic.Events.trigger(EventName.KittyRotateFwdAngles, this, fwdAmount);
			}
			if(bakAmount > 0){
				MainLogic.Events.trigger(EventName.KittyRotateBakAngles, this, bakAmount);
			}	
		}
	}
	
	/// <summary>
	/// Spawns at most one object every 0.03 seconds of sliding. smokeTicks is never cleared outside
	/// this method, so leftover time carries into the next slide.
	/// </summary>
	void smokeTrail(float deltaTime){
		if(smokeTicks >= 0.03f){
			smokeTicks = 0;
			
			//instantiate
			if(description.index != 9){
				smokeObj = (GameObject)Instantiate(smokePrefab, transform.position - Vector3.forward, Quaternion.identity);
			} else {
				smokeObj = (GameObject)Instantiate(firePrefab, transform.position + Vector3.up * 0.5f, transform.rotation);
				smokeObj.transform.Rotate(-90, 90, 0);
			}
			
		}
		smokeTicks += deltaTime;
	}
	
	void batTrail (float deltaTime){
		batObj = (GameObject)Instantiate(batPrefab, transform.position + Vector3.up * 1.5f, transform.rotation);
		batObj.transform.Rotate(180 ,0 ,0);
	}
	/// <summary>
	/// Setting ateFruit lets a stopped kitty transition even without entering a box. Score is
	/// awarded before the combo event.
	/// </summary>
	void onEatFruit(object sender, object args){
		Fruit fruit = (Fruit)args;
		ateFruit = true;
		MainLogic.Events.trigger(EventName.GainScore, this, MainLogic.computeScore(false, true));
		//use combo
		MainLogic.Events.trigger(EventName.GainCombo, this, fruit);
	}

	void onHitBoxBegin(object sender, object args){
		stop();
		state = State.Dying;
		deathCause = CoD.HitBox;
	}
	
	/// <summary>
	/// Relays the event's sender, not this kitty, as the KittyHitBoxEnd argument.
	/// </summary>
	void onHitBoxEnd(object sender, object args){
		state = State.Dead;
		MainLogic.Events.trigger(EventName.KittyHitBoxEnd, this, sender);
	}
	
	/// <summary>
	/// Both box-entry handlers set inBox and award the same score.
	/// </summary>
	void onEnterBox(object sender, object args){
		inBox = true;
		MainLogic.Events.trigger(EventName.GainScore, this, MainLogic.computeScore(true, false));
	}
	
	void onFallIntoBox(object sender, object args){
		inBox = true;
		MainLogic.Events.trigger(EventName.GainScore, this, MainLogic.computeScore(true, false));
	}
	
	/// <summary>
	/// Sleeping the body right after stop keeps it at rest, and Update handles the Stopped state
	/// next.
	/// </summary>
	void breakHitLoop(object sender, object args){
		stop();
		rigidbody.Sleep();
	}
}
