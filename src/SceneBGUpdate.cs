/*
 * Cross-fades scene backgrounds on environment events from MainLogic's hub. An init event splits
 * its index into a group of four slots (idxBase) and a position within it, then shows the group's
 * first slot. Each update event fades the next position in and the previous one out over
 * transitTime seconds. Fades write only the renderers' _Color property blocks, and idxMap turns
 * group slots into renderer indices.
 */
using UnityEngine;
using Dratetix;


public class SceneBGUpdate : MonoBehaviour
{
	private const int TRANSIT_COUNT = 4;
	
	public Renderer[] backgrounds;
	public Texture2D[] texList;	
	public int[] idxMap;
	public int idxBase;
	
	public Color clearColor = new Color(1, 1, 1, 0);
	public float transitTime = 0.5f;
	
	protected int bgIndex = 0;
	protected int oldIndex = 0;

	protected bool inTransition;
	protected float ticks = 0;
	
	public void reset()
	{
		bgIndex = 0;
		oldIndex = 0;
		
		_hideAllBackgrounds();
	}
	
	void Start()
	{
		_propBlk = new MaterialPropertyBlock();
		
		// Assumes texList has at least as many entries as backgrounds.
		for(int i = 0; i < backgrounds.Length; i += 1)
			backgrounds[i].material.mainTexture = texList[i];

		_hideAllBackgrounds();
		registerEvents();
	}
	
	void Update()
	{
		
		
		if(inTransition)
		{
			ticks += Time.deltaTime;
			
			backgrounds[ idxMap[idxBase + bgIndex] ].GetPropertyBlock(_propBlk);
			// Color.Lerp clamps ticks / transitTime to 1, so an overshooting last frame still ends
			// on full white and full clear.
			_propBlk.SetColor("_Color", Color.Lerp(clearColor, Color.white, ticks / transitTime));
			backgrounds[ idxMap[idxBase + bgIndex] ].SetPropertyBlock(_propBlk);
			
			backgrounds[ idxMap[idxBase + oldIndex] ].GetPropertyBlock(_propBlk);
			_propBlk.SetColor("_Color", Color.Lerp(Color.white, clearColor, ticks / transitTime));
			backgrounds[ idxMap[idxBase + oldIndex] ].SetPropertyBlock(_propBlk);
			
			if(ticks >= transitTime)
				inTransition = false;
		}			
	}

	private MaterialPropertyBlock _propBlk;
	
	private void registerEvents()
	{
		MainLogic.Events.register( EventName.EnvironmentUpdate, onBGUpdate );
		MainLogic.Events.register( EventName.EnvironmentInitialize, onBGInit );
	}
	
	private bool _first = false;
		
	private void onBGInit(object sender, object args)
	{
		bgIndex = (int)args;
		// Example: args 6 gives idxBase 4 and position 2, which the next step turns into 1, so the
		// first update fades in position 2.
		idxBase = bgIndex - bgIndex % TRANSIT_COUNT;		// offset rounded down to specific multiple (4)
		bgIndex = bgIndex % TRANSIT_COUNT;
		
		if(bgIndex != 0)
			bgIndex = ((bgIndex + TRANSIT_COUNT) - 1) % TRANSIT_COUNT;
		
		_first = true;
		
		backgrounds[ idxMap[idxBase] ].GetPropertyBlock(_propBlk);
		_propBlk.SetColor("_Color", Color.white);
		backgrounds[ idxMap[idxBase] ].SetPropertyBlock(_propBlk);
	}
	
	private void onBGUpdate(object sender, object args)
	{
		if(_first)
		{
			// After init only slot 0 of the group is visible, so the first fade-out must target it
			// rather than the stored position.
			oldIndex = 0;
			_first = false;
		}
		else
			oldIndex = bgIndex;
		
		bgIndex = (bgIndex + 1) % TRANSIT_COUNT;
		
		ticks = 0;
		inTransition = true;
	}
	
	private void _hideAllBackgrounds()
	{
		for(int i = 0; i < backgrounds.Length; i += 1)
		{
			backgrounds[i].GetPropertyBlock(_propBlk);
			_propBlk.SetColor("_Color", clearColor);
			backgrounds[i].SetPropertyBlock(_propBlk);
		}
	}
}
