/*
 * Drives the kitty's look: skin shader and texture, a hat accessory on anchorHat, and the
 * animator's integer "state" parameter. Event handlers registered by initialize set that state.
 * They come from MainLogic in the game scene, or from TitleControl when MainLogic.Events is null.
 * Accessories are borrowed from AccessoryCache and pushed back when cleared or on scene switch.
 */
using UnityEngine;
using Dratetix;

public class KittyVisual : MonoBehaviour {
	public GameObject catGeo;
	public Animator animControl;

	protected static readonly int ANIM_STATE_IDLE = 0;
	protected static readonly int ANIM_STATE_FALLING = 1;
	protected static readonly int ANIM_STATE_LANDING = 2;
	protected static readonly int ANIM_STATE_RUNNING = 3;
	protected static readonly int ANIM_STATE_SLIDING = 4;
	protected static readonly int ANIM_STATE_FAILED = 5;

	public Transform anchorHat;
	public Shader regularShader;
	public Shader ghostShader;
	/// <summary>
	/// Written to the material's _Color only for the ghost skin.
	/// </summary>
	public Color ghostColor = new Color(1f, 1f, 1f, 0.7f);

	protected Accessory currentAccessory;
	protected Accessory newAccessory;

	public void setSkin(int index)
	{
		// A non-null MainLogic.Events marks the game scene; otherwise the descriptor and texture
		// come from TitleControl. Both branches use the ghost shader only for descriptor index 12.
		if (MainLogic.Events != null)
		{
			desc = MainLogic.getInstance().getKittyDesc(index);
			if (desc.index == 12) {
				catGeo.renderer.material.shader = ghostShader;
				catGeo.renderer.material.SetColor("_Color", ghostColor);
			}
			else {
				catGeo.renderer.material.shader = regularShader;
			}
			catGeo.renderer.material.mainTexture = MainLogic.getInstance().getKittySkin(index);
		}
		else
		{
			desc = TitleControl.getInstance().getKittyDesc(index);
			if (desc.index == 12) {
				catGeo.renderer.material.shader = ghostShader;
				catGeo.renderer.material.SetColor("_Color", ghostColor);
			}
			else {
				catGeo.renderer.material.shader = regularShader;
			}
			catGeo.renderer.material.mainTexture = TitleControl.getInstance().getKittySkin(index);
		}
	}

	/// <summary>
	/// The old hat goes back to the cache, whether or not a new one was fetched.
	/// </summary>
	public void setAccessory(int id)
	{
		// clearAccessories runs before currentAccessory is replaced, so the previous accessory
		// goes back to the cache rather than being dropped. A null fetch leaves no hat attached.
		newAccessory = PersistentSingleton<AccessoryCache>.Instance.fetch(id);
		if (newAccessory != null)
		{
			clearAccessories(null, null);
			currentAccessory = newAccessory;
			currentAccessory.attachTo(anchorHat);
		}
		else
		{
			clearAccessories(null, null);
		}
	}

	private bool initialized;
	private bool isLanding;
	private bool hasJumped;

	/// <summary>
	/// Read only by onFailed, which skips the failed pose while this is true.
	/// </summary>
	public void setJump(bool jumped) {
		hasJumped = jumped;
	}

	public void playLandingAnim() {
		animControl.SetInteger(stateHash, ANIM_STATE_LANDING);
		isLanding = true;
	}

	private int stateHash;
	private KittyDesc desc;

	/// <summary>
	/// Must run before any animation call, since stateHash is computed only here; it also starts
	/// the animator in the falling state.
	/// </summary>
	public void initialize() {
		registerEvents();
		stateHash = Animator.StringToHash("state");
		animControl.SetInteger(stateHash, ANIM_STATE_FALLING);

		initialized = true;
	}

	private void registerEvents() 
	{
		// In the game scene, jump begin reuses the sliding state and transition begin reuses
		// running. The title scene only drives falling and landing.
		if (MainLogic.Events != null)
		{
		MainLogic.Events.register(EventName.KittyRunBegin, onRunBegin);
		MainLogic.Events.register(EventName.KittyTransitionBegin, onRunBegin);
		MainLogic.Events.register(EventName.KittySlideBegin, onSlideBegin);
		MainLogic.Events.register(EventName.KittyJumpBegin, onSlideBegin);
		MainLogic.Events.register(EventName.KittyTransitionEnd, onStandUp);
		MainLogic.Events.register(EventName.KittyFall, onFallBegin);
		MainLogic.Events.register(EventName.SceneSwitch, clearAccessories);
		MainLogic.Events.register(EventName.KittyMissBox, onFailed);
		}
		else if (TitleControl.Events != null)
		{
			TitleControl.Events.register(EventName.KittyFall, onFallBegin);
			TitleControl.Events.register(EventName.KittyLanded, onLanding);
			TitleControl.Events.register(EventName.SceneSwitch, clearAccessories);
		}
	}

	void onStandUp(object sender, object args) {
		animControl.SetInteger(stateHash, ANIM_STATE_IDLE);
	}

	void onLanding(object sender, object args) {
		animControl.SetInteger(stateHash, ANIM_STATE_LANDING);
	}

	void onRunBegin(object sender, object args) {
		animControl.SetInteger(stateHash, ANIM_STATE_RUNNING);		
	}

	void onSlideBegin(object sender, object args) {
		animControl.SetInteger(stateHash, ANIM_STATE_SLIDING);		
	}

	void onFallBegin(object sender, object args) {
		animControl.SetInteger(stateHash, ANIM_STATE_FALLING);		
	}

	/// <summary>
	/// Nulls the reference after pushing it back, so a second call, such as a SceneSwitch after
	/// setAccessory, does not return the same accessory twice.
	/// </summary>
	void clearAccessories(object sender, object args) {
		if (currentAccessory != null)
			PersistentSingleton<AccessoryCache>.Instance.pushBack(currentAccessory);
		currentAccessory = null;
	}

	/// <summary>
	/// The failed pose is shown only while hasJumped is false; a miss during a jump keeps the
	/// current animation state.
	/// </summary>
	void onFailed(object sender, object args) {
		if (!hasJumped)
		animControl.SetInteger(stateHash, ANIM_STATE_FAILED);
	}
}
