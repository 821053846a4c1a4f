/*
 * Moves a decoration across the screen and cross-fades between four renderer slots picked through
 * idxMap. When the decoration passes the right edge of the screen, it jumps back to oldPos. An
 * initialize event picks a group of four slots and shows its first slot. Each update event moves
 * to the next slot and fades it in over transitTime. While no fade is running, the current slot is
 * animated according to its motionTypes entry.
 */
using UnityEngine;

/// <summary>
/// 雲とか飾りとか動かしてテカらせて見せるだけの機能
/// </summary>
public class CloudDecorate : MonoBehaviour
{
    public const int MOTION_STILL = 0;
    public const int MOTION_FLOAT = 1;
    public const int MOTION_ROTATE = 2;
    public const int MOTION_WRIGGLE = 3;
	private const int TRANSIT_COUNT = 4;

	public Renderer[] decorates;
	public Texture2D[] texList;
	public Transform[] decorTrs;
	public int[] motionTypes;
    /// <summary>
    /// Maps idxBase plus a slot number from 0 to 3 to an index into decorates, decorTrs and
    /// motionTypes.
    /// </summary>
    public int[] idxMap;

    public int idxBase;

    public Color clearColor = new Color(1f,1f,1f,0f);

	public Vector3 speed;
	public Vector3 oldPos;
	public float buffer;
	public float transitTime = 1f;


	protected int index;
	protected int oldIndex;
	protected Vector3 baseScale;
	protected Vector3 baseSpeed;
	protected float ticks;
	protected bool inTransition;
	
	private MaterialPropertyBlock _propBlk;
	private bool _first;
	private Vector3 _tmpVec3;

	private float _rotateSpeed;
	private Dratetix.ParamAnimation<float> _floatAnim;

    /// <summary>
    /// Picks a new random speed and scale from the values stored in Start, then hides every
    /// renderer. Start must run first, because _hideAllModels uses _propBlk.
    /// </summary>
    public void reset()
    {
		index = 0;
		oldIndex = 0;
		speed = baseSpeed * (1f + UnityEngine.Random.Range(-0.2f, 0.2f) );
		transform.localScale = baseScale * UnityEngine.Random.Range(0.7f, 2.2f);
		_hideAllModels();
	}

    // Use this for initialization
    void Start ()
	{
		_propBlk = new MaterialPropertyBlock();
		for (int i=0; i<decorates.Length; i++)
		{
			decorates[i].material.mainTexture = texList[i];
		}

		_rotateSpeed = 10f * UnityEngine.Random.Range( 0.8f, 1.2f );
		_floatAnim = new Dratetix.ParamAnimation<float>( -1f, 1f, 20f, new Dratetix.ZigZagFloatAnimator() );
		_floatAnim.Looping = true;
		// Starts the float animation at a random point, so separate instances are not in step.
		_floatAnim.progress( UnityEngine.Random.Range( 0f, 19f ) );

		// These base values are stored before the random scaling, so that reset scales from the
		// original values instead of compounding.
		baseScale = transform.localScale;
		baseSpeed = speed;
		index = 0;
		oldIndex = 0;
		speed = baseSpeed * (1f + UnityEngine.Random.Range(-0.2f, 0.2f) );
		transform.localScale = baseScale * UnityEngine.Random.Range(0.7f, 2.2f);
		_hideAllModels();
		registerEvents();
    }

    void registerEvents()
    {
		MainLogic.Events.register( Dratetix.EventName.EnvironmentUpdate, onDecorateUpdate );
		MainLogic.Events.register( Dratetix.EventName.EnvironmentInitialize, onDecorateInit );
    }
    
    // Update is called once per frame
    void Update ()
    {
        transform.Translate(speed * Time.deltaTime, Space.World);
		Vector3 vec = UnityEngine.Camera.main.WorldToScreenPoint(transform.position);
		// When the object is more than buffer pixels past the right edge of the screen, it is
		// moved back to oldPos.
		if(vec.x >= Screen.width + buffer)
		{
			transform.localPosition = oldPos;
		}

		if (inTransition)
		{
			ticks += Time.deltaTime;
			// Color.Lerp clamps its factor, so once ticks reaches transitTime the new slot is
			// fully white and the old slot fully clear.
			_propBlk.SetColor("_Color", Color.Lerp(clearColor, Color.white, ticks/transitTime));
			decorates[idxMap[idxBase + index]].SetPropertyBlock(_propBlk);

			_propBlk.SetColor("_Color", Color.Lerp(Color.white, clearColor, ticks/transitTime));
			decorates[idxMap[idxBase + oldIndex]].SetPropertyBlock(_propBlk);

			if ( ticks >= transitTime )
			{
				inTransition = false;
			}
		}
		else
		{
			switch( motionTypes[idxMap[idxBase + index]] )
			{
			case MOTION_STILL:
			  break;
			case MOTION_FLOAT:
			  _tmpVec3 = decorTrs[idxMap[idxBase + index]].localPosition;
			  _tmpVec3.y = _floatAnim.progress( Time.deltaTime );
			  decorTrs[idxMap[idxBase + index]].localPosition = _tmpVec3;
			  break;
			case MOTION_ROTATE:
			  decorTrs[idxMap[idxBase + index]].Rotate( 0, 0, _rotateSpeed * Time.deltaTime );
			  break;
			case MOTION_WRIGGLE:
			  break;
			}
		}
	}


	void onDecorateUpdate( object sender, object args )
	{
		if ( _first )
		{
			oldIndex = 0;
			_first = false;
		}
		else
		{
			oldIndex = index;
		}
		index = ( index + 1 ) % TRANSIT_COUNT;
		ticks = 0;
		inTransition = true;
	}
	
	void onDecorateInit( object sender, object args )
	{
		index = (int)args;
		// For example, args 6 gives idxBase 4 and slot 2, which is stepped back to 1. The next
		// update then fades from slot 0 to slot 2.
		idxBase = index - (index % TRANSIT_COUNT);
		index = index % TRANSIT_COUNT;

		if (index != 0)
		{
			index = ( index + TRANSIT_COUNT - 1 ) % TRANSIT_COUNT;
		}

		_first = true;
		_hideAllModels();
		_propBlk.SetColor("_Color", Color.white);
		decorates[idxMap [idxBase]].SetPropertyBlock(_propBlk);
	}

	void _hideAllModels()
	{
		for ( int idx = 0; idx < decorates.Length; idx++ )
		{
			// The renderer's current block is read first, so that only _Color is overwritten.
			decorates[idx].GetPropertyBlock( _propBlk );
			_propBlk.SetColor("_Color", clearColor);
			decorates[idx].SetPropertyBlock(_propBlk);
		}
	}
}
