/*
 * Builds one platform of cakes and then runs it through a per-frame state machine. After reset,
 * the caller sets a length and box description (determineDesc, or setRetryDesc when replaying), a
 * cake type and a direction. addBox or addRetryBox then choose the cakes where the box and fruit
 * drop and record them in PlayerPrefs for a retry. addFruit must also run before the final
 * addCake, because filling the last slot places the fruit and starts Assembling. Update then
 * raises the cakes and drops the box and fruit. It waits for both to land and ages the cakes, then
 * reports CourseFallen when the last cake goes inactive.
 */
using UnityEngine;
using Dratetix;

public class Course : MonoBehaviour, ICachable
{
	public struct PlatformStat
	{
		public int length;
		public int boxPos;
		public int fruitPos;
		public int fruitAnchor;
		public BoxDesc.BoxType type;
		public BoxDesc.Attachment attachment;
	}

	protected enum State
	{
		Inactive,
		Assembling,
		ReadyPending,
		ActivatePending,
		Activating,
		Standing,
		Disassembling,
	}

	public int id;
	public PlatformStat stat;
	public int multiBoxPosLength = 7;
	protected State state;
	public float ascendInterval = 0.1f;
	public float widthPerCake = 3;
	protected Cake[] cakes;
	protected Cake lastCake;
	protected Cake firstCake;
	public float colliderHeight = 3;
	public SuperBox box;
	public Fruit fruit;
	protected BoxDesc boxDesc;
	protected int length;
	protected int idx; // next cake index, = length when assembly is done
	/// <summary>
	/// Index of the next cake in cakes to start ascending while Assembling.
	/// </summary>
	protected int ascendIdx;
	/// <summary>
	/// Index of the next cake to start aging while Activating.
	/// </summary>
	protected int activateIdx;
	protected int cakeType;
	/// <summary>
	/// Direction index 0, 1 or 2 from pickDirection; it selects the box rotation and which axis the
	/// collider stretches along.
	/// </summary>
	protected int directIdx;
	protected Vector3 origin; // initial position for building a platform
	protected Vector3 endPoint; // the position of the last block
	protected Vector3 direction;
	/// <summary>
	/// Where the fruit is placed when the course fills, set by addBox or addRetryBox;
	/// Fruit.setStartPos replaces its y with its own start altitude.
	/// </summary>
	protected Vector3 fruitDropPos;
	/// <summary>
	/// Index into Fruit.downAnchors; it decides which point of the fruit ends up resting on the
	/// cake.
	/// </summary>
	protected int fruitAnchorIdx;
	protected float cakeWidth;
	protected float ascendTicks;
	protected float activateTicks;
	protected bool initialized;
	protected bool isFirstCourse;
	protected bool isActive;
	protected bool isFull;
	protected bool boxReady;
	protected bool fruitReady;
	/// <summary>
	/// Remembers an activate() call made before the course reached ActivatePending, so Update can
	/// start activation once it gets there.
	/// </summary>
	protected bool activatePending;

	public int Length { get { return length; } }
	public int CakeType { get { return cakeType; } }
	public int DirectionIdx { get { return directIdx; } }
	public bool IsFull { get { return isFull; } }
	public Vector3 Origin { get { return origin; } set { origin = value; } }
	public Vector3 EndPoint { get { return endPoint; } }
	public Vector3 Direction { get { return direction; } }
	public SuperBox Box { get { return box; } }
	public Fruit Fruit { get { return fruit; } }
	public bool IsActive { get { return isActive; } }

	public void setActive (bool active)
	{
		isActive = active;
	}

	/// <summary>
	/// Returns the course to Inactive for pooling. The first call runs initialize, which allocates
	/// cakes and registers the landing handlers only once. The fruit reference is dropped without
	/// resetting the fruit, while the box is destroyed.
	/// </summary>
	public void reset ()
	{
		if (!initialized) {
			initialize ();
		}

		lastCake = null;
		firstCake = null;
		fruit = null;
		removeBox ();
		length = 0;
		idx = 0;
		ascendIdx = 0;
		ascendTicks = 0;
		isActive = false;
		isFirstCourse = false;
		isFull = false;
		boxReady = false;
		fruitReady = false;
		activatePending = false;

		(collider as BoxCollider).center = Vector3.zero;
		state = State.Inactive;
	}

	public void determineDesc (float normalD)
	{
		// The chosen length is stored under "retryLength" so a retry can rebuild the same course
		// through setRetryDesc.
		length = MainLogic.getInstance ().pickLength ();
		PlayerPrefs.SetInt ("retryLength", length);
		boxDesc = MainLogic.getInstance ().decideBoxType ();
		// Winged jump boxes need at least seven cakes: a picked length of 5 becomes 7, and the
		// stored retry length is overwritten to match.
		if (boxDesc.type == BoxDesc.BoxType.Jump && boxDesc.attachment == BoxDesc.Attachment.Wings) {
			if (length < 7) {
				length = 7;
				PlayerPrefs.SetInt ("retryLength", length);
			}
		}

		stat.length = length;
		stat.type = boxDesc.type;
		stat.attachment = boxDesc.attachment;
		idx = 0;
		ascendIdx = 0;
	}

	/// <summary>
	/// Replays a saved length and description; unlike determineDesc it writes nothing to
	/// PlayerPrefs.
	/// </summary>
	public void setRetryDesc (int len, BoxDesc desc)
	{
		length = len;
		boxDesc = desc;

		stat.length = length;
		stat.type = boxDesc.type;
		stat.attachment = boxDesc.attachment;
		idx = 0;
		ascendIdx = 0;
	}

	public void pickLength ()
	{
		// Random.Range here is the float overload, inclusive at both ends, so with min 3 and max 8
		// it yields 3..7.5, floors to 3..7 and gives lengths 4..8, never above the size of cakes.
		length = 1 + Mathf.FloorToInt (Random.Range (MainLogic.getInstance ().config.minCourseLength, (float)MainLogic.getInstance ().config.maxCourseLength - 0.5f));
		idx = 0;
		ascendIdx = 0;
	}

	public void pickType (int prevType, bool noSameTypes)
	{
		// A plain jump box under the Easter theme forces cake type 11; otherwise a random type is
		// rerolled while noSameTypes is set and it equals prevType.
		if (boxDesc.type == BoxDesc.BoxType.Jump && boxDesc.attachment == BoxDesc.Attachment.None && MainLogic.getInstance().useEasterTheme()) {
			cakeType = 11;
		} else {
			do {
				cakeType = ((int)(Random.value * 100)) % MainLogic.getInstance ().config.cakeTypesNum;
			} while (noSameTypes && cakeType == prevType);
		}
	}

	public void pickDirection (int prevDirect)
	{
		// From 0 only 0 or 1 can follow, from 2 only 1 or 2, and from 1 or an unknown value any of
		// the three, so the course never turns straight from 0 to 2 or back.
		switch (prevDirect) {
		case 0:
			directIdx = ((int)(Random.value * 100)) % 2;
			break;
		case 1:
			directIdx = ((int)(Random.value * 100)) % 3;
			break;
		case 2:
			directIdx = 1 + ((int)(Random.value * 100)) % 2;
			break;
		default:
			directIdx = ((int)(Random.value * 100)) % 3;
			break;
		}

		direction = MainLogic.getDirection (directIdx);
	}

	public void adjustCollider ()
	{
		var col = collider as BoxCollider;
		// The centre is the midpoint between origin and the last cake, converted to an offset from
		// the object's position. The size covers length+1 cake widths along the travel axis: x for
		// directions 0 and 2, z for 1. With cakeWidth 3 and length 5, that gives 18 units centred
		// 7.5 units from origin.
		col.center = origin + direction * cakeWidth * length * 0.5f - transform.position;
		switch (directIdx) {
		case 0:
		case 2:
			col.size = new Vector3 (cakeWidth * (length + 1), colliderHeight, cakeWidth);
			break;
		case 1:
			col.size = new Vector3 (cakeWidth, colliderHeight, cakeWidth * (length + 1));
			break;
		}
	}

	/// <summary>
	/// The start cake lives outside cakes and begins rising at once. isFirstCourse makes the aging
	/// methods include it.
	/// </summary>
	public void addStartCake (Cake cake)
	{
		firstCake = cake;
		isFirstCourse = true;
		cake.postCreation ();
		cake.setType (cakeType);
		cake.startAscension (); // auto start
	}

	/// <summary>
	/// idx is incremented before positioning, so the k-th cake sits k widths from origin. With
	/// cakeWidth 3 the third cake is 9 units out, and origin itself holds no cake from this array.
	/// </summary>
	public void addCake (Cake cake)
	{
		cake.postCreation ();
		cakes [idx] = cake;
		++idx;

		cake.setType (cakeType);
		// setPosition already occurred when pooling, which is inefficient
		cake.setStartPos (origin + direction * cakeWidth * idx);

		// Filling the last slot records endPoint and places the fruit at fruitDropPos with its
		// anchor. This needs fruit already assigned by addFruit, and it switches to Assembling so
		// Update starts raising cakes.
		if (idx >= length) {
			endPoint = origin + direction * cakeWidth * idx;
			lastCake = cake;
			fruit.setStartPos (fruitDropPos);
			fruit.setDownAnchor (fruitAnchorIdx);
			isFull = true;
			state = State.Assembling;
		}
	}

	/// <summary>
	/// Attaches an existing box and orients it with setRotation; no drop positions are chosen here.
	/// </summary>
	public void addBox (SuperBox box)
	{
		this.box = box;
		box.id = MainLogic.NextBoxId;
		box.postCreation ();
		box.setRotation (this);
		// I hate it, but I have to use some crappy switching here instead of OO because the box needs to be setup BEFORE being instanted
		box.modify (boxDesc);
	}

	public void addRetryBox (GameObject boxPrefab)
	{		
		// Reads the cake counts that addBox or determineBoxDropPos last saved, so the retried
		// course puts box and fruit on the same cakes.
		int boxCakeCount = PlayerPrefs.GetInt ("retryBoxCakeCount");
		int fruitCakeCount = PlayerPrefs.GetInt ("retryFruitCakeCount");

		Vector3 pos = origin + direction * cakeWidth * boxCakeCount;
		pos.y = MainLogic.getInstance ().config.fruitStartAltitude;
		// Set start pos for sardine regardless
		fruitDropPos = origin + direction * cakeWidth * fruitCakeCount;
		fruitDropPos.y = pos.y;
		fruitAnchorIdx = PlayerPrefs.GetInt ("retryFruitAnchorIdx");

		// box's first stat
		stat.boxPos = stat.length - boxCakeCount;
		stat.fruitPos = stat.length - fruitCakeCount;
		stat.fruitAnchor = fruitAnchorIdx;

		GameObject obj = null;
		Quaternion rot = Quaternion.identity;
		// Box yaw per direction: 0 gives 270 degrees, 1 gives 0, 2 gives 90.
		switch (directIdx) {
		case 0:
			rot = Quaternion.Euler (0, 270, 0);
			break;
		case 1:
			rot = Quaternion.Euler (0, 0, 0);
			break;
		case 2:
			rot = Quaternion.Euler (0, 90, 0);
			break;
		}
		obj = Instantiate (boxPrefab, pos, rot) as GameObject;
		box = obj.GetComponent<SuperBox> ();
		box.id = MainLogic.NextBoxId;
		box.postCreation ();
		box.setDirection (this);
		box.applyConstraints ();
		box.reset ();
		box.modify (boxDesc);
	}

	public void addBox (GameObject boxPrefab)
	{
		Vector3 pos;

		// Intro, mid phase and tutorial use fixed placement: the box sits on the second-last cake.
		// Deco fruit goes on the last cake at the low anchor, and other fruit goes on the box's
		// cake at the medium anchor. For example, Deco with length 5 gives boxPos 1 and fruitPos
		// 0.
		if (MainLogic.getInstance().InIntro || MainLogic.getInstance().InMidPhase || MainLogic.getInstance().ShowingTutorial) {
			int boxCakeCount, fruitCakeCount;

			if (boxDesc.type == BoxDesc.BoxType.Deco) {
				// deco
				boxCakeCount = length-1;
				fruitCakeCount = length;
				fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
			} else {
				// duck, jump
				boxCakeCount = length-1;
				fruitCakeCount = length-1;
				fruitAnchorIdx = Fruit.ANCHOR_IDX_MED;
			}

			// box's first stat
			stat.boxPos = stat.length - boxCakeCount;
			stat.fruitPos = stat.length - fruitCakeCount;
			stat.fruitAnchor = fruitAnchorIdx;

			pos = origin + direction * cakeWidth * boxCakeCount;
			pos.y = MainLogic.getInstance ().config.fruitStartAltitude;
			// Set start pos for sardine regardless
			fruitDropPos = origin + direction * cakeWidth * fruitCakeCount;
			fruitDropPos.y = pos.y;

			// save
			PlayerPrefs.SetInt ("retryBoxCakeCount", boxCakeCount);
			PlayerPrefs.SetInt ("retryFruitCakeCount", fruitCakeCount);
			PlayerPrefs.SetInt ("retryFruitAnchorIdx", fruitAnchorIdx);
		} else {
			// Outside those phases placement is randomised, and determineBoxDropPos saves it for
			// retries itself.
			pos = determineBoxDropPos ();
		}

		GameObject obj = null;
		Quaternion rot = Quaternion.identity;
		switch (directIdx) {
		case 0:
			rot = Quaternion.Euler (0, 270, 0);
			break;
		case 1:
			rot = Quaternion.Euler (0, 0, 0);
			break;
		case 2:
			rot = Quaternion.Euler (0, 90, 0);
			break;
		}
		obj = Instantiate (boxPrefab, pos, rot) as GameObject;
		box = obj.GetComponent<SuperBox> ();
		box.id = MainLogic.NextBoxId;
		box.postCreation ();
		box.setDirection (this);
		// add constraints
		box.applyConstraints ();
		box.reset ();
		// I hate it, but I have to use some crappy switching here instead of OO because the box needs to be setup BEFORE being instanted
		box.modify (boxDesc);
	}

	/// <summary>
	/// The id lets onFruitLanded match the FruitReady event. isSardine is set before setType
	/// because setType shows the fruit or sardine model based on it.
	/// </summary>
	public void addFruit (Fruit fruit, bool isSardine)
	{
		this.fruit = fruit;
		fruit.id = MainLogic.NextFruitId;
		fruit.postCreation ();
		fruit.isSardine = isSardine;
		fruit.setType (((int)(Random.value * 100)) % MainLogic.getInstance ().config.fruitTypesNum);
	}

	public void removeBox ()
	{
		if (box != null) {
			box.destroy ();
			box = null;
		}
	}

	public void removeFruit ()
	{
		if (fruit != null) {
			// Fruit.reset returns the fruit to its pooled, inactive state.
			fruit.reset ();
			fruit = null;
		}
	}

	/// <summary>
	/// If the course has not yet reached ActivatePending, the request is held in activatePending
	/// and carried out by Update.
	/// </summary>
	public void activate ()
	{
		if (state != State.ActivatePending) {
			activatePending = true;
		} else {
			startActivation ();
		}
	}

	/// <summary>
	/// Unlike startActivation, which ages cakes one per interval, this flags every cake, and the
	/// start cake if present, at once; it does nothing unless cakeAging is enabled.
	/// </summary>
	public void reactivate ()
	{
		if (MainLogic.getInstance ().config.cakeAging) {
			if (isFirstCourse) {
				firstCake.isAging = true;
			}
		
			for (int i = 0; i < length; ++i) {
				cakes [i].isAging = true;
			}
		}
	}

	public void deactivate ()
	{
		if (MainLogic.getInstance ().config.cakeAging) {
			if (isFirstCourse) {
				firstCake.isAging = false;
			}
		
			for (int i = 0; i < length; ++i) {
				cakes [i].isAging = false;
			}
		}
	}

	/// <summary>
	/// Forgets box and fruit without destroying or resetting them, so a later reset will not
	/// destroy that box.
	/// </summary>
	public void clearRefs ()
	{
		box = null;
		fruit = null;
	}

	protected void initialize ()
	{
		stat = new PlatformStat ();
		// cakes is sized once to maxCourseLength, the upper bound that pickLength keeps to.
		cakes = new Cake[MainLogic.getInstance ().config.maxCourseLength];
		length = 0;
		cakeWidth = MainLogic.getInstance ().config.cakeWidth;
		registerEvents ();
		initialized = true;
	}

	/// <summary>
	/// With aging, only the start cake ages here; Activating ages the rest one per interval.
	/// Without aging the course stands immediately.
	/// </summary>
	protected void startActivation ()
	{
		activatePending = false;
		if (MainLogic.getInstance ().config.cakeAging) {
			activateIdx = 0;
			activateTicks = 0;
			if (isFirstCourse) {
				firstCake.isAging = true;
			}
		
			state = State.Activating;
		} else {
			state = State.Standing;
		}
	}

	protected void registerEvents ()
	{
		MainLogic.Events.register (EventName.BoxReady, onBoxLanded);
		MainLogic.Events.register (EventName.FruitReady, onFruitLanded);
	}

	/// <summary>
	/// Indices count cakes from origin (1..length), and higher means nearer the end. A Deco box is
	/// placed by length, and its fruit lands on the last cake (low anchor), on the box's cake, or
	/// one before it (medium). Duck and jump boxes share a start cake with the fruit, which may
	/// fall a few cakes back.
	/// </summary>
	protected Vector3 determineBoxDropPos ()
	{
		Vector3 dropPos = Vector3.zero;
		int boxIdx = length;
		int fruitIdx = length;
		int seed = (int)(Random.value * 100);
		int fruitSeed = (int)(Random.value * 100);

		if (boxDesc.type == BoxDesc.BoxType.Deco) {
			// the box is examined as a platform.
			// Does not neccessarily start with a king's position of course. 
			// the box can be anywhere in the platform.
			if (length == 4) {
				boxIdx = length;
				if (fruitSeed % 2 == 0) {
					fruitIdx = length;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
				} else {
					fruitIdx = boxIdx;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_MED;
				}
			} else if (length <= 6) {
				boxIdx = length - 1;
			} else if (length == 7) {
				// For length 7 the box is on cake 6 or 5; for 8 or more it is one to three cakes
				// short of the end.
				boxIdx = length - 1 - seed % 2;
			} else {
				boxIdx = length - 1 - seed % 3;
			}
			
			// fruit's location
			if (length > 4) {
				switch (fruitSeed % 3) {
				case 0:
					// fruit is at the last
					fruitIdx = length;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
					break;
				case 1:
					// fruit is next to the box
					fruitIdx = boxIdx;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_MED;
					break;
				case 2:
					// fruit is the second recent to the box
					fruitIdx = boxIdx - 1;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_MED;
					break;
				}
			}
			
			// deco fruit can be in the upper cake
			if (length >= 8 && seed % 3 == 2) {
				fruitIdx = length;
				fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
			}
		
		} else {
			fruitAnchorIdx = Fruit.ANCHOR_IDX_MED;

			// duck or jump: fruit and box are acquired in the same manner.
			// the beginning position of either fruit or box is same.
			
			if (length == 4) {
				// starting position is always king's
				boxIdx = length;
				fruitIdx = boxIdx;
				if (fruitSeed % 2 == 0) {
					fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
				}
				
			} else if (length <= 6) {
				// starting position is always queen's
				boxIdx = length - 1;
				// Example: length 6 with fruitSeed 7 puts the box on cake 5 and the fruit on cake
				// 4.
				fruitIdx = boxIdx - (fruitSeed % 2);
			}else if (length == 7) {
				// queen's or knigh's
				boxIdx = length - 1;
				fruitIdx = boxIdx - (fruitSeed % 3);
			} else {
				boxIdx = length - 1 - seed % 3;	
				// When the box lands three cakes short of the end, the fruit goes on the last cake
				// at the low anchor instead.
				if (seed % 3 == 2) {
					fruitIdx = length;
					fruitAnchorIdx = Fruit.ANCHOR_IDX_LOW;
				} else {
					fruitIdx = boxIdx - (fruitSeed % 3);
				}
			}
		}

		// box's first stat
		stat.boxPos = stat.length - boxIdx;
		stat.fruitPos = stat.length - fruitIdx;
		stat.fruitAnchor = fruitAnchorIdx;

		// (dirIdx0) pos.x increases, pos.z is fixed
		// (dirIdx2) pos.x is fixed, pos.z decreases
		// - e.g: pos.x 0m->15m, pos.z is 0m
		dropPos = origin + direction * cakeWidth * boxIdx;
		dropPos.y = MainLogic.getInstance ().config.fruitStartAltitude;
		// Set start pos for sardine regardless
		fruitDropPos = origin + direction * cakeWidth * fruitIdx;
		fruitDropPos.y = dropPos.y;

		// save
		PlayerPrefs.SetInt ("retryBoxCakeCount", boxIdx);
		PlayerPrefs.SetInt ("retryFruitCakeCount", fruitIdx);
		PlayerPrefs.SetInt ("retryFruitAnchorIdx", fruitAnchorIdx);
		 
		return dropPos;
	}

	void Update ()
	{
		// Nothing advances while the game is paused or stopped.
		if (MainLogic.getInstance().GameRunning) {
			switch (state) {
			case State.Assembling:
				ascendTicks += Time.deltaTime;
				if (ascendTicks >= ascendInterval) {
					// Subtracting the interval instead of zeroing keeps leftover time: with
					// interval 0.1 and frames of 0.07, the first cake rises at 0.14 and 0.04
					// carries over.
					ascendTicks -= ascendInterval;
					cakes [ascendIdx].startAscension ();
					++ascendIdx;

					// Once every cake in cakes has started rising, the box and fruit fall and
					// CourseAssembled fires; the start cake was already started in addStartCake.
					if (ascendIdx >= length) {
						box.drop ();
						fruit.drop ();
						state = State.ReadyPending;

						MainLogic.Events.trigger(EventName.CourseAssembled, this, id);	
					}
				}
				break;

			case State.ReadyPending:
				// Waits for both landing events (see onBoxLanded and onFruitLanded) and for the
				// last cake to report ready.
				if (boxReady && fruitReady && lastCake.IsReady) {
					state = State.ActivatePending;
					MainLogic.Events.trigger (EventName.CourseReady, this, id);

					if (activatePending) {
						startActivation ();
					}
				}
				break;

			case State.Activating:
				// age all cakes
				activateTicks += Time.deltaTime;
				if (activateTicks >= ascendInterval) {
					activateTicks -= ascendInterval;
					cakes [activateIdx].isAging = true;
					++activateIdx;
					
					// all cakes aging, start standing
					if (activateIdx >= length) {
						state = State.Standing;
					}
				}
				break;
				
			case State.Standing:
				// check last cake, return to initial state when necessary
				if (!lastCake.IsActive) {
					state = State.Disassembling;
					MainLogic.Events.trigger (EventName.CourseFallen, this, id);
				}
				break;
				
			case State.Disassembling:
				break;
			}
		}
	}

	private void onBoxLanded (object sender, object args)
	{
		// Every course receives each BoxReady event, so the id check keeps only this course's box,
		// and inactive courses ignore events entirely.
		if (isActive && ((int)args == box.id)) {
			boxReady = true;
		}
	}

	private void onFruitLanded (object sender, object args)
	{
		if (isActive && ((int)args == fruit.id)) {
			fruitReady = true;
		}
	}
}
