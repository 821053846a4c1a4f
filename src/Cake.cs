/*
 * A cake that rises from startAltitude to targetAltitude and waits there. Once aging is on, it
 * sinks after its life time and raises CakeFallen when it crosses the death line. Update moves it
 * only while the game is running, adding acceleration to velocity and velocity to position each
 * frame. Altitudes, life time and initial velocity come from MainLogic's config, read once on the
 * first reset or Start.
 */
using UnityEngine;
using Dratetix;


public class Cake : MonoBehaviour, Dratetix.ICachable
{
	public Vector3 velocity;
	public Vector3 acceleration;
	public bool isAging;
	public GameObject modelObj;
	
	protected float startAltitude;
	protected float targetAltitude;
	protected float deathLine;
	
	protected float lifeTime;
	protected float lifeTicks;
	
	protected State state;
	protected int cakeType;
	protected bool initialized;
	
	protected Vector3 tempPos;
	
	protected enum State
	{
		Inactive,
		Created,
		Ascending,
		Standing,
		Descending
	}


	public bool IsReady
	{
		get
		{
			return state == State.Standing;
		}
	}
	
	
	public bool IsActive
	{
		get
		{
			return state != State.Inactive;
		}
	}
	
	
	public void setActive(bool active)
	{
		if(!active)
		{
			reset();
		}
	}
	
	
	public void reset()
	{
		if(!initialized)
		{
			initialize();
		}
		
		// The ascent builds on this initial velocity, while descent starts from zero.
		velocity = MainLogic.getInstance().config.cakeInitVelocity;
		transform.position = MainLogic.getInstance().inactiveSink;
		lifeTicks = 0f;
		isAging = false;
		state = State.Inactive;
		gameObject.SetActive(false);
	}
	
	
	public void postCreation()
	{
		state = State.Created;	
	}
	
	
	public void setType(int typeIdx)
	{
		cakeType = typeIdx;
		modelObj.renderer.material.mainTexture = MainLogic.getInstance().getCakeSkin(typeIdx);
	}
	

	/// <summary>
	/// The height is replaced by startAltitude; only x and z are kept.
	/// </summary>
	public void setStartPos(Vector3 startPos)
	{
		tempPos = startPos;
		tempPos.y = startAltitude;
		transform.position = tempPos;	
	}
		

	public void startAscension()
	{
		state = State.Ascending;
		gameObject.SetActive(true);
	}
	
	
	private void initialize()
	{
		startAltitude = MainLogic.getInstance().config.cakeStartAltitude;
		targetAltitude = MainLogic.getInstance().config.cakeTargetAltitude;
		deathLine = MainLogic.getInstance().config.cakeDeathLine;
		lifeTime = MainLogic.getInstance().config.cakeLifeTime;
		
		initialized = true;
	}
	
	
	void Start()
	{
		if(!initialized)
		{
			initialize();
		}
	}
	

	void Update()
	{
		if(MainLogic.getInstance().GameRunning)
		{
			switch(state)
			{
			case State.Standing:
				// Ticks count only while aging. For example, with lifeTime 5, descent starts after
				// 5 seconds of aging.
				if(isAging)
				{
					lifeTicks += Time.deltaTime;
					if(lifeTicks >= lifeTime)
					{
						velocity = Vector3.zero;
						state = State.Descending;
					}
				}
				break;
				
			case State.Ascending:
				velocity += acceleration * Time.deltaTime;
				transform.Translate(velocity * Time.deltaTime);
				// Snaps the cake to the exact target so that an overshooting frame does not leave
				// it too high.
				if(transform.position.y >= targetAltitude)
				{
					tempPos = transform.position;
					tempPos.y = targetAltitude;
					transform.position = tempPos;
					state = State.Standing;
				}
				break;
				
			case State.Descending:
				velocity += acceleration * Time.deltaTime;
				transform.Translate(velocity * Time.deltaTime);
				// The state stays Descending, so CakeFallen repeats each frame until a handler
				// resets the cake.
				if(transform.position.y <= deathLine)
				{
					MainLogic.Events.trigger(EventName.CakeFallen, this, this);
				}
				break;
			}
		}
	}
}
